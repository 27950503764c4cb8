/*
 * Counts down to a forfeit when the local player gives no input during play. Button and joystick
 * events record the sync time of the latest input. Each network sync tick recomputes the seconds
 * left and pushes them to the countdown screen. Update ends the match once the count reaches zero.
 * The count can only move after a sync tick, because _inactiveTimer starts at INACTIVE_TIME. When
 * the match ends, the game step is set to None, the current popup is closed, and a dialogue is
 * loaded whose right button sends GameState_Exit. A registered DedicatedClient is also
 * disconnected.
 */
using System.Collections.Generic;
using ri;
using static ELNONEX.RB.Enums;
using ri.Joystick;
using ri.MainGame;
using ELNONEX.Event;
using ELNONEX.Networking;
using ELNONEX.Networking.Client;
using ELNONEX.StateManagement;
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;

public class ForfeitCountDownTask : Task
{
    /// <summary>
    /// These values only record which inputs are held; while any of them is held, the count stays
    /// full.
    /// </summary>
    private enum Button
    { 
        Forward,
        Backward,
        Jump,
        Boost,
        Break
    }

    public const int INACTIVE_TIME = 20;

    private ForfeitCountDownUI _screen;
    
    /// <summary>
    /// Seconds left before the forfeit; Update treats 0 as the trigger.
    /// </summary>
    private int _inactiveTimer = INACTIVE_TIME;

    private GameStep _gameStep;

    private HashSet<Button> m_heldButtons = new HashSet<Button>();

    /// <summary>
    /// Latest time value received through NetworkClient_SyncTime.
    /// </summary>
    private int _currentSyncTime;

    /// <summary>
    /// Sync time of the last input; 0 means there is no baseline yet, and the first sync tick fills
    /// it in.
    /// </summary>
    private int _inactiveTime;

    public ForfeitCountDownTask()
    {
        _screen = new ForfeitCountDownUI();

        ListenForEvent(EGameEvents.VirtualJoystick_Forward,                 OnForward,              true, 0);
        ListenForEvent(EGameEvents.VirtualJoystick_Backward,                OnBackward,             true, 0);
        ListenForEvent(EGameEvents.VirtualJoystick_Jump,                    OnJump,                 true, 0);
        ListenForEvent(EGameEvents.VirtualJoystick_Boost,                   OnBoost,                true, 0);
        ListenForEvent(EGameEvents.VirtualJoystick_Break,                   OnBreak,                true, 0);
        ListenForEvent(EGameEvents.VirtualJoystick_Move,                    OnJoystickMove,         true, 0);
        ListenForEvent(EGameEvents.MainGame_GameStepChanged,                OnGameStepChanged,      true, 0);
        ListenForEvent(EGameEvents.NetworkClient_SyncTime,                  OnNetworkSyncTime,      true, 0);
    }
    
    public override void Pause()
    {
        Show(false);
    }

    public override void Resume()
    {
        Show(true);
    }

    public override void Show(bool show)
    {
        _screen.Root.SetActive(show);
    }

    public override void Update(float deltaTime)
    {
        // This fires only while the step is Playing and after UpdateForfeitTimer has clamped the
        // count to 0.
        if (GameStep.Playing == _gameStep && 0 == _inactiveTimer)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_GameStepChanged, GameStep.None, false);

            PopupManager.Instance.CloseCurrentPopup();
            
            PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
            {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(ELNONEX.LocalizationManager.Localize(1045));
                p_popup.SetBodyText(ELNONEX.LocalizationManager.Localize(103));
                p_popup.SetRightButtonCallback(()=> 
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.GameState_Exit, null);
                });
            }, false);
            
            if (Services.Has<DedicatedClient>())
            {
                Services.Get<DedicatedClient>().Disconnect();
            }
        }
    }

    public override void Destroy()
    {
        DestroyScreen();

        base.Destroy();
    }

    private void DestroyScreen()
    {
        _screen.Destroy();

        _screen = null;
    }

    private void UpdateForfeitTimer()
    {
        // While the loading screen is up, neither the count nor the display changes.
        if (null != PopupManager.Instance.m_loadingScreen && PopupManager.Instance.m_loadingScreen.activeSelf)
        {
            return;
        }

        if (GameStep.Playing == _gameStep && 0 == m_heldButtons.Count)
        {
            // Remaining = INACTIVE_TIME minus the time since the last input; the synced time counts
            // down, e.g. last input at 100, sync 88 gives 20 - 12 = 8, clamped at 0.
            _inactiveTimer = INACTIVE_TIME - (_inactiveTime - _currentSyncTime);
            if (_inactiveTimer <= 0)
            {
                _inactiveTimer = 0;
            }
        }
        else
        {
            // Outside Playing, or while any input is held, the count is reset to full, e.g.
            // holding Boost keeps it at 20.
            _inactiveTimer = INACTIVE_TIME;
        }

        _screen.SetCountDown(_inactiveTimer);
    }

    #region EventHandlers
    private ELNONEX.Event.EventResult OnForward(object data)
    {
        // In AutoDrive mode Forward is not counted as input; OnJoystickMove covers that mode
        // instead.
        if (Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().JoyStickType == JoyStickType.AutoDrive)
        {
            return null;
        }

        UpdateButtonStatus(Button.Forward, (bool)data);

        return null;
    }
    
    private ELNONEX.Event.EventResult OnBackward(object data)
    {
        UpdateButtonStatus(Button.Backward, (bool)data);

        return null;
    }

    private ELNONEX.Event.EventResult OnBoost(object data)
    {
        UpdateButtonStatus(Button.Boost, (bool)data);

        return null;
    }

    private ELNONEX.Event.EventResult OnBreak(object data)
    {
        UpdateButtonStatus(Button.Break, (bool)data);

        return null;
    }

    private ELNONEX.Event.EventResult OnJoystickMove(object eventData)
    {
        // Only AutoDrive players reset the timer by moving the stick, and a zero DeltaMove does
        // not count.
        if (Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().JoyStickType != JoyStickType.AutoDrive)
        {
            return null;
        }

        GameEvents.EventJoyStickMoveData stickMove = (GameEvents.EventJoyStickMoveData)eventData;
        if (stickMove.DeltaMove != Vector2.zero)
        {
            ResetTimer();
        }

        return null;
    }

    private ELNONEX.Event.EventResult OnJump(object data)
    {
        UpdateButtonStatus(Button.Jump, (bool)data);

        return null;
    }

    private ELNONEX.Event.EventResult OnGameStepChanged(object data)
    {
        _gameStep = (GameStep)data;

        // Entering CountDownToStart moves the baseline to now, so time before play starts is not
        // counted as idle.
        if (GameStep.CountDownToStart == _gameStep)
        {
            ResetTimer();
        }

        return null;
    }

    private ELNONEX.Event.EventResult OnNetworkSyncTime(object data)
    {
        _currentSyncTime = (int)data;

        // The baseline is set on the first tick only; later ticks leave it alone until the next
        // input.
        if (0 == _inactiveTime)
        {
            _inactiveTime = _currentSyncTime;
        }

        UpdateForfeitTimer();

        return null;
    }
    #endregion EventHandlers

    #region Utils
    private void UpdateButtonStatus(Button button, bool pressed)
    {
        if (pressed)
        {
            // A HashSet means repeated press events for one held input count once, and a single
            // release clears it.
            m_heldButtons.Add(button);
        }
        else
        {
            m_heldButtons.Remove(button);
        }

        // Both press and release reset the baseline, so the idle period starts from the moment of
        // release.
        ResetTimer();
    }

    private void ResetTimer()
    {
        // Marks the current sync time as the last input, then refreshes the count and the display
        // at once.
        _inactiveTime = _currentSyncTime;

        UpdateForfeitTimer();
    }
    #endregion Utils
}
