/*
 * Keeps a Projector hovering above a car. It stays disabled until a car is set and that car is
 * active in the hierarchy. Then each frame it copies the car's x/z position and yaw, keeping its
 * own pitch and roll.
 */
using UnityEngine;

public class CarProjector : MonoBehaviour {
	
	private Transform _carTrans;
	private Projector _projector;

	private float m_height = 1.45f;
	// Use this for initialization
	void Awake () {
		_projector = GetComponent<Projector>();
		_projector.enabled = false;
	}
	public void SetHeight(float height)
	{
		m_height = height;
	}
	public void SetFarClipPlane(float dist)
	{
		if (_projector != null)
		{
			_projector.farClipPlane = dist;
		}
	}
	public void SetFOV(float fov)
	{
		if (_projector != null)
		{
			_projector.fieldOfView = fov;
		}
	}
	// Update is called once per frame
	void Update () {
		if (_carTrans == null)
		{
			return;
		}
		_projector.enabled = _carTrans.gameObject.activeInHierarchy;
		
		if(!_carTrans.gameObject.activeInHierarchy)
			return;
		
		// Example: a car at (3, 0.5, 7) with height 1.45 places the projector at (3, 1.45, 7.025).
		transform.position = new Vector3 (_carTrans.position.x, m_height, _carTrans.position.z + 0.025f);
		transform.eulerAngles = new Vector3 (transform.eulerAngles.x, _carTrans.eulerAngles.y, transform.eulerAngles.z);
	}
	
	public void SetCarTrans(GameObject _obj)
	{
		_carTrans = _obj.transform;
	}
}
