/*
 * Holds frame-rate UI texts; Awake blanks the FPS and average texts, hides the title, and destroys
 * the object on both paths.
 */
using UnityEngine;
using ELNONEX.Utils;
using UnityEngine.UI;

public class DisplayFPS : MonoBehaviour {
	[SerializeField]
	private Transform m_fpsRoot;
	[SerializeField]
	private Text m_fps;
	[SerializeField]
	private Text m_title;
	[SerializeField]
	private Text m_avgFPS;

	private int   m_fpsValue;
	private float m_fpsUpdateInterval = 0.5f;
	private float m_fpsUpdateTime;
	private float m_avgTotalDeltaTime;
	private int m_avgCounter;

	int counter;



	void Awake(){
		if (null == m_fpsRoot || null == m_fps) {
			Destroy (gameObject);
			return;
		}

		m_fps.text = string.Empty;
		m_avgFPS.text = string.Empty;
		m_title.enabled = false;
		Destroy (gameObject);
	}


	void Update () {
	
	}

	/// <summary>
	/// Counts frames until summed delta time reaches one second, then shows that count; at about 60
	/// frames per second it shows 60.
	/// </summary>
	void UpdateAvgFPS(){
		m_avgTotalDeltaTime += Time.deltaTime;
		m_avgCounter++;
		if (m_avgTotalDeltaTime >= 1){
			m_avgFPS.text = string.Format ("AVG_FPS: {0}", m_avgCounter);
			m_avgTotalDeltaTime = 0;
			m_avgCounter = 0;
		}
	}

}
