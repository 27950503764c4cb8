/*
 * Plays a looping engine sound whose pitch follows the vehicle's speed. Awake adds an AudioSource,
 * loads the clip through the resource manager service and leaves it stopped. Update then derives
 * the pitch from the VehiclePlayer's CurrentSpeed on each frame and caps it.
 */
using UnityEngine;

public class CarEngineSoundController : MonoBehaviour
{
	AudioSource m_carEngineSfx;

	public float m_idleValue	 = 0.3f;
	public float m_idleScaleValue = 0.08f;
	
	float m_targetPitch;

	VehiclePlayer m_vehiclePlayer;

	void Awake()
	{
		// Vehicle Player
		m_vehiclePlayer	= GetComponent<VehiclePlayer>();

		// Music
		m_carEngineSfx	= this.gameObject.AddComponent<AudioSource>();
		AudioClip musicClipCarEngine = ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().Load("Assets/Music/CarEngineSound.wav", "music") as AudioClip;
		m_carEngineSfx.clip = musicClipCarEngine;
		m_carEngineSfx.loop				= true;
		m_carEngineSfx.playOnAwake		= false;
		m_carEngineSfx.volume			= 0.3f;
		m_carEngineSfx.Stop();
		
		m_targetPitch					= m_idleValue;
	}
	
	public void EnableEngineSound(bool p_enable)
	{
	}
	
	void Update()
	{
		// Without a VehiclePlayer the added AudioSource is removed and nothing more is done for
		// this frame.
		if ( null == m_vehiclePlayer )
		{
			if ( null != m_carEngineSfx )
			{
				Destroy( m_carEngineSfx );
			}
			return;
		}
		
		// Pitch grows linearly from the idle value: with the defaults, a speed of 5 gives 0.3 + 5
		// * 0.08 = 0.7, while a speed of 10 gives 1.1, which is cut to 0.8 below.
		m_targetPitch 			= m_idleValue + m_vehiclePlayer.CurrentSpeed * m_idleScaleValue;
		
		if ( m_targetPitch >= 0.8f )
		{
			m_targetPitch 			= 0.8f;
		}
		
		SetPitch ( m_targetPitch );
	}
	
	void SetPitch ( float p_pitch )
	{
		m_carEngineSfx.pitch = p_pitch;
	}
}
