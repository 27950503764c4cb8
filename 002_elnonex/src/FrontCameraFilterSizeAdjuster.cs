/*
 * Scales a filter transform to match the camera's view. It does this only in OnEnable, so later
 * FOV or aspect changes need a re-enable.
 */
using UnityEngine;

public class FrontCameraFilterSizeAdjuster : MonoBehaviour {

	[SerializeField] private Camera m_targetCam;
	[SerializeField] private Transform m_filterTrans;
	[SerializeField] private float m_expandX = 0.1f;
	[SerializeField] private float m_expandY = 0.1f;
	
	private void OnEnable()
	{
		if (null == m_targetCam)
		{
			RiDebug.LogError("Target Cam is null!");
			return;
		}

		if (null == m_filterTrans)
		{
			RiDebug.LogError("Filter transform is null!");
			return;
		}

		UpdateFilterSize();
	}

	private void UpdateFilterSize()
	{
		float fovHalf = m_targetCam.fieldOfView * 0.5f * Mathf.Deg2Rad;

		// Half-height of the view one unit from the camera. For example, 60° FOV gives tan 30° ≈
		// 0.577, so scale Y ≈ 1.155 + m_expandY.
		float height = Mathf.Tan(fovHalf);
		// tan(atan(x)) cancels out, so the X scale works out to twice this height times the
		// aspect.
		float fovXHalf = Mathf.Atan(height * m_targetCam.aspect);

		m_filterTrans.localScale = new Vector3(
			Mathf.Tan(fovXHalf) * 2 + m_expandX,
			Mathf.Tan(fovHalf) * 2 + m_expandY,
			1);
	}
}
