/*
 * Drives two shader effects on an emitter-base material. Every frame it projects this object into
 * the camera's viewport and writes a horizontal band around it to _MinValue/_MaxValue. Play runs a
 * two-step fade through iTween value tweens whose callbacks are bound by method name: _WireLerp
 * goes from 1 to 0, and when that finishes, _MainLerp goes from 1 to 0. Awake must run before Play
 * or SetCamera, since both use the material it fetches.
 */
using System.Collections;
using UnityEngine;

public class EmitterBaseFading : MonoBehaviour
{
    private const float EMITTER_RADIUS = 0.2f;

    [SerializeField]
    private float                   m_wireLerpDuration     = 1.0f;
    [SerializeField]
    private float                   m_mainLerpDuration     = 1.0f;
    [SerializeField]
    private GameObject              m_emitterBase          = null;

    private Vector3                 m_lastCameraPosition   = Vector3.zero;
    private Vector3                 m_lastWorldPosition    = Vector3.zero;
    private Vector3                 m_viewportPosition     = Vector3.zero;
    private Camera                  m_camera               = null;
    private Material                m_material             = null;
    private string                  m_minValuePropertyName = "_MinValue";
    private string                  m_maxValuePropertyName = "_MaxValue";
    private string                  m_wireLerpPropertyName = "_WireLerp";
    private string                  m_mainLerpPropertyName = "_MainLerp";
    private int                     m_minValueID           = 0;
    private int                     m_maxValueID           = 0;
    private int                     m_wireLerpID           = 0;
    private int                     m_mainLerpID           = 0;

    /// <summary>
    /// This is the total length of a Play run, because the two tweens run back to back.
    /// </summary>
    public float Duration
    {
        get
        {
            return m_wireLerpDuration + m_mainLerpDuration;
        }
    }

    public void SetCamera(Camera camera)
    {
        m_camera = camera;
        // Refreshes the band at once, so the material matches the new camera before the next
        // Update.
        UpdateFadingData();
    }

    #region MonoBehaviour Implementation

    private void Awake()
    {
        m_camera     = Camera.main;
        // m_emitterBase must be assigned in the Inspector or this throws. Reading .material gives
        // this renderer its own material instance, so these shader writes leave the shared
        // material alone.
        m_material = m_emitterBase.GetComponent<MeshRenderer>().material;

        m_minValueID = Shader.PropertyToID(m_minValuePropertyName);
        m_maxValueID = Shader.PropertyToID(m_maxValuePropertyName);
        m_wireLerpID = Shader.PropertyToID(m_wireLerpPropertyName);
        m_mainLerpID = Shader.PropertyToID(m_mainLerpPropertyName);
        ResetLerp();
    }

    private void Update()
    {
        UpdateFadingData();
    }
    #endregion

    private void ResetLerp()
    {
        // Stopping tweens first keeps an earlier run's callbacks from overwriting the reset values
        // or chaining into the main fade.
        iTween.Stop(gameObject);
        m_material.SetFloat(m_wireLerpID, 1.0f);
        m_material.SetFloat(m_mainLerpID, 1.0f);
    }

    public void Play()
    {
        ResetLerp();

        Hashtable wireLerpOptions = new Hashtable();
        wireLerpOptions.Add("from", 1);
        wireLerpOptions.Add("to", 0);
        wireLerpOptions.Add("time", m_wireLerpDuration);
        // These strings must match the handler method names below, so renaming a handler breaks
        // the fade.
        wireLerpOptions.Add("onupdate", "OnWireLerpUpdate");
        wireLerpOptions.Add("oncomplete", "OnWireLerpComplete");
        iTween.ValueTo(gameObject, wireLerpOptions);
    }

    private void OnWireLerpUpdate(float value)
    {
        m_material.SetFloat(m_wireLerpID, value);
    }

    private void OnWireLerpComplete()
    {
        Hashtable mainLerpOptions = new Hashtable();
        mainLerpOptions.Add("from", 1);
        mainLerpOptions.Add("to", 0);
        mainLerpOptions.Add("time", m_mainLerpDuration);
        mainLerpOptions.Add("onupdate", "OnMainLerpUpdate");
        iTween.ValueTo(gameObject, mainLerpOptions);
    }

    private void OnMainLerpUpdate(float value)
    {
        m_material.SetFloat(m_mainLerpID, value);
    }

    private void UpdateFadingData()
    {
        if(null == m_camera)
        {
            return;
        }
        
        m_lastCameraPosition = m_camera.transform.position;
        m_lastWorldPosition  = transform.position;
        m_viewportPosition   = m_camera.WorldToViewportPoint(m_lastWorldPosition);

        m_material.SetFloat(m_minValueID, GetMinX());
        m_material.SetFloat(m_maxValueID, GetMaxX());
    }

    private float GetMinX()
    {
        // The half-width is (60 / fieldOfView) * (0.2 / depth). With fov 60, depth 2 and viewport
        // x 0.5, it is 0.1, giving min 0.4 and max 0.6. The band narrows as the object moves away
        // or the field of view widens.
        return m_viewportPosition.x - 60.0f / m_camera.fieldOfView * (EMITTER_RADIUS / m_viewportPosition.z);
    }
    private float GetMaxX()
    {
        return m_viewportPosition.x + 60.0f / m_camera.fieldOfView * (EMITTER_RADIUS / m_viewportPosition.z);
    }
}
