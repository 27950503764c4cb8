/*
 * Drives the lobby panel that shows the current background track's author and name, along with a
 * music wave. The constructor loads and preloads the view, then subscribes to four lobby events. A
 * music change refills the text from the event's BGM data, a wave change refreshes the wave
 * images, a next-music request starts the next track on SoundManager, and podium rotation hides
 * the panel. Showing the panel also syncs it with the music setting. Pause and Resume only toggle
 * visibility, and Destroy releases the view after the base task.
 */
using UnityEngine;
using ri.Data;
using static ELNONEX.RB.Data.BGMSettings;

namespace ELNONEX.Tasks
{
    public class MusicWaveUITask : ELNONEX.StateManagement.Task
    {
        private ELNONEX.UI.Views.MusicWaveView m_view = null;

        public MusicWaveUITask()
        {
            // The view is fetched by prefab path and preloaded once here, and the rest of the
            // class uses m_view without a null check.
            this.m_view = MainUiManager.Instance.GetUi<ELNONEX.UI.Views.MusicWaveView>("converted/MusicWaveUI.prefab");
            this.m_view.Preload();

            this.ListenForEvent(EGameEvents.UI_Lobby_OnChangeMusic, this.OnChangeMusic);
            this.ListenForEvent(EGameEvents.UI_Lobby_OnChangeMusicWave, this.OnChangeMusicWave);
            this.ListenForEvent(EGameEvents.UI_Lobby_OnNextMusic, this.OnNextMusic);
            this.ListenForEvent(EGameEvents.ChestAnimation_PodiumRotateStart, this.OnPodiumRotateStart);
        }

        public override void Pause()
        {
            // Pause and Resume flip Visible directly, without the transitions that Show plays.
            this.Visible = false;
        }

        public override void Resume()
        {
            this.Visible = true;
        }

        public override void Show(bool show)
        {
            if (show)
            {
                // The panel transitions in first and then refreshes its content, so it matches the
                // current music setting each time it opens.
                this.m_view.TransitionIn();
                UpdateMusicWave();
            }
            else
            {
                this.m_view.TransitionOut();
            }
        }

        public override void Update(float deltaTime)
        {
        }

        public override void Destroy()
        {
            base.Destroy();

            if (null != this.m_view)
            {
                this.m_view.Destroy();
            }
        }

        private void UpdateMusicWave()
        {
            // With music off, the track text is left as it was and the wave is switched off. With
            // music on, the wave is set to true twice: once inside SetupMusicWaveData and again
            // below.
            if(ServiceLocator<GameSettingsService>.Instance.Data.PlayMusic)
            {
                SetupMusicWaveData(SoundManager.Instance.BgmData);
            }
            m_view.SetMusicWave(ServiceLocator<GameSettingsService>.Instance.Data.PlayMusic);
        }

        private Event.EventResult OnChangeMusic(object eventData)
        {
            BGMData tempBGMData;
            // Null data is ignored. Anything else must be a BGMData, because the direct cast
            // throws for other types.
            if (null != eventData)
            {
                tempBGMData = (ELNONEX.RB.Data.BGMSettings.BGMData)eventData;
                SetupMusicWaveData(tempBGMData);
            }

            return null;
        }

        private void SetupMusicWaveData(BGMData data)
        {
            // Null data leaves the view untouched, including the wave state.
            if(null == data)
            {
                return;
            }

            m_view.SetMusicWave(true);
            m_view.SetTextMusicAuthor(LocalizationManager.Localize(data.AudioAuthorLocalization));
            m_view.SetTextMusicName(LocalizationManager.Localize(data.AudioNameLocalization));
            m_view.ResetTextBG();
        }

        private Event.EventResult OnChangeMusicWave(object eventData)
        {
            m_view.SetImageMusicWaves();

            return null;
        }

        private Event.EventResult OnNextMusic(object eventData)
        {
            SoundManager.Instance.PlayNextBgm(true, 0.5f, 1f, true);

            return null;
        }

        private Event.EventResult OnPodiumRotateStart(object eventData)
        {
            // Hiding goes through Show(false), so it uses the same transition out as a normal
            // hide, and the event subscriptions stay in place.
            this.Show(false);
            return null;
        }
    }
}
