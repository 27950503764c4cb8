/*
 * Turns presses on the on-screen joystick arrows and action buttons into paired game events: true
 * when the pointer enters a control and false when it leaves. Start runs once, finds each control
 * by a fixed child path under this object and attaches an enter handler and an exit handler
 * through UIEventListener. Each handler sends one event id with its bool through the EventManager
 * service, so every control reports a held-or-released state as two events. The handlers are
 * assigned with "=", so they replace any enter or exit delegate already set on those listeners.
 */
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;

/// <summary>
/// Holds no state of its own; all behaviour lives in the delegates wired in Start.
/// </summary>
public class BulletJoystickCtrl : MonoBehaviour
{
    /// <summary>
    /// Each child path is looked up twice, once for the enter handler and once for the exit
    /// handler. Both calls go through UIEventListener.Get on the same object, and each sets a
    /// different callback.
    /// </summary>
    void Start()
    {
        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Left/JoyStick2/JoyStick_Arrow_left")).onEnterGameObject =
            delegate (GameObject go)
            {
                // The EventManager is fetched when the handler fires, not when it is wired, so the
                // service only has to exist by the first touch.
                Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualStick_MoveLeft,true);
            };

        // Sending false on exit marks the direction as released as soon as the pointer leaves the
        // arrow. Without it, the last pressed direction would stay reported as held.
        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Left/JoyStick2/JoyStick_Arrow_left")).onExitGameObject =
            delegate (GameObject go)
            {
                Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualStick_MoveLeft, false);
            };

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Left/JoyStick2/JoyStick_Arrow_right")).onEnterGameObject =
            delegate (GameObject go)
            {
                Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualStick_MoveRight, true);
            };

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Left/JoyStick2/JoyStick_Arrow_right")).onExitGameObject =
            delegate (GameObject go)
            {
                Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualStick_MoveRight, false);
            };

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Left/JoyStick2/JoyStick_Arrow_up")).onEnterGameObject =
            delegate (GameObject go) { Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualStick_MoveUp, true); };

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Left/JoyStick2/JoyStick_Arrow_up")).onExitGameObject =
            delegate (GameObject go) { Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualStick_MoveUp, false); };

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Left/JoyStick2/JoyStick_Arrow_bottom")).onEnterGameObject = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualStick_MoveBottom, true);
        };

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Left/JoyStick2/JoyStick_Arrow_bottom")).onExitGameObject = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualStick_MoveBottom, false);
        };



        // Buttons

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/GasBtn")).onEnterGameObject = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualStick_Gas, true);
        };
        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/GasBtn")).onExitGameObject = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualStick_Gas, false);
        };

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/ReverseBtn")).onEnterGameObject = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualStick_Reverse, true);
        };
        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/ReverseBtn")).onExitGameObject = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualStick_Reverse, false);
        };

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/JumpBtn")).onEnterGameObject = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualStick_Jump, true);
        };
        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/JumpBtn")).onExitGameObject = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualStick_Jump, false);
        };

        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/BoostBtn")).onEnterGameObject = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualStick_Boost, true);
        };
        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/BoostBtn")).onExitGameObject = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualStick_Boost, false);
        };

        // The child named EbreakBtn drives the VirtualStick_Brake event.
        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/EbreakBtn")).onEnterGameObject = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualStick_Brake, true);
        };
        UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "Btns/EbreakBtn")).onExitGameObject = delegate (GameObject go)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualStick_Brake, false);
        };
    }

    void Update()
    {

    }
}
