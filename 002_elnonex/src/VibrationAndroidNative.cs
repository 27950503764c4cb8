/*
 * Wraps a haptics plugin so that game events can play vibration effects on Android. Init checks
 * the player state and, only when it reads zero, copies the effect files and registers each one,
 * recording the returned IDs in the same order as the file names. PlayVibration works only after
 * every file has registered. It maps each event type to one effect by position and returns the
 * plugin's effect ID, or -1 when effects are not loaded, vibration is off in settings, or playback
 * fails.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.immersion.touchsensesdk;
using ELNONEX;
using ELNONEX.Service;

/// Android Haptic Player wrapper
/// It uses Immersion Android library
public class VibrationAndroidNative : IVibrationBase
{
    private const string USERNAME = "<HAPTICS_USERNAME>";
    private const string PASSWORD = "<HAPTICS_PASSWORD>";
    private const string DNS      = null;

    //Calls out to plugin to initialize the Immersion Haptic Player 
    public void Init()
    {
        HapticsManager.Init(USERNAME, PASSWORD, DNS);
        // A player state of 0 counts as ready. Any other value is reported through the plugin's
        // state string and skips loading, so m_resourcesLoaded stays false and every PlayVibration
        // call returns -1.
        int res = HapticsManager.GetPlayerInfo(HapticMediaPlayer.PlayerInfo.PLAYER_STATE);
        if ((res != 0)) {
            RiDebug.LogError("Haptic Media Player is not initialized. Error: " + HapticsManager.GetPlayerStateString(res));
        } else {
            RiDebug.Log("Haptic Media Player ready!");
            HapticsManager.CopyStreamingAssetsToPersistentData(m_resourceNames);
            InitResources();
        }
    }


#region Resources
    /// <summary>
    /// Each constant is an index into m_resourceIds and must match the position of its file in
    /// m_resourceNames; for example HAPTICS_BUMP_LIGHT = 6 picks the seventh file,
    /// haptics_bump_light.hapt.
    /// </summary>
    public const int HAPTICS_BOUNCE_LIGHT      = 0;
    public const int HAPTICS_BUMP              = 1;
    public const int HAPTICS_LONG_EXPLOSION    = 2;
    public const int HAPTICS_LONG_RAMP_DOWN    = 3;
    public const int HAPTICS_SHORT_RAMP_UP     = 4;
    public const int HAPTICS_TRIPLE_CLICK      = 5;
    public const int HAPTICS_BUMP_LIGHT        = 6;

    private bool m_resourcesLoaded             = false;
    private int m_boostEffectIds               = 0;

    private readonly string[] m_resourceNames  = { 
        "haptics_bounce_light.hapt",
        "haptics_bump.hapt",
        "haptics_long_explosion.hapt",
        "haptics_long_ramp_down.hapt",
        "haptics_short_ramp_up.hapt",
        "haptics_triple_click.hapt",
        "haptics_bump_light.hapt",
    };
    /// <summary>
    /// Holds plugin IDs in load order. A file that fails, or that returns an ID already seen, adds
    /// nothing, which would shift every later entry.
    /// </summary>
    private List<int> m_resourceIds            = new List<int>();

    private void InitResources() {
        for(int i=0; i<m_resourceNames.Length; i++) {
            LoadResource(m_resourceNames[i]);
        }
        // Only a full set makes the constant indexes line up; with 7 names, 6 stored IDs leave
        // effects disabled rather than mapped to the wrong files.
        if (m_resourceIds.Count == m_resourceNames.Length) {
            m_resourcesLoaded = true;
        }
    }

    private void LoadResource(string haptName) {
        int res = HapticsManager.AddResource(HapticsManager.GetLocalResourceURI(haptName), HapticMediaPlayer.HapticEffectType.ASYNC_HAPTIC_EFFECT);
        // Negative results are plugin errors, and the ID is not stored.
        if (res<0) {
            RiDebug.LogError("Failed to add resource " + haptName + ". Error: "
                + HapticsManager.GetErrorString(res));
        } else if (m_resourceIds.Contains(res)) {
            RiDebug.Log("Resource " + haptName + " already added. Resource ID: " + res);
        } else {
            RiDebug.Log("Added resource " + haptName + ". Resource ID: " + res);
            m_resourceIds.Add(res);
        }
    }

    private void RemoveResources() {
        // Iterating over a copy lets the loop remove IDs from the list without invalidating the
        // enumerator. IDs are dropped from the list even when the plugin reports a removal error.
        int[] ids = m_resourceIds.ToArray();
        foreach(int id in ids) {
            RemoveResource(id);
            m_resourceIds.Remove(id);
        }
        if (m_resourceIds.Count == 0) {
            m_resourcesLoaded = false;
        }
    }

    private void RemoveResource(int resourceId) {
        int res = HapticsManager.RemoveResource(resourceId);
        if (res<0) {
            RiDebug.LogError("Failed to remove resource #" + resourceId + ". Error: "
                + HapticsManager.GetErrorString(res));
        } else {
            RiDebug.Log("Removed resource #" + resourceId);
        }
    }
#endregion Resources

	public int PlayVibration(VibrationService.VibrationType type) {
		// Both guards return -1 without calling the plugin.
		if (!m_resourcesLoaded) return -1;
		if (!ServiceLocator<GameSettingsService>.Instance.Data.Vibration) return -1;
		// A type with no case below leaves res at 0, so it is logged as playing and returns 0
		// without playing anything.
		int res = 0;
		switch(type) {
		case VibrationService.VibrationType.BALL_HIT:
		case VibrationService.VibrationType.CAR_HIT:
            // Indexing holds because m_resourcesLoaded is set only when all seven IDs are present.
            res = HapticsManager.PlayResource(m_resourceIds[HAPTICS_BUMP_LIGHT], HapticMediaPlayer.EffectPriority.NORMAL);
            break;
		case VibrationService.VibrationType.CAR_CRASH:
		case VibrationService.VibrationType.CAR_DESTROY:
            res = HapticsManager.PlayResource(m_resourceIds[HAPTICS_LONG_RAMP_DOWN], HapticMediaPlayer.EffectPriority.NORMAL);
            break;
        case VibrationService.VibrationType.HIGH_SPEED:
            res = HapticsManager.PlayResource(m_resourceIds[HAPTICS_BOUNCE_LIGHT], HapticMediaPlayer.EffectPriority.NORMAL);
            break;
        case VibrationService.VibrationType.GOAL:
            res = HapticsManager.PlayResource(m_resourceIds[HAPTICS_LONG_EXPLOSION], HapticMediaPlayer.EffectPriority.NORMAL);
            break;
        case VibrationService.VibrationType.MATCH_START:
            res = HapticsManager.PlayResource(m_resourceIds[HAPTICS_SHORT_RAMP_UP], HapticMediaPlayer.EffectPriority.NORMAL);
            break;
        case VibrationService.VibrationType.MATCH_DONE:
            res = HapticsManager.PlayResource(m_resourceIds[HAPTICS_BUMP], HapticMediaPlayer.EffectPriority.NORMAL);
            break;
		case VibrationService.VibrationType.SETTING_OPEN:
            res = HapticsManager.PlayResource(m_resourceIds[HAPTICS_TRIPLE_CLICK], HapticMediaPlayer.EffectPriority.NORMAL);
            break;
		}
		// Any negative result from PlayResource is turned into -1, so callers see a single failure
		// value.
		if (res<0) {
			RiDebug.LogError("Failed to play " + type + ". Error: "
			                 + HapticsManager.GetErrorString(res));
			return -1;
		} else {
			RiDebug.Log("Playing " + type + ". Effect ID: " + res);
		}
		return res;
	}
}
