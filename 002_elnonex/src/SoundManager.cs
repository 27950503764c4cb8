/*
 * Plays background music on one serialized AudioSource and sound effects on a growing pool of
 * child AudioSources, each found again by the name of the clip last loaded into it. Awake
 * publishes the singleton. Start runs a coroutine that waits for asset bundles and the sfx
 * settings, then preloads the tracks and effects the settings list within the enum ranges and
 * enables the update loop. SetBgmSettings and SetSfxSettings must both have run before loading or
 * playback. Volume and pitch fades are named iTween value tweens whose per-update callbacks call
 * back into PlayBgmVolume or PlaySfx, so cancelling a tween by name ends its fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ELNONEX;
using ELNONEX.Utils;
using ELNONEX.RB.Data;

using ELNONEX.Event;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Music track numbers as the settings index them. SCC_BGM_06 is set to 6, so SFX_LAST_INDEX
    /// becomes 7 and InitializeResources preloads indices 0 through 6; values 4 and 5 have no name
    /// but are still requested, and a null result for them is skipped.
    /// </summary>
    public enum BGM_DEFINE
    {
        /// <summary>
        /// NONE marks that no track has started yet and is rejected by PlayBgm(BGM_DEFINE).
        /// </summary>
        NONE = -1,

        SCC_BGM_01 = 1,
        SCC_BGM_02, 
        SCC_BGM_03, 
        SCC_BGM_06 = 6, 
        
        SFX_LAST_INDEX,
        /// <summary>
        /// The settings screen's music, by its number; after SFX_LAST_INDEX, so the resource loop
        /// does not count it.
        /// </summary>
        BGM_UI_300 = 300
    };

    /// <summary>
    /// Effect numbers as the settings index them, with gaps. SFX_LAST_INDEX follows
    /// SFX_COINS_AWARDED and so is 72, the bound of the effect preload loop, which requests every
    /// index from 0 to 71 and skips those with no settings data.
    /// </summary>
    public enum SFX_DEFINE
    {
        NONE = -1,

        SFX_CLICK = 2,
        SFX_COLLISION = 3,
        SFX_CHEERING = 5,
        SFX_ACTIVATE_CAR = 9,
        SFX_BOOST_2 = 11,
        SFX_BOOST_FULL = 12,
        SFX_BOOST_PARTIAL = 13,
        SFX_BRAKES = 14,
        SFX_CAMERA_SWITCH = 15,
        SFX_CAR_CHOICE = 16,
        SFX_CAR_COLLISION = 17,
        SFX_COINS = 20,
        SFX_CROWD = 25,
        SFX_CROWD_REACT = 26,
        SFX_DEFEATED = 27,
        SFX_DOUBLE_JUMP = 28,
        SFX_GAME_EDN = 30,
        SFX_GOAL_WITH_CROWD = 32,
        SFX_IDLING_ENGINE = 34,
        SFX_NO_BOOST = 37,
        SFX_OPPONENTS_JOINGING = 38,
        SFX_POINTS_RECEIVED = 39,
        SFX_TIRE_SQUEEL_LOOP = 42,
        SFX_UI_1 = 43,
        SFX_UI_2 = 44,
        SFX_UI_3 = 45,
        SFX_UI_4 = 46,
        SFX_UI_5 = 47,
        SFX_VICTORY_STRINGER = 48,
        SFX_COUNTDOWN_START = 49,
        SFX_BALL_HIT_2 = 50,
        SFX_GAS_2 = 51,
        SFX_JUMP = 52,
        SFX_JUMP_LAND_2 = 53,
        SCC_COUNT_DOWN_CROWD = 54,
        SCC_CROWD_AWW = 55,
        SCC_CROWD_INTENSIFYING = 56,
        SFX_COUNTDOWN_1SEC = 57,
        SFX_HORN1_1A = 58, 
        SFX_GARAGE_EXPAND = 60,
        SFX_DAILY_BONUS = 61,
        SFX_DAILY_BONUS_TIME_NOT_OVER = 62,
        SFX_GACHA_INTO = 63,
        SFX_GACHA_START_SPIN = 64,
        SFX_GACHA_SPINNING = 65,
        SFX_GACHA_STOP_SPINNING_1 = 66,
        SFX_GACHA_STOP_SPINNING_2 = 67,
        SFX_GACHA_STOP_SPINNING_3 = 68,
        SFX_GACHA_WIN_COIN = 69,
        SFX_GACHA_WIN_CAR = 70,
        SFX_COINS_AWARDED = 71,
        SFX_LAST_INDEX      
    };

    /// <summary>
    /// The single source all music plays on; starting a new track replaces its clip, so only one
    /// track sounds at a time.
    /// </summary>
    [SerializeField]
    private AudioSource m_bgms;

    /// <summary>
    /// Default for every play call's volume parameter, and the value GetBaseVolume returns.
    /// </summary>
    private const float m_baseVolume = 0.5f;

    /// <summary>
    /// Awake sets this without a check, so if two managers exist, Instance returns the one awoken
    /// last.
    /// </summary>
    private static SoundManager m_instance = null;

    /// <summary>
    /// Kept so OnDestroy can stop the startup coroutine if the object goes away before loading
    /// finishes.
    /// </summary>
    private Coroutine m_checkBundle;

    /// <summary>
    /// Becomes true at the end of InitializeResources; Update does nothing until then.
    /// </summary>
    private bool m_isSetRes = false;

    private BGMSettings m_bgmSetting;

    private SFXSettings m_sfxSetting;

    /// <summary>
    /// Pairs a pooled AudioSource with the name of the clip last loaded into it. That name is the
    /// lookup key: PlaySfx, IsSfxPlaying and StopSfx compare it with the effect's AudioName. If a
    /// clip's asset name differs from its AudioName, lookups for it fall through to the idle-source
    /// search.
    /// </summary>
    public class SFX_SouceData
    {
        public string sourceName;
        public AudioSource audioSource;
    };

    /// <summary>
    /// Index of the track last started, and NONE until then. PlayNextBgm and PlayRandomBgm choose
    /// relative to it, and StopCurrentBgm leaves it unchanged.
    /// </summary>
    private BGM_DEFINE m_currentBgmIndex = BGM_DEFINE.NONE;
    /// <summary>
    /// Data of the track last started by PlayBgm; it is not cleared when music stops.
    /// </summary>
    [NonSerialized]
    public BGMSettings.BGMData BgmData;

    private List<SFX_SouceData> m_sfxs = new List<SFX_SouceData>();

    /// <summary>
    /// Cached in Start as the parent for pooled effect sources.
    /// </summary>
    private Transform m_transformRef;
    /// <summary>
    /// Listener volume read once in Start. Mute, LightVolume and ResetVolume all restore to this
    /// value, so they overwrite any listener volume set elsewhere after Start.
    /// </summary>
    private float m_tempVolume;

    private const float TIME_CHECK_BGM_PLAYING = 1.0f;
    /// <summary>
    /// Interval, in seconds, between BGM_UPDATE_WAVE events while music plays.
    /// </summary>
    private const float TIME_UPDATE_WAVE = 0.5f;
    private float m_timeUpdateWave = TIME_UPDATE_WAVE;

    /// <summary>
    /// Set when a track starts and cleared by StopCurrentBgm; it gates the wave events in Update. A
    /// non-looping track that ends on its own leaves it set.
    /// </summary>
    private bool m_isStartPlayBgm;

    /// <summary>
    /// State of the running fade-in-out, saved so OnPlaySfxVolumeFadeInComplete can build the
    /// fade-out stage from m_fadeTo back to m_fadeFrom over m_timeFadeOut.
    /// </summary>
    private SFX_DEFINE m_fadeIndex;
    private float m_fadeFrom;
    private float m_fadeTo;
    private float m_timeFadeOut;
    private bool m_isPlayFadeInOut = false;

    public static SoundManager Instance
    {
        get { return m_instance; }
    }


    void Awake()
    {
        m_instance = this;
    }

    // Use this for initialization
    void Start()
    {
        m_transformRef = transform;
        // Preloading cannot start until asset bundles are loaded and the sfx settings are set, so
        // it runs in a coroutine that checks once per frame.
        m_checkBundle = StartCoroutine(CheckBundleAndSettings());
        m_tempVolume = AudioListener.volume;
    }

    // Update is called once per frame
    void Update()
    {
        // No wave events are sent until there is a music source, resources are preloaded and a
        // track has started.
        if (m_bgms == null || m_isSetRes == false || m_isStartPlayBgm == false)
            return;

        // The countdown resets to the full interval instead of carrying over the overshoot. With
        // 0.016 s frames, an event fires on the 32nd frame, about every 0.512 s.
        m_timeUpdateWave -= Time.deltaTime;
        if (m_timeUpdateWave <= 0.0f)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.BGM_UPDATE_WAVE);
            m_timeUpdateWave = TIME_UPDATE_WAVE;
        }
    }

    /// <summary>
    /// Wraps the music settings. This must be called before InitializeResources and before any
    /// music call, since all of them read m_bgmSetting.
    /// </summary>
    public void SetBgmSettings(BGMSettings.BGMDataRoot data)
    {
        m_bgmSetting = new BGMSettings(data);
    }

    /// <summary>
    /// Wraps the effect settings; the startup coroutine waits for this before preloading.
    /// </summary>
    public void SetSfxSettings(SFXSettings.SFXDataRoot data)
    {
        m_sfxSetting = new SFXSettings(data);
    }

    IEnumerator CheckBundleAndSettings()
    {
        // Waits while bundles are not loaded or BuildScenes still has requests outstanding;
        // yielding 0 and yielding null both resume on the next frame.
        while (BuildScenes.HasLoadedBundles == false || BuildScenes.Instance.GetRequestCount() != 0)
        {
            yield return 0;
        }

        while (m_sfxSetting == null)
        {
            yield return null;
        }

        InitializeResources();
    }

    /// <summary>
    /// Loads each music index from 0 to 6 and each effect index from 0 to 71 through
    /// ResourceManager, with the same "music" argument used for every clip load, and skips indices
    /// with no settings data. Tracks numbered past BGM_DEFINE.SFX_LAST_INDEX, such as BGM_UI_300,
    /// are loaded only when played.
    /// </summary>
    public void InitializeResources()
    {
        for(int i = 0; i < (int)(BGM_DEFINE.SFX_LAST_INDEX); ++i)
        {
            BGMSettings.BGMData bgmData = m_bgmSetting.GetData(i);
            if (bgmData != null)
            {
                Services.Get<ResourceManager>().Load(bgmData.Path, "music");
            }
        }

        for(int i = 0; i < (int)(SFX_DEFINE.SFX_LAST_INDEX); ++i)
        {
            SFXSettings.SFXData sfxData = m_sfxSetting.GetData(i);
            if (sfxData != null)
            {
                Services.Get<ResourceManager>().Load(sfxData.Path, "music");
            }
        }

        // Enables the wave events in Update.
        m_isSetRes = true;
    }

    public float GetBaseVolume()
    {
        return m_baseVolume;
    }

    /// <summary>
    /// Does nothing when settings data is missing or music is turned off. With forceOverride false,
    /// a track that is already playing is kept, and only its volume and pitch change.
    /// </summary>
    public void PlayRandomBgm(bool loop = true, float volume = m_baseVolume, float pitch = 1.0f, bool forceOverride = false)
    {
        if (ServiceLocator<GameSettingsService>.Instance.Data == null || ServiceLocator<GameSettingsService>.Instance.Data.PlayMusic == false)
            return;

        BGMSettings.BGMData data = null;
        // When the random pick is the current track, the next track in the settings is taken
        // instead, if there is one.
        data = m_bgmSetting.GetRandomData();
        if (data != null && data.Index == (int)m_currentBgmIndex)
        {
            BGMSettings.BGMData next = m_bgmSetting.GetNextData(m_currentBgmIndex);
            if (next != null)
                data = next;
        }

        PlayBgm(data, loop, volume, pitch, forceOverride);
    }

    /// <summary>
    /// Moves on from the current track. forceOverride defaults to true here, so the new track
    /// replaces one that is playing.
    /// </summary>
    public void PlayNextBgm(bool loop = true, float volume = m_baseVolume, float pitch = 1.0f, bool forceOverride = true)
    {
        if (ServiceLocator<GameSettingsService>.Instance.Data == null || ServiceLocator<GameSettingsService>.Instance.Data.PlayMusic == false)
            return;

        // A null result leaves the music as it is, since PlayBgm ignores null data.
        BGMSettings.BGMData data = m_bgmSetting.GetNextData(m_currentBgmIndex);

        PlayBgm(data, loop, volume, pitch, forceOverride);
    }

    /// <summary>
    /// Public entry by track number. NONE is rejected, and a track above the preload range is
    /// fetched by the same Load call when it is played.
    /// </summary>
    public void PlayBgm(BGM_DEFINE bgmIndex, bool loop = true, float volume = m_baseVolume, float pitch = 1.0f, bool forceOverride = false)
    {
        if (ServiceLocator<GameSettingsService>.Instance.Data == null || ServiceLocator<GameSettingsService>.Instance.Data.PlayMusic == false || bgmIndex == BGM_DEFINE.NONE)
            return;

        BGMSettings.BGMData data = m_bgmSetting.GetData(bgmIndex);

        PlayBgm(data, loop, volume, pitch, forceOverride);
    }

    /// <summary>
    /// Shared by every music entry point. It swaps the clip only when nothing is playing or
    /// forceOverride is set; otherwise the running track just takes the new volume and pitch, and
    /// m_currentBgmIndex stays as it was.
    /// </summary>
    private void PlayBgm(BGMSettings.BGMData data, bool loop = true, float volume = m_baseVolume, float pitch = 1.0f, bool forceOverride = false)
    {
        if (data == null)
            return;

        if (m_bgms.clip != null && m_bgms.isPlaying && forceOverride == false)
        {
            m_bgms.volume = volume;
            m_bgms.pitch = pitch;
            return;
        }

        // The clip is fetched through ResourceManager on every start, whether or not
        // InitializeResources preloaded it.
        m_bgms.clip = (AudioClip)Services.Get<ResourceManager>().Load(data.Path, "music");
        m_bgms.loop = loop;
        m_bgms.volume = volume;
        m_bgms.pitch = pitch;
        m_bgms.Play();

        // The event is sent before BgmData and m_currentBgmIndex are updated, so a handler that
        // runs at once and reads them sees the previous track.
        Services.Get<EventManager>().SendEvent(EGameEvents.BGM_STARTED, data);

        BgmData = data;
        m_currentBgmIndex = (BGM_DEFINE)data.Index;
        m_isStartPlayBgm = true;
    }

    /// <summary>
    /// Tweens the music volume over time seconds, ignoring time scale so a scale of 0 does not
    /// freeze it. A fade-out on silent music is ignored. A fade-in only sets the volume and does
    /// not start playback, so a track must already be playing to be heard.
    /// </summary>
    public void PlayBgmVolumeFade(bool fadeIn, float from, float to, float time = 0.5f, bool forceValue = false, bool forceStopOther = true)
    {
        if (m_bgms == null || (fadeIn == false && m_bgms.isPlaying == false))
            return;

        // Cancels any running music fade by its tween name, so two fades do not both drive the
        // volume.
        if(forceStopOther == true)
            iTween.StopByName(gameObject, "PlayBgmVolumeFade");

        float fromValue = from;
        // A fade-out without forceValue starts from the current volume. A track at 0.35 fades from
        // 0.35 to the target instead of first jumping to from.
        if (forceValue == false && fadeIn == false)
            fromValue = m_bgms.volume;

        Hashtable hash = new Hashtable();
        hash.Add("name", "PlayBgmVolumeFade");
        hash.Add("ignoretimescale", true);
        hash.Add("from", fromValue);
        hash.Add("to", to);
        hash.Add("time", time);
        hash.Add("onupdatetarget", this.gameObject);

        if (fadeIn == true)
        {
            hash.Add("onupdate", (Action<float>)((float newVal) =>
            {
                PlayBgmVolume(newVal);
            }));
        }
        else
        {
            hash.Add("onupdate", (Action<float>)((float newVal) =>
            {
                PlayBgmVolume(newVal);

                // The track stops only on an update that reports exactly 0. A fade-out whose
                // target is 0.1 leaves the music playing quietly.
                if (newVal == 0.0f)
                    StopCurrentBgm();
            }));
        }

        iTween.ValueTo(gameObject, hash);
    }

    public void PlayBgmVolume(float volume)
    {
        if (null != m_bgms)
        {
            m_bgms.volume = volume;
        }
    }

    /// <summary>
    /// Also cancels a running music fade, so a fade-out callback cannot act after the stop.
    /// Clearing m_isStartPlayBgm halts the wave events.
    /// </summary>
    public void StopCurrentBgm()
    {
        iTween.StopByName(gameObject, "PlayBgmVolumeFade");

        if (null != m_bgms)
        {
            m_bgms.Stop();
        }

        m_isStartPlayBgm = false;
    }

    /// <summary>
    /// Looks up the pool by the effect's AudioName. The lookup can return an idle source of another
    /// sound, or create a new source, which then reports not playing, so this query may grow the
    /// pool.
    /// </summary>
    public bool IsSfxPlaying(SFX_DEFINE sfxIndex)
    {
        if (ServiceLocator<GameSettingsService>.Instance.Data == null || ServiceLocator<GameSettingsService>.Instance.Data.PlaySfx == false)
            return false;

        string sfxAssetName = m_sfxSetting.GetData(sfxIndex).AudioName;
        SFX_SouceData sfxSourceData = GetAudioSourceFromPool(sfxAssetName);
        if (sfxSourceData.audioSource == null)
            return false;

        return sfxSourceData.audioSource.isPlaying;
    }

    /// <summary>
    /// Plays an effect on the pooled source for its AudioName. If that source is already playing
    /// the same sound, only volume and pitch change, even with overridePrevious, so the sound is
    /// not restarted. The fades rely on this when they call PlaySfx on every update with a new
    /// volume.
    /// </summary>
    public void PlaySfx(SFX_DEFINE sfxIndex, bool overridePrevious = false, bool loop = false, float time = 0, float volume = m_baseVolume, float pitch = 1.0f)
    {
        if (ServiceLocator<GameSettingsService>.Instance.Data == null || ServiceLocator<GameSettingsService>.Instance.Data.PlaySfx == false || sfxIndex == SFX_DEFINE.NONE)
            return;

        SFXSettings.SFXData data = m_sfxSetting.GetData(sfxIndex);
        if (data == null)
            return;

        SFX_SouceData sfxSourceData = GetAudioSourceFromPool(data.AudioName);
        if (sfxSourceData.audioSource == null)
            return;

        AudioSource audioSource = sfxSourceData.audioSource;
        if (audioSource.clip != null && sfxSourceData.sourceName == data.AudioName && audioSource.isPlaying == true)
        {
            audioSource.volume = volume;
            audioSource.pitch = pitch;
            return;
        }

        // The source's key becomes the loaded clip's asset name, and this happens even when the
        // source is not then played.
        audioSource.clip = (AudioClip)Services.Get<ResourceManager>().Load(data.Path, "music");
        sfxSourceData.sourceName = audioSource.clip.name;

        // overridePrevious starts playback whatever the source's state; otherwise playback starts
        // only on an idle source. time is the start position in seconds, and volume and pitch are
        // applied right after Play.
        if (overridePrevious == true)
        {
            audioSource.gameObject.SetActive(true);
            audioSource.loop = loop;
            audioSource.time = time;
            audioSource.Play();
            audioSource.volume = volume;
            audioSource.pitch = pitch;
        }
        else
        {
            if (audioSource.isPlaying == false)
            {
                audioSource.gameObject.SetActive(true);
                audioSource.loop = loop;
                audioSource.time = time;
                audioSource.Play();
                audioSource.volume = volume;
                audioSource.pitch = pitch;
            }
        }
    }

    /// <summary>
    /// Fades an effect's volume by replaying it through PlaySfx on each tween update. The first
    /// update starts an idle sound at the current tween value, and later updates only change its
    /// volume. A fade-out is ignored when the sound is not playing.
    /// </summary>
    public void PlaySfxVolumeFade(bool fadeIn, SFX_DEFINE sfxIndex, float from, float to, bool loop = false, float time = 0.5f, bool forceValue = false, bool forceStopOther = true)
    {
        if (fadeIn == false && IsSfxPlaying(sfxIndex) == false)
            return;

        // Cancelling also ends any fade-in-out, and its flag is cleared so a new one can start.
        if (forceStopOther == true)
        {
            iTween.StopByName(gameObject, "PlaySfxVolumeFade");
            iTween.StopByName(gameObject, "PlaySfxVolumeFadeInOut");
            m_isPlayFadeInOut = false;
        }

        float fromValue = from;
        // A fade-out without forceValue starts at the source's current volume.
        if (forceValue == false && fadeIn == false)
        {
            string sfxAssetName = m_sfxSetting.GetData(sfxIndex).AudioName;
            SFX_SouceData sfxSourceData = GetAudioSourceFromPool(sfxAssetName);
            if (sfxSourceData.audioSource != null)
                fromValue = sfxSourceData.audioSource.volume;
        }

        Hashtable hash = new Hashtable();
        hash.Add("name", "PlaySfxVolumeFade");
        hash.Add("ignoretimescale", true);
        hash.Add("from", fromValue);
        hash.Add("to", to);
        hash.Add("time", time);
        hash.Add("onupdatetarget", this.gameObject);

        if (fadeIn == true)
        {
            SFX_DEFINE tempIndex = sfxIndex;
            bool tempLoop = loop;
            hash.Add("onupdate", (Action<float>)((float newVal) =>
            {
                PlaySfx(tempIndex, false, tempLoop, 0.0f, newVal);
            }));
        }
        else
        {
            SFX_DEFINE tempIndex = sfxIndex;
            bool tempLoop = loop;
            hash.Add("onupdate", (Action<float>)((float newVal) =>
            {
                PlaySfx(tempIndex, false, tempLoop, 0.0f, newVal);

                // As with music, the sound stops only when an update reports exactly 0.
                if (newVal == 0.0f)
                    StopSfx(tempIndex);
            }));
        }

        iTween.ValueTo(gameObject, hash);
    }

    /// <summary>
    /// Chains two tweens. This one moves the volume from the current level, or from when forceValue
    /// is set, to to over timeIn; the completion handler then moves it from to back to from over
    /// timeOut. For example, from 0, to 0.8, timeIn 0.5 and timeOut 1 rise for half a second and
    /// fall back to 0 over one second. The sound is not stopped at the end.
    /// </summary>
    public void PlaySfxVolumeFadeInOut(SFX_DEFINE sfxIndex, float from, float to, float timeIn = 0.5f, float timeOut = 0.5f, bool forceValue = false, bool forceStopOther = true)
    {
        // Only one fade-in-out runs at a time, and its state is kept in fields for the fade-out
        // stage. A call made while one is running is dropped; the flag is cleared when the
        // fade-out completes, when a plain sfx fade cancels it, or by StopAllSfx.
        if (m_isPlayFadeInOut == true)
            return;

        m_isPlayFadeInOut = true;
        m_fadeIndex = sfxIndex;
        m_fadeFrom = from;
        m_fadeTo = to;
        m_timeFadeOut = timeOut;

        if (forceStopOther == true)
        {
            iTween.StopByName(gameObject, "PlaySfxVolumeFade");
            iTween.StopByName(gameObject, "PlaySfxVolumeFadeInOut");
        }

        float fromValue = from;
        if (forceValue == false)
        {
            string sfxAssetName = m_sfxSetting.GetData(sfxIndex).AudioName;
            SFX_SouceData sfxSourceData = GetAudioSourceFromPool(sfxAssetName);
            if (sfxSourceData.audioSource != null)
                fromValue = sfxSourceData.audioSource.volume;
        }

        Hashtable hash = new Hashtable();
        hash.Add("name", "PlaySfxVolumeFadeInOut");
        hash.Add("ignoretimescale", true);
        hash.Add("from", fromValue);
        hash.Add("to", to);
        hash.Add("time", timeIn);
        hash.Add("onupdatetarget", this.gameObject);
        // iTween calls the completion method by this name on this GameObject, so the method must
        // keep this name.
        hash.Add("oncomplete", "OnPlaySfxVolumeFadeInComplete");

        hash.Add("onupdate", (Action<float>)((float newVal) =>
        {
            SFX_DEFINE tempIndex = sfxIndex;
            float tempValue = newVal;
            PlaySfx(tempIndex, false, false, 0.0f, tempValue);
        }));

        iTween.ValueTo(gameObject, hash);
    }

    /// <summary>
    /// Takes the index, levels and duration from the fields saved by PlaySfxVolumeFadeInOut, since
    /// it is called by name with no arguments. It reuses the same tween name, so StopAllSfx and
    /// plain sfx fades can cancel either stage.
    /// </summary>
    public void OnPlaySfxVolumeFadeInComplete()
    {
        Hashtable hash = new Hashtable();
        hash.Add("name", "PlaySfxVolumeFadeInOut");
        hash.Add("ignoretimescale", true);
        hash.Add("from", m_fadeTo);
        hash.Add("to", m_fadeFrom);
        hash.Add("time", m_timeFadeOut);
        hash.Add("onupdatetarget", this.gameObject);
        hash.Add("oncomplete", "OnPlaySfxVolumeFadOutComplete");

        hash.Add("onupdate", (Action<float>)((float newVal) =>
        {
            SFX_DEFINE tempIndex = m_fadeIndex;
            float tempValue = newVal;
            PlaySfx(tempIndex, false, false, 0.0f, tempValue);
        }));

        iTween.ValueTo(gameObject, hash);
    }

    /// <summary>
    /// Called by name when the fade-out stage ends; clearing the flag lets the next fade-in-out
    /// start.
    /// </summary>
    public void OnPlaySfxVolumeFadOutComplete()
    {
        m_isPlayFadeInOut = false;
    }

    /// <summary>
    /// Tweens an effect's pitch by replaying it on each update at a fixed volume of 0.5, with pitch
    /// set to the tween value. A falling pitch is ignored when the sound is not playing, starts
    /// from the source's current pitch unless forceValue is set, and stops the sound if an update
    /// reports exactly 0.
    /// </summary>
    public void PlaySfxPitch(bool pitchUp, SFX_DEFINE sfxIndex, float from, float to, bool loop = false, float time = 0.5f, float delay = 0.0f, float volume = m_baseVolume, bool forceValue = false, bool forceStopOther = true)
    {
        if (pitchUp == false && IsSfxPlaying(sfxIndex) == false)
            return;

        if (forceStopOther == true)
            iTween.StopByName(gameObject, "PlaySfxPitch");

        float fromValue = from;
        if (forceValue == false && pitchUp == false)
        {
            string sfxAssetName = m_sfxSetting.GetData(sfxIndex).AudioName;
            SFX_SouceData sfxSourceData = GetAudioSourceFromPool(sfxAssetName);
            if (sfxSourceData.audioSource != null)
                fromValue = sfxSourceData.audioSource.pitch;
        }

        Hashtable hash = new Hashtable();
        hash.Add("name", "PlaySfxPitch");
        hash.Add("ignoretimescale", true);
        hash.Add("from", fromValue);
        hash.Add("to", to);
        hash.Add("time", time);
        hash.Add("delay", delay);
        hash.Add("onupdatetarget", this.gameObject);

        if (pitchUp == true)
        {
            SFX_DEFINE tempIndex = sfxIndex;
            bool tempLoop = loop;
            hash.Add("onupdate", (Action<float>)((float newVal) =>
            {
                PlaySfx(tempIndex, false, tempLoop, 0.0f, 0.5f, newVal);
            }));
        }
        else
        {
            SFX_DEFINE tempIndex = sfxIndex;
            bool tempLoop = loop;
            hash.Add("onupdate", (Action<float>)((float newVal) =>
            {
                PlaySfx(tempIndex, false, tempLoop, 0.0f, 0.5f, newVal);

                if (newVal == 0.0f)
                    StopSfx(tempIndex);
            }));
        }

        iTween.ValueTo(gameObject, hash);
    }

    /// <summary>
    /// Returns, in order of preference: the first source whose key equals audioName, so a sound
    /// keeps the source it last played on; then the first idle source, whatever its key; then a new
    /// AudioSource on a child GameObject, added to a pool that is never trimmed. For example, with
    /// A keyed "click" and playing and B keyed "coins" and idle, "click" returns A and "jump"
    /// returns B.
    /// </summary>
    private SFX_SouceData GetAudioSourceFromPool(string audioName)
    {
        for (int i = 0; i < m_sfxs.Count; ++i)
        {
            if (m_sfxs[i].audioSource != null && m_sfxs[i].sourceName == audioName)
                return m_sfxs[i];
        }

        for (int i= 0; i < m_sfxs.Count; ++i)
        {
            if (m_sfxs[i].audioSource.isPlaying == false)
                return m_sfxs[i];
        }

        SFX_SouceData data = new SFX_SouceData();
        GameObject go = new GameObject("AudioSouce");
        go.transform.parent = m_transformRef;
        data.audioSource = go.AddComponent<AudioSource>();
        data.sourceName = string.Empty;

        m_sfxs.Add(data);

        return data;
    }

    /// <summary>
    /// Stops every pooled source keyed with the effect's AudioName. Fade tweens are not cancelled,
    /// so a running fade-in can start the sound again on its next update.
    /// </summary>
    public void StopSfx(SFX_DEFINE sfxIndex)
    {
        string sfxAssetName = m_sfxSetting.GetData(sfxIndex).AudioName;

        for (int i = 0; i < m_sfxs.Count; ++i)
        {
            if(m_sfxs[i].audioSource != null && m_sfxs[i].sourceName == sfxAssetName)
                m_sfxs[i].audioSource.Stop();
        }
    }

    /// <summary>
    /// Stops every effect source and cancels all three effect tweens, so no fade callback can
    /// restart them; music is left playing.
    /// </summary>
    public void StopAllSfx()
    {
        for (int i = 0; i < m_sfxs.Count; ++i)
        {
            m_sfxs[i].audioSource.Stop();
        }

        m_isPlayFadeInOut = false;
        iTween.StopByName(gameObject, "PlaySfxVolumeFade");
        iTween.StopByName(gameObject, "PlaySfxVolumeFadeInOut");
        iTween.StopByName(gameObject, "PlaySfxPitch");
    }

    /// <summary>
    /// Sets the global listener volume, so music and effects mute together; unmuting restores the
    /// level read at Start.
    /// </summary>
    public void Mute(bool mute)
    {
        AudioListener.volume = mute ? 0 : m_tempVolume;
    }

    /// <summary>
    /// Dims to a fifth of the Start level, so 1.0 becomes 0.2. It multiplies the saved value, not
    /// the current one, so repeated calls do not stack.
    /// </summary>
    public void LightVolume(bool light)
    {
        AudioListener.volume = light ? m_tempVolume * 0.2f : m_tempVolume;
    }

    public void ResetVolume()
    {
        AudioListener.volume = m_tempVolume;
    }

    /// <summary>
    /// If the manager is destroyed before loading completes, the pending preload is cancelled.
    /// </summary>
    void OnDestroy()
    {
        if (m_checkBundle != null)
        {
            StopCoroutine(m_checkBundle);
            m_checkBundle = null;
        }
    }

    /// <summary>
    /// A sound given by its number is the SFX_DEFINE of that value.
    /// </summary>
    public void PlaySfx(int sfxIndex, bool overridePrevious = false, bool loop = false, float time = 0, float volume = m_baseVolume, float pitch = 1.0f)
    {
        PlaySfx((SFX_DEFINE)sfxIndex, overridePrevious, loop, time, volume, pitch);
    }

    /// <summary>
    /// Integer form for callers that hold a raw number. The cast keeps any value, so a number
    /// outside SFX_DEFINE is passed on unchanged to the settings lookup.
    /// </summary>
    public void PlaySfxPitch(bool pitchUp, int sfxIndex, float from, float to, bool loop = false, float time = 0.5f, float delay = 0.0f, float volume = m_baseVolume, bool forceValue = false, bool forceStopOther = true)
    {
        PlaySfxPitch(pitchUp, (SFX_DEFINE)sfxIndex, from, to, loop, time, delay, volume, forceValue, forceStopOther);
    }
}
