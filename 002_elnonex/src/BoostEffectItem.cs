/*
 * Fills one selectable trail-effect entry from a BoostEffectData record and reports its selection.
 * SetData shows the record's id as the label, shows the lock overlay only when not owned, loads
 * the icon sprite from the garage trail atlas and stores the boost item id. OnClick, wired to a
 * Toggle, plays a sound and broadcasts that stored id when the toggle turns on, and recolors the
 * label either way.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX;
using ELNONEX.Utils;
using ELNONEX.Event;

public class BoostEffectItem : MonoBehaviour
{
    private const string IconPattern = "BoostTrail/icon/{0}";
    [SerializeField]
    private Text m_nameText;
    [SerializeField]
    private Image m_iconImage;
    [SerializeField]
    private GameObject m_lockMask;

    private int m_itemId = 0;

    public void SetData(BoostEffectData data, bool owned)
    {
        m_nameText.text = data.id;
        m_lockMask.SetActive(!owned);
        Services.Get<ResourceManager>().LoadSprite(data.icon_key, "GarageTrailIconAtlas", m_iconImage, "atlas_garage_trail_icon", false);
        m_itemId = data.boost_item_id;
    }

    public void OnClick(Toggle p_toggle)
    {
        if (null != p_toggle && null != m_nameText)
        {
            if (p_toggle.isOn)
            {
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
                // m_itemId stays 0 until SetData has run.
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_TrailEffectSelected, m_itemId);
                m_nameText.color = new Color(0.224f, 0.201f, 0.255f, 1);
            }
            else
            {
                m_nameText.color = new Color(1f, 1f, 1f, 1);
            }
        }
    }
}
