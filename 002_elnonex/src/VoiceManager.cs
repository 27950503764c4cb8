/*
 * Manages a single voice-chat channel on top of the agora_gaming_rtc engine. Awake publishes the
 * instance. Start subscribes to game-over and exit events, creates and configures the engine and
 * registers its callbacks, and Update polls the engine every frame. The join flag becomes true
 * only in the join-success callback, while LeaveChannel, the leave callback, game over, exit,
 * pause and quit all clear it or lead to a leave. Other code announces the enabled state through
 * VOICE_CHAT_IS_ENABLED.
 */
using ri;
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;
using agora_gaming_rtc;

public class VoiceManager : MonoBehaviour
{
    /// <summary>
    /// Passed to getEngine when the engine is created in Start.
    /// </summary>
    const string APPID = "YOUR_AGORA_APP_ID";

    /// <summary>
    /// Set in Awake, so the last instance to wake is the one returned by Instance.
    /// </summary>
    static VoiceManager m_instance = null;

    IRtcEngineForGaming m_rtcEngine;

    /// <summary>
    /// Set only by the join-success callback; cleared by the leave callback and by LeaveChannel.
    /// </summary>
    bool m_isJoinChannelSuccess;

    string m_channelName;

    /// <summary>
    /// Created in Start and destroyed in OnDestroy.
    /// </summary>
    GameEventListener m_eventListener;

    public static VoiceManager Instance { get { return m_instance; } }

    public void Awake()
    {
        m_instance = this;
    }

    void Start()
    {
        m_eventListener = new GameEventListener();
        m_eventListener.ListenForEvent(EGameEvents.MainGame_GameOver, OnGameOver, 0);
        m_eventListener.ListenForEvent(EGameEvents.MainGame_ExitClick, OnExitClick, 0);

        m_rtcEngine = IRtcEngineForGaming.getEngine(VoiceManager.APPID);

        m_rtcEngine.OnJoinChannelSuccess += (string channelName, uint uid, int elapsed) =>
        {
            m_isJoinChannelSuccess = true;
            RiDebug.Log(string.Format("joinChannel callback uid: {0}, channel: {1}, version: {2}", uid, channelName,
                IRtcEngineForGaming.GetSdkVersion()));
        };

        m_rtcEngine.OnLeaveChannel += (RtcStats stats) =>
        {
            m_isJoinChannelSuccess = false;
            m_channelName = string.Empty;
            SoundManager.Instance.LightVolume(false);
            RiDebug.Log(string.Format("onLeaveChannel callback duration {0}, tx: {1}, rx: {2}, tx kbps: {3}, rx kbps: {4}",
                                      stats.duration, stats.txBytes, stats.rxBytes, stats.txKBitRate, stats.rxKBitRate));
        };

        m_rtcEngine.OnWarning += (int warn, string msg) =>
        {
            string description = IRtcEngineForGaming.GetErrorDescription(warn);
            string content = string.Format("onWarning callback {0} {1} {2}", warn, msg, description);
            RiDebug.LogWarning(content);
        };

        m_rtcEngine.OnError += (int error, string msg) =>
        {
            string description = IRtcEngineForGaming.GetErrorDescription(error);
            string content = string.Format("onError callback {0} {1} {2}", error, msg, description);
            // Errors are reported to Countly as exceptions with a "[Voice]" prefix, while warnings
            // are only logged.
            ELNONEX.Countly.CountlyNative.SendException("[Voice] " + content);
        };

        m_rtcEngine.SetLogFilter(LOG_FILTER.OFF);
        m_rtcEngine.SetChannelProfile(CHANNEL_PROFILE.GAME_FREE_MODE);
        m_rtcEngine.SetEnableSpeakerphone(true);
        m_rtcEngine.SetSpeakerphoneVolume(0xff);
    }

    void Update()
    {
        // The engine is null until Start has run.
        if (m_rtcEngine != null)
        {
            m_rtcEngine.Poll();
        }
    }

    void OnDestroy()
    {
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }
    }

    void OnApplicationQuit()
    {
        LeaveChannel();
    }

    void OnApplicationPause(bool pause)
    {
        // Only pausing leaves the channel; resuming does not rejoin it.
        if (pause) {
            LeaveChannel();
        }
    }

    public void JoinChannel(string name)
    {
        // A second join is refused only after the success callback; an empty or null name is
        // ignored.
        if (m_isJoinChannelSuccess || string.IsNullOrEmpty(name))
        {
            return;
        }

        m_channelName = name;

        RiDebug.Log("Join Channel: " + m_channelName);
        m_rtcEngine.JoinChannel(m_channelName, "extra", 0);

        // The enabled event is sent right after the request, before the engine confirms the join.
        Services.Get<EventManager>().SendEvent(EGameEvents.VOICE_CHAT_IS_ENABLED, true);
    }

    public void LeaveChannel()
    {
        // Both a confirmed join and a stored channel name are needed, so a leave before the join
        // callback does nothing.
        if (!m_isJoinChannelSuccess || string.IsNullOrEmpty(m_channelName))
        {
            return;
        }

        RiDebug.Log("Leave Channel: " + m_channelName);
        m_rtcEngine.LeaveChannel();

        Services.Get<EventManager>().SendEvent(EGameEvents.VOICE_CHAT_IS_ENABLED, false);

        // State is reset here as well as in the leave callback, so it stays cleared even if that
        // callback never arrives.
        m_channelName = string.Empty;
        m_isJoinChannelSuccess = false;
        SoundManager.Instance.LightVolume(false);
    }

    public void MuteSelf(bool isMute)
    {
        RiDebug.Log("MuteSelf: " + isMute);
        m_rtcEngine.MuteLocalAudioStream(isMute);
    }

    public void MuteAllRemote(bool isMute)
    {
        RiDebug.Log("MuteAllRemote: " + isMute);
        m_rtcEngine.MuteAllRemoteAudioStreams(isMute);
    }

    EventResult OnGameOver(object data)
    {
        LeaveChannel();
        return null;
    }

    EventResult OnExitClick(object data)
    {
        LeaveChannel();
        return null;
    }
}
