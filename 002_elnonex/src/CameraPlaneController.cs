/*
 * Sizes and orients a plane in front of an orthographic camera so it matches the camera's view for
 * the current screen orientation. UpdatePlane runs at start and whenever the orientation changes.
 * It sets position, rotation and a base scale, then reapplies the stored ratio through
 * UpdatePlaneScale, which callers can also use to stretch one axis.
 */
using UnityEngine;

public class CameraPlaneController : MonoBehaviour {
    public Camera _targetCam;
	
    /// <summary>
    /// Last orientation handled; Update compares it with Screen.orientation to detect a change.
    /// </summary>
    ScreenOrientation m_orientation;
    float m_height;
    float m_width;
    /// <summary>
    /// Last ratio passed to UpdatePlaneScale, kept so a rebuild after rotation restores it.
    /// </summary>
    float m_screenRatio = 1.0f;
    // Use this for initialization
    void Start () {
        // 카메라 뷰 사이즈에 따라 화면 재 조정.
        UpdatePlane();
	}
	
	private void UpdatePlane(){
        transform.localPosition = new Vector3(0,0,91.6f);
        // The names are crossed: displayWidth holds Screen.height and displayHeight holds
        // Screen.width.
        int displayWidth = Screen.height;
        int displayHeight = Screen.width;

        if(Screen.orientation == ScreenOrientation.Portrait
            || Screen.orientation == ScreenOrientation.PortraitUpsideDown){

            // The view height is twice orthographicSize. For example, size 5 on a 1080x1920 screen
            // gives height 10 and width 10*1080/1920 = 5.625.
            float height = _targetCam.orthographicSize * 2.0f;
            float width = height * displayHeight / displayWidth;

            m_height = height;
            m_width = width;

            transform.localEulerAngles = new Vector3(0,270,90);
            transform.localScale = new Vector3(m_height / 10, 1, m_width / 10);
        }else if(Screen.orientation == ScreenOrientation.LandscapeLeft
            || Screen.orientation == ScreenOrientation.LandscapeLeft){
            // Swapping makes displayHeight the larger dimension, so width is height times long
            // side over short side.
            if(displayWidth > displayHeight)
            {
                int temp = displayHeight;
                displayHeight = displayWidth;
                displayWidth = temp;
            }

            float height = _targetCam.orthographicSize * 2.0f;
            float width = height * displayHeight / displayWidth;

            m_height = height;
            m_width = width;
            transform.localEulerAngles = new Vector3(90,180,0);
            transform.localScale = new Vector3(m_width / 10, 1, m_height / 10);
        }else if(Screen.orientation == ScreenOrientation.LandscapeRight){
            if(displayWidth > displayHeight)
            {
                int temp = displayHeight;
                displayHeight = displayWidth;
                displayWidth = temp;
            }

            float height = _targetCam.orthographicSize * 2.0f;
            float width = height * displayHeight / displayWidth;

            m_height = height;
            m_width = width;
            transform.localEulerAngles = new Vector3(-90,0,0);
            transform.localScale = new Vector3(m_width / 10, 1, m_height / 10);
        }

        m_orientation = Screen.orientation;
        
        // This must follow the base scale set above, because the ratio multiplies the current
        // scale.
        UpdatePlaneScale(m_screenRatio);
    }

    public void UpdatePlaneScale(float size){
        m_screenRatio = size;
        Vector3 scale = transform.localScale;

        // Ratio 2 doubles z, and ratio 0.5 doubles x. A ratio of 1, zero or a negative value
        // leaves the scale unchanged.
        if(m_screenRatio > 1)
        {
            transform.localScale = new Vector3(scale.x, 1, scale.z * m_screenRatio);
        }else if(m_screenRatio < 1 && m_screenRatio > 0)
        {
            transform.localScale = new Vector3(scale.x / m_screenRatio , 1, scale.z);
        }
    }

    // Update is called once per frame
    void Update () {
        // 카메라 뷰 사이즈에 따라 화면 재 조정.
        if(m_orientation != Screen.orientation){
            // The plane is rebuilt only when the orientation differs from the one recorded by the
            // last UpdatePlane.
            UpdatePlane();
        }
	}
}
