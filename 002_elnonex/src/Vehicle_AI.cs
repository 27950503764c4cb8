/*
 * Drives a VehicleBase car toward a ball, treating world x and z as a 2D plane. Update caches
 * positions, velocities, speeds and heading each frame, and also maps the mouse buttons and the I,
 * M, K and J keys to test actions and flips. FixedUpdate then runs the shootWay state machine: it
 * heads for an approach point behind the predicted ball, locks braking into a drift when close,
 * and releases once the heading lines up with the goal. The flags m_flip and m_bDrift stop a
 * second flip or coroutine drift from starting while one runs.
 */
using UnityEngine;
using System.Collections;


public class Vehicle_AI : VehicleBase
{
	/// <summary>
	/// In action(), only None (steer toward the origin with a speed of 0) and Thinking (calls
	/// thinking every 0.5 s) do anything; the other cases break at once.
	/// </summary>
	public enum Action
	{
		None,

		Steal,
		Charge,
		Idle,
		Standby,
		Dribble,
		Attack,
		Defend,
		Assault,

		Thinking,
	}

	public enum Direction
	{
		Forward,
		Right,
		Left,
		Back,
	}

	/// <summary>
	/// shootWay acts on Find, Drift_Entry, Drift_Run, Drift_Exit and End in that order within a
	/// single step, and shootWay1 moves Decide to Find.
	/// </summary>
	private enum DriftStatus
	{
		None,
		Decide,
		Find,
		Ready,
		Drift_Entry,
		Drift_Run,
		Drift_Exit,
		Charge,
		End,
	}

	#region 인스펙터에서 설정

	public Action m_Action;
	[Header("AI")]
	public Transform		m_trBall;
	#endregion


	#region 생각하는데 필요한 변수


	/// <summary>
	/// Ground-plane projections: a vector's x is world x and its y is world z.
	/// </summary>
	Vector2		m_vBall;
	Vector2		m_vCar;
	/// <summary>
	/// Opponent goal centre plus points 3 units to either side, chosen per team in Start;
	/// m_vGoalSelf is the opposite end.
	/// </summary>
	Vector2		m_vGoal;
	Vector2		m_vGoal1;
	Vector2		m_vGoal2;
	Vector2		m_vGoalSelf;
	Vector2		m_dirCar;	// 차의 방향 (Normalized)
	Vector2		m_dirBall;	// 공의 방향
	Vector2		m_velocityCar;
	Vector2		m_velocityBall;
	float		m_speedCar;		// 차의 스피드
	float		m_speedBall;		// 공의 스피드

	float		m_disBallCar;		// 차와 공의 거리

	/// <summary>
	/// Starting pose captured in Start and restored by test1.
	/// </summary>
	Vector3		m_oldPosition;
	Quaternion	m_oldRotation;

	Rigidbody	m_rigidBall;


	/// <summary>
	/// Set for the whole _flip coroutine, including the one-second wait after landing.
	/// </summary>
	bool	m_flip;
	bool	m_bDrift;
	float	m_tThinking;

	int		m_ThinkCount;
	#endregion


	/// <summary>
	/// The vertical impulse is 0.6 at both ends, while the push along the flip direction falls from
	/// 4 to 1.75 as CurrentSpeed/MaxSpeed goes from 0 to 1.
	/// </summary>
	const float m_FlipTorqueLow = 14.25f;
	const float m_FlipJumpYForceLow = 0.6f;
	const float m_FlipJumpDForceLow = 4f;
	const float m_FlipJumpYForceHigh = 0.6f;
	const float m_FlipJumpDForceHigh = 1.75f;

	const float ColliderOffset = 0.2f;


	float	m_dFlipTrack1 = 1.00f;
	float	m_tFlipTrack1 = 0.22f;

	float	m_dFlipTrack2 = 9.25f;
	float	m_tFlipTrack2 = 1.22f;

	DriftStatus m_DriftStatus = DriftStatus.None;
	/// <summary>
	/// Steering value latched on drift entry and reused through Drift_Run and Drift_Exit.
	/// </summary>
	float		m_Steer = 0;

	#region 테스트용
	/// <summary>
	/// VelocityChange adds 5 units/s along the ball's forward axis regardless of its mass.
	/// </summary>
	private void shootBallTest()
	{
		Vector3 dir = m_trBall.transform.forward;
		m_rigidBall.AddForce(dir * 5f, ForceMode.VelocityChange);
	}


	private void startDriveTest()
	{
		drift();
	}

	private void test0()
	{
	}

	/// <summary>
	/// Returns the ball and car to their start state, zeroes all velocities and clears m_flip so a
	/// new flip can begin.
	/// </summary>
	private void test1()
	{
		m_trBall.position	= new Vector3(0, 0.522f, 1);

		transform.position	= m_oldPosition;
		transform.rotation	= m_oldRotation;

		RootRig.velocity		= Vector3.zero;
		RootRig.angularVelocity	= Vector3.zero;

		m_rigidBall.velocity			= Vector3.zero;
		m_rigidBall.angularVelocity		= Vector3.zero;

		StopCoroutine("_flip");
		m_flip = false;
	}
	#endregion


	void Start()
	{

		m_ThinkCount = 9999;

		m_Action = Action.Thinking;

		// Invoke defers the call until after Start returns, so m_rigidBall, assigned on the next
		// line, is set when shootBallTest runs.
		Invoke("shootBallTest", 0f);
		m_rigidBall = m_trBall.GetComponent<Rigidbody>();

		// Blue attacks the goal at z = -19 and defends z = +19; any other team is mirrored.
		if(Teamtype == ri.MainGame.TeamType.Blue)
		{
			m_vGoal  = new Vector2( 0, -19);
			m_vGoal1 = new Vector2( 3, -19);
			m_vGoal2 = new Vector2(-3, -19);
			m_vGoalSelf = new Vector2(0, 19);
		}
		else
		{
			m_vGoal  = new Vector2( 0, 19);
			m_vGoal1 = new Vector2(-3, 19);
			m_vGoal2 = new Vector2( 3, 19);
			m_vGoalSelf = new Vector2(0, -19);
		}

		// Raised above Unity's default of 7 rad/s so the 14.25 flip torque impulse is not clamped.
		RootRig.maxAngularVelocity = 40f;

		m_oldPosition		= transform.position;
		m_oldRotation		= transform.rotation;

		// Starts shootWay directly in Find so the car begins approaching on the first physics
		// step.
		shootWayStart();
	}


	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			test0();
		}

		if (Input.GetMouseButtonDown(1))
		{
			test1();
		}

		if (Input.GetKeyDown(KeyCode.I))
		{ 
			flip(Direction.Forward);
		}


		if (Input.GetKeyDown(KeyCode.M))
		{ 
			flip(Direction.Back); 
		}


		if (Input.GetKeyDown(KeyCode.K))
		{ 
			flip(Direction.Right);
		}


		if(Input.GetKeyDown(KeyCode.J))
		{ 
			flip(Direction.Left);	
		}

		// Height is dropped: world z becomes the 2D y component.
		m_vBall.x = m_trBall.position.x	;
		m_vBall.y = m_trBall.position.z	;

		m_vCar.x = transform.position.x	;
		m_vCar.y = transform.position.z	;

		m_velocityCar.x = RootRig.velocity.x	;
		m_velocityCar.y = RootRig.velocity.z	;

		m_velocityBall.x = m_rigidBall.velocity.x	;
		m_velocityBall.y = m_rigidBall.velocity.z	;

		m_speedCar = m_velocityCar.magnitude		;
		m_speedBall = m_velocityBall.magnitude		;

		m_dirCar.x = transform.forward.x	;
		m_dirCar.y = transform.forward.z	;

		// Normalized after dropping the vertical part, so the heading stays unit length even when
		// the car is pitched.
		m_dirCar.Normalize();

		// Normalizing a zero velocity leaves zero, so m_dirBall is zero while the ball is still.
		m_dirBall = m_velocityBall;
		m_dirBall.Normalize();


		m_disBallCar = (m_vBall - m_vCar).magnitude             ;
	}


	protected override void FixedUpdate()
	{
		// Steering runs after the base physics step and uses values cached in the last Update.
		base.FixedUpdate();
		shootWay();
	}
		

	#region 생각하는 메서드 영역
	private void thinking()
	{
		if(m_flip || m_bDrift)
			return;
	}


	private void action()
	{
		if(m_flip)
			return;
		switch(m_Action)
		{
			case Action.None:
				goTo(Vector2.zero, 0);
				break;
			case Action.Steal:
				break;
			case Action.Attack:
				break;
			case Action.Charge:
				break;
			case Action.Defend:
				break;
			case Action.Assault:
				break;
			case Action.Thinking:
				m_tThinking += Time.deltaTime;
				if(m_tThinking > 0.5f)
				{
					m_tThinking = 0;
					thinking();
				}
				break;
		}
	}


	#endregion

	#region 동작을 제어하는 메서드

	private void eBreak(bool b)
	{
		if (b)
		{
			print("EBreak On   =    " + CurrentSpeed);
			// Infinite brake torque locks wheels 2 and 3, and m_bEBreak makes goTo multiply its
			// steering by 20.
			WheelColliders[2].brakeTorque = float.PositiveInfinity;
			WheelColliders[3].brakeTorque = float.PositiveInfinity;
			m_bEBreak = true;
		}
		else
		{
			print("EBreak Off");
			WheelColliders[2].brakeTorque = 0f;
			WheelColliders[3].brakeTorque = 0f;
			m_bEBreak = false;
		}
	}

	/// <summary>
	/// Predicts the heading by rotating it by -2 × yaw rate, then steers by cross(goal direction,
	/// predicted heading) × 7: heading (0,1) with the goal due right gives cross 1, so the steer is
	/// 7. carSpeed/7 goes to Move; 6.5 gives about 0.93.
	/// </summary>
	private void goTo(Vector2 vEntry, float carSpeed)
	{
		Vector2 dirGoal = vEntry - m_vCar;

		Vector2 dirCarRot;
		float angularVel = RootRig.angularVelocity.y;
		dirCarRot = Quaternion.Euler(0, 0, -angularVel * 2) * m_dirCar;

		float steerAngle = cross(dirGoal.normalized, dirCarRot) * 7;
		if (m_bEBreak)
		{
			steerAngle *= 20;
		}

		float curCarSpeed = carSpeed / 7;

		Move(steerAngle, curCarSpeed, 0f, 0f);
	}

	/// <summary>
	/// Same steering as goTo without the e-brake boost, with the second Move argument fixed at 1.
	/// </summary>
	private void goToX(Vector2 vEntry, float carSpeed)
	{
		Vector2 dirGoal = vEntry - m_vCar;

		Vector2 dirCarRot;
		float angularVel = RootRig.angularVelocity.y;
		dirCarRot = Quaternion.Euler(0, 0, -angularVel * 2) * m_dirCar;

		float steerAngle = cross(dirGoal.normalized, dirCarRot) * 7;

		float curCarSpeed = 1f;
		Move(steerAngle, curCarSpeed, 0f, 0f);
	}


	private void flip(Direction dir)
	{
		// Only one flip runs at a time; calls made during a flip are ignored.
		if(!m_flip)
			StartCoroutine(_flip(dir));
	}
	#endregion


	private IEnumerator _flip(Direction dir)
	{
		m_flip = true;

		float sTime = Time.realtimeSinceStartup;

		float distance = transform.position.z;

		// Example: at half of MaxSpeed the directional push is Lerp(4, 1.75, 0.5) = 2.875.
		float ratio = CurrentSpeed / MaxSpeed;

		float Y = Mathf.Lerp(m_FlipJumpYForceLow, m_FlipJumpYForceHigh, ratio);
		float D = Mathf.Lerp(m_FlipJumpDForceLow, m_FlipJumpDForceHigh, ratio);

		// Spin is cleared and the car is popped up by 2 units/s, with 0.1 s to rise before the
		// directional impulse.
		RootRig.angularVelocity = Vector3.zero;
		RootRig.AddForce(Vector3.up * 2f, ForceMode.VelocityChange);
		yield return new WaitForSeconds(0.1f);

		Vector3 v = Vector3.zero;
		Vector3 vAxis = Vector3.zero;

		switch(dir)
		{
			case Direction.Forward:
			{
				v = new Vector3(0f, Y, D);
				vAxis = Vector3.right;
				break;
			}

			case Direction.Right:
			{
				v = new Vector3(D, Y, 0f);
				vAxis = -Vector3.forward;
				break;
			}

			case Direction.Left:
			{
				v = new Vector3(-D, Y, 0f);
				vAxis = Vector3.forward;
				break;
			}

			case Direction.Back:
			{
				v = new Vector3(0f, Y, -D);
				vAxis = Vector3.left;
				break;
			}
		}


		// Impulse and torque are in the car's local frame, so "Forward" means the car's nose.
		RootRig.AddRelativeForce(v, ForceMode.VelocityChange);
		RootRig.AddRelativeTorque(vAxis * m_FlipTorqueLow, ForceMode.VelocityChange);


		// Waits for IsGround, then stops the spin and holds m_flip for one more second before
		// another flip can start.
		while(!IsGround)
		{
			float dis = transform.position.z - distance;
			yield return new WaitForEndOfFrame();
		}

		RootRig.angularVelocity = Vector3.zero;
		yield return new WaitForSeconds(1f);

		m_flip = false;
	}

	private bool analysisFlip(out Vector2 target, out float speed)
	{
		speed = 6;
		target = Vector2.zero;

		if (m_flip)
		{
			print("fliping");
			return false;
		}

		// 공을 대포 앞으로 끌고 오기
		float dx = m_vCar.x + (m_vGoal.y - m_vCar.y) / m_dirCar.y * m_dirCar.x;

		// dx is the x where the heading line meets the goal line. Example: car at (1,0) heading
		// (0.6,0.8) toward y = 19 gives 1 + 19/0.8 × 0.6 = 15.25, beyond ±3, so it is rejected.
		if (Mathf.Abs(dx) > 3.0f)
		{
			return false;
		}


		// 공의 궤적이 나의 대포 앞을 지나는가?
		Vector2 pCross = m_vBall;

		if (m_speedBall > 0.05f)
		{
			// The lines are infinite: the ball's next 3 s of travel against the car-to-goal line.
			// Parallel lines reject.
			if (!intersection(m_vBall, m_vBall + m_velocityBall * 3, m_vCar, m_vGoal, ref pCross))
			{
				print("parallel");
				return false;
			} 

			float disPos = (m_vBall - (m_vBall + m_velocityBall * 3)).magnitude;
			float disCross = (pCross - m_vBall).magnitude;
			// Rejects a crossing farther from the ball than it travels in 3 s.
			if (disCross > disPos)
			{
				print("no cross");
				return false;
			} 
		}

		float currentSpeed = CurrentSpeed / MaxSpeed;

		// (1) 점프 뒤 부스터 ON -1
		Vector2 posHit = pCross + (m_vCar - pCross).normalized * 0.45f;

		float dis = (m_vCar - posHit).magnitude;

		// The hit window widens with speed: 0.43–4.48 at rest, 1.4–9.25 at MaxSpeed.
		float disHitMin = Mathf.Lerp(0.43f, 1.4f, currentSpeed);
		float disHitMax = Mathf.Lerp(4.48f, 9.25f, currentSpeed);

		Vector2 start1 = m_vCar + m_dirCar * disHitMin;
		Vector2 start2 = m_vCar + m_dirCar * disHitMax;

		if (dis <= disHitMin || dis >= disHitMax)
		{
			return false;
		}

		// (2) 목표 지점 확인
		if (m_speedBall > 0.05f)
		{
			// Re-aims the hit point where the ball path crosses the car's heading within the
			// window.
			if (!intersection(m_vBall, m_vBall + m_velocityBall * 3f, start1, start2, ref posHit))
			{
				return false;
			}


			// 목표 지점 도착했는가?
			posHit = posHit + (m_vCar - posHit).normalized * 0.45f;
			float d = (posHit - m_vCar).magnitude;


			float tPerMax = Mathf.InverseLerp(disHitMin, disHitMax, d);
			// This value is compared as a time in seconds, between 0.22 and 1.24 depending on
			// distance.
			float disTargetDist = Mathf.Lerp(0.22f, 1.24f, tPerMax);


			// 목표 지점에서 공까지 거리 / 공 속도 = 도달 시간

			Vector2 dirBall = (m_vBall - pCross).normalized;
			float disTargetBall = m_speedBall * disTargetDist;
			Vector2 posGoal = pCross + dirBall * disTargetBall;


			float ballArriveTime = (m_vBall - pCross).magnitude / m_speedBall;
			float subTime = Mathf.Abs(ballArriveTime - disTargetDist);

			// A ball arriving later than this time slows the car to 4.5; an earlier one raises it
			// to 6.5; within 0.02 s the speed is 5.5. Example: 2 units at 4 units/s is 0.5 s;
			// against 0.3, the speed is 4.5.
			if(subTime > 0.02f)
			{
				if(ballArriveTime > disTargetDist)
				{
					speed = 4.5f;
				} 
				else
				{
					speed = 6.5f;
				}
			}
			else
			{
				speed = 5.5f;
			}
		}
		else
		{
			float dot = this.dot(m_dirCar, (m_vBall - m_vCar).normalized);
			float disCarBall = (m_vCar - m_vBall).magnitude;
			if (dot > 0.99f)
			{
				if (Mathf.Abs(RootRig.angularVelocity.y) < 1f)
				{ 
					// Since && binds before ||, this flips when aimed within about 8° (dot > 0.99)
					// and either close and faster than 6, or within 40% of the window at any
					// speed.
					if (disCarBall < disHitMax * 0.92f && CurrentSpeed > 6f || disCarBall < disHitMax * 0.4f)
					{
						flip(Direction.Forward);
					}
				}
			}
		}

		// On success the caller gets the crossing point and the chosen speed.
		target = pCross;

		return true;
	}




	private void drift()
	{
		if(!m_bDrift)
			StartCoroutine(_drift());
	}

	private IEnumerator _drift()
	{
		m_bDrift = true;

		Vector2 target = m_vBall;

		if (m_speedBall > 0.01f)
		{
			Prediction(m_vCar, 6.5f, m_vBall, m_dirBall, m_speedBall, ref target);
		}

		Vector2 dirGoalTarget = (m_vGoal - target).normalized;
		Vector2 dirCarTarget = (m_vCar - target).normalized;

		float sign = Mathf.Sign(cross(dirCarTarget, dirGoalTarget));

		float angle = Vector2.Angle(dirGoalTarget, dirCarTarget);
		// f is 1 when the car sits on the goal side of the target (0°) and 0 at 90° or more. It
		// widens the circle and entry distance and lowers the release dot.
		float f = Mathf.InverseLerp(90, 0, angle);

		float fs = dot(dirGoalTarget, dirCarTarget);

		print(f + " , " + fs);

		float lenRadius = Mathf.Lerp(3f, 4f, f);
		float lenEntry = Mathf.Lerp(1.1f, 4.4f, f);
		float angleEntry = Mathf.Lerp(0.88f, 0.45f, f);

		// Circle centre placed by turning the target-to-goal direction 110°, with the side chosen
		// by sign.
		Vector2 dirRadius = Quaternion.Euler(0, 0, sign * -110) * dirGoalTarget;
		Vector2 vRadius = target + dirRadius * lenRadius;

		Vector2 dirEntry = (m_vCar - vRadius).normalized;
		Vector2 vEntry = vRadius + dirEntry * lenEntry;


		Vector2 d;
		// Drives at 6 toward the entry point each frame until within lenEntry of the centre.
		do
		{
			goTo(vEntry, 6);
			yield return null;
			d = m_vCar - vRadius;
		} while(d.magnitude > lenEntry);

		// Steers 30° toward the chosen side and locks wheels 2 and 3 to swing the car around.
		WheelColliders[0].steerAngle = sign * 30;
		WheelColliders[1].steerAngle = sign * 30;

		WheelColliders[2].brakeTorque = float.PositiveInfinity;
		WheelColliders[3].brakeTorque = float.PositiveInfinity;
		m_bEBreak = true;


		// Held until the heading's dot with the centre-to-target direction reaches angleEntry;
		// 0.88 is about 28°.
		while (dot(-dirRadius, m_dirCar) < angleEntry)
		{
			yield return null;
		}

		
		m_bEBreak = false;

		m_Action = Action.Charge;
		m_bDrift = false;

		yield return null;
	}

	private void shootWayStart()
	{
		m_DriftStatus = DriftStatus.Find;
		m_Steer = 0;
	}

	private bool shootWay1()
	{
		if (m_DriftStatus == DriftStatus.Decide)
		{
			Vector2 vBallReal = m_vBall;
			if (m_velocityBall.magnitude > 0.01f)
			{
				vBallReal = m_vBall + m_velocityBall * 3;
			}

			Vector2 dirGoalTargetReal = (vBallReal - m_vGoal).normalized;
			// Compares against a fixed (0,-1) and rejects when the ball, 3 s ahead, is more than
			// about 49° (dot 0.65) off it as seen from the goal.
			float d = dot(dirGoalTargetReal, new Vector2(0, -1));
			if (d < 0.65f)
			{
				print("****** Corner");
				return false;
			}

			m_DriftStatus = DriftStatus.Find;
		}

		return true;
	}

	private bool shootWay()
	{
		Vector2 dirGoalTarget = Vector2.zero;
		Vector2 target = Vector2.zero;
		float time = 0f;

		Vector2 ballPosition = m_vBall;
		if (m_speedBall > 0.01f)
		{
			Prediction(m_vCar, 6.5f, m_vBall, m_dirBall, m_speedBall, ref ballPosition);
		}
		Vector2 dirGoalBall = (m_vGoal - m_vBall).normalized;
		float dist = (ballPosition - m_vCar).magnitude;
		time = dist / 6.5f;
		// Extrapolates the ball over the car's travel time at 6.5 and moves 0.4 units away from
		// the goal, behind the ball.
		target = m_vBall + m_velocityBall * time - (dirGoalBall * 0.4f);

		Vector2 dirGoalTarget2 = (target - m_vGoal).normalized;
		// Approach point 5 units past the target on the side away from the goal. Example: goal
		// (0,19) and target (0,9) give (0,4).
		dirGoalTarget = dirGoalTarget2 * 5 + target;


		if (m_DriftStatus == DriftStatus.Find)
		{
			Vector2 v1 = (m_vGoal - dirGoalTarget).normalized;
			Vector2 v2 = (dirGoalTarget - m_vCar).normalized;
			float angle = Vector2.Angle(v1, v2);
			float distCross = (dirGoalTarget - m_vCar).magnitude;
			// Within 5.3 units of the approach point, the drift begins; the following ifs run in
			// the same step.
			if (distCross < 5.3f)
			{
				print("disCrossCar= " + distCross +  "    Speed= " + CurrentSpeed);
				m_DriftStatus = DriftStatus.Drift_Entry;
			}
			else
			{
				goTo(dirGoalTarget, 6.5f);
			}
		}
		

		

		if (m_DriftStatus == DriftStatus.Drift_Entry)
		{
			m_bDrifting = true;
			eBreak(true);
			m_DriftStatus = DriftStatus.Drift_Run;

			// Steering is latched once here; the ×999 turns even a small offset into a large steer
			// value.
			m_Steer = cross((target - m_vCar).normalized, m_dirCar) * 999;
		}

		if (m_DriftStatus == DriftStatus.Drift_Run)
		{
				
			Move(m_Steer, 0, 0, 0);

			Vector2 v3 = (m_vGoal - target).normalized;
			float angle2 = Vector2.Angle(v3, m_dirCar);

			// Brakes are released when the heading is within 10° of the target-to-goal direction.
			if (angle2 < 10)
			{
				eBreak(false);
				m_DriftStatus = DriftStatus.Drift_Exit;
			}
		}





		if (m_DriftStatus == DriftStatus.Drift_Exit)
		{
			Vector2 v3 = (target - m_vCar).normalized;

			float d = dot(m_velocityCar.normalized, v3);

			// Keeps the latched steer until the velocity points within about 46° of the target
			// (dot 0.7), then steers at it with a speed of 0.
			if (d < 0.7f)
			{
				Move(m_Steer, 0, 0, 0);
			}
			else
			{
				goTo(target, 0);
			}
		}


		if (m_DriftStatus == DriftStatus.Charge)
		{
		}

		if (m_DriftStatus == DriftStatus.End)
		{
			// Pauses the editor.
			Debug.Break();
		}
		return true;
	}
	#region 수학 관련

	float dot(Vector2 v1, Vector2 v2)
	{
		return (v1.x * v2.x) + (v1.y * v2.y);
	}


	/// <summary>
	/// 2D cross product: positive when v2 lies counter-clockwise of v1, so a goal due right of a
	/// forward heading gives +1.
	/// </summary>
	float cross(Vector2 v1, Vector2 v2)
	{
		return v1.x * v2.y - v1.y * v2.x;
	}


	/// <summary>
	/// Intersects infinite lines; it returns false and leaves res untouched when they are parallel.
	/// Example: (0,0)–(2,0) against (1,-1)–(1,1) gives 2/4 along v1, which is (1,0).
	/// </summary>
	bool intersection(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, ref Vector2 res)
	{
		Vector2 v1 = a2 - a1;
		Vector2 v2 = b2 - b1;

		Vector2 vCorssPoint = b1 - a1;
		if(cross(v1, v2) == 0)
		{
			return false;
		}
		else
		{
			res = a1 + v1 * cross(vCorssPoint, v2) /cross(v1,v2);
			return true;
		}
	}




	/// <summary>
	/// Solves, by the law of cosines, for the ball's travel distance t at which a car moving k =
	/// speedCar/speedBall times faster can meet it: (1−k²)t² − 2·dis·cosθ·t + dis² = 0. Example:
	/// ball at the origin moving (1,0) at 1, car at (0,3) at 2, gives t ≈ 1.73.
	/// </summary>
	bool Prediction(Vector2 posCar, float speedCar, Vector2 posBall, Vector2 dirBall, float speedBall, ref Vector2 hitPoint)
	{
		if (speedBall < 0.01f)
		{
			hitPoint = posBall;
			return true;
		}

		if (speedCar < speedBall)
		{
			// Raising the car's speed above the ball's makes a negative, so the roots have
			// opposite signs and t1 is the positive one.
			speedCar = speedBall + 0.5f;
		}


		Vector2 vDis = posCar - posBall;
		float angle = Vector2.Angle(vDis, dirBall);

		float a = 1 - Mathf.Pow(speedCar / speedBall, 2);
		float dis = vDis.magnitude;
		float b = -(2 * dis * Mathf.Cos(angle * Mathf.Deg2Rad));
		float c = dis * dis;

		float d = b * b - 4 * a * c;
		if (d < 0)
		{
			return false;
		}

		if (a == 0)
			return false;

		float root = Mathf.Sqrt(b * b - 4 * a * c);
		float t1 = (-b - root) / (2 * a);
		float t2 = (-b + root) / (2 * a);




		// Caps the ball's travel at five seconds' worth.
		if (t1 > speedBall * 5)
		{
			t1 = speedBall * 5;
		}

		hitPoint = posBall + dirBall * t1;

		return true;
	}


	/// <summary>
	/// Same meeting solution from the cached ball state, returning the meeting time in seconds
	/// (t1/speed): 0 for a still ball and -1 when there is no solution.
	/// </summary>
	float Prediction(Vector2 posCar, float speedCar, out Vector2 hitPoint)
	{
		hitPoint = m_vBall;

		if (m_speedBall < 0.01f)
		{
			hitPoint = m_vBall;
			return 0;
		}

		if (speedCar < m_speedBall)
		{
			speedCar = m_speedBall + 0.5f;
		}


		Vector2 vDis = posCar - m_vBall;
		float angle = Vector2.Angle(vDis, m_dirBall);

		float a = 1 - Mathf.Pow(speedCar / m_speedBall, 2);
		float dis = vDis.magnitude;
		float b = -(2 * dis * Mathf.Cos(angle * Mathf.Deg2Rad));
		float c = dis * dis;

		float d = (b * b) - (4 * a * c);
		if (d < 0)
		{
			return -1;
		}

		if (a == 0)
			return -1;

		float root = Mathf.Sqrt(b * b - 4 * a * c);
		float t1 = (-b - root) / (2 * a);
		float t2 = (-b + root) / (2 * a);

		float spBall = m_velocityBall.magnitude;

		float time = spBall * 5;

		if (t1 > time)
		{
			t1 = time;
		}

		hitPoint = m_vBall + m_dirBall * t1;
		return t1 / spBall;
	}

	#endregion
}
