/*
 * Builds the on-screen driving controls from a prefab and turns touches and gamepad input into
 * game events. The constructor loads the prefab before anything else, because every lookup reads
 * Root and appends a per-team suffix. It then wires press and release callbacks, subscribes to
 * show, hide, status and reset events, and runs the Moba and crash setups before InitSize, which
 * scales the crash buttons. Press handlers send EventManager events and change button scale and
 * colour, and they share state through currentBtnStatus, boolBtnArrows and _joystickDelta. Update
 * polls gamepad buttons and axes each frame, and VisibleUIByType hides every layout before it
 * shows one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.UI;

/// <summary>
/// A ScreenBase that also implements IUpdatable, so its Update(deltaTime) is the per-frame entry
/// point that drives gamepad polling.
/// </summary>
public class VirtualJoyStickUI_WhiteCat : ScreenBase, ELNONEX.IUpdatable
{
	/// <summary>
	/// Indexes into boolBtnArrows. OnJoyStick reads all four to build a digital direction.
	/// </summary>
	private const int BTN_UP_INDEX = 0;
	private const int BTN_DOWN_INDEX = 1;
	private const int BTN_LEFT_INDEX = 2;
	private const int BTN_RIGHT_INDEX = 3;

	/// <summary>
	/// Held state of the four direction buttons, set by the On*BtnDown/Up handlers from touch and
	/// from gamepad buttons 4 to 7. Any true entry makes OnJoyStick ignore the analog axes.
	/// </summary>
	bool [] boolBtnArrows = new bool[]{false, false, false, false};

	/// <summary>
	/// Counts down by deltaTime in OnJoyStick and is refilled with m_timeCheckInputJoystick once it
	/// reaches zero or below.
	/// </summary>
	private float m_timeCheckInputJoystickCurrent = 0.0f;
	private float m_timeCheckInputJoystick = 3f;

	/// <summary>
	/// Both roots are scaled together by InitSize, toggled together by the hide and show events,
	/// and re-anchored by ReverseController.
	/// </summary>
	private RectTransform m_btnRoot = null;
	private RectTransform m_leftRoot = null;

	// Function btn
	private Button m_gasBtn = null;
	private Button m_jumpBtn = null;
	private Button m_boostBtn= null;
	private Button m_reverseBtn = null;
	private Button m_goalBtn = null;
	private Image m_goalBtnImg = null;

	/// <summary>
	/// Last value passed to SetJoyStickDelta. While no arrow is held, OnJoyStick sends an
	/// axis-based move update only when this is exactly zero.
	/// </summary>
	Vector2 _joystickDelta = Vector2.zero;
	
	/// <summary>
	/// Records which one of gas, boost or reverse was pressed last. Jump, dash and brake are not
	/// tracked here.
	/// </summary>
	private enum BtnStatus
	{
		NONE,
		GAS,
		BOOST,
		REVERSE
	}
	
	/// <summary>
	/// Overwritten by every gas, boost or reverse press and reset to NONE by any of their releases.
	/// UpdateBtnEvent replays it.
	/// </summary>
	private BtnStatus currentBtnStatus = BtnStatus.NONE; 

	// Left Joystick
	private Transform m_joyStickObj = null; // quick ctrl
	private Image m_joyStickThumb = null; // joystick Thumb
	private Transform m_joyStickThumb_Press = null;
    private Transform m_dpad = null; // keyboard ctrl1
    private RectTransform m_joystickBackground = null;
    private Transform m_joystickBackground_Direction = null;
    private RectTransform m_dpadRectTrans = null;
    private Transform m_dpad2 = null;
	private RectTransform m_dpadRectTrans2 = null;

	private GameEventListener eventListener = null;

	// btn
　　private Button m_leftArrowBtn = null;
	private Button m_rightArrowBtn = null;

	// DPad2 button
	private Button m_dpadUpBtn2 = null;
	private Button m_dpadDownBtn2 = null;
	private Button m_dpadLeftBtn2 = null;
	private Button m_dpadRightBtn2= null;

    // Jump button for Simple Control
    private Button m_simpleCtrlJumpBtn = null;

	// DAsh button in quick control
	private Button m_dashBtn = null;

	#region MobaController
	// Function button
	private GameObject		m_gasMobaButton = null;
	private GameObject		m_jumpMobaButton = null;
	private GameObject		m_brakeMobaButton = null;
	private GameObject		m_boostMobaButton = null;

	private Image m_gasMobaButtonImage = null;
	private Image m_jumpMobaButtonImage = null;
	private Image m_brakeMobaButtonImage = null;
	private Image m_boostMobaButtonImage = null;
	

	// Left Joystick
	private Transform m_joyStickMobaObj = null; // quick ctrl
	private Transform m_joyStickMobaThumb = null; // joystick Thumb
	private Transform m_joyStickMobaPress = null;
	private Transform m_joyStickMobaBg_RotateParent = null;

	// Keyboard direction button
	private Transform m_dpad2_Moba = null;
	private Button m_dpadUpBtn2_Moba = null;
	private Button m_dpadDownBtn2_Moba = null;
	private Button m_dpadLeftBtn2_Moba = null;
	private GameObject m_leftBtnColliderBox_Moba = null;
	private GameObject m_leftBtnColliderPolygon_Moba = null;
	private Button m_dpadRightBtn2_Moba= null;
	private GameObject m_rightBtnColliderBox_Moba = null;
	private GameObject m_rightBtnColliderPolygon_Moba = null;
	
	/// <summary>
	/// Pressed-state scale. Direction buttons multiply it by m_leftButtonScale, so they show 0.95 *
	/// 0.7 = 0.665 when pressed and 0.7 when released.
	/// </summary>
	private float pressScaleValue = 0.95f;
	private float m_leftButtonScale = 0.7f;

	/// <summary>
	/// Circle buttons use opaque white while pressed and the same white at half alpha once
	/// released.
	/// </summary>
	private Color m_pressColor = Color.white;
	private Color m_disabledColor = new Color( 1, 1, 1, 0.5f );
	
	#endregion
	
	#region Crash Of Care
	private Transform m_crashOfCarsBtnsRoot = null;
	private Button m_buttonCrashOfCarsBoost = null;
	private Button m_buttonCrashOfCarsJump = null;
	#endregion
	
	
	#region CRASH TEST SCENE DATA
	/// <summary>
	/// Flipped on every OnAimBtnDown call, so each tap alternates between the aim-on and aim-off
	/// branches.
	/// </summary>
	private bool m_bAimBtnDown = false;
	#endregion
	
	#region Horizontal Animation Data
	/// <summary>
	/// Buttons moved by SetFunctionBtnVisible, added in the constructor in the order boost, jump,
	/// reverse. m_playAnimObjInitPos is filled once and is index-aligned with this list.
	/// </summary>
	List<GameObject> m_playAnimObjs = new List<GameObject>();
	List<Vector3> m_playAnimObjInitPos = new List<Vector3>();
	#endregion

	public Transform DpadObj { get { return m_dpad; } }
	/// <summary>
	/// Half of the width gap between background and thumb, so the thumb centre never leaves the
	/// background. For example, background 300 and thumb 100 give 100. Only the x size is used.
	/// </summary>
	public float JoystickRange { get { return (m_joystickBackground.sizeDelta.x - m_joyStickThumb.rectTransform.sizeDelta.x) * 0.5f; } }

    /// <summary>
    /// LoadScreen must come first because Root is read by every lookup below.
    /// </summary>
    public VirtualJoyStickUI_WhiteCat( ri.MainGame.TeamType p_teamType )
    {
        LoadScreen("Assets/Bundles/UIPrefabs/VirtualJoyStickUI_WhiteCat.prefab", CanvasType.Normal, true, "ui_joystick");
		
        // Appended to every child name, so the prefab must hold one set of controls for each team
        // value. The suffix is "_" followed by the enum value's name.
        string tempPostFix = "_" + p_teamType;

		m_btnRoot = GameObjectUtils.GetChildComponent<RectTransform>( Root, "Btns" );
		m_leftRoot = GameObjectUtils.GetChildComponent<RectTransform>( Root, "Left" );

        m_gasBtn = GameObjectUtils.GetChildComponent<Button>(Root, "GasBtn" + tempPostFix);
		m_gasBtn.gameObject.SetActive( true );
		m_boostBtn = GameObjectUtils.GetChildComponent<Button>(Root, "BoostBtn" + tempPostFix);
		m_boostBtn.gameObject.SetActive( true );
		// This adds the buttons in the order boost, jump, reverse. Changing that order also
		// changes which stored start position each button returns to in PlayAnim.
		m_playAnimObjs.Add(m_boostBtn.gameObject);
        m_jumpBtn = GameObjectUtils.GetChildComponent<Button>(Root, "JumpBtn" + tempPostFix);
		m_jumpBtn.gameObject.SetActive(true);
        m_simpleCtrlJumpBtn = GameObjectUtils.GetChildComponent<Button>(Root, "SimpleCtrlJumpBtn" + tempPostFix);
		// The simple-control jump and dash buttons start hidden and are shown only by
		// VisibleUIByType or VisibleDashBtn.
		m_simpleCtrlJumpBtn.gameObject.SetActive(false);
        m_dashBtn = GameObjectUtils.GetChildComponent<Button>(Root, "DashBtn" + tempPostFix);
		m_dashBtn.gameObject.SetActive(false);
		m_playAnimObjs.Add(m_jumpBtn.gameObject);
        m_reverseBtn = GameObjectUtils.GetChildComponent<Button>(Root, "ReverseBtn" + tempPostFix);
		m_reverseBtn.gameObject.SetActive( true );
		m_playAnimObjs.Add(m_reverseBtn.gameObject);
		
		// Dpad starts shown and Dpad2 starts hidden. Their RectTransforms are kept so both can be
		// moved together later.
		m_dpad = GameObjectUtils.GetChildComponent<Transform>(Root, "Dpad" + tempPostFix);
		m_dpad.gameObject.SetActive(true);
		m_dpadRectTrans = m_dpad.GetComponent<RectTransform>();

		m_dpad2 = GameObjectUtils.GetChildComponent<Transform>(Root, "Dpad2" + tempPostFix);
		m_dpad2.gameObject.SetActive(false);
		m_dpadRectTrans2 = m_dpad2.GetComponent<RectTransform>();
		
		m_joyStickObj = GameObjectUtils.GetChildComponent<Transform>( Root, "JoyStick" + tempPostFix );
        m_joystickBackground = GameObjectUtils.GetChildComponent<RectTransform>(m_joyStickObj.gameObject, "JoyStick_Background");
        m_joystickBackground_Direction = GameObjectUtils.GetChildComponent<Transform>(m_joyStickObj.gameObject, "JoyStick_RotateParent");
        m_joyStickThumb = GameObjectUtils.GetChildComponent<Image>(m_joyStickObj.gameObject, "JoyStick_Thumb");
		m_joyStickThumb_Press = GameObjectUtils.GetChildComponent<Transform>(m_joyStickObj.gameObject, "JoyStick_Thumb_Press");
		
		// DPad
		m_leftArrowBtn = GameObjectUtils.GetChildComponent<Button>(m_dpad.gameObject, "left" + tempPostFix);
		m_rightArrowBtn = GameObjectUtils.GetChildComponent<Button>(m_dpad.gameObject, "right" + tempPostFix);

		// Only the direction buttons are null-checked. The function buttons below are dereferenced
		// directly, so a missing prefab child throws here.
		if (m_leftArrowBtn != null)
			UIEventListener.Get(m_leftArrowBtn.gameObject).onEnter = OnLeftBtnDown;
		if (m_leftArrowBtn != null)
			UIEventListener.Get(m_leftArrowBtn.gameObject).onExit = OnLeftBtnUp;

		if (m_rightArrowBtn != null)
			UIEventListener.Get(m_rightArrowBtn.gameObject).onEnter = OnRightBtnDown;
		if (m_rightArrowBtn != null)
			UIEventListener.Get(m_rightArrowBtn.gameObject).onExit = OnRightBtnUp;

		// DPad 2
		m_dpadUpBtn2 = GameObjectUtils.GetChildComponent<Button>(m_dpad2.gameObject, "up" + tempPostFix);
		m_dpadDownBtn2 = GameObjectUtils.GetChildComponent<Button>(m_dpad2.gameObject, "down" + tempPostFix);
		m_dpadLeftBtn2 = GameObjectUtils.GetChildComponent<Button>(m_dpad2.gameObject, "left" + tempPostFix);
		m_dpadRightBtn2 = GameObjectUtils.GetChildComponent<Button>(m_dpad2.gameObject, "right" + tempPostFix);
		
		// Dpad2 buttons share the same handlers as the Moba dpad, so pressing either set scales
		// the Moba dpad buttons and sets the same boolBtnArrows entries.
		if (m_dpadUpBtn2 != null)
			UIEventListener.Get(m_dpadUpBtn2.gameObject).onEnter = OnUpBtnDown;
		if (m_dpadUpBtn2 != null)
			UIEventListener.Get(m_dpadUpBtn2.gameObject).onExit = OnUpBtnUp;
		if (m_dpadDownBtn2 != null)
			UIEventListener.Get(m_dpadDownBtn2.gameObject).onEnter = OnDownBtnDown;
		if (m_dpadDownBtn2 != null)
			UIEventListener.Get(m_dpadDownBtn2.gameObject).onExit = OnDownBtnUp;
		if (m_dpadLeftBtn2 != null)
			UIEventListener.Get(m_dpadLeftBtn2.gameObject).onEnter = OnLeftBtnDown;
		if (m_dpadLeftBtn2 != null)
			UIEventListener.Get(m_dpadLeftBtn2.gameObject).onExit = OnLeftBtnUp;
		if (m_dpadRightBtn2 != null)
			UIEventListener.Get(m_dpadRightBtn2.gameObject).onEnter = OnRightBtnDown;
		if (m_dpadRightBtn2 != null)
			UIEventListener.Get(m_dpadRightBtn2.gameObject).onExit = OnRightBtnUp;
		

		// onEnter and onExit act as press and release for every control. A finger sliding off a
		// button therefore releases it.
		UIEventListener.Get(m_gasBtn.gameObject).onEnter  = OnGasBtnDown;
		UIEventListener.Get(m_gasBtn.gameObject).onExit   = OnGasBtnUp;

		UIEventListener.Get(m_boostBtn.gameObject).onEnter = OnBoostBtnDown;
		UIEventListener.Get(m_boostBtn.gameObject).onExit  = OnBoostBtnUp;
		
		UIEventListener.Get(m_jumpBtn.gameObject).onEnter = OnJumpBtnDown;
		UIEventListener.Get(m_jumpBtn.gameObject).onExit  = OnJumpBtnUp;
        // The simple-control jump button reuses the normal jump handlers, so both send the same
        // jump event.
        UIEventListener.Get(m_simpleCtrlJumpBtn.gameObject).onEnter = OnJumpBtnDown;
        UIEventListener.Get(m_simpleCtrlJumpBtn.gameObject).onExit = OnJumpBtnUp;

        UIEventListener.Get(m_dashBtn.gameObject).onEnter = OnDashBtnDown;
        UIEventListener.Get(m_dashBtn.gameObject).onExit = OnDashBtnUp;
		
		UIEventListener.Get(m_reverseBtn.gameObject).onEnter = OnReverseBtnDown;
		UIEventListener.Get(m_reverseBtn.gameObject).onExit  = OnReverseBtnUp;

        eventListener = new GameEventListener();
        // The hide and show handlers ignore eventData and toggle both roots at once.
        eventListener.ListenForEvent(EGameEvents.MainGame_HideLeftController, (object eventData) =>
        {
            m_leftRoot.gameObject.SetActive(false);
            m_btnRoot.gameObject.SetActive(false);
            return null;
        }, 0);

        eventListener.ListenForEvent(EGameEvents.MainGame_ShowLeftController, (object eventData) =>
        {
            m_leftRoot.gameObject.SetActive(true);
            m_btnRoot.gameObject.SetActive(true);
            return null;
        }, 0);
		// VirtualJoystick_UpdateStatus re-sends the stored button state. VirtualJoystick_Reset
		// clears it and sends releases.
		eventListener.ListenForEvent(EGameEvents.VirtualJoystick_UpdateStatus, UpdateBtnEvent, 99);
		eventListener.ListenForEvent(EGameEvents.VirtualJoystick_Reset, ResetJoystick, 99);

		// Must run before InitSize, which scales the crash buttons that CrashOfCarInit assigns.
		MobaControllerInit(tempPostFix);
		CrashOfCarInit(tempPostFix);

		// Applies the saved controls size from the settings service at startup.
		InitSize(ELNONEX.ServiceLocator<GameSettingsService>.Instance.Data.ControlsSize);
    }
	
	/// <summary>
	/// On disable it releases gas, boost and reverse, sending false press events so no drive input
	/// stays held while the screen is hidden. Jump and dash are not released here.
	/// </summary>
	protected override void OnEnable(bool enable)
	{
		base.OnEnable(enable);

		if (!enable)
		{
			OnBoostBtnUp();
			OnGasBtnUp();
			OnReverseBtnUp();
		}
	}

	/// <summary>
	/// The crash root is found by path and its buttons by suffixed name. Both buttons start visible
	/// and reuse the normal jump and boost handlers.
	/// </summary>
	void CrashOfCarInit(string tempPostFix)
	{
		m_crashOfCarsBtnsRoot = 
			ELNONEX.Utils.GameObjectUtils.GetChildComponentByPath<Transform>( Root, "CrashOfCarsBtns" );
		
		m_buttonCrashOfCarsJump = ELNONEX.Utils.GameObjectUtils.GetChildComponent<Button>(m_crashOfCarsBtnsRoot.gameObject, "JumpBtn_CrashOfCars" + tempPostFix);
		m_buttonCrashOfCarsBoost = ELNONEX.Utils.GameObjectUtils.GetChildComponent<Button>(m_crashOfCarsBtnsRoot.gameObject, "BoostBtn_CrashOfCars" + tempPostFix);
		SetCrashOfCarBoostBtnVisible( true );
		SetCrashOfCarJumpBtnVisible( true );
		UIEventListener.Get(m_buttonCrashOfCarsJump.gameObject).onEnter = OnJumpBtnDown;
		UIEventListener.Get(m_buttonCrashOfCarsJump.gameObject).onExit  = OnJumpBtnUp;
		UIEventListener.Get(m_buttonCrashOfCarsBoost.gameObject).onEnter = OnBoostBtnDown;
		UIEventListener.Get(m_buttonCrashOfCarsBoost.gameObject).onExit  = OnBoostBtnUp;
	}

	/// <summary>
	/// If the root was not found, this logs an error and returns, leaving visibility unchanged.
	/// </summary>
	public void VisibleCrashOfCarBtns( bool isVisible )
	{
		if( null == m_crashOfCarsBtnsRoot )
		{
			RiDebug.LogError( "crashOfCarsBtnsRoot is null" );
			return;
		}
		
		m_crashOfCarsBtnsRoot.gameObject.SetActive( isVisible );
	}

	/// <summary>
	/// The circle buttons are plain GameObjects found by name, and their Images are cached so the
	/// press handlers can recolour them. The Moba dpad starts hidden.
	/// </summary>
	void MobaControllerInit(string tempPostFix)
	{
		// Function button
		m_gasMobaButton = GameObjectUtils.FindChild( Root, "GasBtn_Circle" + tempPostFix );
		m_jumpMobaButton = GameObjectUtils.FindChild( Root, "JumpBtn_Circle" + tempPostFix );
		m_boostMobaButton = GameObjectUtils.FindChild( Root, "BoostBtn_Circle" + tempPostFix );
		m_brakeMobaButton = GameObjectUtils.FindChild( Root, "BrakeBtn_Circle" + tempPostFix );
		
		m_gasMobaButtonImage = m_gasMobaButton.GetComponent<UnityEngine.UI.Image>();
		m_jumpMobaButtonImage = m_jumpMobaButton.GetComponent<UnityEngine.UI.Image>();
		m_boostMobaButtonImage = m_boostMobaButton.GetComponent<UnityEngine.UI.Image>();
		m_brakeMobaButtonImage = m_brakeMobaButton.GetComponent<UnityEngine.UI.Image>();

		m_joyStickMobaObj = GameObjectUtils.GetChildComponent<Transform>( Root, "JoyStick_Moba" + tempPostFix );
		m_joyStickMobaThumb = GameObjectUtils.GetChildComponent<Transform>(m_joyStickMobaObj.gameObject, "JoyStick_Thumb");
		m_joyStickMobaPress = GameObjectUtils.GetChildComponent<Transform>(m_joyStickMobaObj.gameObject, "JoyStick_Press");
		m_joyStickMobaBg_RotateParent = GameObjectUtils.GetChildComponent<Transform>(m_joyStickMobaObj.gameObject, "JoyStick_RotateParent");

		m_dpad2_Moba = GameObjectUtils.GetChildComponent<Transform>( Root, "Dpad2_Moba" + tempPostFix );
		m_dpad2_Moba.gameObject.SetActive( false );

		// DPad 2
		m_dpadUpBtn2_Moba = GameObjectUtils.GetChildComponent<Button>(m_dpad2_Moba.gameObject, "up" + tempPostFix);
		m_dpadDownBtn2_Moba = GameObjectUtils.GetChildComponent<Button>(m_dpad2_Moba.gameObject, "down" + tempPostFix);
		m_dpadLeftBtn2_Moba = GameObjectUtils.GetChildComponent<Button>(m_dpad2_Moba.gameObject, "left" + tempPostFix);
		m_dpadRightBtn2_Moba = GameObjectUtils.GetChildComponent<Button>(m_dpad2_Moba.gameObject, "right" + tempPostFix);
		// Each side button has a box and a polygon trigger child. SetMobaUpDownBtnVisible keeps
		// exactly one of each pair active.
		m_leftBtnColliderBox_Moba = GameObjectUtils.FindChild(m_dpadLeftBtn2_Moba.gameObject, "Box_Trigger_Area");
		m_leftBtnColliderPolygon_Moba = GameObjectUtils.FindChild(m_dpadLeftBtn2_Moba.gameObject, "Polygon_Trigger_Area");
		m_rightBtnColliderBox_Moba = GameObjectUtils.FindChild(m_dpadRightBtn2_Moba.gameObject, "Box_Trigger_Area");
		m_rightBtnColliderPolygon_Moba = GameObjectUtils.FindChild(m_dpadRightBtn2_Moba.gameObject, "Polygon_Trigger_Area");

		if (m_dpadUpBtn2_Moba != null)
            UIEventListener.Get(m_dpadUpBtn2_Moba.gameObject).onEnter = OnUpBtnDown;
		if (m_dpadUpBtn2_Moba != null)
            UIEventListener.Get(m_dpadUpBtn2_Moba.gameObject).onExit = OnUpBtnUp;
		if (m_dpadDownBtn2_Moba != null)
            UIEventListener.Get(m_dpadDownBtn2_Moba.gameObject).onEnter = OnDownBtnDown;
		if (m_dpadDownBtn2_Moba != null)
            UIEventListener.Get(m_dpadDownBtn2_Moba.gameObject).onExit = OnDownBtnUp;
		if (m_dpadLeftBtn2_Moba != null)
            UIEventListener.Get(m_dpadLeftBtn2_Moba.gameObject).onEnter = OnLeftBtnDown;
		if (m_dpadLeftBtn2_Moba != null)
            UIEventListener.Get(m_dpadLeftBtn2_Moba.gameObject).onExit = OnLeftBtnUp;
		if (m_dpadRightBtn2_Moba != null)
            UIEventListener.Get(m_dpadRightBtn2_Moba.gameObject).onEnter = OnRightBtnDown;
		if (m_dpadRightBtn2_Moba != null)
            UIEventListener.Get(m_dpadRightBtn2_Moba.gameObject).onExit = OnRightBtnUp;
		
		// These bind the Moba circle buttons to the same handlers as the normal buttons. The brake
		// circle uses the reverse handlers, not OnEBreakBtnDown/Up.
		UIEventListener.Get(m_gasMobaButton).onEnter  = OnGasBtnDown;
		UIEventListener.Get(m_gasMobaButton).onExit   = OnGasBtnUp;

		UIEventListener.Get(m_jumpMobaButton).onEnter = OnJumpBtnDown;
		UIEventListener.Get(m_jumpMobaButton).onExit  = OnJumpBtnUp;

		UIEventListener.Get(m_boostMobaButton).onEnter  = OnBoostBtnDown;
		UIEventListener.Get(m_boostMobaButton).onExit   = OnBoostBtnUp;

		UIEventListener.Get(m_brakeMobaButton).onEnter = OnReverseBtnDown;
		UIEventListener.Get(m_brakeMobaButton).onExit  = OnReverseBtnUp;
	}

	/// <summary>
	/// Destroys the listener before base.Destroy so no event handler runs against a torn-down
	/// screen. Nulling it makes a second call skip this step.
	/// </summary>
	public override void Destroy() 
	{
		if (eventListener != null)
		{
			eventListener.Destroy();
			eventListener = null;
		}
		
		base.Destroy();
	}

	/// <summary>
	/// Scale is controllerSize / 10, so 10 gives 1.0 and 7 gives 0.7. The left root's scaled size
	/// is then broadcast: a 400x300 root at size 7 reports 280x210.
	/// </summary>
	public void InitSize( float controllerSize )
	{
		Vector3 scale = Vector3.one * (controllerSize / 10);
		
		m_btnRoot.localScale = scale;
		m_leftRoot.localScale = scale;

		m_buttonCrashOfCarsJump.transform.localScale = scale;
		m_buttonCrashOfCarsBoost.transform.localScale = scale;
		
		RectTransform rectTransform = m_leftRoot.transform as RectTransform;
		Vector2 sizeDelta = new Vector2(rectTransform.sizeDelta.x * m_leftRoot.localScale.x, 
										rectTransform.sizeDelta.y * m_leftRoot.localScale.y);
		
		Services.Get<EventManager>().SendEvent(EGameEvents.VirtualJoystick_LayoutSize, sizeDelta );
	}

	public void SetCircleButton( bool visible )
	{
		m_gasMobaButton.SetActive( visible );
		m_jumpMobaButton.SetActive( visible );
		m_boostMobaButton.SetActive( visible );
		m_brakeMobaButton.SetActive( visible );
	}
	public void SetMobaDpadVisible( bool visible )
	{
		m_dpad2_Moba.gameObject.SetActive( visible );
	}

	/// <summary>
	/// Showing up and down enables the polygon trigger areas on the left and right buttons. Hiding
	/// them enables the box areas instead.
	/// </summary>
	public void SetMobaUpDownBtnVisible( bool visible )
	{
		// DPad 2
		{
			{
				m_dpadUpBtn2_Moba.gameObject.SetActive( visible );
				m_dpadDownBtn2_Moba.gameObject.SetActive( visible );
			}

			m_leftBtnColliderBox_Moba.SetActive( !visible );
			m_leftBtnColliderPolygon_Moba.SetActive( visible );
			
			m_rightBtnColliderBox_Moba.SetActive( !visible );
			m_rightBtnColliderPolygon_Moba.SetActive( visible );
		}
		
	}

	public void SetMobaUpDownLeftRightVisible( bool visible )
	{
		// DPad 2
		{
			{
				m_dpadUpBtn2_Moba.gameObject.SetActive( visible );
				m_dpadDownBtn2.gameObject.SetActive( visible );
			}
			
			{
				m_dpadLeftBtn2.gameObject.SetActive( visible );
				m_dpadRightBtn2.gameObject.SetActive( visible );
			}
		}
	}

	public void SetMobaLeftRightVisible( bool visible )
	{
		// DPad 2
		{
			{
				m_dpadLeftBtn2.gameObject.SetActive( visible );
				m_dpadRightBtn2.gameObject.SetActive( visible );
			}
		}
	}

	public void SetMobaJoystick( bool visible )
	{
		m_joyStickMobaObj.gameObject.SetActive( visible );
	}

	public void SetMobaPressImg( bool visible )
	{
		m_joyStickMobaPress.gameObject.SetActive(visible);
	}
	
	public void SetBtnRootVisible( bool visible )
	{
		m_btnRoot.gameObject.SetActive( visible );
	}

	/// <summary>
	/// Sets the position relative to the anchors. SetBtnRootPos below sets world position instead.
	/// </summary>
	public void SetBtnRootAnchoredPosition(Vector2 pos)
	{
		m_btnRoot.anchoredPosition = pos;
	}

	public void SetBtnRootPos( Vector2 pos )
	{
		m_btnRoot.position = pos;
	}
	
	/// <summary>
	/// Captures start positions on the first call only, then animates. visible=true slides the
	/// buttons out from the gas button, and false slides them back onto it without deactivating
	/// them.
	/// </summary>
	public void SetFunctionBtnVisible( bool visible )
	{
		GetPlayAnimPos();
		PlayAnim( !visible );
	}

	public void VisibleGasAndBackBtn( bool visible )
	{
		m_gasBtn.gameObject.SetActive( visible );
		m_reverseBtn.gameObject.SetActive( visible );
	}

	/// <summary>
	/// anchoredPosition is relative to the button's anchors. ResetJoystickButton sets it back to
	/// zero.
	/// </summary>
	public void SetReverseBtnPos( Vector2 pos )
	{
		m_reverseBtn.GetComponent<RectTransform>().anchoredPosition = pos;
	}

	public void SetBoostBtnPos( Vector2 pos )
	{
		m_boostBtn.GetComponent<RectTransform>().anchoredPosition = pos;
	}
	public void VisibleGasBtn( bool visible )
	{
		m_gasBtn.gameObject.SetActive(visible);
	}

    public void VisibleSimpleCtrlJumpBtn( bool visible )
    {
        m_simpleCtrlJumpBtn.gameObject.SetActive(visible);
    }

	public void SetGasMobaBtnVisible( bool visible )
	{
		m_gasMobaButton.SetActive( visible );
	}
	
	public void SetReverseBtnVisible(bool p_visible)
	{
		m_reverseBtn.gameObject.SetActive(p_visible);
	}
	
	public void SetReverseMobaBtnVisible( bool visible )
	{
		m_brakeMobaButton.SetActive( visible );
	}

	public void SetBrakeBtn2Visible( bool visible )
	{
	}

	public void SetBrakeBtnVisible( bool visible )
	{
	}

	public void SetBoostBtn2Visible( bool visible )
	{
	}
	public void SetBoostBtnVisible(bool visible)
	{
		m_boostBtn.gameObject.SetActive(visible);
	}
	
	public void SetBoostMobaBtnVisible( bool visible )
	{
		m_boostMobaButton.SetActive( visible );
	}
	public void SetCrashOfCarBoostBtnVisible( bool visible )
	{
		m_buttonCrashOfCarsBoost.gameObject.SetActive( visible );
	}
	public void SetCrashOfCarJumpBtnVisible( bool visible )
	{
		m_buttonCrashOfCarsJump.gameObject.SetActive( visible );
	}
	public void SetJumpBtnVisible(bool visible)
	{
		m_jumpBtn.gameObject.SetActive(visible);
	}
	
	public void SetJumpMobaBtnVisible( bool visible )
	{
		m_jumpMobaButton.SetActive( visible );
	}

	public void SetBrakeMobaBtnVisible( bool visible )
	{
		m_brakeMobaButton.SetActive( visible );
	}

	/// <summary>
	/// Toggles the boost and jump buttons together with the same flag.
	/// </summary>
	public void SetOldBrakeJumpBoostBtnsVisible( bool p_visible )
	{
		SetBrakeBtnVisible( p_visible );
		m_boostBtn.gameObject.SetActive(p_visible);

		SetBrakeBtn2Visible( !p_visible );
		SetJumpBtnVisible( p_visible );
		SetBoostBtn2Visible( !p_visible );
	}

	/// <summary>
	/// Toggles gas, reverse, boost and jump together. These are the right-hand controls used by the
	/// DPad, DPad2 and JoyStick layouts.
	/// </summary>
	public void SetRightHandBtnsVisible( bool p_visible )
	{
		m_gasBtn.gameObject.SetActive( p_visible );
		m_reverseBtn.gameObject.SetActive( p_visible );

		SetBrakeBtnVisible( p_visible );
		m_boostBtn.gameObject.SetActive( p_visible );

		SetBrakeBtn2Visible( p_visible );
		SetJumpBtnVisible( p_visible );
		SetBoostBtn2Visible( p_visible );
	}

	/// <summary>
	/// Uses Unity's object truth test, so the write is skipped when the root is null or destroyed.
	/// </summary>
	public void SetBtnRootAnchorsMax( Vector2 vPos )
	{
		if( m_btnRoot )
		{
			m_btnRoot.anchorMax = vPos;
		}
	}
	public void SetBtnRootAnchorsMin( Vector2 vPos )
	{
		if( m_btnRoot )
		{
			m_btnRoot.anchorMin = vPos;
		}
	}

	public void SetBtnRootPivot( Vector2 vPos )
	{
		if( m_btnRoot )
		{
			m_btnRoot.pivot = vPos;
		}
	}

	public void SetLeftRootAnchorsMax( Vector2 vPos )
	{
		if( m_leftRoot )
		{
			m_leftRoot.anchorMax = vPos;
		}
	}
	public void SetLeftRootAnchorsMin( Vector2 vPos )
	{
		if( m_leftRoot )
		{
			m_leftRoot.anchorMin = vPos;
		}
	}	
	public void SetLeftRootPivot( Vector2 vPos )
	{
		if( m_leftRoot )
		{
			m_leftRoot.pivot = vPos;
		}
	}
	/// <summary>
	/// Called by touch on either dpad's up button and by gamepad button 4. The visual always goes
	/// to the Moba up button.
	/// </summary>
	public void OnUpBtnDown()
	{
		m_dpadUpBtn2_Moba.transform.localScale = Vector3.one * pressScaleValue * m_leftButtonScale;
		boolBtnArrows[BTN_UP_INDEX]	= true;
	}

	public void OnUpBtnUp()
	{
		m_dpadUpBtn2_Moba.transform.localScale = Vector3.one * m_leftButtonScale;
		boolBtnArrows[BTN_UP_INDEX]	= false;
	}

	public void OnDownBtnDown()
	{
		m_dpadDownBtn2_Moba.transform.localScale = Vector3.one * pressScaleValue * m_leftButtonScale;
		boolBtnArrows[BTN_DOWN_INDEX] = true;
	}

	public void OnDownBtnUp()
	{
		m_dpadDownBtn2_Moba.transform.localScale = Vector3.one * m_leftButtonScale;
		boolBtnArrows[BTN_DOWN_INDEX] = false;
	}

	/// <summary>
	/// Unlike up and down, left and right presses also broadcast MainGame_ArrowBtnPress.
	/// </summary>
	public void OnLeftBtnDown()
	{
		m_dpadLeftBtn2_Moba.transform.localScale = Vector3.one * pressScaleValue * m_leftButtonScale;
		boolBtnArrows[BTN_LEFT_INDEX]	= true;
		
		Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ArrowBtnPress);
	}

	public void OnLeftBtnUp()
	{
		m_dpadLeftBtn2_Moba.transform.localScale = Vector3.one * m_leftButtonScale;
		boolBtnArrows[BTN_LEFT_INDEX]	= false;
	}

	public void OnRightBtnDown()
	{
		m_dpadRightBtn2_Moba.transform.localScale = Vector3.one * pressScaleValue * m_leftButtonScale;
		boolBtnArrows[BTN_RIGHT_INDEX]	= true;
		
		Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ArrowBtnPress);
	}

	public void OnRightBtnUp()
	{
		m_dpadRightBtn2_Moba.transform.localScale = Vector3.one * m_leftButtonScale;
		boolBtnArrows[BTN_RIGHT_INDEX]	= false;
	}

	/// <summary>
	/// Reached from the gas button, the Moba gas circle, gamepad button 11 and UpdateBtnEvent. It
	/// sets the debug label, sends the press event and updates the Moba circle's look.
	/// </summary>
	public void OnGasBtnDown()
	{
		Services.Get<MainGameDataManager>().DebugJoyStickBtnState = "Gas";
		Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BtnGasPress, true);

		currentBtnStatus = BtnStatus.GAS;
		
		m_gasMobaButton.transform.localScale = Vector3.one * pressScaleValue;
		m_gasMobaButtonImage.color = m_pressColor;
	}

	public void OnGasBtnUp()
	{
		Services.Get<MainGameDataManager>().DebugJoyStickBtnState = "";
		Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BtnGasPress, false);

		// Sets NONE unconditionally, so releasing gas while boost is held also clears the boost
		// status.
		currentBtnStatus = BtnStatus.NONE;

		m_gasMobaButton.transform.localScale = Vector3.one;
		m_gasMobaButtonImage.color = m_disabledColor;
	}
	
	public void OnBoostBtnDown()
	{
		Services.Get<MainGameDataManager>().DebugJoyStickBtnState = "Boost";

		Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BtnBoostPress, true);

		currentBtnStatus = BtnStatus.BOOST;

		m_boostMobaButton.transform.localScale = Vector3.one * pressScaleValue;
		m_boostMobaButtonImage.color = m_pressColor;
	}

	public void OnBoostBtnUp()
	{
		Services.Get<MainGameDataManager>().DebugJoyStickBtnState = "";

		Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BtnBoostPress, false);

		currentBtnStatus = BtnStatus.NONE;

		m_boostMobaButton.transform.localScale = Vector3.one;
		m_boostMobaButtonImage.color = m_disabledColor;
	}

	/// <summary>
	/// Sends the break event and shares the brake circle's visuals with reverse, but leaves
	/// currentBtnStatus untouched.
	/// </summary>
	public void OnEBreakBtnDown()
	{
		Services.Get<MainGameDataManager>().DebugJoyStickBtnState = "Break";

		Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BtnBreakPress, true);

		m_brakeMobaButton.transform.localScale = Vector3.one * pressScaleValue;
		m_brakeMobaButtonImage.color = m_pressColor;
	}

	public void OnEBreakBtnUp()
	{
		Services.Get<MainGameDataManager>().DebugJoyStickBtnState = "";

		Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BtnBreakPress, false);
		
		m_brakeMobaButton.transform.localScale = Vector3.one;
		m_brakeMobaButtonImage.color = m_disabledColor;
	}

    public void VisibleDashBtn(bool visible)
    {
        m_dashBtn.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Dash only sends its event. It has no debug label, no status and no visual change.
    /// </summary>
    public void OnDashBtnDown()
    {
        RiDebug.Log("OnDashBtnDown start");
        Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BtnDashPress, true);
    }

    public void OnDashBtnUp()
    {
        Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BtnDashPress, false);
    }

	/// <summary>
	/// Jump is not part of BtnStatus, so UpdateBtnEvent and ResetJoystick never send a jump event.
	/// </summary>
	public void OnJumpBtnDown()
	{
		Services.Get<MainGameDataManager>().DebugJoyStickBtnState = "Jump";

		Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BtnJumpPress, true);
		
		m_jumpMobaButton.transform.localScale = Vector3.one * pressScaleValue;
		m_jumpMobaButtonImage.color = m_pressColor;
	}

	public void OnJumpBtnUp()
	{
		Services.Get<MainGameDataManager>().DebugJoyStickBtnState = "";

		Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BtnJumpPress, false);
		
		m_jumpMobaButton.transform.localScale = Vector3.one;
		m_jumpMobaButtonImage.color = m_disabledColor;
	}
	
	public void OnReverseBtnDown()
	{
		Services.Get<MainGameDataManager>().DebugJoyStickBtnState = "Reverse";

		Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BtnReversePress, true);

		currentBtnStatus = BtnStatus.REVERSE;
		
		m_brakeMobaButton.transform.localScale = Vector3.one * pressScaleValue;
		m_brakeMobaButtonImage.color = m_pressColor;
	}

	public void OnReverseBtnUp()
	{
		Services.Get<MainGameDataManager>().DebugJoyStickBtnState = "";

		Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BtnReversePress, false);

		currentBtnStatus = BtnStatus.NONE;
		
		m_brakeMobaButton.transform.localScale = Vector3.one;
		m_brakeMobaButtonImage.color = m_disabledColor;
	}

	/// <summary>
	/// Re-sends the down event for the stored status. For example, BOOST calls OnBoostBtnDown again
	/// and keeps BOOST. NONE sends releases for gas, boost and reverse.
	/// </summary>
	EventResult UpdateBtnEvent(object data)
	{
		switch( currentBtnStatus )
		{
		case BtnStatus.GAS:
			OnGasBtnDown();
			break;
		case BtnStatus.BOOST:
			OnBoostBtnDown();
			break;
		case BtnStatus.REVERSE:
			OnReverseBtnDown();
			break;
		default:
			OnGasBtnUp();
			OnBoostBtnUp();
			OnReverseBtnUp();
			break;
		}
		return null;
	}

	EventResult ResetJoystick( object data )
	{
		// Cleared first so UpdateBtnEvent takes its default branch and releases all three buttons.
		currentBtnStatus = BtnStatus.NONE;
		UpdateBtnEvent(null);
		return null;
	}

	#region CRASH Test scene
	
	/// <summary>
	/// On each tap, first a green colour and a true event, then the other colour and a false event.
	/// The image is looked up under Root's parent on every call.
	/// </summary>
	public void OnAimBtnDown()
	{
		if( false == m_bAimBtnDown )
		{
			GameObjectUtils.GetChildComponent<UnityEngine.UI.Image>( Root.transform.parent.gameObject, "AimBtn" ).color = new Color( 0, 1, 0, 1 );
			Services.Get<MainGameDataManager>().DebugJoyStickBtnState = "Aim";
			Services.Get<EventManager>().SendEvent( EGameEvents.EVENT_CRASH_TEST_AIM_BTN_DOWN, true );
		}
		else
		{
			GameObjectUtils.GetChildComponent<UnityEngine.UI.Image>( Root.transform.parent.gameObject, "AimBtn" ).color = new Color( 0.7490196f, 0.7490196f, 0.7490196f, 1.0f );
			Services.Get<MainGameDataManager>().DebugJoyStickBtnState = "";
			Services.Get<EventManager>().SendEvent( EGameEvents.EVENT_CRASH_TEST_AIM_BTN_DOWN, false );
		}
		m_bAimBtnDown = !m_bAimBtnDown;
	}
	
	public void OnAimBtnUp()
	{
	}

	#endregion
	/// <summary>
	/// Clamps the offset to a circle of radius JoystickRange. With range 100, (120, 160) has
	/// magnitude 200 and becomes (60, 80). The Moba press image gets the same clamped position.
	/// </summary>
	public void SetThumbPos(Vector3 pos)
	{
		if (pos.magnitude > JoystickRange)
			pos = pos.normalized * JoystickRange;

		m_joyStickThumb.transform.localPosition = pos;

		{
			m_joyStickMobaPress.localPosition = pos;
		}

	}

	/// <summary>
	/// While pressed, the rotate parent and press image show and the idle thumb hides. Release
	/// reverses all three.
	/// </summary>
	public void SetJoyStickMobaPress(bool isPress)
	{
		m_joyStickMobaBg_RotateParent.gameObject.SetActive(isPress);
        m_joyStickMobaPress.gameObject.SetActive(isPress);
		m_joyStickMobaThumb.gameObject.SetActive(!isPress);
	}

	/// <summary>
	/// rotZ is a z-axis Euler angle in degrees, applied to the background direction and the press
	/// image alike.
	/// </summary>
	public void SetJoyStickMobaRotation(float rotZ)
	{
		m_joyStickMobaBg_RotateParent.localEulerAngles = new Vector3(0, 0, rotZ);
        m_joyStickMobaPress.localEulerAngles = new Vector3(0, 0, rotZ);
	}

	public void SetJoyStickDelta( Vector2 deltaPos )
	{
		_joystickDelta = deltaPos;
	}

    /// <summary>
    /// Skipped unless both child transforms were found during construction.
    /// </summary>
    public void SetJoyStickRotation(float rotZ)
    {
        if (m_joystickBackground_Direction != null && m_joyStickThumb_Press != null)
        {
            m_joystickBackground_Direction.localEulerAngles = new Vector3(0, 0, rotZ);
            m_joyStickThumb_Press.localEulerAngles = new Vector3(0, 0, rotZ);
        }
    }
	
	/// <summary>
	/// Projects the thumb's world position through the car camera and drops the depth component.
	/// </summary>
	public Vector2 GetThumbScreenPos()
	{
		Vector3 pos;
		pos = Services.Get<MainGameDataManager>().CarCamera.GetCamera().WorldToScreenPoint(m_joyStickThumb.rectTransform.position);

		return new Vector2(pos.x, pos.y);
	}
	
	public void Update( float deltaTime )
	{
		OnJoyStick(deltaTime);
	}

    public void SetDpadVisible(bool visible)
    {
        m_dpad.gameObject.SetActive(visible);
    }

    public void SetDpad2Visible(bool visible)
	{
		m_dpad2.gameObject.SetActive(visible);
	}

	public void SetJoyStickVisible( bool visible )
	{
		m_joyStickObj.gameObject.SetActive( visible );
	}

	public void SetJoyStick2UpDownVisible( bool p_visible )
	{
	}

	/// <summary>
	/// Reads the Dpad RectTransform, the same one SetJoyStickAnchoredPos writes.
	/// </summary>
	public Vector2 GetJoyStickAnchoredPos()
	{
        return m_dpadRectTrans.anchoredPosition;
	}

	public Vector2 GetJoyStickSize()
	{
		// Looks up the same background child as m_joystickBackground, by name on every call.
		return m_joyStickObj.Find( "JoyStick_Background" ).GetComponent<RectTransform>().sizeDelta;
	}

	public Vector2 GetJoyStickThumbSize()
	{
		return m_joyStickThumb.GetComponent<RectTransform>().sizeDelta;
	}

	/// <summary>
	/// Both dpads get the same position, so switching between DPad and DPad2 keeps the control in
	/// place.
	/// </summary>
	public void SetJoyStickAnchoredPos( Vector2 pos )
	{
		m_dpadRectTrans.anchoredPosition = pos;

		m_dpadRectTrans2.anchoredPosition = pos;
	}

	public void SetJoyStickPos( Vector2 pos )
	{
		m_dpadRectTrans.position = pos;
		
		m_dpadRectTrans2.position = pos;
	}

	public void SetDpadSize( float size )
	{
		m_dpad.localScale = size * Vector3.one;
        m_dpad2.localScale = size * Vector3.one;
	}

	/// <summary>
	/// Fills the list only while it is empty. Positions captured on the first call are reused, even
	/// if the buttons move later.
	/// </summary>
	private void GetPlayAnimPos()
	{
		if( m_playAnimObjInitPos.Count == 0 )
		{
			for( int i = 0; i < m_playAnimObjs.Count; ++i )
			{
				m_playAnimObjInitPos.Add(m_playAnimObjs[i].transform.localPosition);
			}
		}
	}

	/// <summary>
	/// Tweens last 0.3. iTween.Stop first cancels any running tween on the object so opposite moves
	/// do not overlap.
	/// </summary>
	private void PlayAnim( bool isReverse )
	{
		float timeTemp = 0.3f;
		for(int i = 0; i < m_playAnimObjs.Count; ++i )
		{
			iTween.Stop( m_playAnimObjs[i] );
			if( !isReverse )
			{
				Hashtable hash = new Hashtable();
				
				hash.Add("time", timeTemp );
				hash.Add("position", m_playAnimObjInitPos[i]);
				hash.Add("islocal", true );
				iTween.MoveTo( m_playAnimObjs[i], hash );
				m_playAnimObjs[i].SetActive( true );
				m_playAnimObjs[i].transform.position = m_gasBtn.transform.position;
			}
			else
			{
				Hashtable hash = new Hashtable();
				
				hash.Add("time", timeTemp );
				hash.Add("position", m_gasBtn.transform.position);
				hash.Add("islocal", false );
				iTween.MoveTo( m_playAnimObjs[i], hash );
			}
		}
	}
    /// <summary>
    /// p_index is the number of upward flashes. Each cycle raises alpha from 0.5 to 1.0 and, while
    /// the decremented count is above zero, lowers it back to 0.5 and recurses. For p_index = 2:
    /// count 1, up, down, recurse; count 0, up, stop, ending at alpha 1.
    /// </summary>
    public void ShineFlashBoostButton(int p_index)
    {
        p_index--;

        if (null != m_boostBtn)
        {
            new ELNONEX.Utils.RiLinearTweener(0.5f, 1.0f, 0.25f, 0.0f, (float p_val) => {
                m_boostBtn.image.color = new Color(1, 1, 1, p_val);
            }, 0.03f, () => {
                if (p_index > 0)
                {
                    new ELNONEX.Utils.RiLinearTweener(1.0f, 0.5f, 0.25f, 0.0f, (float p_temp) => 
                    {
                        m_boostBtn.image.color = new Color(1, 1, 1, p_temp);
                    }, 0.03f, () => 
                    {
                        ShineFlashBoostButton(p_index);
                    });
                }
            });
        }
    }

    /// <summary>
    /// Same flash cycle as ShineFlashBoostButton, applied to the reverse button's alpha.
    /// </summary>
    public void ShineFlashReverseButton(int p_index)
    {
        p_index--;

        if (null != m_boostBtn)
        {
            new ELNONEX.Utils.RiLinearTweener(0.5f, 1.0f, 0.25f, 0.0f, (float p_val) =>
            {
                m_reverseBtn.image.color = new Color(1, 1, 1, p_val);
            }, 0.03f, () =>
            {
                if (p_index > 0)
                {
                    new ELNONEX.Utils.RiLinearTweener(1.0f, 0.5f, 0.25f, 0.0f, (float p_temp) =>
                    {
                        m_reverseBtn.image.color = new Color(1, 1, 1, p_temp);
                    }, 0.03f, () =>
                    {
                        ShineFlashReverseButton(p_index);
                    });
                }
            });
        }
    }

	/// <summary>
	/// Polls Joystick1 buttons with GetKeyDown/GetKeyUp, so each press and release fires once.
	/// Mapping: 11 gas, 13 boost, 14 jump, 10 or 15 reverse, 4 up, 6 down, 7 left, 5 right, and 12
	/// handbrake flick.
	/// </summary>
	private void OnJoyStick(float deltaTime)
	{
		m_timeCheckInputJoystickCurrent -= deltaTime;
		
		if( m_timeCheckInputJoystickCurrent <= 0 )
		{
			m_timeCheckInputJoystickCurrent = m_timeCheckInputJoystick;
		}

		if( Input.GetKeyDown(KeyCode.Joystick1Button12) )
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_HandbrakeFlick);
		}

		// The player list shows while button 8 is held, only when the game is not single-player.
		if (Input.GetKeyDown (KeyCode.Joystick1Button8) && !Services.Get<NetworkDataManager>().IsSinglePlayer()) {
			Services.Get<EventManager>().SendEvent ( 
				EGameEvents.MainGame_ShowPlayerList,
				true
				);
		}

		if (Input.GetKeyUp (KeyCode.Joystick1Button8) && !Services.Get<NetworkDataManager>().IsSinglePlayer()) {
			Services.Get<EventManager>().SendEvent ( 
				EGameEvents.MainGame_ShowPlayerList,
				false
				);
		}

		if( Input.GetKeyDown(KeyCode.Joystick1Button11) )
		{
			OnGasBtnDown();
		}

		if( Input.GetKeyUp(KeyCode.Joystick1Button11) )
		{
			OnGasBtnUp();
		}
		
		if( Input.GetKeyDown(KeyCode.Joystick1Button13) )
		{
			OnBoostBtnDown();
		}

		if( Input.GetKeyUp(KeyCode.Joystick1Button13) )
		{
			OnBoostBtnUp();
		}
		
		if( Input.GetKeyDown(KeyCode.Joystick1Button14) )
		{
			OnJumpBtnDown();
		}

		if( Input.GetKeyUp(KeyCode.Joystick1Button14) )
		{
			OnJumpBtnUp();
		}
		
		// Either button triggers reverse, so pressing both sends two down events in one frame.
		if( Input.GetKeyDown(KeyCode.Joystick1Button10) ||
			Input.GetKeyDown(KeyCode.Joystick1Button15) )
		{
			OnReverseBtnDown();
		}

		if( Input.GetKeyUp(KeyCode.Joystick1Button10) ||
			Input.GetKeyUp(KeyCode.Joystick1Button15) )
		{
			OnReverseBtnUp();
		}

		if (Input.GetKeyDown (KeyCode.Joystick1Button4)) {
			OnUpBtnDown ();
		}
		
		if (Input.GetKeyUp (KeyCode.Joystick1Button4)) {
			OnUpBtnUp ();
		}
		
		if (Input.GetKeyDown (KeyCode.Joystick1Button6)) {
			OnDownBtnDown ();
		}
		
		if (Input.GetKeyUp (KeyCode.Joystick1Button6)) {
			OnDownBtnUp ();
		}
		
		if (Input.GetKeyDown (KeyCode.Joystick1Button7)) {
			OnLeftBtnDown ();
		}
		
		if (Input.GetKeyUp (KeyCode.Joystick1Button7)) {
			OnLeftBtnUp ();
		}
		
		if (Input.GetKeyDown (KeyCode.Joystick1Button5)) {
			OnRightBtnDown ();
		}
		
		if (Input.GetKeyUp (KeyCode.Joystick1Button5)) {
			OnRightBtnUp ();
		}


		
		// Axes from the Input Manager, each in the range -1 to 1.
		float h = Input.GetAxis("Horizontal");
		float v = Input.GetAxis("Vertical");


		// Defaults to the analog axes. This is overwritten below when any arrow is held.
		GameEvents.EventJoyStickMoveData data = new GameEvents.EventJoyStickMoveData();
		data.DeltaMove = new Vector2(h,v);

		// Held arrows replace the axes with digital values, with right winning over left and up
		// over down. Left+up gives (-1, 1), and left+right gives h = 1.
		if( boolBtnArrows[BTN_UP_INDEX] || boolBtnArrows[BTN_DOWN_INDEX] || boolBtnArrows[BTN_LEFT_INDEX] || boolBtnArrows[BTN_RIGHT_INDEX] )
		{
			if( boolBtnArrows[BTN_RIGHT_INDEX] )
			{
				h = 1f;
			}
			else if( boolBtnArrows[BTN_LEFT_INDEX] )
			{
				h = -1f;
			}
			else
			{
				h = 0f;
			}

			if( boolBtnArrows[BTN_UP_INDEX] )
			{
				v = 1f;
			}
			else if( boolBtnArrows[BTN_DOWN_INDEX] )
			{
				v = -1f;
			}
			else
			{
				v = 0f;
			}
			data.DeltaMove = new Vector2(h,v);
			Services.Get<EventManager>().SendEvent ( EGameEvents.VirtualJoystick_MoveUpdate, data );
		}
		else
		{
			// Without held arrows, the axis data is sent every frame, including (0, 0), but only
			// while _joystickDelta is zero.
			if( _joystickDelta == Vector2.zero )
			{
				Services.Get<EventManager>().SendEvent ( EGameEvents.VirtualJoystick_MoveUpdate, data );
			}
		}


	}

	/// <summary>
	/// Left-handed puts the left root in the bottom-right corner and the buttons in the bottom-left
	/// with pivot x 0.2. Right-handed mirrors this with pivot x 1. Offsets stay relative to the new
	/// corner.
	/// </summary>
	public void ReverseController( bool leftHanded )
	{
		if( leftHanded )
		{
			SetLeftRootAnchorsMax( new Vector2(1.0f, 0.0f) );
			SetLeftRootAnchorsMin( new Vector2(1.0f, 0.0f) );
			SetLeftRootPivot( new Vector2(1.0f, 0.0f) );
			
			SetBtnRootAnchorsMax( new Vector2(0.0f, 0.0f) );
			SetBtnRootAnchorsMin( new Vector2(0.0f, 0.0f) );
			SetBtnRootPivot( new Vector2(0.2f, 0.0f) );
		}
		else
		{
			SetLeftRootAnchorsMax( new Vector2(0.0f, 0.0f) );
			SetLeftRootAnchorsMin( new Vector2(0.0f, 0.0f) );
			SetLeftRootPivot( new Vector2(0.0f, 0.0f) );
			
			SetBtnRootAnchorsMax( new Vector2(1.0f, 0.0f) );
			SetBtnRootAnchorsMin( new Vector2(1.0f, 0.0f) );
			SetBtnRootPivot( new Vector2(1.0f, 0.0f) );
		}
	}

    /// <summary>
    /// Hides everything first, then shows one layout. Types with no case stay fully hidden.
    /// SimpleControl also moves boost and reverse to fixed anchored offsets, which the reset undoes
    /// next time.
    /// </summary>
    public void VisibleUIByType(ri.Joystick.JoyStickType type)
	{
		ResetJoystickButton();

		switch( type )
		{
		case ri.Joystick.JoyStickType.DPad:
			SetDpadVisible( true );
			SetRightHandBtnsVisible( true );
			break;
		case ri.Joystick.JoyStickType.DPad2:
            SetDpad2Visible(true);
			SetRightHandBtnsVisible( true );
			break;
		case ri.Joystick.JoyStickType.JoyStick:
			SetJoyStickVisible( true );
			SetRightHandBtnsVisible( true );
			break;
		case ri.Joystick.JoyStickType.SimpleControl:
			SetDpadVisible( true );
			SetReverseBtnVisible( true );
			SetBoostBtnVisible( true );
			SetBoostBtnPos( new Vector2(335f, 0f) );
			SetReverseBtnPos( new Vector2(0f, 200f) );
			VisibleSimpleCtrlJumpBtn( true );
			break;
		case ri.Joystick.JoyStickType.JoyStickMoba:
			SetMobaJoystick( true );
			SetCircleButton( true );
			break;
		case ri.Joystick.JoyStickType.DpadMoba:
			SetMobaDpadVisible( true );
			SetCircleButton( true );
			SetMobaUpDownBtnVisible( false );
			break;
		case ri.Joystick.JoyStickType.Dpad2Moba:
			SetMobaDpadVisible( true );
			SetCircleButton( true );
			SetMobaUpDownBtnVisible( true );
			break;
        case ri.Joystick.JoyStickType.AutoDrive:
			VisibleCrashOfCarBtns(true);
			break;
        }
	}

	/// <summary>
	/// Hides every layout and returns boost and reverse to anchored (0, 0). The Moba dpad
	/// children's visibility and trigger areas are left as they are.
	/// </summary>
	public void ResetJoystickButton()
	{
		SetBoostBtnPos( Vector2.zero );
		SetReverseBtnPos( Vector2.zero );
		VisibleSimpleCtrlJumpBtn( false );
		VisibleDashBtn( false );
		SetDpadVisible( false );
		SetDpad2Visible( false );
		SetJoyStickVisible( false );
		SetOldBrakeJumpBoostBtnsVisible( false );
		SetReverseBtnVisible(false);
		VisibleGasBtn(false);
		VisibleDashBtn(false);
		
		SetCircleButton( false );
		SetMobaDpadVisible( false );
		SetCircleButton( false );
		SetMobaJoystick( false );

		VisibleCrashOfCarBtns(false);
	}
}
