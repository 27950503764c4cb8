// Stand-in for the Immersion TouchSense SDK (com.immersion.touchsensesdk.HapticsManager), a licensed
// haptics device player. The player starts only once its licence credentials are accepted, and the
// stand-in has no licence server to accept them: Init leaves the player not initialised, and every
// call that needs the player answers with the not-initialised error.
namespace com.immersion.touchsensesdk
{
    public static class HapticsManager
    {
        const int NOT_INITIALIZED = -1;

        public static void Init(string userName, string password, string dns)
        {
        }

        /// <summary>
        /// The player state: 0 when ready, here always not initialised.
        /// </summary>
        public static int GetPlayerInfo(HapticMediaPlayer.PlayerInfo info)
        {
            return NOT_INITIALIZED;
        }

        public static string GetPlayerStateString(int state)
        {
            return state == 0 ? "ready" : "not initialised: no licence accepted";
        }

        public static string GetErrorString(int error)
        {
            return error == NOT_INITIALIZED ? "haptic player not initialised" : "error " + error;
        }

        public static void CopyStreamingAssetsToPersistentData(string[] fileNames)
        {
        }

        public static string GetLocalResourceURI(string fileName)
        {
            return System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, fileName);
        }

        public static int AddResource(string uri, HapticMediaPlayer.HapticEffectType effectType)
        {
            return NOT_INITIALIZED;
        }

        public static int RemoveResource(int resourceId)
        {
            return NOT_INITIALIZED;
        }

        public static int PlayResource(int resourceId, HapticMediaPlayer.EffectPriority priority)
        {
            return NOT_INITIALIZED;
        }
    }
}
