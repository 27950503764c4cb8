/*
 * Holds inspector references for the garage scene, exposes some of them read-only to other code,
 * and runs a podium presentation on them. DisplayPodiumShow turns on the podium camera and lights,
 * plays the animator's "rising" state at half speed, turns off the garage light and sets
 * isAnimating. DisplayPodiumShowEnding reverses the camera and lights and plays "ending", but
 * leaves isAnimating set, so it is cleared only through the setter. Other methods drive the podium
 * particles, the background colour, and the scene's global light, which is found by name and
 * cached.
 */
using UnityEngine;

public class GarageController : MonoBehaviour {
	[SerializeField] private GameObject _cam;
	public GameObject GarageCam {
		get { return _cam;}
	}
	[SerializeField] private GameObject Door;
	public GameObject GarageDoor {
		get { return Door;}
	}
	[SerializeField] private GameObject hanger;
	public GameObject GarageHanger {
		get { return hanger;}
	}

	[SerializeField]
	UnityStandardAssets.ImageEffects.MotionBlur _motionBlur = null;
	public UnityStandardAssets.ImageEffects.MotionBlur motionBlur {
		get { return _motionBlur; }
	}
	
	[SerializeField]
	private GameObject _podiumShowCameraGO = null;
	[SerializeField]
	private GameObject _podiumShowWallLight = null;
	[SerializeField]
	private GameObject _podiumShowBaseLight = null;
	[SerializeField]
	private Animator _podiumShowAnimator = null; //Animator on the podium show object
	[SerializeField]
	private GameObject _garageLight = null;
	[SerializeField]
	private MeshRenderer _garageBackground = null;
	/// <summary>
	/// Reads _garageBackground with no null check, so the renderer must be assigned in the
	/// inspector before this getter is used.
	/// </summary>
	public GameObject garageBG {
		get { return _garageBackground.gameObject; }
	}

	/// <summary>
	/// Filled by name lookup on first use and shared by EnableGlobalLight and
	/// SetGlobalLightIntensity.
	/// </summary>
	private GameObject globalDirectionalLight = null;
	private Light m_globalDirectionalLight = null;	
	
	[SerializeField]
	private GameObject _podiumParticleGO = null;
	[SerializeField]
	private ParticleSystem[] _podiumParticles;

	[SerializeField]
	private GameObject _CarStopRotateFX = null;
	public Texture _vehicleDarkTex;
	/// <summary>
	/// Set true by DisplayPodiumShow; nothing in this class sets it back to false.
	/// </summary>
	private bool m_isAnimating = false;
	public bool isAnimating {
		get { return m_isAnimating; }
		set {m_isAnimating = value; }
	}
	
	public void DisplayPodiumShow ()
	{
		//set peripherals active
		if( _podiumShowCameraGO != null )
			_podiumShowCameraGO.SetActive( true );
		
		if( _podiumShowWallLight != null )
			_podiumShowWallLight.SetActive( true );
		
		if( _podiumShowBaseLight != null )
			_podiumShowBaseLight.SetActive( true );
		
		if( _podiumShowAnimator != null )
		{
			//set Podium animator active
			_podiumShowAnimator.enabled = true;
			_podiumShowAnimator.speed = 0.5f;
			// Layer 0 with normalized time 0 restarts "rising" from its first frame even if it is
			// already playing.
			_podiumShowAnimator.Play("rising", 0, 0);
		}
		if( _garageLight != null )
		{
			//deactivate the garage light
			_garageLight.SetActive( false );
		}
		m_isAnimating = true;
	}
	
	public void DisplayPodiumShowEnding ()
	{
		if( _podiumShowCameraGO != null )
			_podiumShowCameraGO.SetActive( false );
		
		if( _podiumShowWallLight != null )
			_podiumShowWallLight.SetActive( false );
		
		if( _podiumShowBaseLight != null )
			_podiumShowBaseLight.SetActive( false );

		if( _podiumShowAnimator != null )
		{
			_podiumShowAnimator.speed = 0.5f;
			_podiumShowAnimator.Play ("ending", 0, 0);
		}
		if( _garageLight != null )
		{
			_garageLight.SetActive( true );
		}
	}
	
	public void SetBackgroundColor( Color m_color )
	{
		if( _garageBackground != null )
		{
			// Reading Renderer.material gives this renderer its own material instance, so the
			// colour change does not reach other renderers that share the asset.
			_garageBackground.material.SetColor("_Color", m_color );
		}
	}


	public void DisablePodiumAnimator()
	{
		// No null check here, unlike the show methods. DisplayPodiumShow enables the animator
		// again.
		_podiumShowAnimator.enabled = false;
	}
	
	public void EnableGlobalLight( bool value )
	{
		if( globalDirectionalLight == null ){
			globalDirectionalLight = GameObject.Find("Directional Light");
		}
		// Unity's bool conversion is false for a missing object, so this does nothing when the
		// light is not found, and the Find is tried again on the next call.
		if( globalDirectionalLight )
			globalDirectionalLight.SetActive( value );
	}

	public void SetGlobalLightIntensity( float value )
	{
		if( m_globalDirectionalLight == null ){
			// Reuses the object cached in globalDirectionalLight when set, and throws if no object
			// named "Directional Light" exists.
			if( globalDirectionalLight == null )
				globalDirectionalLight = GameObject.Find("Directional Light");
			m_globalDirectionalLight = globalDirectionalLight.GetComponent<Light>();
		}
		m_globalDirectionalLight.intensity = value;
	}

	public void SetParticleActive( bool active )
	{
		if( _podiumParticleGO != null )
			_podiumParticleGO.SetActive( active );
	}
	
	public void PlayParticels()
	{
		// A null or empty array does nothing; the elements themselves are not null-checked.
		if( _podiumParticles != null && _podiumParticles.Length > 0 )
		{
			for (int i=0; i< _podiumParticles.Length; i++)
			{
				_podiumParticles[i].Play ();
			}
		}
	}
	
	public void StopParticels()
	{
		if( _podiumParticles != null && _podiumParticles.Length > 0 )
		{
			for (int i=0; i< _podiumParticles.Length; i++)
				_podiumParticles[i].Stop ();
		}
	}

	public void ShowCarStopRotateFX()
	{
		if( _CarStopRotateFX != null )
		{
			// Turning the object off and then on runs its enable logic again, so effects that
			// start on enable, such as particle systems set to play on awake, restart even if the
			// object is already active.
			_CarStopRotateFX.SetActive(false);
			_CarStopRotateFX.SetActive(true);
		}
	}
}
