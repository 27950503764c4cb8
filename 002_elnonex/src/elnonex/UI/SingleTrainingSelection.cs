/*
 * Manages one training entry's UI: it holds the entry's mode and medal data and fills in its
 * icons, record text and practice-limit display. UpdatePracticeCount shows either the remaining
 * practices or a red countdown to when practices return, and schedules
 * FreePlayWithAI_CoolDownTimer through TimerManager. That callback recomputes the remaining time,
 * resets the local player's practice count once the time has passed, and then removes the timer.
 * Only one timer is kept in m_coolDownTimer, and Clear or a new UpdatePracticeCount removes it
 * first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using YamlDotNet.Core.Tokens;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;

namespace ELNONEX.UI
{
    public class SingleTrainingSelection
    {
        #region Fields

        public const int PRACTICESTIMER = 10;
        public int Index;
        public GameMode GameMode;
        public AchievementListRequest.AchievementData GoldAchievementData;
        public AchievementListRequest.AchievementData SilverAchievementData;
        public AchievementListRequest.AchievementData BronzeAchievementData;

        private SingleTrainingSelectionElements m_uiElements;
        private Timer m_coolDownTimer;
        #endregion
        /// <summary>
        /// Clear runs here so that a new entry starts in Normal mode with no medal data.
        /// </summary>
        public SingleTrainingSelection(SingleTrainingSelectionElements elements)
        {
            m_uiElements = elements;

            Clear();
        }

        public SingleTrainingSelectionElements UiELements
        {
            get { return m_uiElements; }
        }

        public void Clear()
        {
            GameMode = GameMode.Normal;
            GoldAchievementData = null;
            SilverAchievementData = null;
            BronzeAchievementData = null;
            // Removes any pending countdown, so a cleared entry stops updating the shared practice
            // text.
            Services.Get<TimerManager> ().Remove (m_coolDownTimer);
        }

        public void UpdatePracticeCount()
        {
            ShowRecordText (false);
            Services.Get<TimerManager> ().Remove (m_coolDownTimer);
            // No countdown is scheduled when TimesPracticed equals PRACTICESTIMER (10).
            if (Services.Get<PlayerManager>().GetLocalPlayer().TimesPracticed != PRACTICESTIMER) {
                m_coolDownTimer = Services.Get<TimerManager>().Schedule(1, 
                    timer =>                    
                    {
                        FreePlayWithAI_CoolDownTimer();
                    }, null, true);
            }


            // With practices left, the display shows "used / max" under localized string 722. With
            // none left, it shows a red HH:MM:SS countdown to one day after NextPracticeTime and
            // shows the lock icon.
            if (Services.Get<PlayerManager>().GetLocalPlayer().TimesPracticed > 0){                
                SetTimePracticeTitle(LocalizationManager.Localize(722));
                SetTimePracticeCount(string.Format("{0} / {1}", Services.Get<PlayerManager>().GetLocalPlayer().TimesPracticed,Services.Get<PlayerManager>().GetLocalPlayer().TimesPracticedMax));
                ShowPracticeCountLock (false);
            } else {
                TimeSpan remainingTime = (Services.Get<PlayerManager>().GetLocalPlayer().NextPracticeTime.AddDays(1) -DateTime.Now);
                SetTimePracticeTitle (LocalizationManager.Localize(723));
                SetTimePracticeCount (string.Format ("<color=red>{0:00}:{1:00}:{2:00}</color>",remainingTime.Hours, remainingTime.Minutes,remainingTime.Seconds));
                ShowPracticeCountLock (true);
            }
        }

        private void FreePlayWithAI_CoolDownTimer () 
        {
            // In debug mode the wait is PRACTICESTIMER minutes after NextPracticeTime instead of
            // one day.
            TimeSpan remainingTime = (Services.Get<PlayerManager>().GetLocalPlayer().NextPracticeTime.AddDays(1) -DateTime.Now);
            if (ServIns.GameSettingsService.Data.IsDebugMode) {
                remainingTime = remainingTime = (Services.Get<PlayerManager>().GetLocalPlayer().NextPracticeTime.AddMinutes(PRACTICESTIMER) - System.DateTime.Now);
            }
            // Once the time has passed, the text is refreshed, which resets the practice count,
            // and the timer is removed. While practices remain and time is left, nothing on screen
            // changes.
            if(remainingTime.TotalSeconds <= 0)
            {
                UpdatePracticeTimesText (remainingTime);
                Services.Get<TimerManager>().Remove(m_coolDownTimer);
            }
            if (Services.Get<PlayerManager>().GetLocalPlayer().TimesPracticed <= 0)
            {
                UpdatePracticeTimesText (remainingTime);
            }
        }

        private void UpdatePracticeTimesText(TimeSpan span){
            // Reset and countdown share this method. For example, 1 h 2 min 3 s left shows
            // "01:02:03" in red. The lock icon is only hidden on reset and is left untouched while
            // the countdown runs.
            if (span.TotalSeconds <= 0) {
                Services.Get<PlayerManager> ().GetLocalPlayer ().ResetPracticesTimes ();
                SetTimePracticeTitle (LocalizationManager.Localize (722));
                SetTimePracticeCount (string.Format ("{0} / {1}", Services.Get<PlayerManager> ().GetLocalPlayer ().TimesPracticed, Services.Get<PlayerManager> ().GetLocalPlayer ().TimesPracticedMax));
                ShowPracticeCountLock (false);                
            } else {
                SetTimePracticeTitle (LocalizationManager.Localize (723));
                SetTimePracticeCount (string.Format ("<color=red>{0:00}:{1:00}:{2:00}</color>",span.Hours, span.Minutes,span.Seconds));
            }
        }

        public void ShowPrizeIcon(bool show)
        {
            m_uiElements.PrizeIcon.gameObject.SetActive(show);
        }

        public void ShowTimePractice(bool show){
            m_uiElements.TimePracticeTitle.gameObject.SetActive (show);
            m_uiElements.TimePracticeCountTxt.gameObject.SetActive (show);
        }
        public void SetBronzeSprite()
        {
            // Loads the named medal sprite from the training atlas into PrizeIcon. The silver and
            // gold loaders below differ only in the sprite name.
            Services.Get<ResourceManager>().LoadSprite("Medal_Bronze", "TrainingUiAtlas", m_uiElements.PrizeIcon, "ui_trainingui");
        }

        public void SetSilverSprite()
        {
            Services.Get<ResourceManager>().LoadSprite("Medal_Silver", "TrainingUiAtlas", m_uiElements.PrizeIcon, "ui_trainingui");
        }

        public void SetGoldSprite()
        {
            Services.Get<ResourceManager>().LoadSprite("Medal_Gold", "TrainingUiAtlas", m_uiElements.PrizeIcon, "ui_trainingui");
        }

        public void ShowRecordText(bool show)
        {
            m_uiElements.RecordText.gameObject.SetActive(show);
        }

        public void ShowLockIcon(bool show)
        {
            m_uiElements.LockIcon.gameObject.SetActive(show);
        }

        public void ShowPracticeCountLock(bool show)
        {
            m_uiElements.PracticeCountlockIcon.gameObject.SetActive (show);
        }

        public void SetRecord(string text)
        {
            m_uiElements.RecordText.text = text;
        }

        public void SetTimePracticeTitle(string text)
        {
            m_uiElements.TimePracticeTitle.text = text;
        }

        public void SetTimePracticeCount(string text)
        {
            m_uiElements.TimePracticeCountTxt.text = text;
        }

        public Vector3 GetBackgroundImagePosition()
        {
            return m_uiElements.BackgroundImage.transform.position;
        }

        public Vector2 GetBackgroundImageSizeDelta()
        {
            return m_uiElements.BackgroundImage.sizeDelta;
        }
    }
}
