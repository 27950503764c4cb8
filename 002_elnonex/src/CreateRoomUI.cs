/*
 * Drives a room-creation screen with two panels: one for typing a room name, and one showing room
 * status with start and cancel buttons. The constructor loads the prefab, finds each child by its
 * exact name and binds the buttons, so renaming a child in the prefab breaks that lookup. Outside
 * code toggles the panels and fills the texts through the public methods. Each button handler only
 * posts a game event through the EventManager service and leaves the reaction to whoever listens.
 */
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

public class CreateRoomUI : ScreenBase
{
    private Transform m_enterRoomNameUI;
    private Transform m_roomStatusUI;
    private Text m_roomName;
    private Text m_playerInfoTxt;
    private GameObject m_roomStartObj;

	public CreateRoomUI()
	{
        // Root is only usable after LoadScreen, so all the child lookups below must stay after
        // this call.
        LoadScreen("Assets/Bundles/UIPrefabs/CreateRoomUI.prefab", CanvasType.Normal, true, "ui_prefabs");
        m_enterRoomNameUI = GameObjectUtils.GetChildComponent<Transform>(Root, "enterRoomNameUI");
        m_roomStatusUI = GameObjectUtils.GetChildComponent<Transform>(Root, "RoomStatusUI");

        //EnterRoomNameUI buttons
        GameObject okBtn = GameObjectUtils.FindChild(m_enterRoomNameUI.gameObject, "OK");
        GameObject cancelBtn = GameObjectUtils.FindChild(m_enterRoomNameUI.gameObject, "Cancel");
        UIEventListener.Get(okBtn).onClick = OnEnterRoomNameOK;
        UIEventListener.Get(cancelBtn).onClick = OnEnterRoomNameCancel;
        m_roomName = GameObjectUtils.GetChildComponent<Text>(m_enterRoomNameUI.gameObject, "RoomName");

        //RoomStatusUI
        m_playerInfoTxt = GameObjectUtils.GetChildComponent<Text>(m_roomStatusUI.gameObject, "PlayerInfoTxt");
        m_roomStartObj = GameObjectUtils.FindChild(m_roomStatusUI.gameObject, "StartButton");
        // The cancel button is kept in a local because only its click binding is needed. The start
        // button is stored because SetStartButtonVisible toggles it later.
        GameObject m_roomStatusCancelObj = GameObjectUtils.FindChild(m_roomStatusUI.gameObject, "CancelButton");
        UIEventListener.Get(m_roomStartObj).onClick = OnRoomStart;
        UIEventListener.Get(m_roomStatusCancelObj).onClick = OnRoomCancel;
    }

    public void VisbleEnterRoomNameUI(bool visible)
    {
        m_enterRoomNameUI.gameObject.SetActive(visible);
    }

    public void VisibleRoomStatusUI(bool visible)
    {
        m_roomStatusUI.gameObject.SetActive(visible);
    }

    public void SetPlayerInfoTxt(string txt)
    {
        m_playerInfoTxt.text = txt;
    }

    /// <summary>
    /// Writes the same Text that OnEnterRoomNameOK reads, so a value set here is what gets sent
    /// when OK is pressed.
    /// </summary>
    public void SetRoomNameTxt(string txt)
    {
        m_roomName.text = txt;
    }

    public void SetStartButtonVisible(bool visible)
    {
        m_roomStartObj.SetActive(visible);
    }

    void OnEnterRoomNameOK()
    {
        // Only the exact empty string is rejected. A name made of spaces passes and is sent.
        if(m_roomName.text == string.Empty)
        {
            RiDebug.LogError(string.Format("room name is empty!"));
            return;
        }

        var eventMgr = Services.Get<ELNONEX.Event.EventManager>();
        // The typed name travels as the event payload, and EnterRoomName listeners read it from
        // there.
        eventMgr.SendEvent((int)EGameEvents.EnterRoomName, m_roomName.text, false);
    }

    void OnEnterRoomNameCancel()
    {
        var eventMgr = Services.Get<ELNONEX.Event.EventManager>();
        eventMgr.SendEvent((int)EGameEvents.CancelEnterRoomName, null, false);
    }

    void OnRoomStart()
    {
        var eventMgr = Services.Get<ELNONEX.Event.EventManager>();
        // The start and both cancel events carry a null payload.
        eventMgr.SendEvent((int)EGameEvents.CreateRoomStart, null, false);
    }

    void OnRoomCancel()
    {
        var eventMgr = Services.Get<ELNONEX.Event.EventManager>();
        eventMgr.SendEvent((int)EGameEvents.CreateRoomCancel, null, false);
    }
}
