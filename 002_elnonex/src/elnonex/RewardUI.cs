/*
 * Presents a reward popup with a title, a subtitle, a currency image, its localised name and a
 * signed amount. Awake looks up the child objects by fixed paths. Each setter fills one of them,
 * or logs a warning when that lookup found nothing. StartAnim activates the object and plays its
 * fly-in animation. Pressing OK only broadcasts Reward_OnOkClicked; closing is left to whoever
 * handles that event.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using ELNONEX.Utils;
using ELNONEX.Event;

namespace ELNONEX
{
    public class RewardUI : MonoBehaviour
    {
        /// <summary>
        /// Indexed by the integer value of the currency enum, so the array must be ordered to match
        /// that enum.
        /// </summary>
        [SerializeField]
        Sprite[] m_sprites;

        GameObject m_imageItemGameObj;
        RectTransform m_contentsRectTrans;
        Image m_image;
        TextMeshProUGUI m_textName;
        TextMeshProUGUI m_textAmount;
        TextMeshProUGUI m_textTitle;
        TextMeshProUGUI m_textSubTitle;

        void Awake()
        {
            // Paths are relative to this object; the setters below check each lookup result for
            // null before using it.
            m_imageItemGameObj = GameObjectUtils.FindChildByPath(gameObject, "ImageItem");
            m_contentsRectTrans = GameObjectUtils.GetChildComponentByPath<RectTransform>(gameObject, "Contents");
            m_image = GameObjectUtils.GetChildComponentByPath<Image>(gameObject, "ImageItem");
            m_textName = GameObjectUtils.GetChildComponentByPath<TextMeshProUGUI>(gameObject, "Texts/Name");
            m_textAmount = GameObjectUtils.GetChildComponentByPath<TextMeshProUGUI>(gameObject, "Texts/Amount");
            m_textTitle = GameObjectUtils.GetChildComponentByPath<TextMeshProUGUI>(gameObject, "TextTitle");
            m_textSubTitle = GameObjectUtils.GetChildComponentByPath<TextMeshProUGUI>(gameObject, "TextSubTitle");

            UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "ButtonOk")).onClick = OnOkClicked;

        }

        public void StartAnim()
        {
            gameObject.SetActive(true);
            GetComponent<Animation>().Play("ContentsFlyIn");
        }

        void OnOkClicked()
        {
            // RewardUICtrl listens for this event, hides the popup and then runs its close
            // callback.
            Services.Get<EventManager>().SendEvent(EGameEvents.Reward_OnOkClicked, null);
        }

		public void SetTitle(string text)
        {
            if (m_textTitle != null)
            {
                m_textTitle.text = text;
            }
            else
            {
                RiDebug.LogWarning("textTitle is null!");
            }
        }

		public void SetSubTitle(string text)
        {
            if (m_textSubTitle != null)
            {
                m_textSubTitle.text = text;
            }
            else
            {
                RiDebug.LogWarning("textSubTitle is null!");
            }
        }

        public void SetImage(ELNONEX.RB.Consts.Currency currencyType)
        {
            if (m_image != null)
            {
                // A currency value outside the array's range throws.
                m_image.sprite = m_sprites[(int)currencyType];
            }
            else
            {
                RiDebug.LogWarning("image is null!");
            }
        }

        public void SetName(ELNONEX.RB.Consts.Currency currencyType)
        {
            if (m_textName != null)
            {
                string name = string.Empty;

                // Only Hard and Soft have names; any other currency sets the text to an empty
                // string.
                switch (currencyType)
                {
                    case ELNONEX.RB.Consts.Currency.Hard:
                        name = LocalizationManager.Localize((int)EnUiString.GENERIC_HC);
                        break;

                    case ELNONEX.RB.Consts.Currency.Soft:
                        name = LocalizationManager.Localize((int)EnUiString.GENERIC_SC);
                        break;
                }

                m_textName.text = name;
            }
            else
            {
                RiDebug.LogWarning("textName is null!");
            }
        }

        public void SetAmount(int amount)
        {
            if (m_textAmount != null)
            {
                // Positive amounts get a plus sign and everything else a minus, so 50 shows as
                // +50, -20 as -20 and 0 as -0.
                m_textAmount.text = string.Format("{0}{1}", amount > 0 ? "+" : "-", Mathf.Abs(amount));
            }
            else
            {
                RiDebug.LogWarning("textAmount is null!");
            }
        }
    }
}
