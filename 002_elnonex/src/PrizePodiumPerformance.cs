/*
 * Runs the winners' podium sequence. On enable it remembers the trophy's resting position and
 * plays the "MatchResultAnim" clip. A set of public hooks then drive the steps: they drop the
 * trophy with physics, start the drop and glory effects, spray 3D coins, spawn the winning team's
 * cars, and count up the prize. SetPrize and SetWinnerTeamVehicles must be called before the hooks
 * that read those values. Spawned cars and coins are kept in lists so that running a step again
 * destroys the previous batch first, and OnDestroy stops pending coroutines and removes whatever
 * is left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using ELNONEX.CarObject;

public class PrizePodiumPerformance : MonoBehaviour
{
	[SerializeField]
	Transform m_podiumShowRoot;

	[SerializeField]
	Camera m_camFor3D;

    /// <summary>
    /// Local slots under m_podiumShowRoot, one for each car. Index i of the vehicle array picks
    /// slot i, so only three cars can be placed.
    /// </summary>
    Vector3[] m_carsPositions = new Vector3[]{ new Vector3(-150, 37, -31),
                                               new Vector3(150, 37, -31),
                                                new Vector3(0, 37, -160)
                                             };

	[SerializeField]
	Animation m_anim;

	[SerializeField]
	GameObject m_dropEffect;

	[SerializeField]
	GameObject m_gloryEffect;

	[SerializeField]
	GameObject m_trophyGo;

	[SerializeField]
	UnityEngine.UI.Image m_prizeCard;

	[SerializeField]
	TextMeshProUGUI m_prizeNum;

	[SerializeField]
	GameObject m_coin3DObj;

	[SerializeField]
	GameObject m_coinsRoot;

	[SerializeField]
	GameObject m_closeBtn;

	/// <summary>
	/// Coins spawned by CreateAndFly3DCoinsRoutine. They are parented to m_coinsRoot, so destroying
	/// that root in OnDestroy also removes them.
	/// </summary>
	List<GameObject> m_coinModels = new List<GameObject>();

	VictoryResultsUI m_victoryResultUi;

	Vector3 m_trophyInitPos;

	int m_prize;

	Coroutine m_coinsAnimRoutine;

    /// <summary>
    /// The spawned copy of the local player's car. CarJump, CarRotate and CarFlip act on it, and
    /// each does nothing while it is null.
    /// </summary>
    GameObject m_myCarGo;
    Coroutine m_delayReleaseRoutine;
    /// <summary>
    /// Car copies created by MoveWinnerTeamCarsToCenter. Each rebuild destroys them, and so does
    /// OnDestroy.
    /// </summary>
    List<GameObject> tempCarGos = new List<GameObject>();
    BulletVehicle[] m_bulletCars;
    Coroutine m_flipRoutine;

    void OnEnable()
    {
        m_trophyInitPos = m_trophyGo.transform.localPosition;
        m_anim.Play( "MatchResultAnim" );
    }

    public void SetVictoryResultUiRef(VictoryResultsUI p_ref)
    {
    	m_victoryResultUi = p_ref;
    }

    public void SetPrize(int p_prize)
    {
    	m_prize = p_prize;
    }

    public void SetWinnerTeamVehicles(BulletVehicle[] p_cars)
    {
        m_bulletCars = p_cars;
    }

    public void OnDropTrophyEvent()
    {
        // Turning off kinematic hands the trophy to the physics engine, so gravity drops it from
        // where the animation left it.
        Rigidbody tempRig = m_trophyGo.GetComponent<Rigidbody>();
        if( null != tempRig )
        {
            tempRig.isKinematic = false;
        }
    }

    public void OnPlayDropEffectEvent()
    {
        m_dropEffect.SetActive( true );
        // Shakes the 3D camera by up to 0.05 on each axis for 0.4 seconds.
        Hashtable tempHash = new Hashtable();
        tempHash.Add( "amount", new Vector3( 0.05f, 0.05f, 0.05f ) );
        tempHash.Add( "time", 0.4f );
        iTween.ShakePosition( m_camFor3D.gameObject, tempHash );
    }

    public void OnPlayGloryEffectEvent()
    {
        m_gloryEffect.SetActive( true );
    }

    public void OnPlaySprayCoinsEvent()
    {
        CreateAndFly3DCoins();
    }

    public void OnShowCarsEvent()
    {
        MoveWinnerTeamCarsToCenter();
    }

    public void OnPlayTrophyAnimEvent()
    {
        Animation tempAnim = m_trophyGo.GetComponent<Animation>();
        if( null != tempAnim )
        {
            // Plays the trophy's own "CoinSpray" clip, and only if the trophy carries an Animation
            // component.
            tempAnim.Play( "CoinSpray" );
        }
    }

    public void OnAnimationFinishedEvent()
    {
        ShowRewardPrizeCard();
    }

    void ShowRewardPrizeCard()
    {
        m_prizeCard.gameObject.SetActive( true );

        // Tweens a value from 0 to m_prize over 1 second. iTween calls OnUpdatePrizeNum by name on
        // this object at every step and OnUpdatePrizeNumComplete at the end, so renaming either
        // method silently breaks the counter.
        Hashtable tempHash = new Hashtable();
        tempHash.Add( "from", 0 );
        tempHash.Add( "to", m_prize );
        tempHash.Add( "time", 1.0f );
        tempHash.Add( "onupdate", "OnUpdatePrizeNum" );
        tempHash.Add( "onupdatetarget", this.gameObject );
        tempHash.Add( "oncomplete", "OnUpdatePrizeNumComplete" );
        tempHash.Add( "oncompletetarget", this.gameObject );
        iTween.ValueTo( this.gameObject, tempHash );
    }

    void OnUpdatePrizeNum(float p_val)
    {
        // Floors the tweened value for display, so an intermediate 124.7 shows as "124".
        m_prizeNum.text = Mathf.FloorToInt( p_val ).ToString();
    }

    void OnUpdatePrizeNumComplete()
    {
        // The close button only appears after the prize count-up has finished.
        m_closeBtn.SetActive( true );
    }

    void OnDestroy()
    {
        // Stops the pending release coroutine first, so it does not run against cars destroyed on
        // the next lines.
        if( null != m_delayReleaseRoutine )
        {
            StopCoroutine( m_delayReleaseRoutine );
            m_delayReleaseRoutine = null;
        }
        for(int i=0; i<tempCarGos.Count; i++)
        {
            Object.Destroy( tempCarGos[i] );
        }
        tempCarGos.Clear();   

        m_coinModels.Clear();
        // Destroying the root also takes every coin parented to it, which is why clearing the list
        // is enough for m_coinModels.
        Object.Destroy( m_coinsRoot );

        System.GC.Collect();

        if( null != m_coinsAnimRoutine )
        {
            StopCoroutine( m_coinsAnimRoutine );
        }
        m_coinsAnimRoutine = null;

        System.GC.Collect();

    }

    public void MoveWinnerTeamCarsToCenter()
    {
        // DestroyImmediate removes the previous batch at once, before the new cars are spawned in
        // the same call.
        for(int i=0; i<tempCarGos.Count; i++)
        {
            Object.DestroyImmediate( tempCarGos[i] );
        }
        tempCarGos.Clear();

        m_myCarGo = null;

        if( null == m_bulletCars )
        {
            return;
        }

        // A null entry is skipped, but the index still advances, so the remaining cars keep their
        // own slot in m_carsPositions.
        for(int i=0; i< m_bulletCars.Length; i++)
        {
            if( null != m_bulletCars[i] )
            {
                GameObject tempGo = CarUtils.CreateVehicleGameObj( m_bulletCars[i].CarID, string.Empty, false );
                if(null != tempGo)
                {
                    tempCarGos.Add( tempGo );
                    if( m_bulletCars[i].isMyCar )
                    {
                        m_myCarGo = tempGo;
                    }

                    Rigidbody tempRig = tempGo.GetComponent<Rigidbody>();
                    if( null != tempRig )
                    {
                        // The car is kinematic while it is placed and only freed by
                        // DelayReleaseCars. The constraints allow movement only along Y and
                        // rotation only about Y, so later jumps and spins stay on the spot.
                        tempRig.isKinematic = true;
                        tempRig.useGravity = true;
                        tempRig.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
                    }

                    ELNONEX.Utils.GameObjectUtils.ChangeLayer( tempGo, "UI_background_effect" );
                    tempGo.transform.SetParent( m_podiumShowRoot );
                    tempGo.transform.localScale = new Vector3( 14, 14, 14 );
                    tempGo.transform.localPosition = m_carsPositions[i];
                    tempGo.transform.localRotation = Quaternion.Euler( 0, 240, 0 );
                }
            }
        }

        // Release is deferred by a frame so that parenting, scale and position are applied before
        // physics takes over.
        m_delayReleaseRoutine = StartCoroutine( DelayReleaseCars() );
    }

    IEnumerator DelayReleaseCars()
    {
        // Waits one frame, then makes every surviving car dynamic so that gravity settles it onto
        // the podium.
        yield return null;

        for(int i=0; i < tempCarGos.Count; i++)
        {
            if( null != tempCarGos[i] )
            {
                Rigidbody tempRig = tempCarGos[i].GetComponent<Rigidbody>();
                if( null != tempRig )
                {
                    tempRig.isKinematic = false;
                }
            }
        }

        yield break;
    }

    public void Shake()
    {
        Hashtable tempHash = new Hashtable();
        tempHash.Add( "amount", new Vector3( 0.05f, 0.05f, 0.05f ) );
        // Unlike the drop shake, this one works in local space and lasts 0.5 seconds.
        tempHash.Add( "islocal", true );
        tempHash.Add( "time", 0.5f );
        iTween.ShakePosition( m_camFor3D.gameObject, tempHash );
    }

    public void CarJump()
    {
        if( null != m_myCarGo )
        {
            Rigidbody tempRig = m_myCarGo.GetComponent<Rigidbody>();
            if( null != tempRig )
            {
                tempRig.isKinematic = false;
                tempRig.useGravity = true;
                // Vertical impulse only. The X/Z position freeze from spawning keeps the jump
                // straight up.
                tempRig.AddForce( Vector3.up * 1400, ForceMode.Impulse );
            }
        }
    }

    public void CarRotate()
    {
        if( null != m_myCarGo )
        {
            Rigidbody tempRig = m_myCarGo.GetComponent<Rigidbody>();
            if( null != tempRig )
            {
                tempRig.isKinematic = false;
                tempRig.useGravity = true;

                tempRig.AddForce( Vector3.up * 1200, ForceMode.Impulse );
                // Random.Range with ints excludes the upper bound, so the yaw impulse is between
                // 500 and 799.
                tempRig.AddTorque( new Vector3( 0, Random.Range( 500, 800 ), 0 ), ForceMode.Impulse );
            }
        }
    }

    public void CarFlip()
    {
        if( null != m_myCarGo )
        {
            Rigidbody tempRig = m_myCarGo.GetComponent<Rigidbody>();
            if( null != tempRig )
            {
                tempRig.isKinematic = false;
                tempRig.useGravity = true;

                tempRig.AddForce( Vector3.up * 1200, ForceMode.Impulse );
                // The car lifts first, and the flip torque follows 0.25 seconds later in
                // DelayFlip, while the car is in the air.
                m_flipRoutine = StartCoroutine( DelayFlip( tempRig ) );
            }
        }
    }

    IEnumerator DelayFlip(Rigidbody p_car)
    {
        yield return new WaitForSeconds( 0.25f );
        // A very large impulse about the car's local X axis, which turns it over.
        p_car.AddRelativeTorque( new Vector3( 96000000, 0, 0 ), ForceMode.Impulse );
        yield break;
    }

    public void CreateAndFly3DCoins()
    {
        for(int i=0; i < m_coinModels.Count; i++)
        {
            Object.DestroyImmediate( m_coinModels[i] );
        }
        m_coinModels.Clear();

        // 160 coins, paced by CreateAndFly3DCoinsRoutine.
        int tempCoinNum = 160;
        m_coinsAnimRoutine = StartCoroutine( CreateAndFly3DCoinsRoutine( tempCoinNum ) );
    }

    IEnumerator CreateAndFly3DCoinsRoutine( int p_coinNum )
    {
        // With 160 coins the gap is about 0.0025 seconds. WaitForSeconds resumes no earlier than
        // the next frame, so in practice one coin appears per frame, for example about 2.7 seconds
        // at 60 fps.
        float tempTimeGap = 0.39999998f/ p_coinNum;
        for(int i=0; i < p_coinNum; i++)
        {
            GameObject tempCoinGo = Instantiate( m_coin3DObj) as GameObject;
            if( null != tempCoinGo )
            {
                m_coinModels.Add( tempCoinGo );
                tempCoinGo.transform.SetParent( m_coinsRoot.transform );
                tempCoinGo.transform.localScale = new Vector3( 20, 20, 20 );
                // Each coin starts up to 10 units left or right of the root, at a random tilt of 0
                // to 179 degrees on each axis.
                tempCoinGo.transform.localPosition = new Vector3( Random.Range( -10f, 10f ), 0, 0 );
                tempCoinGo.transform.localRotation = Quaternion.Euler( new Vector3( Random.Range( 0, 180 ), Random.Range( 0, 180 ), Random.Range( 0, 180 ) ) );
                tempCoinGo.SetActive( true );

                Rigidbody tempRig = tempCoinGo.GetComponent<Rigidbody>();
                if( null != tempRig )
                {
                    // A small upward impulse of 0.025, with sideways scatter of up to ±0.003.
                    tempRig.AddForce( new Vector3( Random.Range( -0.003f, 0.003f ), 0.025f, 0 ), ForceMode.Impulse );
                }

                // The wait sits inside the null check, so a failed Instantiate does not add a
                // delay.
                yield return new WaitForSeconds( tempTimeGap );
            }
        }

        yield break;
    }

    public void ClearCoinModels()
    {
        // Does not stop m_coinsAnimRoutine, so coins the routine spawns after this call stay.
        for(int i=0; i < m_coinModels.Count; i++)
        {
            Object.DestroyImmediate( m_coinModels[i] );
        }
        m_coinModels.Clear();
    }
}
