/*
 * Shows a player's name on a coloured plate that turns each frame to match the car camera's
 * rotation, so it stays readable from any angle. SetPlayerName fills in the text and colour, and
 * GetPlayerName reads the text back.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarName : MonoBehaviour
{
    [SerializeField]
    TMPro.TextMeshProUGUI m_playerName;

    [SerializeField]
    Image m_nameBG;

    Transform m_rootTrans;
    Transform m_cameraTrans;

    protected void Awake()
    {
        m_rootTrans = this.gameObject.transform;

        // Starts blank, so GetPlayerName returns an empty string until SetPlayerName is called.
        m_playerName.text = string.Empty;
    }

    public void SetPlayerName(string playerName, Color color)
    {
        m_playerName.text = playerName;
        m_nameBG.color = color;
    }

    public string GetPlayerName
    {
        get
        {
            return m_playerName.text;
        }
    }

    void Update()
    {
        if (ELNONEX.Utils.Services.Get<MainGameDataManager>().CarCamera == null)
        {
            return;
        }
        Transform cameraTrans = ELNONEX.Utils.Services.Get<MainGameDataManager>().CarCamera.WorkingCameraTrans;
        // Facing a point along the camera's forward, with the camera's up vector, gives the plate
        // the camera's exact orientation.
        m_rootTrans.LookAt(m_rootTrans.position + cameraTrans.rotation * Vector3.forward, cameraTrans.rotation * Vector3.up);
    }
}
