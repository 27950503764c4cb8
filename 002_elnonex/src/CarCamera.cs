/*
 * Builds and drives the in-match chase camera. The constructor instantiates a camera rig and a
 * separate helper object given the ball transform, looks up child cameras, image effects and
 * animations, subscribes to game events, loads tuning values and starts an intro animation. Each
 * Update(float) places the rig behind the player, oriented either by the car's heading (FollowCar)
 * or by the helper object's yaw (FollowBall), then applies drift sway, camera easing and shake.
 * Event handlers toggle goal state, reload tuning, and run timed flash or grayscale tweens. Other
 * entry points serve replay playback, drag-to-look and the winner announce and end-card UI, during
 * which Update does nothing.
 */
using System;
using UnityEngine;
using ri.MainGame;
using ELNONEX;
using ELNONEX.Utils;
using ELNONEX.Event;
using ELNONEX.ImageEffect;
using UnityStandardAssets.ImageEffects;
using ELNONEX.Service;
using Utils = ELNONEX.Utils;

/// <summary>
/// Callers drive the rig through Update(float) each frame and must call Destroy to drop the event
/// subscriptions and both instantiated objects.
/// </summary>
public class CarCamera : IDestroyable, IUpdatable
{
	/// <summary>
	/// Selects which tuning value of each pair the starting properties return (the 2 values for
	/// FollowCar, the 1 values otherwise) and which branch Update runs.
	/// </summary>
	public enum CameraMode
	{
		FollowBall,
		FollowCar
	}

	GameObject m_root;

	/// <summary>
	/// Instantiated apart from the root rig, so Destroy removes it separately; in FollowBall its
	/// yaw and pitch steer the rig.
	/// </summary>
	CameraSubObj m_subObj;
	IBulletCameraTarget _player;

	Camera m_camera;
	Camera m_cameraLowBall;
	Camera m_cameraHighBall;

	GameObject m_overviewAnnounce;
	Animator m_overviewAnnounceAnimtor;
	VignetteAndChromaticAberration m_overviewAnnounceEffect;
	CullingBlurImageEffect m_overviewAnnounceCullingBlurEffect;

	Transform m_cameraTransform;

	Animation m_startAnim;

	Transform m_speedLineObj;
	Transform m_speedLineObjChild;

	/// <summary>
	/// Read only by GetFreeModePosition.
	/// </summary>
	float m_rotationDamping = 2.0f;
	/// <summary>
	/// Defaults only; SyncDataFromDebugValue overwrites both from match variables during
	/// construction.
	/// </summary>
	float m_LowBallDistance = 1.1f;
	float m_HighBallDistance = 2.0f;

	/// <summary>
	/// Scratch value: the root's local position right after LookAt, before the vertical offset is
	/// added.
	/// </summary>
	Vector3 StartCameraPosition = Vector3.zero;
	Vector3 StartCameraRotation = Vector3.zero;
	public float distance = 2.0f; // distance from the camera to the car.
	public float height = 3.0f;
	public float damping = 2.0f;
	Vector3 m_audienceViewPos = new Vector3(15, 3, 0);
	Vector3 m_audienceViewRotation = new Vector3(0, -90, 0);
	public float smoothTime = 0.1f;

	/// <summary>
	/// Last speed-line rotation taken while the car was not flipping, reused during flips so the
	/// lines do not spin with the car.
	/// </summary>
	Quaternion m_SpeedLineTempRotation;

	/// <summary>
	/// Pair 1 places the speed-line child ahead of the car facing back; pair 2 places it behind
	/// facing forward for back flips.
	/// </summary>
	Vector3 m_speedLinePosition1 = new Vector3(0, 0.7f, 2.5f);
	Vector3 m_speedLinePosition2 = new Vector3(0, 0.7f, -2.5f);
	Quaternion m_speedLineQuaternion1 = Quaternion.Euler(new Vector3(0, 180, 0));
	Quaternion m_speedLineQuaternion2 = Quaternion.Euler(Vector3.zero);


	/// <summary>
	/// Set by the goal event and cleared by game reset; while true, speed lines stay hidden.
	/// </summary>
	bool m_IsGoal;

	Transform m_transform;
	Transform m_ballTrans;

	GameObjShake m_shakeObj;
	Vector2 m_initEulerAngle;

	GameEventListener m_eventListener;

	/// <summary>
	/// One-off rotation set by FastShake and pulled 80% of the way back to identity on each shake
	/// step.
	/// </summary>
	Quaternion m_qFastShake;

	// 目前使用車輛視角攝影機開關
	Transform m_cameraOverviewCar;

	CameraMode m_curCameraMode;
	/// <summary>
	/// Mode-specific tuning copied from MatchVariablesDataObject; the 1 fields serve FollowBall and
	/// the 2 fields FollowCar through the properties below.
	/// </summary>
	float m_cameraFOV1;
	float m_cameraFOV2;
	float m_cameraYPoint1;
	float m_cameraYPoint2;
	float m_cameraStartingDistance1;
	float m_cameraStartingDistance2;
	float m_cameraTargetHeight1;
	float m_cameraTargetHeight2;
	float m_cameraRotationDamping;
	float m_cameraAngleX;
	float m_cameraLocalPositionY;
	float m_cameraTargetXRevise;

	float m_amountScale;
	float m_timeScale;
	/// <summary>
	/// Reused scratch vector whose y holds -targetHeight for placement and then the local Y offset
	/// within the same Update.
	/// </summary>
	Vector3 m_distanceBias = Vector3.zero;
	Vector3 m_worldForward = Vector3.forward;

	Vector3 m_playerPosition;
	Quaternion m_playerRotation;
	VehicleCtrl.eFlipType m_playerFlipType;
	float m_currentRotationAngle;
	Quaternion m_currentRotation;

	// tween to FOV and other attributes
	float startingCameraFov
	{
		get
		{
			// For example, in FollowCar mode with m_cameraFOV2 = 70 this returns 70 whatever
			// m_cameraFOV1 holds.
			return m_curCameraMode == CameraMode.FollowCar ? m_cameraFOV2 : m_cameraFOV1;
		}
	}
	float startingCameraYPoint
	{
		get
		{
			return m_curCameraMode == CameraMode.FollowCar ? m_cameraYPoint2 : m_cameraYPoint1;
		}
	}
	float startingDistance
	{
		get
		{
			return m_curCameraMode == CameraMode.FollowCar ? m_cameraStartingDistance2 : m_cameraStartingDistance1;
		}
	}
	float targetHeight
	{
		get
		{
			return m_curCameraMode == CameraMode.FollowCar ? m_cameraTargetHeight2 : m_cameraTargetHeight1;
		}
	}
	/// <summary>
	/// Target yaw; in FollowCar it is updated only while the car is grounded, so airborne cars keep
	/// the last ground heading.
	/// </summary>
	float lastRotationAngle;
	private Collider _collider;

	CarCameraController cameraCtrl;
	// shake the camera.
	Vector3 m_shakeAmount = Vector3.zero;
	/// <summary>
	/// m_shakeTime counts down remaining shake seconds; m_shakeScale fades the shake over its final
	/// half second.
	/// </summary>
	float m_shakeScale;
	float m_shakeTime;
	Quaternion m_shakeQuaternion;

	/// <summary>
	/// Sideways offset along the rig's right axis, eased toward +1 or -1 while drifting and back to
	/// 0 otherwise.
	/// </summary>
	float m_driftPosition = 0; //漂移回正
	float m_roofPosition = 0; //越野回正
	/// <summary>
	/// Rate at which the drift offset eases back to zero once drifting stops.
	/// </summary>
	float driftFunATime; //漂移係數
	public Transform lookAtTarget;                  // The transform whose position we will aim to.
	public Transform frameTarget;
	Vector3 direction;
	Vector3 wantedPosition;

	public GameObject Root { get { return m_root; } }
	public Transform RootTrans { get { return m_transform; } }
	/// <summary>
	/// Stays null until SwitchToReplayCamera is first called.
	/// </summary>
	public Transform WorkingCameraTrans { get; private set; }
	public Camera MainCamera { get { return m_camera; } }

	bool m_isAudienceView;
	EndCardView m_endCarView;
	/// <summary>
	/// While true, Update returns at once so the announce pose is not overwritten.
	/// </summary>
	bool m_isAnnounceWinnerUI;

	public Transform CameraOverviewCar { get { return m_cameraOverviewCar; } }

	QualityService.QualityType m_qualityType;

	public CarCameraController CameraCtrl { get { return cameraCtrl; } }

	public bool isAudienceView { set { m_isAudienceView = value; } }

	public CarCamera(IBulletCameraTarget target, Transform ballTrans)
	{
		// Read once; on Low quality ShowSpeedLine keeps the speed lines hidden for the whole
		// match.
		m_qualityType = Utils.Services.Get<QualityService>().GameQualityType;

		var resMgr = Utils.Services.Get<ResourceManager>();

		m_root = UnityEngine.Object.Instantiate(resMgr.Load("Model/CarCamera")) as GameObject;

		var obj = UnityEngine.Object.Instantiate(resMgr.Load("Model/CameraSubObj")) as GameObject;
		m_subObj = obj.GetComponent<CameraSubObj>();
		m_subObj.SetBall(ballTrans);

		_player = target;

		m_camera = Utils.GameObjectUtils.GetChildComponent<Camera>(Root, "CameraObj");

		m_overviewAnnounce = Utils.GameObjectUtils.FindChildByPath(Root, "OverviewAnnounce");
		m_overviewAnnounceAnimtor = m_overviewAnnounce.GetComponent<Animator>();

		m_overviewAnnounceEffect = Utils.GameObjectUtils.GetChildComponentByPath<VignetteAndChromaticAberration>(Root, "OverviewAnnounce/CameraOverviewAnnounce");
		m_overviewAnnounceCullingBlurEffect = Utils.GameObjectUtils.GetChildComponentByPath<CullingBlurImageEffect>(Root, "OverviewAnnounce/CameraOverviewAnnounce");
		m_cameraOverviewCar = Utils.GameObjectUtils.FindChildByPath(Root, "OverviewAnnounce/CameraOverviewCar").transform;

		cameraCtrl = m_camera.gameObject.GetComponent<CarCameraController>();

		m_cameraTransform = m_camera.transform;

		m_shakeObj = Utils.GameObjectUtils.GetChildComponent<GameObjShake>(Root, "CameraObj");

		m_transform = Root.transform;
		m_ballTrans = ballTrans;

		var canvasTrans = Utils.GameObjectUtils.FindChildByPath(Root, "Canvas").transform;

		// m_endCarView is assigned only inside this callback, which is why the end-card setters
		// check it for null before use.
		Utils.Services.Get<ResourceManager>().LoadUIFromBundle<EndCardView>("converted/EndCardUI.prefab", canvasTrans, null, (EndCardView result) =>
		{
			m_endCarView = result;
			m_endCarView.SetLogoActive(false);
			m_endCarView.SetPanelActive(false);
		}, "ui_endcardui", true);

		m_qFastShake = Quaternion.identity;

		m_cameraLowBall = Utils.GameObjectUtils.GetChildComponent<Camera>(Root, "Camera_1");
		m_cameraHighBall = Utils.GameObjectUtils.GetChildComponent<Camera>(Root, "Camera_2");

		m_startAnim = Utils.GameObjectUtils.GetChildComponent<Animation>(Root, "CameraOverviewA");

		m_speedLineObj = Utils.GameObjectUtils.GetChildComponent<Transform>(Root, "SpeedLine");
		m_speedLineObjChild = Utils.GameObjectUtils.GetChildComponent<Transform>(Root, "SpeedLine_Particle");

		// Subscriptions stay live until Destroy releases this listener.
		m_eventListener = new GameEventListener();
		m_eventListener.ListenForEvent(EGameEvents.MainGame_DebugValueChange, HandleDebugValueChange);
		m_eventListener.ListenForEvent(EGameEvents.MainGame_MatchVariablesChanged, HandleMatchVariablesChanged);
		m_eventListener.ListenForEvent(EGameEvents.MainGame_Goal, OnGoal);
		m_eventListener.ListenForEvent(EGameEvents.MainGame_GameReset, OnGameReset);
		m_eventListener.ListenForEvent(EGameEvents.MainGame_CarCrash, OnShowBeDestroyedEffect);
		m_eventListener.ListenForEvent(EGameEvents.MainGame_DestroyOtherCarEffect, OnShowDestructionEffect);

		// Order matters: both sync calls rely on the child cameras, camera and transform looked up
		// above to apply distances, starting position and FOV.
		SyncDataFromDebugValue();
		SyncDataFromMatchVariables();

		var gameMode = Utils.Services.Get<NetworkDataManager>().GameMode;
		// Tutorial and drill modes skip the first second of the intro and start with speed lines
		// hidden; ShowSpeedLine can still show them later.
		if (gameMode == GameMode.FTUE ||
			gameMode == GameMode.Practice_Shooting ||
			gameMode == GameMode.Practice_Goalie ||
			gameMode == GameMode.Practice_HitBall ||
			gameMode == GameMode.Practice_HitBallWithBoost ||
			gameMode == GameMode.Practice_HitBallWithBrake ||
			gameMode == GameMode.Practice_HitBallWithJump)
		{
			m_startAnim["StartingAnim"].time = 1.0f;
			m_speedLineObj.gameObject.SetActive(false);
		}
		else if (gameMode == GameMode.Practice_FreePlay)
		{
			m_startAnim["StartingAnim"].time = 1.0f;
		}
		else
		{
			// Starts the intro later for shorter countdowns; a 3 second countdown plays from 0, a
			// 1 second countdown from 2.
			m_startAnim["StartingAnim"].time = 3 - Utils.Services.Get<MainGameDataManager>().CountdownTimeInSec;
		}

		m_startAnim.Play("StartingAnim");

		// Announces the finished camera, passing this instance as the event data.
		Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_CameraCreated, this);
	}

	public void ChangePlayer(IBulletCameraTarget chanegePlayer)
	{
		_player = chanegePlayer;
	}

	public void SetPosition(Vector3 pos)
	{
		m_transform.position = pos;
	}

	public void SetRotation(Quaternion rotate)
	{
		m_transform.rotation = rotate;
	}

	public void SetBallTrans(Transform ballTrans)
	{
		m_ballTrans = ballTrans;
	}


	/// <summary>
	/// Stops any running tween first so the FOV tween starts cleanly from the current field of view
	/// toward the new mode's value.
	/// </summary>
	public void SetCarCamera(CameraMode _mode)
	{
		m_curCameraMode = _mode;
		// Event payload is true only for FollowCar.
		Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_CameraViewMode, m_curCameraMode == CameraMode.FollowCar);

		cameraCtrl.StopTween();
		cameraCtrl.TweenSwitchFov(m_camera.fieldOfView, startingCameraFov);
	}

	/// <summary>
	/// Shows speed lines above a speed and keeps them aligned with the car; the activeSelf checks
	/// avoid redundant SetActive calls.
	/// </summary>
	void ShowSpeedLine()
	{
		if(m_qualityType == QualityService.QualityType.Low) {
			m_speedLineObj.gameObject.SetActive(false);
			return;
		}

		float carSpeed = _player.GetVelocity().sqrMagnitude;

		var FlipType = _player.GetFlipType();

		// Compares squared speed to 36 to avoid a square root; a speed of 7 gives 49 and shows the
		// lines, 5 gives 25 and hides them.
		if (carSpeed > (6.0f * 6.0f) && m_IsGoal == false)
		{
			if (m_speedLineObj.gameObject.activeSelf == false) {
				m_speedLineObj.gameObject.SetActive(true);
			}
		}
		else
		{
			if(m_speedLineObj.gameObject.activeSelf == true) {
				m_speedLineObj.gameObject.SetActive(false);
			}
		}
		m_speedLineObj.position = _player.GetPosition();
		// Upright driving copies the car rotation and puts the child ahead; during a flip the
		// stored rotation is kept, and only Back flips move the child behind.
		if (FlipType == VehicleCtrl.eFlipType.None)
		{
			m_speedLineObj.rotation = Quaternion.Euler(_player.GetRotation().eulerAngles);
			m_SpeedLineTempRotation = m_speedLineObj.rotation;

			m_speedLineObjChild.localPosition = m_speedLinePosition1;
			m_speedLineObjChild.localRotation = m_speedLineQuaternion1;
		}
		else
		{
			m_speedLineObj.rotation = m_SpeedLineTempRotation;
			if (FlipType == VehicleCtrl.eFlipType.Back)
			{
				m_speedLineObjChild.localPosition = m_speedLinePosition2;
				m_speedLineObjChild.localRotation = m_speedLineQuaternion2;
			}
		}
	}

	/// <summary>
	/// Early exits come first: no player, announce UI, overhead debug view and audience view all
	/// skip the chase placement and the shake step at the end.
	/// </summary>
	public void Update(float deltaTime)
	{
		if (_player == null) {
			return;
		}

		if (m_isAnnounceWinnerUI) {
			return;
		}

		var mainGameDataManger = Utils.Services.Get<MainGameDataManager>();

		var time = mainGameDataManger.RemainTime;

		// Hides the intro animation object once one second or less of match time remains.
		if (time <= 1) {

			if (m_startAnim.gameObject.activeSelf) {
				m_startAnim.gameObject.SetActive(false);
			}
		}

		if (Services.Get<DebugDataManager>().DebugData.UseOverheadCamera)
		{
			var ballPosition = m_ballTrans.position;
			// Overhead debug view: 15 units up at the ball's x and z, looking straight down.
			ballPosition.y = 15;
			m_cameraTransform.position = ballPosition;
			m_cameraTransform.rotation = Quaternion.Euler(90, 90, 0);
			return;
		}

		ShowSpeedLine();
		if (m_isAudienceView)
		{
			m_root.transform.position = m_audienceViewPos;
			m_root.transform.localEulerAngles = m_audienceViewRotation;
			m_cameraTransform.localRotation = Quaternion.identity;
			return;
		}

		if (m_curCameraMode == CameraMode.FollowCar)
		{
			m_playerPosition = _player.GetPosition();
			m_playerRotation = _player.GetRotation();
			lastRotationAngle = _player.IsGround() ? m_playerRotation.eulerAngles.y : lastRotationAngle;

			m_currentRotationAngle = m_root.transform.eulerAngles.y;
			// LerpAngle takes the short way around; current 350, target 10 and factor 0.5 give 0
			// rather than 180.
			m_currentRotationAngle = Mathf.LerpAngle(m_currentRotationAngle, lastRotationAngle, m_cameraRotationDamping * Time.deltaTime);

			m_currentRotation = Quaternion.Euler(m_cameraAngleX, m_currentRotationAngle, 0);

			m_root.transform.position = m_playerPosition;
			m_distanceBias.y = -targetHeight;
			// Moves the rig startingDistance back along the pitched, yawed forward and up by
			// targetHeight; with no pitch or yaw, distance 4 and height 1, a player at the origin
			// puts the rig at (0, 1, -4).
			m_root.transform.position -= m_currentRotation * m_worldForward * startingDistance + m_distanceBias;

			m_subObj.transform.position = m_playerPosition;
			// The helper sits targetHeight above the player in this mode, not back along the
			// camera line.
			m_subObj.transform.position -= m_distanceBias;

			m_playerPosition.y += targetHeight;
			// Aims at a point targetHeight above the car, then adds the local Y offset after
			// aiming so the offset does not change the look direction.
			m_root.transform.LookAt(m_playerPosition);

			StartCameraPosition = m_root.transform.localPosition;

			m_distanceBias.y = m_cameraLocalPositionY;
			m_root.transform.localPosition = StartCameraPosition + m_distanceBias;

			// Adds the roof offset along the rig's up axis.
			m_root.transform.position += m_root.transform.up * m_roofPosition;
			//camera float sideway

			if (_player.IsDrift())
			{
				// Eases toward +1 for positive steering and -1 otherwise at one unit per second,
				// so a sustained drift shifts the view up to one unit sideways.
				m_driftPosition = _player.GetSteering() > 0f ? Mathf.Lerp(m_driftPosition, 1.0f, 1.0f * Time.deltaTime) : Mathf.Lerp(m_driftPosition, -1.0f, 1.0f * Time.deltaTime);
			}
			else
			{
				m_driftPosition = Mathf.Lerp(m_driftPosition, 0.0f, driftFunATime * Time.deltaTime);
			}

			m_root.transform.position += m_root.transform.right * m_driftPosition;

			// Eases the child camera's local z toward -1.3 and y toward 0.
			ReSetCameraZ(-1.3f, 0f, m_cameraTargetXRevise);
		}
		else if (m_curCameraMode == CameraMode.FollowBall)
		{
			m_playerPosition = _player.GetPosition();
			// Target yaw comes from the helper object rather than the car.
			lastRotationAngle = m_subObj.transform.eulerAngles.y;

			m_currentRotationAngle = m_root.transform.eulerAngles.y;
			m_currentRotationAngle = Mathf.LerpAngle(m_currentRotationAngle, lastRotationAngle, m_cameraRotationDamping * Time.deltaTime);

			m_currentRotation = Quaternion.Euler(m_cameraAngleX, m_currentRotationAngle, 0);

			m_distanceBias.y = -targetHeight;
			m_root.transform.position = m_playerPosition;
			m_root.transform.position -= m_currentRotation * m_worldForward * startingDistance + m_distanceBias;

			m_subObj.transform.position = m_playerPosition;
			// Here the helper is placed at the same point as the rig, unlike FollowCar.
			m_subObj.transform.position -= m_currentRotation * m_worldForward * startingDistance + m_distanceBias;

			m_playerPosition.y += targetHeight;
			m_root.transform.LookAt(m_playerPosition);

			StartCameraPosition = m_root.transform.localPosition;

			m_distanceBias.y = m_cameraLocalPositionY;

			m_root.transform.localPosition = StartCameraPosition + m_distanceBias;

			StartCameraRotation = m_root.transform.localRotation.eulerAngles;
			// Starts from the helper's pitch and moves only a fraction toward the rig's own pitch,
			// so the rig mostly follows the helper's tilt.
			float newAngleX = Mathf.LerpAngle(m_subObj.transform.localRotation.eulerAngles.x, StartCameraRotation.x, Time.deltaTime * m_cameraTargetXRevise);

			m_root.transform.localRotation = Quaternion.Euler(newAngleX, StartCameraRotation.y, StartCameraRotation.z);

			// Euler x is in 0 to 360, so a pitch of 320 gives targetX 40; pitch 0 gives 360 and
			// falls to the else branch.
			float targetX = 360 - m_subObj.transform.localRotation.eulerAngles.x;

			if (targetX < 180 && targetX > 20)
			{
				float targetCamZ = 0;
				float targetCamY = 0;

				float dis = targetX - 20;

				// Pulls the camera closer as targetX rises from 20 to 85; targetX 52.5 gives t
				// 0.5, z -1.075 and y -0.035, and Lerp clamps t above 85 to -0.85 and -0.07.
				targetCamZ = Mathf.Lerp(-1.3f, -0.85f, dis / (85.0f - 20.0f));
				targetCamY = Mathf.Lerp(0.0f, -0.07f, dis / (85.0f - 20.0f));

				ReSetCameraZ(targetCamZ, targetCamY, m_cameraTargetXRevise);
			}
			else
			{
				//ResetCameraZ
				ReSetCameraZ(-1.3f, 0f, m_cameraTargetXRevise);
			}
		}

		UpdateCameraShake();
	}

	/// <summary>
	/// Scale is twice the remaining time capped at 1, so shakes run at full strength until the last
	/// half second; 0.25 s left gives 0.5.
	/// </summary>
	void UpdateCameraShakeQuaternion()
	{
		m_shakeQuaternion = Quaternion.identity;

		m_shakeScale = m_shakeTime * 2.0f;
		if (m_shakeScale > 1.0f)
		{
			m_shakeScale = 1.0f;
		}

		if (m_shakeTime > 0.0f)
		{
			float shakeTime = m_shakeTime * 1.5f;
			// Each axis uses a different sine frequency and amplitude, scaled by the stored
			// per-axis amount, to avoid a regular wobble.
			float shakeOffsetX = Mathf.Sin(shakeTime * 13.0f) * 3.0f * m_shakeScale * m_shakeAmount.x;
			float shakeOffsetY = Mathf.Sin((shakeTime * 20.0f) + 3.1426f) * 4.0f * m_shakeScale * m_shakeAmount.y;
			float shakeOffsetZ = Mathf.Sin(shakeTime * 23.0f) * 4.0f * m_shakeScale * m_shakeAmount.z;

			m_shakeTime -= Time.deltaTime;
			m_shakeQuaternion = Quaternion.Euler(shakeOffsetX, shakeOffsetY, shakeOffsetZ);
		}
		else
		{
			// Clamps the timer at zero and leaves the shake rotation at identity.
			m_shakeTime = 0.0f;
		}
	}

	void UpdateCameraShake()
	{
		UpdateCameraShakeQuaternion();
		// Overwrites the child camera's local rotation each call; the fast shake keeps 20% per
		// call, about 4% after two calls.
		m_cameraTransform.localRotation = m_shakeQuaternion * m_qFastShake;
		m_qFastShake = Quaternion.Slerp(m_qFastShake, Quaternion.identity, 0.8f);
	}

	/// <summary>
	/// Drives the camera directly from a given pose and FOV, with the timed shake applied on top of
	/// the look rotation.
	/// </summary>
	public void Update(Vector3 position, Vector3 target, float fieldOfView, bool isLoop)
	{
		m_camera.fieldOfView = fieldOfView;
		m_camera.transform.position = position;

		UpdateCameraShakeQuaternion();

		Vector3 lookDir = target - position;
		Quaternion lookRot = Quaternion.LookRotation(lookDir);
		m_camera.transform.rotation = lookRot * m_shakeQuaternion;
	}

	/// <summary>
	/// Places rig and helper as the FollowBall branch does but from a supplied car position,
	/// without pitch easing, camera easing or shake; the local m_playerPosition hides the field,
	/// which stays unchanged.
	/// </summary>
	public void RecordUpdate(Vector3 carPosition)
	{
		float targetAngle;
		float curAngle;
		Quaternion targetRotation = Quaternion.identity;

		Vector3 Copypos = Vector3.zero;
		Vector3 targetForward = Vector3.zero;
		Vector3 distanceBias = Vector3.zero;
		Quaternion worldForward = Quaternion.identity;

		Vector3 m_playerPosition = carPosition;

		targetAngle = m_subObj.transform.eulerAngles.y;

		lastRotationAngle = targetAngle;

		curAngle = m_root.transform.eulerAngles.y;
		curAngle = Mathf.LerpAngle(curAngle, targetAngle, m_cameraRotationDamping * Time.deltaTime);

		targetRotation = Quaternion.Euler(m_cameraAngleX, curAngle, 0);

		m_root.transform.position = m_playerPosition;
		m_root.transform.position -= targetRotation * m_worldForward * startingDistance + new Vector3(0, -1.0f * targetHeight, 0f);
		m_subObj.transform.position = m_playerPosition;
		m_subObj.transform.position -= targetRotation * m_worldForward * startingDistance + new Vector3(0, -1.0f * targetHeight, 0f);
		Copypos = m_playerPosition;

		Copypos.y = Copypos.y + targetHeight;

		m_root.transform.LookAt(Copypos);

		StartCameraPosition = m_root.transform.localPosition;
		m_root.transform.localPosition = StartCameraPosition + new Vector3(0, m_cameraLocalPositionY, 0f);
	}

	/// <summary>
	/// Runs only the shake step, for frames where the full Update is not used.
	/// </summary>
	public void ShakeUpdate(float deltaTime)
	{
		UpdateCameraShakeQuaternion();
		m_cameraTransform.localRotation = m_shakeQuaternion * m_qFastShake;
		m_qFastShake = Quaternion.Slerp(m_qFastShake, Quaternion.identity, 0.8f);
	}

	/// <summary>
	/// Real time sets the phase, so repeated calls give varying offsets of at most 0.15 degrees on
	/// X and 0.2 on Y and Z.
	/// </summary>
	public void FastShake()
	{
		float shakeScaleScale = 0.05f;
		float time = RiTime.RealTime * 13.0f;
		float shakeOffsetX = Mathf.Sin(time * 13.0f) * 3.0f * shakeScaleScale;
		float shakeOffsetY = Mathf.Sin((time * 20.0f) + 3.1426f) * 4.0f * shakeScaleScale;
		float shakeOffsetZ = Mathf.Sin(time * 23.0f) * 4.0f * shakeScaleScale;
		m_qFastShake = Quaternion.Euler(shakeOffsetX, shakeOffsetY, shakeOffsetZ);
	}

	/// <summary>
	/// The shake object gets the raw values, while the rotational shake uses them scaled by the
	/// match-variable factors.
	/// </summary>
	public void Shake(Vector3 amount, float time)
	{
		m_shakeObj.Shake(amount, time);

		m_shakeAmount = amount * m_amountScale;
		m_shakeTime = time * m_timeScale;
	}

	/// <summary>
	/// Returns a point cameraDistance behind the player along the rig's yaw eased toward 0.
	/// </summary>
	Vector3 GetFreeModePosition(float cameraDistance)
	{
		float wantedRotationAngle = m_transform.eulerAngles.y;
		wantedRotationAngle = Mathf.LerpAngle(wantedRotationAngle, 0, m_rotationDamping * Time.deltaTime);
		Quaternion wantedRotation = Quaternion.Euler(0, wantedRotationAngle, 0);

		Vector3 position = _player.GetPosition();
		position -= wantedRotation * m_worldForward * cameraDistance;

		return position;
	}

	/// <summary>
	/// Returns a point cameraDistance beyond the player, away from the ball; ball (0,0,10), player
	/// at origin and distance 2 give (0,0,-2), and a player on the ball gives the ball position.
	/// </summary>
	Vector3 GetBallModePosition(float cameraDistance)
	{
		Vector3 playerPos = _player.GetPosition();
		Vector3 position = Vector3.one;
		position = m_ballTrans.position - (m_ballTrans.position - playerPos).normalized * (cameraDistance + Vector3.Distance(playerPos, m_ballTrans.position));

		return position;
	}

	/// <summary>
	/// The listener is nulled so a second call skips releasing it.
	/// </summary>
	public void Destroy()
	{
		if (m_eventListener != null)
		{
			m_eventListener.Destroy();
			m_eventListener = null;
		}

		UnityEngine.Object.Destroy(m_subObj.gameObject);
		UnityEngine.Object.Destroy(m_root);
	}

	public Camera GetCamera()
	{
		return m_camera;
	}


	/// <summary>
	/// Drag in pixels maps to 60 degrees per full screen; on a 1920 wide screen, 960 pixels right
	/// adds 30 degrees of yaw to the baseline, and dragging up lowers pitch.
	/// </summary>
	public void SlideCamera(Vector2 delta)
	{
		float deltaAngleX = (delta.x / Screen.width) * 60f;
		float deltaAngleY = (delta.y / Screen.height) * 60f;
		float angleX = m_initEulerAngle.x + deltaAngleX;
		float angleY = m_initEulerAngle.y - deltaAngleY;

		m_cameraTransform.localRotation = Quaternion.Euler(angleY, angleX, m_cameraTransform.localEulerAngles.z);
	}

	/// <summary>
	/// Called with false when a drag ends, storing the current angles as the next drag's baseline;
	/// z is dropped by the Vector2.
	/// </summary>
	public void SetIsSlide(bool isSlide)
	{
		if (!isSlide)
		{
			m_initEulerAngle = m_cameraTransform.localEulerAngles;
		}
	}

	public void SwitchToReplayCamera(bool yes)
	{
		// true selects the child camera transform and false the root.
		WorkingCameraTrans = yes ? m_cameraTransform : RootTrans;

		//	Reset recording camera when ending replay
		if (!yes)
		{
			m_root.transform.position = _player.GetPosition();
			// Ending replay snaps the rig to the player and restores the camera's starting local
			// offset and FOV for the current mode.
			m_cameraTransform.localPosition = new Vector3(0f, startingCameraYPoint, -1.3f);
			m_camera.fieldOfView = startingCameraFov;
		}
	}

	/// <summary>
	/// Eases the child camera's local z and y toward the targets at rate Time.deltaTime * _t,
	/// leaving x untouched.
	/// </summary>
	void ReSetCameraZ(float _zPoint, float _yPoint, float _t)
	{
		Vector3 tempPos = m_cameraTransform.localPosition;

		var tempZ = Mathf.Lerp(tempPos.z, _zPoint, Time.deltaTime * _t);

		var tempY = Mathf.Lerp(tempPos.y, _yPoint, Time.deltaTime * _t);

		tempPos.z = tempZ;
		tempPos.y = tempY;
		m_cameraTransform.localPosition = tempPos;
	}


	private void SyncDataFromDebugValue()
	{
		var mvData = Utils.Services.Get<MatchVariablesDataObject>();
		m_LowBallDistance = mvData.CameraLowSpeedDistance;
		m_HighBallDistance = mvData.CameraHighSpeedDistance;

		// Child cameras sit at the negated distance on local z; a distance of 1.1 gives z -1.1.
		m_cameraLowBall.transform.localPosition = new Vector3(m_cameraLowBall.transform.localPosition.x, m_cameraLowBall.transform.localPosition.y, -1 * m_LowBallDistance);
		m_cameraHighBall.transform.localPosition = new Vector3(m_cameraHighBall.transform.localPosition.x, m_cameraHighBall.transform.localPosition.y, -1 * m_HighBallDistance);
	}

	private void SyncDataFromMatchVariables()
	{
		// Without the data object the current tuning is kept unchanged.
		if (!Utils.Services.Has<MatchVariablesDataObject>())
		{
			return;
		}

		var mvData = Utils.Services.Get<MatchVariablesDataObject>();
		if (mvData == null)
		{
			return;
		}

		m_cameraFOV1 = mvData.CameraFOV_1;
		m_cameraFOV2 = mvData.CameraFOV_2;
		m_cameraYPoint1 = mvData.CameraYPoint_1;
		m_cameraYPoint2 = mvData.CameraYPoint_2;
		m_cameraStartingDistance1 = mvData.CameraStartingDistance_1;
		m_cameraStartingDistance2 = mvData.CameraStartingDistance_2;
		m_cameraTargetHeight1 = mvData.CameraTargetHeight_1;
		m_cameraTargetHeight2 = mvData.CameraTargetHeight_2;
		// Only the _2 damping and X angle are copied, and both modes use them.
		m_cameraRotationDamping = mvData.CameraRotationDamping_2;
		m_cameraAngleX = mvData.CameraXAngle_2;
		m_cameraLocalPositionY = mvData.CameraLocalPositionY;
		m_cameraTargetXRevise = mvData.CameraTargetXRevise;
		m_amountScale = mvData.AmountScale;
		m_timeScale = mvData.TimeScale;
		driftFunATime = mvData.DriftFunATimer;

		// Tuning is stored even when the camera is missing; only applying the starting pose is
		// skipped.
		if (null == m_cameraTransform || null == m_camera)
		{
			return;
		}

		m_cameraTransform.localPosition = new Vector3(0f, startingCameraYPoint, -1.3f);
		m_camera.fieldOfView = startingCameraFov;
	}

	private EventResult HandleDebugValueChange(object eventData)
	{
		SyncDataFromDebugValue();
		return null;
	}

	private EventResult HandleMatchVariablesChanged(object eventData)
	{
		SyncDataFromMatchVariables();
		return null;
	}

	private EventResult OnGoal(object eventData)
	{
		m_IsGoal = true;

		return null;
	}

	private EventResult OnGameReset(object eventData)
	{
		m_IsGoal = false;

		return null;
	}

	/// <summary>
	/// Flash timeline: rises to 0.5 over 0.3 s, holds until 0.7 s, fades out by 1.0 s, and the
	/// timer then zeroes and disables the flash.
	/// </summary>
	private EventResult OnShowDestructionEffect(object p_data)
	{
		if (null == cameraCtrl)
		{
			RiDebug.LogError("Unable to find cameraCtrl in CarCamera.OnShowDestructionEffect()");
			return null;
		}
		if (!Utils.Services.Has<TimerManager>())
		{
			RiDebug.LogError("Unable to find TimerManager in CarCamera.OnShowDestructionEffect()");
			return null;
		}

		float flashFadeInSec = 0.3f;
		float flashStaySec = 0.4f;
		float flashFadeOutSec = 0.3f;

		// Turns grayscale off first so the flash does not stack with a running grayscale effect.
		cameraCtrl.EnableGrayScale(false);
		cameraCtrl.EnableFullScreenFlash(true);
		cameraCtrl.SetFullScreenFlash(0);
		float intensity = 0.5f;

		new RiLinearTweener(0, intensity, flashFadeInSec, 0, obj => { cameraCtrl.SetFullScreenFlash((float)obj); });
		new RiLinearTweener(intensity, 0, flashFadeOutSec, flashFadeInSec + flashStaySec, obj => { cameraCtrl.SetFullScreenFlash((float)obj); });
		Utils.Services.Get<TimerManager>().Schedule(flashFadeInSec + flashStaySec + flashFadeOutSec, delegate
		{
			cameraCtrl.SetFullScreenFlash(0f);
			cameraCtrl.EnableFullScreenFlash(false);
		}, null, false);

		return null;
	}

	/// <summary>
	/// Grayscale timeline: full strength after 0.3 s, fade-out from 2.7 s to 3.0 s, then zeroed and
	/// disabled by the timer.
	/// </summary>
	private EventResult OnShowBeDestroyedEffect(object p_data)
	{
		if (null == cameraCtrl)
		{
			RiDebug.LogError("Unable to find cameraCtrl in CarCamera.OnShowBeDestroyedEffect()");
			return null;
		}
		if (!Utils.Services.Has<TimerManager>())
		{
			RiDebug.LogError("Unable to find TimerManager in CarCamera.OnShowBeDestroyedEffect()");
			return null;
		}

		float flashFadeInSec = 0.3f;
		float flashStaySec = 2.4f;
		float flashFadeOutSec = 0.3f;

		cameraCtrl.EnableFullScreenFlash(false);
		cameraCtrl.EnableGrayScale(true);
		cameraCtrl.SetGrayScale(0);
		float intensity = 1.0f;

		new RiLinearTweener(0, intensity, flashFadeInSec, 0, obj => { cameraCtrl.SetGrayScale((float)obj); });
		new RiLinearTweener(intensity, 0, flashFadeOutSec, flashFadeInSec + flashStaySec, obj => { cameraCtrl.SetGrayScale((float)obj); });
		Utils.Services.Get<TimerManager>().Schedule(flashFadeInSec + flashStaySec + flashFadeOutSec, delegate
		{
			cameraCtrl.SetGrayScale(0f);
			cameraCtrl.EnableGrayScale(false);
		}, null, false);

		return null;
	}

	/// <summary>
	/// The end-card setters do nothing until the end-card view has loaded.
	/// </summary>
	public void SetGameLogo(bool isShow)
	{
		if (null != m_endCarView)
		{
			m_endCarView.SetLogoActive(isShow);
		}
	}

	public void SetEndcard(bool isShow)
	{
		if (null != m_endCarView)
		{

			m_endCarView.SetPanelActive(isShow);
		}
	}

	public void SetScorers(long userId, string userName)
	{
		if (null != m_endCarView)
		{
			m_endCarView.SetPlayerProfile(userId);
			m_endCarView.SetPlayerNameText(userName);
		}
	}

	/// <summary>
	/// Switches both announce image effects off.
	/// </summary>
	public void SetOverviewAnnounceEffect(bool enable)
	{
		m_overviewAnnounceEffect.enabled = false;
		m_overviewAnnounceCullingBlurEffect.enabled = false;
	}

	public void SetAnnounceUi()
	{
		// Set first so Update stops moving the rig while the announce pose is shown.
		m_isAnnounceWinnerUI = true;

		m_overviewAnnounce.SetActive(true);

		SetOverviewAnnounceEffect(false);

		m_root.transform.position = new Vector3(-3.5f, 0.6f, 0f);

		m_root.transform.rotation = Quaternion.Euler(0, 90, 0);

		var redTeamScore = Utils.Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Red);
		var blueTeamScore = Utils.Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Blue);

		// Red plays only when red leads outright; a tie plays the blue animation.
		string animName = redTeamScore > blueTeamScore ? "AnnounceWinnerRed" : "AnnounceWinnerBlue";

		m_overviewAnnounceAnimtor.Play(animName);

		m_speedLineObj.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clears the announce flag so Update resumes normal camera placement.
	/// </summary>
	public void SetOverviewAnnounce(bool enable)
	{
		m_isAnnounceWinnerUI = false;

		m_overviewAnnounce.SetActive(false);
		m_overviewAnnounceEffect.enabled = false;
	}
}
