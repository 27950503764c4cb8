/*
 * Turns an object into a camera-facing billboard: Setup inserts a new container between the object
 * and its parent, and Update rotates that container each frame to match the camera's orientation.
 * Update does nothing until Setup has run and set the active flag.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class ExplosionsBillboard : MonoBehaviour
{
	public void Setup(Camera camera)
	{
		this.m_camera = camera;
		Vector3 localScale = base.transform.parent.transform.localScale;
		// Copies the parent's x scale into z so that x and z scale equally.
		localScale.z = localScale.x;
		base.transform.parent.transform.localScale = localScale;
		this.m_transCam = this.m_camera.transform;
		Transform parent = base.transform.parent;
		this.m_container = new global::UnityEngine.GameObject
		{
			name = "Billboard_" + base.transform.gameObject.name
		};
		this.m_transCont = this.m_container.transform;
		this.m_transCont.position = base.transform.position;
		base.transform.parent = this.m_container.transform;
		this.m_transCont.parent = parent;
		this.m_isActive = true;
	}

	private void Update()
	{
		if (this.m_isActive)
		{
			this.m_transCont.LookAt(this.m_transCont.position + this.m_transCam.rotation * Vector3.back, this.m_transCam.rotation * Vector3.up);
		}
	}

	[SerializeField]
	private Camera m_camera;

	[SerializeField]
	private bool m_isActive;

	private GameObject m_container;

	private Transform m_transCam;

	private Transform m_transCont;
}
