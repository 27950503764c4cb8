/*
 * Mirrors three persisted settings (vibration, sound effects, music) onto UI toggles and writes
 * changes back. OnEnable pulls the stored values into the toggles each time the panel is shown.
 * Each click handler copies one toggle's state into the shared settings data, saves at once, and
 * then updates that toggle's label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AdditionalOptions : MonoBehaviour
{
    [SerializeField]
    private Toggle m_rumbleToggle;
    [SerializeField]
    private TextMeshProUGUI m_rumbleOnOffText;

    [SerializeField]
    private Toggle m_soundFxToggle;
    [SerializeField]
    private TextMeshProUGUI m_soundFxOnOffText;

    [SerializeField]
    private Toggle m_musicToggle;
    [SerializeField]
    private TextMeshProUGUI m_musicOnOffText;

    private void OnEnable()
    {
        m_rumbleToggle.isOn = ELNONEX.ServIns.GameSettingsService.Data.Vibration;
        m_soundFxToggle.isOn = ELNONEX.ServIns.GameSettingsService.Data.PlaySfx;
        m_musicToggle.isOn = ELNONEX.ServIns.GameSettingsService.Data.PlayMusic;
    }

    public void OnRumbleClicked()
    {
        ELNONEX.ServIns.GameSettingsService.Data.Vibration = m_rumbleToggle.isOn;
        // Saving on every click means each change persists immediately, not only when the panel
        // closes.
        ELNONEX.ServIns.GameSettingsService.Save();

        // The label reads "ACTIVE" only while the toggle is on; when off, it is left blank.
        m_rumbleOnOffText.text = m_rumbleToggle.isOn ? "ACTIVE" : string.Empty;
    }

    public void OnSfxClicked()
    {
        ELNONEX.ServIns.GameSettingsService.Data.PlaySfx = m_soundFxToggle.isOn;
        ELNONEX.ServIns.GameSettingsService.Save();

        m_soundFxOnOffText.text = m_soundFxToggle.isOn ? "ACTIVE" : string.Empty;
    }

    public void OnMusicClicked()
    {
        ELNONEX.ServIns.GameSettingsService.Data.PlayMusic = m_musicToggle.isOn;
        ELNONEX.ServIns.GameSettingsService.Save();

        m_musicOnOffText.text = m_musicToggle.isOn ? "ACTIVE" : string.Empty;
    }
}
