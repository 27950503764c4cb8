/*
 * Replaces the standalone input module on this object with a touch input module when the scene
 * starts.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputCtrl : MonoBehaviour {

	// Use this for initialization
	void Start () 
    {
        Destroy(this.gameObject.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>());
        this.gameObject.AddComponent<UnityEngine.EventSystems.TouchInputModule>();
    }
}
