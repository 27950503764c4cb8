// Stand-in for the Agora voice SDK (agora_gaming_rtc.IRtcEngineForGaming), a voice device: no audio is
// captured, sent or played. It keeps the channel joined and the mute and speaker settings, and
// Poll delivers the join and leave callbacks on the caller's thread, as the engine does.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace agora_gaming_rtc
{
    public class IRtcEngineForGaming
    {
        static IRtcEngineForGaming s_engine;

        readonly Queue<Action> m_callbacks = new Queue<Action>();
        readonly Stopwatch m_session = new Stopwatch();
        string m_channelName;
        bool m_localAudioMuted;
        bool m_remoteAudioMuted;
        bool m_speakerphoneEnabled;
        int m_speakerphoneVolume;

        IRtcEngineForGaming(string appId)
        {
        }

        public event OnJoinChannelSuccessHandler OnJoinChannelSuccess;
        public event OnLeaveChannelHandler OnLeaveChannel;
        public event OnSDKWarningOrErrorHandler OnWarning;
        public event OnSDKWarningOrErrorHandler OnError;


        public static IRtcEngineForGaming getEngine(string appId)
        {
            if (s_engine == null)
            {
                s_engine = new IRtcEngineForGaming(appId);
            }
            return s_engine;
        }

        public static string GetSdkVersion()
        {
            // A fixed text here, where the Agora SDK reports its version.
            return "stand-in";
        }

        public static string GetErrorDescription(int code)
        {
            return "error " + code;
        }

        public int SetLogFilter(LOG_FILTER filter)
        {
            return 0;
        }

        public int SetChannelProfile(CHANNEL_PROFILE profile)
        {
            // The profile is ignored here, where the SDK sets the channel's profile.
            return 0;
        }

        public int SetEnableSpeakerphone(bool enabled)
        {
            m_speakerphoneEnabled = enabled;
            return 0;
        }

        public int SetSpeakerphoneVolume(int volume)
        {
            m_speakerphoneVolume = volume;
            return 0;
        }

        public int JoinChannel(string channelName, string info, uint uid)
        {
            m_channelName = channelName;
            m_session.Restart();
            // A uid of 0 becomes 1 here, where the Agora SDK assigns one itself; the join
            // callback's elapsed time is always 0.
            uint localUid = uid != 0 ? uid : 1u;
            m_callbacks.Enqueue(() =>
            {
                if (OnJoinChannelSuccess != null)
                {
                    OnJoinChannelSuccess(channelName, localUid, 0);
                }
            });
            return 0;
        }

        public int LeaveChannel()
        {
            if (m_channelName == null)
            {
                return 0;
            }
            m_channelName = null;
            RtcStats stats = new RtcStats();
            stats.duration = (uint)m_session.Elapsed.TotalSeconds;
            m_session.Reset();
            m_callbacks.Enqueue(() =>
            {
                if (OnLeaveChannel != null)
                {
                    OnLeaveChannel(stats);
                }
            });
            return 0;
        }

        public int MuteLocalAudioStream(bool mute)
        {
            m_localAudioMuted = mute;
            return 0;
        }

        public int MuteAllRemoteAudioStreams(bool mute)
        {
            m_remoteAudioMuted = mute;
            return 0;
        }

        /// <summary>
        /// Delivers the callbacks that are due.
        /// </summary>
        public void Poll()
        {
            while (m_callbacks.Count > 0)
            {
                m_callbacks.Dequeue()();
            }
        }
    }
}
