/*
 * Billboards a world-space message above a car. Every frame it turns its transform to share the
 * active car camera's rotation, so the text faces the viewer, and SetMessage replaces the
 * displayed text.
 */
using TMPro;
using UnityEngine;
using ELNONEX.Utils;

public class CarMsg : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI m_carMessage;

    Transform rootTrans;

    void Awake()
    {
        rootTrans = gameObject.transform;
    }

    // Use this for initialization
    void Start ()
    {
     	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // No turning happens until a car camera exists.
        if (Services.Get<MainGameDataManager>().CarCamera == null)
        {
            return;
        }
        Transform cameraTrans = Services.Get<MainGameDataManager>().CarCamera.WorkingCameraTrans;
        rootTrans.LookAt(rootTrans.position + cameraTrans.rotation * Vector3.forward, cameraTrans.rotation * Vector3.up);
    }

    public void SetMessage(string _message)
    {
        m_carMessage.text = _message;
    }
}
