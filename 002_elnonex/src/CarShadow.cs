/*
 * Keeps a shadow object on the ground under a target car. SetTarget moves it beside the target in
 * the hierarchy, and each Update copies the target's position with the height pinned to m_height.
 * It hides the shadow when the target is inactive or the shadow lies outside a fixed x/z
 * rectangle. SetEndShadow and SetPlayShadow switch between full and 0.6 scale.
 */
using UnityEngine;

public class CarShadow : MonoBehaviour {

	[SerializeField]
	private Transform m_shadow;

	[SerializeField]
	private float m_height = 0.01f;

	[SerializeField]
	private MeshRenderer m_mesh;

	private Transform m_parent;
	private Transform m_myTransform;

	private Vector3 m_position;
	private Vector3 m_eulerAngle;

	private void Awake() {
		m_myTransform = transform;
		// Render queue 3000 places the material in Unity's transparent range.
		m_mesh.material.renderQueue = 3000;
	}

	public void SetTarget(Transform target) {
		m_parent = target;
		// Parented to the target's parent rather than the target, so it takes no rotation from the
		// target and follows it only through Update.
		m_myTransform.SetParent (m_parent.parent);
		m_myTransform.localEulerAngles = Vector3.zero;
		m_myTransform.localScale = Vector3.one;
	}

	private void Update() {
		if (null == m_parent) {
			return;
		}

        if (!m_parent.gameObject.activeInHierarchy) {
            m_shadow.gameObject.SetActive(false);
            return;
        }

        m_position = m_parent.position;
		// Only y is replaced, so the shadow stays flat at m_height however high the car is.
		m_position.y = m_height;
		m_myTransform.position = m_position;

		//tmp hack for over range reflection probe
        m_shadow.gameObject.SetActive(m_shadow.position.x < 13.195 && m_shadow.position.x > -13.195 && m_shadow.position.z < 17.198 && m_shadow.position.z > -17.198);
    }

	public void SetEndShadow() {
		m_shadow.localScale = Vector3.one;
	}

	public void SetPlayShadow() {
		m_shadow.localScale = Vector3.one * 0.6f;
	}
}
