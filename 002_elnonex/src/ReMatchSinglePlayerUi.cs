/*
 * Shows one player's row on a rematch screen. Setup stores the player's data, sets the name and
 * requests a profile picture; the callback then shows the loaded texture. The check mark's active
 * state is the only record of the checked status, which GetCheckMarkStatus reads back.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;

public class ReMatchSinglePlayerUi : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_playerName;
    [SerializeField] private Image m_check;
    [SerializeField] private Image m_headImg;
    [SerializeField] private RawImage m_loadedHeadImg;

    private ELNONEX.Networking.Messages.GamePlayerStats.PlayerData m_data;
    public ELNONEX.Networking.Messages.GamePlayerStats.PlayerData m_Data
    {
        get { return m_data;  }
    }

    public void Setup(ELNONEX.Networking.Messages.GamePlayerStats.PlayerData p_data)
    {
        m_data = p_data;
        m_playerName.text = m_data.name;
        var tex = Services.Get<ProfileImageService>();
        // The texture arrives through OnLoadProfileFinished, possibly after Setup has returned.
        tex.LoadFacebookProfileImageWithUserId(p_data.userID, OnLoadProfileFinished);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void EnableCheckMark(bool p_enable)
    {
        m_check.gameObject.SetActive(p_enable);
    }

    public bool GetCheckMarkStatus()
    {
        return m_check.gameObject.activeSelf;
    }
    private void OnLoadProfileFinished(Texture2D texture)
    {
        // Unity's overloaded == also treats a destroyed RawImage as null, so a late callback does
        // nothing.
        if (texture == null || m_loadedHeadImg == null) { return; }
        m_loadedHeadImg.texture = texture;
        m_loadedHeadImg.gameObject.SetActive(true);
    }
}
