using ELNONEX;
using ELNONEX.Event;
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;

/// <summary>
/// Forwards on-screen stick and button presses as game events, each sending true on pointer enter
/// and false on pointer exit, so a held state lasts as long as the pointer stays over the control.
/// </summary>
public class BulletJoystickCtrl : MonoBehaviour
{
    /// <summary>
    /// Listeners are wired once here; the child paths must match the prefab hierarchy or the lookup
    /// fails for that control.
    /// </summary>
    void Start()
    {
        // Each direction gets its own enter and exit pair; a receiver must treat left and right as
        // independent flags, since both can be true at once.
        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Left/JoyStick2/JoyStick_Arrow_left")).onEnter =
            delegate (GameObject go)
            {
                Services.Get<EventManager>().SendEvent((int)GameEventTypes.EventId.VirtualStick_MoveLeft,true);
            };

        // Without the matching exit event the receiver would keep the direction held after the
        // finger leaves.
        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Left/JoyStick2/JoyStick_Arrow_left")).onExit =
            delegate (GameObject go)
            {
                Services.Get<EventManager>().SendEvent((int)GameEventTypes.EventId.VirtualStick_MoveLeft, false);
            };

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Left/JoyStick2/JoyStick_Arrow_right")).onEnter =
            delegate (GameObject go)
            {
                Services.Get<EventManager>().SendEvent((int)GameEventTypes.EventId.VirtualStick_MoveRight, true);
            };

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Left/JoyStick2/JoyStick_Arrow_right")).onExit =
            delegate (GameObject go)
            {
                Services.Get<EventManager>().SendEvent((int)GameEventTypes.EventId.VirtualStick_MoveRight, false);
            };

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Left/JoyStick2/JoyStick_Arrow_up")).onEnter =
            delegate (GameObject go) { Services.Get<EventManager>().SendEvent((int)GameEventTypes.EventId.VirtualStick_MoveUp, true); };

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Left/JoyStick2/JoyStick_Arrow_up")).onExit =
            delegate (GameObject go) { Services.Get<EventManager>().SendEvent((int)GameEventTypes.EventId.VirtualStick_MoveUp, false); };

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Left/JoyStick2/JoyStick_Arrow_bottom")).onEnter = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)GameEventTypes.EventId.VirtualStick_MoveBottom, true);
        };

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Left/JoyStick2/JoyStick_Arrow_bottom")).onExit = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)GameEventTypes.EventId.VirtualStick_MoveBottom, false);
        };



        // Buttons

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/GasBtn")).onEnter = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)GameEventTypes.EventId.VirtualStick_Gas, true);
        };
        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/GasBtn")).onExit = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)GameEventTypes.EventId.VirtualStick_Gas, false);
        };

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/ReverseBtn")).onEnter = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)GameEventTypes.EventId.VirtualStick_Reverse, true);
        };
        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/ReverseBtn")).onExit = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)GameEventTypes.EventId.VirtualStick_Reverse, false);
        };

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/JumpBtn")).onEnter = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)GameEventTypes.EventId.VirtualStick_Jump, true);
        };
        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/JumpBtn")).onExit = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)GameEventTypes.EventId.VirtualStick_Jump, false);
        };

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/BoostBtn")).onEnter = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)GameEventTypes.EventId.VirtualStick_Boost, true);
        };
        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/BoostBtn")).onExit = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)GameEventTypes.EventId.VirtualStick_Boost, false);
        };

        // The child is named EbreakBtn but it drives the Brake event.
        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/EbreakBtn")).onEnter = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)GameEventTypes.EventId.VirtualStick_Brake, true);
        };
        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/EbreakBtn")).onExit = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)GameEventTypes.EventId.VirtualStick_Brake, false);
        };
    }

    void Update()
    {

    }
}
