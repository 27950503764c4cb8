/*
 * Holds the string keys of title-screen and room-UI events. Most values match their constant
 * names. The two room-name keys drop the EVENT_ prefix in their values, so any code comparing raw
 * strings must use the value and not the name.
 */
using UnityEngine;

public class TitleEvents
{
    //TITLE
    public const string EVENT_CREATE_BATTLE = "EVENT_CREATE_BATTLE";

    public const string EVENT_ADD_BATTLE = "EVENT_ADD_BATTLE";

    //TITLE
    public const string EVENT_ENTER_ROOM_NAME_OK = "ENTER_ROOM_NAME_OK";

    public const string EVENT_ENTER_ROOM_NAME_CANCEL = "ENTER_ROOM_NAME_CANCEL";

    //RoomStateUI START
    public const string EVENT_ROOM_STATUS_START = "EVENT_ROOM_STATUS_START";

    public const string EVENT_ROOM_STATUS_CANCEL = "EVENT_ROOM_STATUS_CANCEL";

    //Room Info UI
    public const string EVENT_ADD_ROOM_OK = "EVENT_ADD_ROOM_OK";

    public const string EVENT_ADD_ROOM_CANCEL = "EVENT_ADD_ROOM_CANCEL";

    public const string EVENT_ADD_ROOM_FINISH = "EVENT_ADD_ROOM_FINISH";

    public const string EVENT_ROOM_INFO_REFRESH = "EVENT_ROOM_INFO_REFRESH";

    public const string ON_BATTLE_CLICKED = "ON_BATTLE_CLICKED";
}
