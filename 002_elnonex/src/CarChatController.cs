/*
 * Caches a camera found by the GameObject name "CameraCanvas" on first access, and on a
 * left-button press converts the mouse position through the main camera.
 */
using UnityEngine;

public class CarChatController : MonoBehaviour {

	private Camera _cameraCanvas;

	private Camera cameraCanvas {
		get {
			// The lookup by name runs only while the cache is null, so after the first access the
			// stored camera is reused.
			if(_cameraCanvas == null){
				var cameraCanvasObject = GameObject.Find("CameraCanvas");
				_cameraCanvas = cameraCanvasObject.GetComponent<Camera>();
			}
			return _cameraCanvas;
		}
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	void FixedUpdate () {
		if(Input.GetMouseButtonDown(0)){
			var point = Camera.main.WorldToScreenPoint(Input.mousePosition);
		}else if(Input.GetMouseButtonUp(0)){
		}
	}
}
