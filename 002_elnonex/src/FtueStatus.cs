using UnityEngine;

using ELNONEX;
using ELNONEX.Utils;
using ELNONEX.HTTPRequests;

/// <summary>
/// Static helpers over the local player's tutorial progress.
/// </summary>
public class FtueStatus {
    public FtueStatus()
    {
    }

    /// <summary>
    /// Assumes a local player with a profile exists, except on the dedicated server, which signs
    /// in no player and plays no tutorial.
    /// </summary>
    public static bool ShouldStart() {
        if (Services.Get<NetworkDataManager>().roleType == NetworkDataManager.RoleType.Server)
        {
            return false;
        }
        return !Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile().data.IsFinishedFTUE();
    }

    /// <summary>
    /// Progress is bumped locally only when a player and profile exist, but when toServer is true
    /// the server update is sent either way.
    /// </summary>
    public static void IncrementProgress(bool toServer = true)
    {
        var localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(false);
        if (localPlayer != null && localPlayer.GetProfile() != null)
        {
            localPlayer.GetProfile().data.IncrementFtueProgress();
        }   
        
        if(toServer) {
            UpdateFtueProgress.Send(null, 0);
        }                
    }

    public static void SetProgress(int progress) {
        var localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(false);
        if (localPlayer != null && localPlayer.GetProfile() != null)
        {
            localPlayer.GetProfile().data.SetFtueProgress(progress);
        }        
    }

    public static int GetProgress()
    {
        var localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(false);
        if (localPlayer != null && localPlayer.GetProfile() != null)
        {
            return localPlayer.GetProfile().data.ftue_progress;
        }

        return 0;
    }

    public static bool IsInFtue()
    {
        LocalPlayerCtrl player = Services.Get<PlayerManager>().GetLocalPlayer(false);
        if (player == null) return false;

        GetProfile.ProfileDataRoot profile = player.GetProfile();
        if (profile == null || profile.data == null) return false;

        // The player is in the tutorial while progress is below the step count for the profile's
        // tutorial version.
        return profile.data.ftue_progress < ri.ftue.Versioning.NumSteps[profile.data.client__ftueVersion];
    }

    /// <summary>
    /// Progress values the start-up and the lobby compare against GetProgress: S0 before the
    /// tutorial match, Flag_Get_Freebie_Chest once every step of the current tutorial version is
    /// done.
    /// </summary>
    public static class Step
    {
        public const int S0 = 0;
        public static readonly int Flag_Get_Freebie_Chest = ri.ftue.Versioning.NumSteps[ri.ftue.Versioning.CurrentFtueVersion];
    }
}
