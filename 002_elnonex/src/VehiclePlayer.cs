/*
 * Drives a player car from per-step button and stick input: boost, throttle, handbrake, jump, air
 * rotation and directional double-jump flips, plus optional steering assist that aims at the ball.
 * ApplyInput is the entry point; it sets throttle, boost and handbrake state, then runs
 * PhysicsUpdate, which advances the jump counters in ActionFixedUpdate and steers through MoveCar.
 * Update runs separately, once per frame, to apply air rotation and fade the boost jet particles.
 * Jump state lives in m_Jump, m_JumpSecond, m_isAirJump and m_isBicycle, which ActionJump sets and
 * ActionFixedUpdate advances and clears on landing.
 */
using UnityEngine;

using ri;
using ELNONEX;
using ELNONEX.Utils;
using ELNONEX.Event;
using static GameEvents;
using ri.MainGame;
using ri.Joystick;
using ELNONEX.Joystick;

public class VehiclePlayer : VehicleBase
{
	#region Private
	Vector3 m_CarDir;

	GameObject m_Spitfire;

	Transform m_trBall;
	/// <summary>
	/// Goal position the car aims at, set in Start from the team: z = -21 for Blue and +21 for any
	/// other team. Assist_Drive and MoveCar use it.
	/// </summary>
	Vector3 m_vGoal;

	/// <summary>
	/// Boost jet intensity in 0..1, used as the lerp factor for particle lifetimes. Each Boost call
	/// adds 0.4 and each Update removes 0.2.
	/// </summary>
	float m_fBoost;
	LineRenderer m_LineRenderer;
	LineRenderer m_LineBall;
	private DebugDataManager CarDebugDataManager;

	private CarCamera m_CarCamera;

	/// <summary>
	/// When set, MoveCar replaces or adjusts the stick's steering with Assist_Drive's output. The
	/// range and sensitivity fields below tune it.
	/// </summary>
	public bool m_bAssistDrive;
	public float m_fAssistDriveValue = 1;
	public float m_fAssistDriveRange = 5;
	public float m_fAssistDriveRangeSensitive = 0.8f;

	public bool m_bAssistShoot;
	public float m_fAssistShootValue = 1;

	private JoystickManager m_joystickManager = new JoystickManager();

	public float m_fBoostForceGround;
	public float m_fBoostForceAir;

	bool m_isJump;

	/// <summary>
	/// Right and left jet particle systems with their glows, in the order found in Start. Their
	/// original lifetimes are kept so that boost can scale back up to them.
	/// </summary>
	ParticleSystem[] m_Particles = new ParticleSystem[4];
	float[] originalLifetime = new float[4];

	/// <summary>
	/// When false, ApplyInput ignores throttle and boost, and the rigidbody position is frozen.
	/// </summary>
	bool m_canMove;

	#region Input
	const int SPEED_FORWARD = 1;
	const int SPEED_BACKWARD = -1;

	float m_axisCurrent;
	#endregion

	const int EVENT_SHAKE_CAMERA = 554;
	const int EVENT_FLIP_TYPE_CHANGED = 598;
	#endregion

	#region DoubleJump
	[Header("DoubleJump")]
	public float DoubleJumpMain = 23.5f;
	public float DoubleJumpMain_impulse = 10f;

	public float DoubleJumpSide = 25.8f;
	public float DoubleJumpSide_impulse = 3.6f;

	public float DoubleJumpHeightDecrease = 0.5f;
	#endregion

	#region JoyStick
	[Header("JoyStick")]
	public float JoyStickJumpValue = 25f;
	#endregion

	[Header("Jump")]
	public float Drag = 0.1f;
	public float JumpForce = 3f;
	public float SecondJumpForce = 1.8f;
	/// <summary>
	/// 0 while on the ground. After the first jump, ActionFixedUpdate adds 1 each physics step, and
	/// the counter is cleared once it passes 50 and the car is fully grounded.
	/// </summary>
	int m_Jump;
	/// <summary>
	/// Set to 1 by the air jump. The next ActionFixedUpdate raises it to 2, which triggers the
	/// second jump exactly once, and it then keeps counting so that FlipType is cleared after 60.
	/// </summary>
	int m_JumpSecond;
	bool m_isAirJump;

	/// <summary>
	/// Set after a directional flip. It stops ActionUpdate's stick-driven air rotation until the
	/// landing reset.
	/// </summary>
	bool m_isBicycle;

	#region Flip
	public enum eFlipType
	{
		None = 0,
		Front,
		Back,
		Left,
		Right,
	}

	eFlipType m_flipType;
	public eFlipType FlipType {
		get{ return m_flipType; }	
		set
		{
			m_flipType = value;
			// Every assignment broadcasts the new value, including a repeat of the same value.
			ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager> ().SendEvent (EVENT_FLIP_TYPE_CHANGED, m_flipType);
		}
	}
	#endregion

	/// <summary>
	/// Gets the services, hides the jets, picks the goal, restores full rear grip and resets jump
	/// state. The child paths under Spitfire must exist, or the GetComponent calls fail.
	/// </summary>
	private void Start () {
		m_joystickManager = new JoystickManager ();
		CarDebugDataManager = ELNONEX.Utils.Services.Get<DebugDataManager> ();

		m_Particles[0] = transform.Find("Spitfire/JetR").GetComponent<ParticleSystem>();
		m_Particles[1] = transform.Find("Spitfire/JetR/Glow").GetComponent<ParticleSystem>();
		m_Particles[2] = transform.Find("Spitfire/JetL").GetComponent<ParticleSystem>();
		m_Particles[3] = transform.Find("Spitfire/JetL/Glow").GetComponent<ParticleSystem>();

		m_CarCamera = Services.Get<MainGameDataManager>().CarCamera;

		// The original lifetimes are saved before zeroing, so the jets stay invisible until Boost
		// lerps them back up.
		for (int i = 0; i < 4; i++) {
			originalLifetime [i] = m_Particles [i].startLifetime;
			m_Particles [i].startLifetime = 0;
		}
		m_trBall = Services.Get<MainGameDataManager>().Ball.transform;

		if (Teamtype == TeamType.Blue) {
			m_vGoal = new Vector3 (0, 0, -21);
		} else {
			m_vGoal = new Vector3 (0, 0, 21);
		}

		m_axisCurrent = 0;

		// m_isHandBreak is cleared first so that HandBrake's transition check matches the
		// full-friction setting applied here.
		m_isHandBreak = false;
		SetRearSlip (ForwardFriction, SidewayFriction);

		RegisterEvents ();

		SyncDataFromMatchVariables ();

		ActionStart ();
	}
		
	void Update () {
		ActionUpdate ();

		// BoostTrail.
		if (m_fBoost > 0) {
			// Fades the jets after boosting stops. From full intensity, five frames take m_fBoost
			// from 1 to about 0; Lerp clamps its factor, so a slightly negative value still gives
			// lifetime 0.
			m_fBoost -= 0.2f;
			for (int i = 0; i < 4; i++) {
				m_Particles [i].startLifetime = Mathf.Lerp (0, originalLifetime [i], m_fBoost);
			}
		} else {
			m_fBoost = 0;
			if (null != m_BoostTrail) {
				m_BoostTrail.SetActive (false);
			}
		}
	}

	void OnDestroy()
	{
		UnregisterEvents ();
	}

	public void ReSet()
	{
		// Stops coroutines, clears the flip, resets the car through CarManager, then freezes and
		// pauses it. The rigidbody is zeroed, made kinematic and put to sleep before the height is
		// snapped to 0.058.
		StopAllCoroutines ();

		SetNeedFlip (false);

		CarManager.Instance.ResetCar (this);

		SetMoveable (false);

		IsPause = true;

		RootRig.velocity = Vector3.zero;
		RootRig.angularVelocity = Vector3.zero;
		RootRig.isKinematic = true;
		RootRig.Sleep ();

		RootTrans.localPosition = new Vector3 (RootTrans.localPosition.x, 0.058f, RootTrans.localPosition.z);
	}

	void RegisterEvents()
	{
		// The listener is created lazily. UnregisterEvents destroys it and sets it to null, so a
		// later registration builds a fresh one.
		if (m_eventListener == null) {
			m_eventListener = new GameEventListener ();
		}

		m_eventListener.ListenForEvent (EGameEvents.MainGame_MatchVariablesChanged, HandleMatchVariablesChanged);

		m_eventListener.ListenForEvent (EGameEvents.MainGame_ShowBallIndicator, HandleShowBallIndicator);
	}

	void UnregisterEvents()
	{
		if (m_eventListener != null) {
			m_eventListener.Destroy ();
			m_eventListener = null;
		}
	}

	/// <summary>
	/// Skipped entirely while the car object is inactive, so the jump counters and steering do not
	/// advance then.
	/// </summary>
	private void PhysicsUpdate () {
		if (!CarTrans.gameObject.activeSelf)
			return;
		
		ActionFixedUpdate ();

		MoveCar ();
	}

	public void SetMoveable( bool canMove )
	{
		m_canMove = canMove;

		if( canMove )
		{
			// FreezePosition leaves rotation free, so a car that cannot move can still tip or
			// rotate.
			RootRig.constraints = RigidbodyConstraints.None;
		}
		else
		{
			RootRig.constraints = RigidbodyConstraints.FreezePosition;
		}

		CarEngineSoundController soundController = GetComponent<CarEngineSoundController> ();
		if (null != soundController) {
			soundController.EnableEngineSound (canMove);
		}
	}
		
	/// <summary>
	/// Runs once per input step. Button slots are 0 forward, 1 backward, 2 boost, 3 jump and 4
	/// handbrake. Its order is throttle or boost, handbrake, jump, then PhysicsUpdate, so a jump
	/// pressed this step is counted in the same ActionFixedUpdate.
	/// </summary>
	public void ApplyInput( Vector2 joyStickAxis, bool[] buttonPressedList)
	{
		m_joystickManager.ButtonPressedList = buttonPressedList;

		this.m_isBoost = m_joystickManager.ButtonPressedList [2] && !this.m_boostLock;
		m_isJump = m_joystickManager.ButtonPressedList [3];
		CarAxis = new Vector2 (joyStickAxis.x, CarAxis.y);

		bool isHandBreak = m_joystickManager.ButtonPressedList [4];

		PlayerManager playerManager = Services.Get<PlayerManager>();
		// For these stick types, while the car moves forward, holding backward while steering acts
		// as handbrake instead of button 4.
		if(playerManager.GetLocalPlayer().JoyStickType == ri.Joystick.JoyStickType.Default 
			|| playerManager.GetLocalPlayer().JoyStickType == ri.Joystick.JoyStickType.JoyStick)
		{
			if (Vector3.Dot (this.transform.forward, RootRig.velocity.normalized) > 0) {				
				isHandBreak = (m_joystickManager.ButtonPressedList [1] && Mathf.Abs (joyStickAxis.x) > 0);
			}
		}

		MatchVariablesDataObject matchVariablesDataObject = Services.Get<MatchVariablesDataObject>();
		// An empty gauge cancels boost unless the match allows infinite boost.
		if (BoostValue <= 0 && !matchVariablesDataObject.BoostInfinite) {
			this.m_isBoost = false;
		}

		if (m_canMove) {
			if (m_isBoost) {
				// Drains the 100-point gauge over BoostTotalTimeInSec of held boost. For example,
				// a 2 s total at deltaTime 0.02 removes 100 / (2 / 0.02) = 1 point per call.
				float colDownBoost = 100/(matchVariablesDataObject.BoostTotalTimeInSec/Time.deltaTime);
				BoostValue -= colDownBoost;
				BoostValue = Mathf.Max (0, BoostValue);
				Boost ();
			} else {
				// Boost also counts as forward, and backward overrides both, so holding forward
				// and backward gives -1.
				int axis = (m_joystickManager.ButtonPressedList [0] || m_joystickManager.ButtonPressedList [2]) ? SPEED_FORWARD : 0;
				axis = m_joystickManager.ButtonPressedList [1] ? SPEED_BACKWARD : axis;
				CarAxis = new Vector2 (CarAxis.x, axis);
				// With no throttle on full ground, speed decays by 6% per call, so the car coasts
				// to a stop.
				if (axis == 0 && IsFullGround) {
					RootRig.velocity *= 0.94f;
				}
			}
		}

		HandBrake (isHandBreak);

		if (m_isJump) {
			ActionJump ();
		}

		// Re-applies the freeze after the handbrake and jump code, so a car that cannot move stays
		// pinned once it is on the ground.
		if (!m_canMove && IsGround) {
			RootRig.constraints = RigidbodyConstraints.FreezePosition;
		}
		PhysicsUpdate ();
	}

	void AdjustAxisBySensitive()
	{
	}

	public void MoveCar () {
		Vector2 joystickAxis = CarAxis;

		AdjustAxisBySensitive ();

		m_axisCurrent = joystickAxis.x;

		if (m_bAssistDrive) {
			float distToball = Vector3.Distance (m_trBall.position, CarTrans.position);
			float dir = Vector3.Dot (CarTrans.forward.normalized, (m_vGoal - CarTrans.position).normalized);
			// Near the ball and facing the target goal, steering is pulled toward an offset aim
			// point. Away from it, assistance applies only when the player is not steering.
			// Otherwise m_axisCurrent keeps the stick's steering.
			if (distToball <= m_fAssistDriveRange && dir > 0) {
				m_axisCurrent = Assist_Drive (CarAxis.x, m_fAssistDriveRangeSensitive, true);
			} else if (Mathf.Abs (joystickAxis.x) == 0) {
				m_axisCurrent = Assist_Drive (CarAxis.x, m_fAssistDriveValue);
			}
		}

		// The steering that is used comes from m_axisCurrent, which holds the stick's x unless
		// assistance replaced it.
		joystickAxis.x = m_axisCurrent;

		Move (joystickAxis.x, joystickAxis.y);
		// CurrentSpeed is taken right after Move, from the rigidbody's current velocity.
		CurrentSpeed = RootRig.velocity.magnitude;

		if (IsFullGround) {
			if (Mathf.Abs(CarAxis.x) == 0) {
				float dot = Vector3.Dot (RootRig.velocity.normalized, RootTrans.forward);
				// && binds before ||. Without steering, moving forward while asking for reverse,
				// or the opposite, cuts velocity by 14% per call as a brake.
				if (dot > 0 && CarAxis.y < 0 || dot < 0 && CarAxis.y > 0) {
					RootRig.velocity *= 0.86f;
				}
			}
		}
	}

	public void Boost()
	{
		// A nearly stopped car is given a 1 unit/s forward velocity first, so that boost starts
		// along the car's facing.
		if( RootRig.velocity.magnitude < 1 )
		{
			RootRig.velocity = CarTrans.forward;
		}

		m_CarCamera.FastShake();

		Vector3 boostForce;
		// m_Jump > 0 means the car is in a jump, so the air force applies even before the car has
		// left the ground.
		if (m_Jump > 0) {
			boostForce = CarTrans.forward * m_fBoostForceAir;
		} else {
			boostForce = CarTrans.forward * m_fBoostForceGround;
		}
		RootRig.AddForce( boostForce, ForceMode.Acceleration );

		// BoostTrail.
		m_fBoost += 0.4f;
		if( m_fBoost > 1.0f )
		{
			m_fBoost = 1.0f;
		}
		for (int i = 0; i < 4; i++) {
			m_Particles [i].startLifetime = Mathf.Lerp (0, originalLifetime [i], m_fBoost);
		}

		if( null != m_BoostTrail )
		{
			m_BoostTrail.SetActive( true );
		}
	}

	public void HandBrake( bool enable )
	{
		// Airborne calls change nothing, including m_isHandBreak, so the brake state is only
		// switched on the ground.
		if (!IsGround)
			return;
		
		// Friction only changes on an off-to-on or on-to-off transition. Zero rear stiffness lets
		// the back slide, and releasing restores the configured friction.
		if( !m_isHandBreak && enable )
		{
			SetRearSlip( 0.0f, 0.0f );
		}
		else if( m_isHandBreak && !enable )
		{
			SetRearSlip( ForwardFriction, SidewayFriction );
		}

		m_isHandBreak = enable;
	}

	private void SetRearSlip( float curForwardStiffness, float curSidewayStiffness )
	{
		SetStiffness (WheelRR, curForwardStiffness, curSidewayStiffness);
		SetStiffness (WheelRL, curForwardStiffness, curSidewayStiffness);

		// If we want drifting, turn off Steer Helper. (Off when 0.0f)
		if( curForwardStiffness == 0.0f || curSidewayStiffness == 0.0f )
		{
			SteerHelperValue = 0f;
		}
		else
		{
			SteerHelperValue = 1f;
		}
	}

	private void SetStiffness(WheelCollider wheelCollider, float curForwardStiffness, float curSidewayStiffness)
	{
		// WheelFrictionCurve is a struct, so each curve is copied, edited and assigned back;
		// editing the property's copy alone would have no effect.
		WheelFrictionCurve tempCurveFF = wheelCollider.forwardFriction;
		tempCurveFF.stiffness = curForwardStiffness;
		wheelCollider.forwardFriction = tempCurveFF;

		WheelFrictionCurve tempCurveSF = wheelCollider.sidewaysFriction;
		tempCurveSF.stiffness = curSidewayStiffness;
		wheelCollider.sidewaysFriction = tempCurveSF;
	}

	#region PlayAnimation
	private void CheckIsLanding()
	{
		if( LastGroundStatus != IsGround && LastGroundStatus == IsGround == false )
		{
			StopAllCoroutines ();
			IsPlayDoubleJumpAnim = false;

			// The landing camera shake is sent only for human-driven cars, with its strength and
			// duration taken from the match variables.
			if( !IsAI )
			{
				EventCameraShakeData eventCameraShake = new EventCameraShakeData();
				MatchVariablesDataObject matchVariablesDataObject = Services.Get<MatchVariablesDataObject>();
				eventCameraShake.Amount = new Vector3(matchVariablesDataObject.CameraShakeLanding, 0, 0);
				eventCameraShake.Time = matchVariablesDataObject.CameraShakeLandingTime;
				Services.Get<EventManager>().SendEvent(EVENT_SHAKE_CAMERA, eventCameraShake);
			}
		}

		LastGroundStatus = IsGround;
	}
	#endregion

	bool CanTurnBack()
	{
		return (RootRig.velocity.sqrMagnitude < 0.01f && !IsPlayDoubleJumpAnim);
	}

	private void shakeCamera()
	{		
		EventCameraShakeData eventCameraShake = new EventCameraShakeData();
		eventCameraShake.Amount = Vector3.one*0.8f;
		eventCameraShake.Time = 0.2f;
		Services.Get<EventManager>().SendEvent(EVENT_SHAKE_CAMERA, eventCameraShake);
	}

	private void boostShake()
	{	
		EventCameraShakeData eventCameraShake = new EventCameraShakeData();
		eventCameraShake.Amount = Vector3.one*0.8f;
		eventCameraShake.Time = 0.2f;
		Services.Get<EventManager>().SendEvent(EVENT_SHAKE_CAMERA, eventCameraShake);
	}

	#region EventHandler
	private EventResult HandleMatchVariablesChanged(object eventData)
	{
		SyncDataFromMatchVariables ();
		return null;
	}

	EventResult HandleShowBallIndicator( object eventData )
	{
		// eventData must be a boxed bool. It shows or hides the Arrows child under Root.
		GameObjectUtils.FindChild (Root, "Arrows").SetActive((bool)eventData);
		return null;
	}

	void SyncDataFromMatchVariables()
	{	}
	#endregion

	#region Jump
	void ActionStart()
	{
		m_Jump = 0;
		m_JumpSecond = 0;
		// Raising the rigidbody's angular velocity cap lets the large flip torques below take full
		// effect instead of being clamped.
		RootRig.maxAngularVelocity = 500;
		RootRig.drag = Drag;
		m_isAirJump = false;
		m_isBicycle = false;
	}

	public void ActionJump()
	{
		// A first jump pushes the car up along its own up axis and clears any spin. A press during
		// the jump sets up the one air jump, which ActionFixedUpdate carries out.
		if( m_Jump == 0 ) {
			RootRig.AddForce (transform.up * JumpForce, ForceMode.VelocityChange);
			RootRig.angularVelocity = Vector3.zero;
			m_Jump = 1;
			m_CarDir = transform.forward;
			m_CarDir.y = 0.2f;
			m_CarDir.Normalize();
			shakeCamera();
		} else {
			if( !m_isAirJump ) {
				m_isAirJump = true;
				m_JumpSecond = 1;
	           	shakeCamera();
			}
		}
	}
		
	/// <summary>
	/// While in a jump, the stick adds spin about the car's pitch axis or yaw axis, whichever stick
	/// axis is larger. Spin weakens with horizontal speed: the factor is 1 at rest, 0.65 at 6 and
	/// 0.3 at 12 or more.
	/// </summary>
	void ActionUpdate(){
		// JoyStick
		float xJoyStickAxis = Mathf.Abs(JoystickAxis.x);
		float zJoyStickAxis = Mathf.Abs(JoystickAxis.y);
		if (m_Jump > 0 && xJoyStickAxis+zJoyStickAxis > 0 && !m_isBicycle) {			
			Vector3 addEuler = Vector3.zero;
			if (zJoyStickAxis > xJoyStickAxis) {
				addEuler.x = JoystickAxis.y * Time.deltaTime*JoyStickJumpValue;
			} else {
				addEuler.y = JoystickAxis.x * Time.deltaTime*JoyStickJumpValue;
			}
			Vector3 velocity = RootRig.velocity;
			velocity.y = 0;
			float f = velocity.magnitude / 12;
			float ff = Mathf.Lerp (1, 0.3f, f);

			RootRig.angularVelocity += transform.localRotation * (addEuler * ff);
		}
	}

	/// <summary>
	/// Counts physics steps for both jumps, clears jump state on landing, expires the flip type and
	/// carries out the second jump.
	/// </summary>
	void ActionFixedUpdate()
	{		
		if( m_Jump > 0 ) {
			m_Jump++;
		}
		if( m_JumpSecond > 0 ) {
			m_JumpSecond++;
		}
		// Requiring more than 50 steps keeps the jump from being reset while the wheels still
		// touch the ground at take-off.
		if( m_Jump > 50 && IsFullGround ) {
			m_Jump = 0;
			m_isAirJump = false;
			m_isBicycle = false;				
			m_CarCamera.FastShake();
			shakeCamera();
		}
		if (FlipType != eFlipType.None && m_JumpSecond > 60) {
			FlipType = eFlipType.None;
		}

		// The air jump sets m_JumpSecond to 1, the increment above raises it to 2, and the ++ at
		// the end moves it past 2, so this block runs once per air jump.
		if (m_JumpSecond == 2 && m_isAirJump) {
			float xJoyStickAxis = Mathf.Abs(JoystickAxis.x);
			float zJoyStickAxis = Mathf.Abs(JoystickAxis.y);
			if (xJoyStickAxis + zJoyStickAxis > 0) {
				// A stick-driven flip first scales vertical velocity by DoubleJumpHeightDecrease
				// (0.5 by default, halving it). It then spins the car and pushes it along the
				// stick direction, tilted upward by 0.2 before normalising.
				RootRig.velocity = new Vector3 (RootRig.velocity.x,
					RootRig.velocity.y * DoubleJumpHeightDecrease,
					RootRig.velocity.z);

				if (zJoyStickAxis > xJoyStickAxis) {
					// - Front/Back
					Vector3 dir;
					if( JoystickAxis.y > 0 )
					{
						dir = transform.forward;
						dir.y = 0.2f;
						dir.Normalize();
						RootRig.AddRelativeTorque(Vector3.right * DoubleJumpMain, ForceMode.VelocityChange);
						RootRig.AddForce(dir * DoubleJumpMain_impulse, ForceMode.VelocityChange);
						FlipType = eFlipType.Front;
					}
					else
					{
						dir = -transform.forward;
						dir.y = 0.2f;
						dir.Normalize();
						RootRig.AddRelativeTorque(Vector3.left * DoubleJumpMain, ForceMode.VelocityChange);
						RootRig.AddForce(dir * DoubleJumpMain_impulse, ForceMode.VelocityChange);
						FlipType = eFlipType.Back;
					}

				} else {
					// - Left/Right
					Vector3 dir;
					if (JoystickAxis.x > 0 ) {
						dir = transform.right;
						dir.y = 0.2f;
						dir.Normalize();
						RootRig.AddRelativeTorque(Vector3.back * DoubleJumpSide, ForceMode.VelocityChange);
						RootRig.AddForce(dir * DoubleJumpSide_impulse, ForceMode.VelocityChange);
						FlipType = eFlipType.Right;
					} else {
						dir = -transform.right;
						dir.y = 0.2f;
						dir.Normalize();
						RootRig.AddRelativeTorque(Vector3.forward * DoubleJumpSide, ForceMode.VelocityChange);
						RootRig.AddForce(dir * DoubleJumpSide_impulse, ForceMode.VelocityChange);
						FlipType = eFlipType.Left;
					}
				}

				// Adds half of the horizontal velocity read here as an extra push. Because the
				// vertical part is zeroed, the flip gains no extra height from it.
				Vector3 velocity = RootRig.velocity;
				velocity.y = 0;
				velocity *= 0.5f;
				RootRig.AddForce (velocity, ForceMode.VelocityChange);

				m_isBicycle = true;
			} else {
				// With the stick centred, the second jump is a plain upward velocity boost with no
				// flip.
				RootRig.AddForce(Vector3.up * SecondJumpForce, ForceMode.VelocityChange);
			}

			m_JumpSecond++;
		}
	}
	#endregion

	#region Assist
	/*
	 * Assist_Drive.
	 */
	private Vector3 GetForceAimBallScale( float axisX )
	{
		// Gives the sideways offset for the aim point, perpendicular to the horizontal ball-to-car
		// direction. Its length is up to 0.5 × |axisX|, and the side follows the sign of axisX. A
		// stick at 0 gives no offset.
		if( axisX == 0 )
			return new Vector3 ();

		float scale = 0.5f;
		Vector3 dirBall_car = (CarTrans.position - m_trBall.position).normalized;
		Vector2 dir2D_ball_car = new Vector2 (dirBall_car.x, dirBall_car.z);

		if (axisX < 0) {
			return (scale * Mathf.Abs (axisX)) * new Vector3 (dir2D_ball_car.y, 0, -dir2D_ball_car.x);
		} else {
			return (scale * Mathf.Abs (axisX)) * new Vector3 (-dir2D_ball_car.y, 0, dir2D_ball_car.x);
		}
	}

	/// <summary>
	/// Returns a steering value in -sensitiveValue..sensitiveValue that turns the car toward the
	/// ball, or toward a point just behind it when a shot on goal lines up.
	/// </summary>
	public float Assist_Drive( float axisX, float sensitiveValue, bool isForceAimBall = false )
	{
		Vector3 target;
		Vector3 ball = m_trBall.position;
		if (isForceAimBall) {
			ball += GetForceAimBallScale (axisX);
		}
		Vector3 me = transform.position;
		Vector3 dirBallMe = transform.forward;
		Vector3 targetGoal = (m_vGoal-ball).normalized;

		float dot1 = Vector3.Dot((ball - me).normalized, dirBallMe);
		float dot2 = Vector3.Dot((targetGoal), dirBallMe);
		// When the car faces both the ball and the ball-to-goal direction (dot > 0.3 for each), it
		// aims 0.5 units behind the ball on the goal line.
		if (0.3f < dot1 && 0.3f < dot2) {
			target = ball - targetGoal.normalized * 0.5f;
		} else {
			target = ball;
		}

		Vector3 dir = (target - transform.position).normalized;

		float angle = Vector3.Angle( dirBallMe, dir );
		// The angle is mapped linearly to steering. For example, 45° at sensitivity 0.8 gives 0.4,
		// and 3° gives about 0.027, which is raised to the 0.1 floor so that small errors still
		// turn the car.
		float stickAxisX = Mathf.Clamp01( angle / 90.0f ) * sensitiveValue;
		if( stickAxisX > 0.01f && stickAxisX < 0.1f )
		{
			stickAxisX = 0.1f;
		}

		// In Unity's left-handed axes, a negative y cross product means the target is to the left,
		// so the steering is negated.
		if( Vector3.Cross( dirBallMe, dir ).y < 0 )
		{
			stickAxisX = -stickAxisX;
		}

		return stickAxisX;
	}

	/*
	 * Assist_Shoot.
	 */
	public Vector3 Assist_Shoot( Vector3 _force )
	{
		Vector3 target = m_vGoal - m_trBall.position;
		Vector3 currentDir = _force;

		Debug.DrawLine( m_trBall.position, m_trBall.position + target, Color.white, 10 );
		Debug.DrawLine( m_trBall.position, m_trBall.position + currentDir, Color.yellow, 10 );

		Debug.DrawLine( m_trBall.position, m_trBall.position + currentDir * 10, Color.cyan, 10 );

		return currentDir;
	}
	#endregion

	#region Joystick
	/// <summary>
	/// These axes live in JoystickManager, so reads and writes go straight through to its shared
	/// state.
	/// </summary>
	public Vector2 JoystickAxis
	{
		get{
			return m_joystickManager.JoystickAxis;
		}
		set{
			m_joystickManager.JoystickAxis = value;
		}
	}

	public Vector2 CarAxis
	{
		get{
			return m_joystickManager.CarAxis;
		}
		set{
			m_joystickManager.CarAxis = value;
		}
	}

	public Vector2 AirAxis
	{
		get{
			return m_joystickManager.AirAxis;
		}
	}
	#endregion

	public bool GetIsBicyle()
	{
		return m_isBicycle;
	}
}
