/*
 * Exposes the client game settings, which live inside the local player's profile data rather than
 * in this component, and applies the frame-rate setting to Unity. Data reaches that object through
 * the PlayerManager service and returns null while any link of the chain is missing; IsFirstLoad
 * reads and writes through Data. Edits made through Data change the profile's object directly, and
 * Save asks the local player to persist the settings.
 */
using System;
using System.Xml.Serialization;
using ELNONEX;
using ELNONEX.Utils;
using ELNONEX.Event;
using static GameEventTypes;

using UnityEngine;


public class GameSettingsService : MonoBehaviour
{
    [Serializable]
    public class DataObject
    {
        public bool HighFPS = false;
        public bool PlayLeftHanded = false;
        public bool CarAssistDrive = true;

        public bool Vibration = true;
        public bool PlayMusic = true;
        public bool PlaySfx = true;

        public float JoystickSensitity = 125.0f;
        public float ControlsSize = 12f;
        public bool CarShootAssist = true;
        public bool IsFirstLoad = true;
        public string PvpHomeServer = null;
        public string PvpServer = "nam-1";

        public bool IsDebugMode = false;
		public float JoystickSensitityAir = 125.0f;
    }

    public bool IsFirstLoad
    {
        // Goes through Data without a null check, so it throws NullReferenceException until the
        // profile data is loaded.
        get { return Data.IsFirstLoad; }
        set { Data.IsFirstLoad = value; }
    }

    public DataObject Data
    {
        get
        {
            if (Services.Has<PlayerManager>() && Services.Get<PlayerManager>().GetLocalPlayer(false) != null &&
                Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile() != null && Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().data != null)
            {
				return Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().data.client__gameSettings;
            }

            return null;
        }
    }

    public bool GooglePlaySignedIn = false;

    public GameSettingsService()
    {
    }

    public void Save()
    {
        // send save game settings request
        Services.Get<PlayerManager>().GetLocalPlayer(false).SaveGameSettings();
    }

    private const int HIGH_FPS_TARGET = 60;
    private const int LOW_FPS_TARGET = 30;
    public void SetTargetFPS(bool highFPS)
    {
        // vSync is turned off because Unity ignores targetFrameRate while vSyncCount is nonzero;
        // the rate is then 60 or 30.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = highFPS ? HIGH_FPS_TARGET : LOW_FPS_TARGET;
    }
}
