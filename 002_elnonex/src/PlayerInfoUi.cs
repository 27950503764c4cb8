/*
 * Runs a player settings panel with tabs, joystick-type buttons and team toggles. Enabling the
 * panel opens the joystick tab. That tab reads the local player's joystick type, highlights the
 * matching button and gives every button a back-reference, so a click can call SetJoystickType
 * here. The team toggles write the chosen team into MainGameDataManager.
 */
using UnityEngine;
using UnityEngine.UI;
using ri;
using RiExtensions;

public class PlayerInfoUi : MonoBehaviour, Snapable 
{
    [SerializeField]
    GameObject m_joystickSettingsRoot;
    [SerializeField]
    GameObject m_otherOptionsRoot;

    [SerializeField]
    SingleJoystickBtn[] m_joystickBtns;

    [SerializeField]
    SnapHelper m_snapHelper;

    [SerializeField]
    RectTransform m_viewRect;

    static int pageRecord = 0;

	void Awake()
	{

	}

	void OnEnable()
	{
        OnJoystickTabClick();
        // The snap helper is given the view rect's width as its first value each time the panel is
        // enabled.
        m_snapHelper.Setup(m_viewRect.sizeDelta.x, 664);
	}

    public void SetJoystickType(ri.Joystick.JoyStickType p_type)
    {
        for (int ii = 0; ii < m_joystickBtns.Length; ++ii)
        {
            // Each button whose type matches gets SetActive(true), which also stores that type on
            // the local player. All other buttons are switched off.
            m_joystickBtns[ii].SetActive((m_joystickBtns[ii].m_JoystickType == p_type));
        }
    }

    public void OnProfileTabClick()
    {
        m_joystickSettingsRoot.SetActive(false);
        m_otherOptionsRoot.SetActive(false);

    }

    public void OnStatusTabClick()
    {
        m_joystickSettingsRoot.SetActive(false);
        m_otherOptionsRoot.SetActive(false);
    }

    public void OnJoystickTabClick()
    {
        m_joystickSettingsRoot.SetActive(true);
        m_otherOptionsRoot.SetActive(false);

        SetJoystickType(ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(false).JoyStickType);
        for (int ii = 0; ii < m_joystickBtns.Length; ++ii)
        {
            m_joystickBtns[ii].SetParentUiRef(this);
        }
    }

    public void OnOtherOptionsTabClick()
    {
        m_joystickSettingsRoot.SetActive(false);
        m_otherOptionsRoot.SetActive(true);
    }

    public void OnOrangeToggleClick(Toggle p_toggle)
    {
        // Only a toggle being switched on writes a team; a toggle turning off changes nothing.
        if (p_toggle.isOn)
        {
            ELNONEX.Utils.Services.Get<MainGameDataManager>().m_RealPlayerTeamType = ri.MainGame.TeamType.Red;
        }
    }

    public void OnBlueToggleClick(Toggle p_toggle)
    {
        if (p_toggle.isOn)
        {
            ELNONEX.Utils.Services.Get<MainGameDataManager>().m_RealPlayerTeamType = ri.MainGame.TeamType.Blue;
        }
    }

    void OnChangeProfileComplete(string p_payload)
    {
        
    }

    public void OnBackGroundMaskClick()
    {
        ManagerComponent<PopupManager>.Instance.ClosePopup(gameObject);
    }

    public bool IsMovable()
    {
        return true;
    }

    public void OnPageSwitch(int origin, int target)
    {
    }
}
