/*
 * A selectable joystick-type button that shows or hides its highlight objects and, when activated,
 * saves its type on the local player. A click goes through the parent panel, so every button
 * updates together. Before SetParentUiRef is called, a click does nothing.
 */
using UnityEngine;

public class SingleJoystickBtn : MonoBehaviour 
{
    [SerializeField]
    GameObject m_activeGo;

    [SerializeField]
    GameObject m_activeTextGo;

    [SerializeField]
    ri.Joystick.JoyStickType m_joystickType;
    public ri.Joystick.JoyStickType m_JoystickType
    {
        get
        {
            return m_joystickType;
        }
    }

    PlayerInfoUi m_playerInfoUiRef;

    public void SetParentUiRef(PlayerInfoUi p_playerInfoUi)
    {
        m_playerInfoUiRef = p_playerInfoUi;
    }

    public void OnClick()
    {
        if (null != m_playerInfoUiRef)
        {
            m_playerInfoUiRef.SetJoystickType(m_joystickType);
        }
    }

    public void SetActive(bool p_active)
    {
        m_activeGo.SetActive(p_active);
        m_activeTextGo.SetActive(p_active);
        if (p_active)
        {
            ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(false).SetJoystickType(m_joystickType);
        }
    }
}
