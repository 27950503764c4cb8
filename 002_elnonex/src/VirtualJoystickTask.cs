/*
 * Turns raw touches into driving input for the local player's car, and keeps the on-screen
 * joystick and boost bar in step with game and tutorial events. Each frame, Update picks one of
 * two paths from the local player's JoyStickType. AutoDrive runs CheckCrashOfCarControlType, which
 * reads screen halves, taps and the jump and boost buttons. Every other type runs CheckTouchEvent,
 * which tracks one thumb finger and turns its offset into a scaled vector through
 * FireJoyStickMoveEvent. Both paths report through the MainGame_PlayerControlStateChange event.
 * Event handlers change visibility, blocking flags and button states, and most of them go through
 * JoyStickStateReset to release every control.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.StateManagement;
using ri.Joystick;
using ri.MainGame;
using ELNONEX;
using UnityEngine.EventSystems;

public class VirtualJoystickTask : Task
{
    /// <summary>
    /// Per-finger bookkeeping for the AutoDrive path, keyed by fingerId in m_recordTouchInputs from
    /// the Began phase until Ended or Canceled.
    /// </summary>
    class TouchInputData
    {
        /// <summary>
        /// Set once a finger that started on the jump button has been dragged far enough to send a
        /// direction, so each such finger sends that snapped direction only once.
        /// </summary>
        public bool isBicycle = false;
        public Vector2 startPos = Vector2.zero;
        /// <summary>
        /// Name of the jump or boost button this finger landed on; it stays empty for open-screen
        /// touches and for other UI, and the Ended branch uses it to decide what to release.
        /// </summary>
        public string touchObjName = string.Empty;
    }
    /// <summary>
    /// FingerId of the finger driving the thumb stick, or -1 while no finger is assigned.
    /// </summary>
    int m_joyStickThumbTouchId = -1;
    /// <summary>
    /// Reference point that thumb deflection is measured from; the two code paths that assign a
    /// finger set it differently.
    /// </summary>
    Vector2 m_joyStickThumbStartPos = Vector2.zero;
    /// <summary>
    /// Pixel radius taken from the UI; each axis is clamped to plus or minus this value and then
    /// divided by it, so it must not be zero.
    /// </summary>
    float m_joyStickRange;
    Touch m_joyStickTouch = new Touch();
    VirtualJoyStickUI_WhiteCat m_joyStickUI_WhiteCat;
    BoostBarScreen m_boostBarScreen;
    bool m_isFindTouch;
    /// <summary>
    /// Screen position of the drawn dpad, recomputed in Resume; it keeps (-1,-1) until Resume first
    /// runs.
    /// </summary>
    Vector2 m_joyStickInitScreenPos = new Vector2(-1, -1);
    Camera uiCamera;
    bool m_blockJoystick;
    /// <summary>
    /// Tracked touches for the AutoDrive path; entries are removed on Ended or Canceled and cleared
    /// whenever auto gas is blocked or the controls are reset in AutoDrive.
    /// </summary>
    Dictionary<int, TouchInputData> m_recordTouchInputs = new Dictionary<int, TouchInputData>();
    const bool FORCE_0_1 = true;
    /// <summary>
    /// Number of AutoDrive touches that landed on open screen and are still down, floored at 0.
    /// </summary>
    int m_touchScreenCount = 0;
    /// <summary>
    /// Time of the first open-screen touch, which a second touch is timed against.
    /// </summary>
    float m_lastTouchScreenTime = 0;
    /// <summary>
    /// True when the second open-screen touch came within 0.5 s of the first; steering is then
    /// zeroed while two or more touches are down.
    /// </summary>
    bool m_isOnlyBackWard = false;
    /// <summary>
    /// Position of the first open-screen touch; with two or more touches down, its screen half sets
    /// the steering side.
    /// </summary>
    Vector2 m_firstTouchPos = Vector2.zero;
    bool m_blockAutoGas = false;
    bool m_blockAutoGasSteer = false;
    /// <summary>
    /// Latch that lets the FTUE visual setup in VisibleUIByType run only once.
    /// </summary>
    bool m_ftueReset = false;

    public VirtualJoystickTask()
    {
        // Team selection: single-player matches other than free play with AI use the default team,
        // and any other match looks up the local player in BattleInfo. If no player matches, the
        // team stays Blue.
        MainGameDataManager mainGameDataManager = Services.Get<MainGameDataManager>();
        TeamType teamType = TeamType.Blue;
        if (Services.Get<NetworkDataManager>().IsSinglePlayer() && 
            Services.Get<NetworkDataManager>().GameMode != GameMode.Practice_FreePlayWithAI)
        {
            teamType = MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE;
        }
        else
        {
            for (int i = 0; i < Services.Get<NetworkDataManager>().BattleInfo.players.Length; i++)
            {
                if (Services.Get<NetworkDataManager>().BattleInfo.players[i].id == Services.Get<NetworkDataManager>().PlayerId)
                {
                    teamType = Services.Get<NetworkDataManager>().BattleInfo.players[i].teamType;
                    break;
                }
            }
        }

        // The UI is built for the chosen team, and its JoystickRange is captured once here, so a
        // later change in the UI's range is not picked up.
        m_joyStickUI_WhiteCat = new VirtualJoyStickUI_WhiteCat(teamType);
        m_joyStickRange = m_joyStickUI_WhiteCat.JoystickRange;
        m_boostBarScreen = new BoostBarScreen();

        // Applies the saved handedness, then runs a full reset. That reset also makes the first
        // VisibleUIByType call, which in the FTUE visual type is the only one that takes effect.
        ReverseController(ServiceLocator<GameSettingsService>.Instance.Data.PlayLeftHanded);
        OnSwitchJoyStick(null);

        ListenForEvent(EGameEvents.APP_RESUMED, OnJoyStickReset, true);
        ListenForEvent(EGameEvents.VirtualJoystick_ThumbEnter, OnJoyStickThumbEnter);
        ListenForEvent(EGameEvents.VirtualJoystick_thumbExit, OnJoyStickThumbExit);
        ListenForEvent(EGameEvents.VirtualJoystick_Reset, OnJoyStickReset, true);
        ListenForEvent(EGameEvents.MainGame_JoystickSwitchClick, OnSwitchJoyStick, true);
        ListenForEvent(EGameEvents.MainGame_BoostValueUpdate, OnBoostValueChange, true);
        ListenForEvent(EGameEvents.Replay_Start, OnReplayStart, true);
        ListenForEvent(EGameEvents.Replay_End, OnReplayEnd, true);
        ListenForEvent(EGameEvents.NetworkClient_OnGameOver, OnGameOver);
        // The enable and disable events reuse the replay handlers, so they show or hide the
        // controls and also release every input.
        ListenForEvent(EGameEvents.VirtualJoystick_Enable, OnReplayEnd, true);
        ListenForEvent(EGameEvents.VirtualJoystick_Disable, OnReplayStart, true);
        ListenForEvent(EGameEvents.VirtualJoystick_ShineBoostBtn, OnBoostFlash, true);
        ListenForEvent(EGameEvents.VirtualJoystick_ShineReverseBtn, OnReverseFlash, true);

        // ftue events
        ListenForEvent(EGameEvents.FTUE_SET_DPAD, OnFTUESetDpad, true);
        ListenForEvent(EGameEvents.FTUE_SET_GAS, OnFTUESetGas, true);
        ListenForEvent(EGameEvents.FTUE_SET_BOOST, OnFTUESetBoost, true);
        ListenForEvent(EGameEvents.FTUE_SET_JUMP, OnFTUESetJump, true);
        ListenForEvent(EGameEvents.FTUE_SET_BRAKE, OnFTUESetBrake, true);
        ListenForEvent(EGameEvents.FTUE_BLOCK_JOYSTICK, OnBlockJoystick, true);
        ListenForEvent(EGameEvents.FTUE_SET_CONTROL_VISIBLE, OnFtueSetControlVisible, true);
        ListenForEvent(EGameEvents.FTUE_BLOCK_AUTO_GAS, OnFtueBlockAutoGas, true);
        ListenForEvent(EGameEvents.FTUE_BLOCK_AUTO_GAS_STEER, OnFtueBlockAutoGasSteer, true);
        ListenForEvent(EGameEvents.FTUE_RESET_CONTROLLER, OnFtueResetController, true);

        // The UI camera is looked up by object name; if no such object exists, uiCamera stays
        // null, and Resume projects the dpad position through it.
        GameObject cameraObj = GameObject.Find("CameraCanvas");
        if (cameraObj != null)
        {
            uiCamera = cameraObj.GetComponent<Camera>();
        }
    }

    public override void Pause()
    {
        Show(false);
    }
    
    public override void Resume()
    {
        // Captures where the dpad sits on screen before showing the controls, because
        // CheckTouchEvent measures thumb deflection from this point.
        m_joyStickInitScreenPos = uiCamera.WorldToScreenPoint(m_joyStickUI_WhiteCat.DpadObj.position);
        Show(true);
    }

    public override void Show(bool show)
    { 
        m_joyStickUI_WhiteCat.Root.SetActive(show);
        m_boostBarScreen.Root.SetActive(show);
    }

    public override void Update(float deltaTime)
    {
        // AutoDrive replaces the thumb stick with tap-and-hold control; the boost bar updates on
        // both paths.
        JoyStickType joyStickType = Services.Get<PlayerManager>().GetLocalPlayer(false).JoyStickType;
        if (joyStickType != JoyStickType.AutoDrive)
        {
            CheckTouchEvent();
            m_joyStickUI_WhiteCat.Update(deltaTime);
        }
        else
        {
            CheckCrashOfCarControlType();
        }

        m_boostBarScreen.Update(deltaTime);
    }

    /// <summary>
    /// Returns every UI raycast hit under the given screen point; an empty list means the point is
    /// over no UI element.
    /// </summary>
    List<RaycastResult> IsPointerOverUIObject(Vector2 pos)
    {
        PointerEventData eventdata = new PointerEventData(EventSystem.current);
        eventdata.position = pos;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventdata, results);
        return results;
    }
    
    /// <summary>
    /// Builds one move vector per frame from all current touches for the AutoDrive control type.
    /// The vector starts at zero, and each touch may overwrite it, so the last touch handled in the
    /// loop decides unless the two-finger rule below replaces it.
    /// </summary>
    void CheckCrashOfCarControlType()
    {
        GameEvents.EventJoyStickMoveData moveData = new GameEvents.EventJoyStickMoveData();
        moveData.DeltaMove = Vector2.zero;
        
        
        // While a tutorial blocks auto gas, the frame only clears all touch state, sends a zero
        // move, turns off both auto gas and forced gas, and releases jump and boost.
        if (m_blockAutoGas)
        {
            m_touchScreenCount = 0;
            m_recordTouchInputs.Clear();
            Services.Get<EventManager>().SendEvent((int)EGameEvents.MainGame_PlayerControlStateChange, moveData);
            Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualJoystick_CrashOfCarAutoGas, false);
            Services.Get<EventManager>().SendEvent((int)EGameEvents.FTUE_FORCE_GAS, false);
            m_joyStickUI_WhiteCat.OnJumpBtnUp();
            m_joyStickUI_WhiteCat.OnBoostBtnUp();
        }
        else if (Input.touchCount == 0)
        {
            // With no fingers down, the car gets zero steering while auto gas stays on; recorded
            // touches are not cleared on this path.
            Services.Get<EventManager>().SendEvent((int)EGameEvents.MainGame_PlayerControlStateChange, moveData);
            Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualJoystick_CrashOfCarAutoGas, true);
            return;
        }
        else
        {
            for (int i = 0; i < Input.touches.Length; i++)
            {
                Touch touch = Input.touches[i];
                List<RaycastResult> raycastResults = IsPointerOverUIObject(touch.position);

                //  去除边界条件
                if (touch.phase == TouchPhase.Began ||
                    touch.phase == TouchPhase.Moved ||
                    touch.phase == TouchPhase.Stationary)
                {
                    if (touch.phase == TouchPhase.Began)
                    {
                        TouchInputData data = new TouchInputData();
                        data.startPos = touch.position;

                        // A new touch over UI only presses a button whose object name contains
                        // JumpBtn or BoostBtn; if several hits match, the last one sets
                        // touchObjName. A touch over no UI counts as a screen touch and steers by
                        // screen half.
                        if (raycastResults.Count > 0)
                        {
                            if (m_blockAutoGas == false)
                            {
                                for (int j = 0; j < raycastResults.Count; j++)
                                {
                                    if (raycastResults[j].gameObject != null)
                                    {
                                        string name = raycastResults[j].gameObject.name;
                                        if (name.Contains("JumpBtn"))
                                        {
                                            m_joyStickUI_WhiteCat.OnJumpBtnDown();
                                            data.touchObjName = name;
                                        }
                                        else if (name.Contains("BoostBtn"))
                                        {
                                            m_joyStickUI_WhiteCat.OnBoostBtnDown();
                                            data.touchObjName = name;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            moveData.DeltaMove = CrashOfCarsJoytickMove(touch);
                            ++m_touchScreenCount;
                            // The first screen touch stores its position and time. A later touch
                            // landing 0.5 s or less after that first touch sets m_isOnlyBackWard;
                            // a touch landing after that clears it.
                            if (m_touchScreenCount == 1)
                            {
                                m_firstTouchPos = touch.position;
                                m_lastTouchScreenTime = Time.time;
                            }
                            else if (m_touchScreenCount >= 2)
                            {
                                float duration = Time.time - m_lastTouchScreenTime;
                                if (duration <= 0.5f)
                                    m_isOnlyBackWard = true;
                                else
                                    m_isOnlyBackWard = false;
                            }
                        }
                        // Every new finger is recorded, even one on UI that is neither button,
                        // whose name then stays empty.
                        m_recordTouchInputs[touch.fingerId] = data;
                    }
                    else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                    {
                        // 摇杆按键按下
                        if (m_recordTouchInputs.ContainsKey(touch.fingerId))
                        {
                            TouchInputData data = m_recordTouchInputs[touch.fingerId];
                            if (data.touchObjName.Contains("JumpBtn"))
                            {
                                // 自行车行为
                                if (m_recordTouchInputs[touch.fingerId].isBicycle == false)
                                {
                                    // Dragging a finger that started on the jump button by 30
                                    // pixels or more sends one direction snapped to the nearest of
                                    // four. For example, a drag of (40, 10) gives Angle 76°, which
                                    // falls in 45–135 and becomes (1, 0).
                                    float distance = Vector2.Distance(touch.position, data.startPos);
                                    if (distance >= 30)
                                    {
                                        m_joyStickUI_WhiteCat.OnJumpBtnDown();
                                        Vector2 direction = touch.position - data.startPos;
                                        float rotation = Angle(direction);
                                        if (rotation >= 0 && rotation <= 45 || rotation >= 315 && rotation <= 360)
                                        {
                                            direction.x = 0;
                                            direction.y = 1;
                                        }
                                        else if (rotation > 45 && rotation <= 135)
                                        {
                                            direction.x = 1;
                                            direction.y = 0;
                                        }
                                        else if (rotation > 135 && rotation <= 225)
                                        {
                                            direction.x = 0;
                                            direction.y = -1;
                                        }
                                        else
                                        {
                                            direction.x = -1;
                                            direction.y = 0;
                                        }
                                        moveData.DeltaMove = direction;
                                        m_recordTouchInputs[touch.fingerId].isBicycle = true;
                                    }
                                }
                            }
                            else if (data.touchObjName == string.Empty)
                            {
                                // A held finger that began on open screen keeps steering by the
                                // screen half it is currently in.
                                moveData.DeltaMove = CrashOfCarsJoytickMove(touch);
                            }
                        }
                        // Any finger now over no UI steers by screen half, and this replaces a
                        // direction set above in the same pass.
                        if (raycastResults.Count == 0)
                        {
                            moveData.DeltaMove = CrashOfCarsJoytickMove(touch);
                        }
                    }
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    if (m_recordTouchInputs.ContainsKey(touch.fingerId))
                    {
                        // Button fingers release their button; every other finger lowers the
                        // screen-touch count. Touches that began on other UI were never counted,
                        // so the count is floored at 0.
                        if (m_recordTouchInputs[touch.fingerId].touchObjName.Contains("JumpBtn"))
                        {
                            m_joyStickUI_WhiteCat.OnJumpBtnUp();
                        }
                        else if (m_recordTouchInputs[touch.fingerId].touchObjName.Contains("BoostBtn"))
                        {
                            m_joyStickUI_WhiteCat.OnBoostBtnUp();
                        }
                        else
                        {
                            --m_touchScreenCount;
                            if (m_touchScreenCount < 0)
                                m_touchScreenCount = 0;
                        }
                        m_recordTouchInputs.Remove(touch.fingerId);
                    }
                }
            }
            // With two or more screen touches down: a quick second tap zeroes steering, and
            // otherwise steering follows the side of the first touch. For example, on a 1920-wide
            // screen a first touch at x = 700 gives -1. Forced gas is then sent instead of auto
            // gas.
            if (m_touchScreenCount >= 2)
            {
                if (m_isOnlyBackWard == true)
                {
                    moveData.DeltaMove = Vector2.zero;
                }
                else if (m_firstTouchPos.x < Screen.width * 0.5f)
                {
                    moveData.DeltaMove.x = -1;
                }
                else
                {
                    moveData.DeltaMove.x = 1;
                }
                
                Services.Get<EventManager>().SendEvent((int)EGameEvents.FTUE_FORCE_GAS, true);
            }
            else
            {
                Services.Get<EventManager>().SendEvent((int)EGameEvents.VirtualJoystick_CrashOfCarAutoGas, true);
            }

            // The tutorial steer block is applied last, so it overrides every steering rule above
            // while gas events still go out.
            if (m_blockAutoGasSteer)
            {
                moveData.DeltaMove = Vector2.zero;
            }

            Services.Get<EventManager>().SendEvent((int)EGameEvents.MainGame_PlayerControlStateChange, moveData);
        }
    }

    /// <summary>
    /// Maps a touch to full left (-1) or full right (+1) steering by which half of the screen it is
    /// on; y is always 0.
    /// </summary>
    Vector2 CrashOfCarsJoytickMove(Touch currentTouch)
    { 
        Vector2 delta = Vector2.zero;
        if (currentTouch.position.x < Screen.width * 0.5f)
        {
            delta.x = -1;
        }
        else
        {
            delta.x = 1;
        }
        return delta;
    }

    /// <summary>
    /// Angle in degrees clockwise from straight up, in the range 0–360. Atan2 is called with (x,
    /// y), so up is 0 and right is 90. For (-1, 0), Atan2 gives -90, and 360 - 90 = 270.
    /// </summary>
    float Angle(Vector2 p_vector2)
    {
        if (p_vector2.x < 0)
        {
            return 360 - (Mathf.Atan2(p_vector2.x, p_vector2.y) * Mathf.Rad2Deg * -1);
        }
        else
        {
            return Mathf.Atan2(p_vector2.x, p_vector2.y) * Mathf.Rad2Deg;
        }
    }

    // 摇杆操作相关
    void CheckTouchEvent()
    {
        // With no stick finger assigned, the first Began touch in the lower half on the stick's
        // side is taken: the left half normally, or the right half when left-handed. Screen.width
        // / 2 is integer division.
        if (Input.touchCount == 0)
            return;

        // 如果没有记录Thumb碰撞到的那根手指
        if (m_joyStickThumbTouchId == -1)
        {
            //  匹配合适的手掌
            for (int i = 0; i < Input.touches.Length; i++)
            {
                if (Input.touches[i].phase == TouchPhase.Began)
                {
                    var PlayerType = Services.Get<PlayerManager>().GetLocalPlayer(false).JoyStickType;
                    m_joyStickThumbStartPos = Input.touches[i].position;
                    if (ServiceLocator<GameSettingsService>.Instance.Data.PlayLeftHanded)
                    {
                        if (m_joyStickThumbStartPos.x < (Screen.width / 2) || m_joyStickThumbStartPos.y > (Screen.height / 2))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (m_joyStickThumbStartPos.x > (Screen.width / 2) || m_joyStickThumbStartPos.y > (Screen.height / 2))
                        {
                            continue;
                        }
                    }
                    m_joyStickThumbTouchId = Input.touches[i].fingerId;
                    // The start point is then moved to the dpad's captured screen position, so
                    // deflection is measured from the drawn pad and not from where the finger
                    // landed.
                    m_joyStickThumbStartPos = m_joyStickInitScreenPos;
                    break;
                }
            }
        }

        m_isFindTouch = false;
        // 寻求匹配的手指
        for (int i = 0; i < Input.touches.Length; i++)
        {
            if (Input.touches[i].fingerId == m_joyStickThumbTouchId)
            {
                m_joyStickTouch = Input.touches[i];
                m_isFindTouch = true;
                break;
            }
        }

        //防止滑得太快,Touch事件不会触发,找不到,直接无视
        if (!m_isFindTouch)
            return;

        float touchedPosX = m_joyStickTouch.position.x;
        float touchedPosY = m_joyStickTouch.position.y;

        if (m_joyStickTouch.phase == TouchPhase.Moved || m_joyStickTouch.phase == TouchPhase.Stationary)
        {
            // Each axis is clamped separately, so after FireJoyStickMoveEvent divides by the
            // range, a diagonal can reach about 1.41. For example, with range 100 an offset of
            // (150, 150) becomes (1, 1).
            float deltaX = Mathf.Clamp(touchedPosX - m_joyStickThumbStartPos.x, -m_joyStickRange, m_joyStickRange);
            float deltaY = Mathf.Clamp(touchedPosY - m_joyStickThumbStartPos.y, -m_joyStickRange, m_joyStickRange);
            
            FireJoyStickMoveEvent(deltaX, deltaY);
        }
        else if (m_joyStickTouch.phase == TouchPhase.Ended || m_joyStickTouch.phase == TouchPhase.Canceled)
        {
            m_joyStickThumbTouchId = -1;
            FireJoyStickMoveEvent(0.0f, 0.0f);
            m_isFindTouch = false;
        }
    }

    public override void Destroy()
    {
        base.Destroy();
        m_joyStickUI_WhiteCat.Destroy();
        m_boostBarScreen.Destroy();
    }
    
    /// <summary>
    /// Snaps a vector to its dominant axis as a unit step, with ties going to x. For example, (0.3,
    /// -0.7) gives (0, -1), and (0, 0) is returned unchanged.
    /// </summary>
    private void AdjustAxis(float x, float y, out float newX, out float newY)
    {
        newX = x;
        newY = y;

        if (x != 0 || y != 0)
        {
            if (Mathf.Abs(x) >= Mathf.Abs(y))
            {
                newX = x >= 0 ? 1: -1;
                newY = 0;
            }
            else
            {
                newX = 0;
                newY = y >= 0 ? 1: -1;
            }
        }
    }

    private void ReverseController(bool leftHanded)
    {
        // Guards against the UI not existing yet; the constructor calls this only after creating
        // it.
        if (m_joyStickUI_WhiteCat == null)
            return;
        
        m_joyStickUI_WhiteCat.ReverseController(leftHanded);
    }
    
    /// <summary>
    /// Assigns the first finger in its Began phase to the stick. Unlike CheckTouchEvent, it keeps
    /// that finger's own position as the reference point.
    /// </summary>
    EventResult OnJoyStickThumbEnter(object data)
    {
        for (int i = 0; i < Input.touches.Length; i++)
        {
            if (Input.touches[i].phase == TouchPhase.Began)
            {
                m_joyStickThumbTouchId = Input.touches[i].fingerId;
                m_joyStickThumbStartPos = Input.touches[i].position;
                break;
            }
        }
        return null;
    }

    EventResult OnJoyStickThumbExit(object data)
    {
        m_joyStickThumbTouchId = -1;
        FireJoyStickMoveEvent(0.0f, 0.0f);
        return null;
    }

    EventResult OnSwitchJoyStick(object data)
    {
        OnJoyStickReset(null);
        return null;
    }
    
    JoyStickVisualType GetJoystickVisualType()
    {
        return Services.Get<MainGameDataManager>().JoyStickVisualTypeValue;
    }
    
    /// <summary>
    /// In the FTUE visual type this runs once, because the m_ftueReset latch is only ever set to
    /// true. Every other type reapplies its visibility on each reset, starting from
    /// VisibleUIByType's per-control-type defaults and then hiding buttons by practice mode.
    /// </summary>
    private void VisibleUIByType()
    {
        if (GetJoystickVisualType() == JoyStickVisualType.FTUE && m_ftueReset)
            return;

        m_ftueReset = true;

        var joyType = Services.Get<PlayerManager>().GetLocalPlayer(false).JoyStickType;
        m_joyStickUI_WhiteCat.VisibleUIByType(joyType);
        switch (GetJoystickVisualType())
        {
            case(JoyStickVisualType.FTUE):
                m_joyStickUI_WhiteCat.ResetJoystickButton();
                break;
            case(JoyStickVisualType.ForHitBallPractice):
                m_joyStickUI_WhiteCat.SetReverseBtnVisible(false);
                m_joyStickUI_WhiteCat.SetJumpBtnVisible(false);
                m_joyStickUI_WhiteCat.SetBoostBtnVisible(false);
                m_joyStickUI_WhiteCat.SetReverseMobaBtnVisible(false);
                m_joyStickUI_WhiteCat.SetJumpMobaBtnVisible(false);
                m_joyStickUI_WhiteCat.SetBoostMobaBtnVisible(false);
                m_boostBarScreen.Visible = false;
                break;
            case(JoyStickVisualType.ForHitBallPractice_Boost):
                m_joyStickUI_WhiteCat.SetReverseBtnVisible(false);
                m_joyStickUI_WhiteCat.SetJumpBtnVisible(false);
                m_joyStickUI_WhiteCat.SetReverseMobaBtnVisible(false);
                m_joyStickUI_WhiteCat.SetJumpMobaBtnVisible(false);
                break;
            case(JoyStickVisualType.ForHitBallPractice_Break):
                m_joyStickUI_WhiteCat.SetJumpBtnVisible(false);
                m_joyStickUI_WhiteCat.SetJumpMobaBtnVisible(false);
                break;
        }
    }

    EventResult OnJoyStickReset(object data)
    {
        JoyStickStateReset();
        return null;
    }

    /// <summary>
    /// Releases every button, frees the stick finger, sends a zero move, and reapplies visibility.
    /// In AutoDrive it also clears the screen-touch count and the finger records, so a touch held
    /// across a reset is not counted twice.
    /// </summary>
    void JoyStickStateReset()
    {
        m_joyStickUI_WhiteCat.OnBoostBtnUp();
        m_joyStickUI_WhiteCat.OnGasBtnUp();
        m_joyStickUI_WhiteCat.OnEBreakBtnUp();
        m_joyStickUI_WhiteCat.OnReverseBtnUp();
        m_joyStickUI_WhiteCat.OnUpBtnUp();
        m_joyStickUI_WhiteCat.OnDownBtnUp();
        m_joyStickUI_WhiteCat.OnLeftBtnUp();
        m_joyStickUI_WhiteCat.OnRightBtnUp();
        m_joyStickUI_WhiteCat.OnJumpBtnUp();
        m_joyStickThumbTouchId = -1;
        FireJoyStickMoveEvent(0.0f, 0.0f);
        m_isFindTouch = false;

        VisibleUIByType();

        if (Services.Get<PlayerManager>().GetLocalPlayer(false).JoyStickType == JoyStickType.AutoDrive)
        {
            m_touchScreenCount = 0;
            m_recordTouchInputs.Clear();
        }
    }

    /// <summary>
    /// Turns a pixel offset into the scaled move vector and updates the stick visuals. It does
    /// nothing while the stick is blocked, and the Arrow8, DPad2, DpadMoba and Dpad2Moba types get
    /// no event from here.
    /// </summary>
    void FireJoyStickMoveEvent(float deltaX, float deltaY)
    {
        if (m_blockJoystick)
            return;

        JoyStickType joyStickType = Services.Get<PlayerManager>().GetLocalPlayer(false).JoyStickType;

        if (joyStickType == JoyStickType.Arrow8 || joyStickType == JoyStickType.DPad2 ||
            joyStickType == JoyStickType.DpadMoba || joyStickType == JoyStickType.Dpad2Moba)
            return;

        // The thumb graphic is placed with the raw pixel offset before the values are divided by
        // the range.
        m_joyStickUI_WhiteCat.SetThumbPos(new Vector3(deltaX, deltaY, -1));

        deltaX /= m_joyStickRange;
        deltaY /= m_joyStickRange;

        Vector2 delta = new Vector2(deltaX, deltaY);

        MatchVariablesDataObject mvdo = Services.Get<MatchVariablesDataObject>();

        if(deltaX == 0 && deltaY == 0)
        {
            m_joyStickUI_WhiteCat.SetJoyStickMobaPress(false);
        }
        else
        {
            m_joyStickUI_WhiteCat.SetJoyStickMobaPress(true);

            // The moba indicator rotation is counterclockwise from +x, which is a different
            // convention from Angle.
            float angle = Mathf.Atan2(deltaY, deltaX) * Mathf.Rad2Deg;
            m_joyStickUI_WhiteCat.SetJoyStickMobaRotation(angle);
        }

        // Dead-zone rescale: lengths below JoyStickNullZone become zero, and larger ones are
        // stretched so that the zone edge maps to 0. For example, with a zone of 0.2, a length of
        // 0.6 becomes (0.6 - 0.2) / 0.8 = 0.5.
        if (delta.magnitude < mvdo.JoyStickNullZone)
        {
            delta = Vector2.zero;
        }
        else
        {
            delta = delta.normalized * ((delta.magnitude - mvdo.JoyStickNullZone) / (1.0f - mvdo.JoyStickNullZone));
        }

        // 发送数据使用的范围偏移值
        GameEvents.EventJoyStickMoveData moveData = new GameEvents.EventJoyStickMoveData();
        moveData.DeltaMove = delta;

        m_joyStickUI_WhiteCat.SetJoyStickDelta(delta);

        Services.Get<EventManager>().SendEvent((int)EGameEvents.MainGame_PlayerControlStateChange, moveData);
    }

    EventResult OnBoostValueChange(object data)
    {
        // The payload must be a boxed float; it is floored, so 37.9 shows as 37.
        m_boostBarScreen.SetCurrentBoostValue(Mathf.FloorToInt((float)data));
        return null;
    }

    EventResult OnReplayStart(object eventData)
    {
        m_joyStickUI_WhiteCat.Visible = false;
        m_boostBarScreen.Visible = false;

        JoyStickStateReset();

        return null;
    }

    EventResult OnReplayEnd(object eventData)
    {
        m_joyStickUI_WhiteCat.Visible = true;
        m_boostBarScreen.Visible = true;

        JoyStickStateReset();

        return null;
    }

    EventResult OnGameOver(object p_data)
    {
        m_joyStickUI_WhiteCat.Visible = false;
        m_boostBarScreen.Visible = false;

        return null;
    }

    EventResult OnBoostFlash(object p_data)
    {
        try
        {
            // Any exception from the flash is logged instead of leaving the handler.
            m_joyStickUI_WhiteCat.ShineFlashBoostButton(7);
        }
        catch (System.Exception e)
        {
            RiDebug.LogError("Exception when flash boost button, e : " + e.Message);
        }

        return null;
    }

    EventResult OnReverseFlash(object p_data)
    {
        m_joyStickUI_WhiteCat.ShineFlashReverseButton(7);
        return null;
    }

    EventResult OnFTUEPlayerMoved(object eventData)
    {
        m_joyStickUI_WhiteCat.SetMobaDpadVisible(true);
        return null;
    }

    EventResult OnFTUESetDpad(object eventData)
    {
        m_joyStickUI_WhiteCat.SetMobaDpadVisible((bool)eventData);
        return null;
    }

    EventResult OnFTUESetGas(object eventData)
    {
        m_joyStickUI_WhiteCat.SetGasMobaBtnVisible((bool)eventData);
        return null;
    }

    EventResult OnFTUESetBoost(object eventData)
    {
        // AutoDrive shows the crash-of-car buttons, and every other type shows the moba buttons;
        // the payload must be a boxed bool.
        if (Services.Get<PlayerManager>().GetLocalPlayer(false).JoyStickType == JoyStickType.AutoDrive)
        {
            m_joyStickUI_WhiteCat.SetCrashOfCarBoostBtnVisible((bool)eventData);
        }
        else
        {
            m_joyStickUI_WhiteCat.SetBoostMobaBtnVisible((bool)eventData);
        }
        return null;
    }

    EventResult OnFTUESetJump(object eventData)
    {
        if (Services.Get<PlayerManager>().GetLocalPlayer(false).JoyStickType == JoyStickType.AutoDrive)
        {
            m_joyStickUI_WhiteCat.SetCrashOfCarJumpBtnVisible((bool)eventData);
        }
        else
        {
            m_joyStickUI_WhiteCat.SetJumpMobaBtnVisible((bool)eventData);
        }

        return null;
    }

    EventResult OnFTUESetBrake(object eventData)
    {
        m_joyStickUI_WhiteCat.SetBrakeMobaBtnVisible((bool)eventData);
        return null;
    }

    EventResult OnBlockJoystick(object eventData)
    {
        // The flag is set before the reset, so blocking also suppresses the zeroing move event
        // that the reset would otherwise send.
        m_blockJoystick = (bool)eventData;
        JoyStickStateReset();
        return null;
    }

    EventResult OnFtueSetControlVisible(object eventData)
    {
        m_boostBarScreen.Visible = (bool)eventData;
        m_joyStickUI_WhiteCat.Visible = (bool)eventData;
        JoyStickStateReset();
        return null;
    }

    EventResult OnFtueBlockAutoGas(object eventData)
    {
        m_blockAutoGas = (bool)eventData;
        return null;
    }

    EventResult OnFtueBlockAutoGasSteer(object eventData)
    {
        m_blockAutoGasSteer = (bool)eventData;
        return null;
    }

    EventResult OnFtueResetController(object eventData)
    {
        // Tells the move panel to update with false, then restores the tutorial button layout.
        Services.Get<EventManager>().SendEvent((int)EGameEvents.FTUE_UpdateMovePanel, false);
        m_joyStickUI_WhiteCat.ResetJoystickButton();
        return null;
    }
}
