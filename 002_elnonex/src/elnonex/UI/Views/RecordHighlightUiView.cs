/*
 * Runs the match highlight screen, which shows recorded goal and save clips as two horizontally
 * snapping lists switched by two tab buttons. ClonePreview receives the records as comma-separated
 * strings, fills and clones card views to match their counts, sizes the side padding so one card
 * sits in the middle, and loads a background sprite for the cards' masks. TransitionIn then shows
 * the screen and the active tab. ShowGoalPreview or ShowSavePreview stops the other tab and hands
 * off to the page-selection handler, which leaves only the clip on the current page playing.
 * m_isShow gates all playback, and StopAllPreview resets the cards on hiding or destruction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.UI;
using ELNONEX.UI.Views;
using UnityEngine.UI.Extension;
using ELNONEX.Utils;

namespace ELNONEX.UI.Views
{
    public class RecordHighlightUiView : MonoBehaviour, IView
    {
        [Header("Top")]
        [SerializeField]
        private Text m_titleText;
        
        [SerializeField]
        private RiText m_ScoreTextBlue;
        [SerializeField]
        private RiText m_ScoreTextRed;

        [SerializeField]
        private RIButtonAction m_goalsToggle;
        [SerializeField]
        private RIButtonAction m_savesToggle;

        [SerializeField]
        private GameObject m_goalMarkGameObject;
        [SerializeField]
        private GameObject m_saveMarkGameObject;

        [Header("Middle")]
        [SerializeField]
        private GameObject m_goalList;
        [SerializeField]
        private GameObject m_saveList;

        [SerializeField]
        private RectTransform m_goalRoot;
        [SerializeField]
        private RectTransform m_saveRoot;
        
        [SerializeField]
        private GridLayoutGroup m_goalLayoutGroup;
        [SerializeField]
        private GridLayoutGroup m_saveLayoutGroup;

        [SerializeField]
        public ScrollRectSnapHorizontal m_goalSnapHorizontal;
        [SerializeField]
        public ScrollRectSnapHorizontal m_saveSnapHorizontal;

        /// <summary>
        /// Slot i shows record i, so each list must hold at least as many entries as its string
        /// array. ClonePreview ensures this by cloning slot 0.
        /// </summary>
        [SerializeField]
        private List<RecordHighlightItemView> m_goalPreviews;
        [SerializeField]
        private List<RecordHighlightItemView> m_savePreviews;

        /// <summary>
        /// The starting value is replaced in ClonePreview before it is first read.
        /// </summary>
        private float m_gridPaddingRL = 1000.00f;
        /// <summary>
        /// One string per clip, with fields in MegacoolSaveInfo order. Both arrays stay null until
        /// ClonePreview runs.
        /// </summary>
        private string[] m_goalStrings;
        private string[] m_saveStrings;

        public RiText m_shareMessage;
        /// <summary>
        /// True between TransitionIn and TransitionOut. The preview and page handlers return at
        /// once while it is false.
        /// </summary>
        private bool m_isShow = false;

        private const string ATLAS_NAME = "GameResultBackgroundAtlas";
        private const string BUNDLE_NAME = "ui_gameresult";

        /// <summary>
        /// Field positions in a record after splitting on commas: the clip file name is at index 0
        /// and the red score at index 4.
        /// </summary>
        enum MegacoolSaveInfo
        {
            FileName = 0,
            HitCar,
            GoalTime,
            ScoreBlue,
            ScoreRed
        }

        /// <summary>
        /// Sets up tabs and snap callbacks, then runs TransitionOut so the view starts hidden with
        /// m_isShow false. The record arrays are still null here unless ClonePreview already ran,
        /// which is why StopAllPreview checks them.
        /// </summary>
        public void Preload(IViewDelegates.OnPreloaded callback = null)
        {
            InitUi();
            TransitionOut(null);
        }

        /// <summary>
        /// Only hides the transform; unlike TransitionOut, it leaves m_isShow, the pages and any
        /// running previews as they are.
        /// </summary>
        public void Close()
        {
            MainUiManager.Instance.HideUI(transform);
        }

        public void Destroy()
        {
            StopAllPreview();
            GameObject.Destroy(gameObject);
        }

        public void TransitionIn(IViewDelegates.TransitionDone callback)
        {
            // Set before showing, because ShowGoalPreview and ShowSavePreview return immediately
            // while m_isShow is false. They read both record arrays without a null check, so
            // ClonePreview must have run first.
            m_isShow = true;
            MainUiManager.Instance.ShowUI(transform);
            // The tab is chosen by which list is active. InitUi hides only the save list, and
            // ShowSavePreview hides the goal list.
            if(m_goalList.activeSelf)
            {
                ShowGoalPreview();
            }
            else
            {
                ShowSavePreview();
            }
        }

        public void TransitionOut(IViewDelegates.TransitionDone callback)
        {
            // Cleared first, so if SelectPage reports a page change, OnGoalSelected and
            // OnSaveSelected stop at their m_isShow check instead of starting a clip.
            m_isShow = false;
            // Each active list is rewound to page 0, so the next TransitionIn starts on the first
            // card.
            if (m_goalList.activeSelf)
            {
                m_goalSnapHorizontal.SelectPage(0);
            }
            if (m_saveList.activeSelf)
            {
                m_saveSnapHorizontal.SelectPage(0);
            }

            StopAllPreview();
            MainUiManager.Instance.HideUI(transform);
        }

        /// <summary>
        /// Unlike TransitionIn and TransitionOut, this pair only shows or hides the transform;
        /// m_isShow and playback are left unchanged.
        /// </summary>
        public void TransitionBackIn(IViewDelegates.TransitionDone callback)
        {
            MainUiManager.Instance.ShowUI(transform);
        }

        public void TransitionBackOut(IViewDelegates.TransitionDone callback)
        {
            MainUiManager.Instance.HideUI(transform);
        }

        /// <summary>
        /// Puts the goal tab forward by showing its mark and hiding the save list; the goal list
        /// keeps the active state set in the scene. The page-selection callbacks are registered
        /// here, so later page changes drive OnGoalSelected and OnSaveSelected.
        /// </summary>
        private void InitUi()
        {
            m_goalMarkGameObject.SetActive(true);
            m_saveMarkGameObject.SetActive(false);

            if (null != m_saveList)
            {
                m_saveList.SetActive(false);
            }

            m_goalSnapHorizontal.SetSelectPageCallback(OnGoalSelected);
            m_saveSnapHorizontal.SetSelectPageCallback(OnSaveSelected);
        }

        /// <summary>
        /// Goal cards that are not playing get their mask and idle overlay back; running ones are
        /// left for OnGoalSelected to keep or stop. The save cards that have records are stopped
        /// and masked, the save list is hidden, and the goal list is rewound to the first card
        /// before OnGoalSelected picks the clip to play.
        /// </summary>
        private void ShowGoalPreview()
        {
            if (!m_isShow)
            {
                return;
            }
            for (int i = 0; i < m_goalStrings.Length; ++i)
            {
                if (m_goalPreviews[i].GifPreview.IsRunning)
                {
                    continue;
                }

                m_goalPreviews[i].GifMask.enabled = true;
                m_goalPreviews[i].PreviewIdle.SetActive(true);
            }

            for (int i = 0; i < m_saveStrings.Length; ++i)
            {
                m_savePreviews[i].GifPreview.StopPreview();
                m_savePreviews[i].GifMask.enabled = true;
            }

            m_saveList.SetActive(false);
            m_goalSnapHorizontal.SelectPage(0);
            m_goalSnapHorizontal.StartUpdateScrollRectSnap();
            OnGoalSelected();
        }

        /// <summary>
        /// Unlike the goal side, this starts every save clip that is not already running. It points
        /// each card's share button at the clip's file name and hides the first Image found on the
        /// clip's parent or below it. OnSaveSelected at the end then stops all but the current
        /// page. Goal cards are stopped and masked, and the goal list is hidden.
        /// </summary>
        private void ShowSavePreview()
        {
            if (!m_isShow)
            {
                return;
            }
            MegacoolGifPreview gifPreview = null;
            for (int i = 0; i < m_saveStrings.Length; ++i)
            {
                gifPreview = m_savePreviews[i].GetComponentInChildren<MegacoolGifPreview>();
                if (gifPreview.IsRunning)
                {
                    continue;
                }
                string[] saveInfos = m_saveStrings[i].Split(',');
                gifPreview.StartPreview(saveInfos[(int)MegacoolSaveInfo.FileName]);
                m_savePreviews[i].ButtonShare.EventData = saveInfos[(int)MegacoolSaveInfo.FileName];
                gifPreview.transform.parent.GetComponentInChildren<Image>().enabled = false;
            }

            for (int i = 0; i < m_goalStrings.Length; ++i)
            {
                m_goalPreviews[i].GifPreview.StopPreview();
                m_goalPreviews[i].GifMask.enabled = true;
                m_goalPreviews[i].PreviewIdle.SetActive(true);
            }

            m_goalList.SetActive(false);
            m_saveSnapHorizontal.SelectPage(0);
            m_saveSnapHorizontal.StartUpdateScrollRectSnap();
            OnSaveSelected();
        }

        /// <summary>
        /// Registered in InitUi as the goal list's page callback, and also called by
        /// ShowGoalPreview. The card whose index equals the current page starts its clip from the
        /// record's file name, drops its mask and idle overlay, and gets an interactable share
        /// button. Every other card is stopped and masked, and its share button is disabled.
        /// Example: with three goals and page 1, card 1 plays while cards 0 and 2 stop.
        /// </summary>
        private void OnGoalSelected()
        {
            if (!m_isShow)
            {
                return;
            }
            // These checks make the handler do nothing when it fires before ClonePreview has
            // supplied records.
            if (null == m_goalSnapHorizontal)
            {
                return;
            }
            if (null == m_goalStrings)
            {
                return;
            }
            int pageIndex = m_goalSnapHorizontal.GetCurrentPage();
            for (int i = 0; i < m_goalStrings.Length; ++i)
            {
                RecordHighlightItemView itemView = m_goalPreviews[i];
                if (i == pageIndex)
                {
                    // A card already playing is skipped, so reselecting its page does not restart
                    // the clip.
                    if (itemView.GifPreview.IsRunning)
                    {
                        continue;
                    }

                    string[] saveInfos = m_goalStrings[i].Split(',');
                    itemView.GifPreview.StartPreview(saveInfos[(int)MegacoolSaveInfo.FileName]);
                    itemView.GifMask.enabled = false;
                    itemView.PreviewIdle.SetActive(false);
                    itemView.ButtonShare.GetComponent<Button>().interactable = true;
                }
                else
                {
                    itemView.GifPreview.StopPreview();
                    itemView.GifMask.enabled = true;
                    itemView.PreviewIdle.SetActive(true);
                    itemView.ButtonShare.GetComponent<Button>().interactable = false;
                }
            }
        }

        /// <summary>
        /// Uses the same page rule for saves, but finds the preview, overlay Image and share Button
        /// with GetComponentInChildren. Each save card's hierarchy must therefore put the intended
        /// Image and Button first in search order.
        /// </summary>
        private void OnSaveSelected()
        {
            if (!m_isShow)
            {
                return;
            }
            if (null == m_saveSnapHorizontal)
            {
                return;
            }
            if (null == m_saveStrings)
            {
                return;
            }
            int pageIndex = m_saveSnapHorizontal.GetCurrentPage();
            MegacoolGifPreview gifPreview = null;
            for (int i = 0; i < m_saveStrings.Length; ++i)
            {
                gifPreview = m_savePreviews[i].GetComponentInChildren<MegacoolGifPreview>();
                if (i == pageIndex)
                {
                    if (gifPreview.IsRunning)
                    {
                        continue;
                    }
                    string[] saveInfos = m_saveStrings[i].Split(',');
                    gifPreview.StartPreview(saveInfos[(int)MegacoolSaveInfo.FileName]);
                    gifPreview.transform.parent.GetComponentInChildren<Image>().enabled = false;

                    m_savePreviews[i].GetComponentInChildren<Button>().interactable = true;
                }
                else
                {
                    gifPreview.StopPreview();
                    gifPreview.transform.parent.GetComponentInChildren<Image>().enabled = true;                 
                    m_savePreviews[i].GetComponentInChildren<Button>().interactable = false;
                }       
            }
        }

        /// <summary>
        /// Returns each card that has a record to its stopped state: goal cards are masked and show
        /// the idle overlay, and save cards are masked. The null checks cover calls made before
        /// ClonePreview, such as the TransitionOut inside Preload.
        /// </summary>
        private void StopAllPreview()
        {           
            if (null != m_goalStrings)
            {
                for (int i = 0; i < m_goalStrings.Length; ++i)
                {
                    m_goalPreviews[i].GifPreview.StopPreview();
                    m_goalPreviews[i].GifMask.enabled = true;
                    m_goalPreviews[i].PreviewIdle.SetActive(true);
                }
            }

            if (null == m_saveStrings)
            {
                return;
            }

            for (int i = 0; i < m_saveStrings.Length; ++i)
            {
                m_savePreviews[i].GifPreview.StopPreview();
                m_savePreviews[i].GifMask.enabled = true;
            }
        }

        /// <summary>
        /// Formats whole seconds as two-digit minutes and seconds. Example: 125 gives m = 2, s = 5
        /// and "02:05". Minutes are not capped, so 3725 gives "62:05", and negative input returns
        /// "00:00".
        /// </summary>
        private string GenerateTimeText(int timeSec)
        {
            if (timeSec >= 0)
            {
                int m = (int)(timeSec / 60.00);
                int s = timeSec - (m * 60);

                return string.Format("{0:d2}:{1:d2}", m, s);
            }

            return "00:00";
        }

        public void SetTitle(string text)
        {
        }

        public void SetScore(string blueScore,string redScore)
        {
            m_ScoreTextBlue.text = blueScore;
            m_ScoreTextRed.text = redScore;
        }

        /// <summary>
        /// Loads the records into the view and must run before TransitionIn. Slot 0 of each list is
        /// the template: clones made with Instantiate copy its state at that moment, so everything
        /// set on slot 0 before the loops carries over to every clone.
        /// </summary>
        public void ClonePreview(string spriteName, string[] goalStrings, string[] saveStrings)
        {
            float gridW = m_goalList.GetComponent<RectTransform>().rect.width;
            // Side padding that leaves one cell plus two spacings in the middle of the list.
            // Example: width 1334, cell width 1000 and spacing 20 give (1334 - 1000 - 40) / 2 =
            // 147, so each side gets 147 and the snap lists get 294.
            m_gridPaddingRL = (gridW - m_goalLayoutGroup.cellSize.x - 2 * m_goalLayoutGroup.spacing.x) / 2;
            
            m_goalStrings = goalStrings;
            m_saveStrings = saveStrings;
            
            int goalCount = m_goalStrings.Length;
            int saveCount = m_saveStrings.Length;
            
            GameObject previewObj = null;
            RecordHighlightItemView previewView = null;

            MainGameDataManager dataManager = Services.Get<MainGameDataManager>();
            
            // Screen width expressed in a space 750 units tall, which keeps the screen's aspect
            // ratio. Example: on 1920 by 1080, adjustWidth is 1.44 and width is about 1333.3, so
            // the clip area becomes 1333.3 by 750.
            float adjustWidth = (float)(Screen.height)/(float)(750.00f);
            float width = Screen.width/adjustWidth;
            
            m_goalPreviews[0].ShareRewardValue.text = string.Format("+{0}", dataManager.GetShareRewardAmount());
            m_goalPreviews[0].GifPreview.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 750f);
            m_savePreviews[0].GifPreview.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 750f);
            // Exactly one of Share_1 and Share_2 is shown, depending on HasShard. ResetShareButton
            // later switches every goal card to Share_2.
            m_goalPreviews[0].Share_1.SetActive(!dataManager.HasShard);
            m_goalPreviews[0].Share_2.SetActive(dataManager.HasShard);
            int row = 0;

            m_goalPreviews[0].GifMask.enabled = true;
            m_goalPreviews[0].PreviewIdle.SetActive(true);
            // With no goals, every goal card is hidden. Slot 0 has already been configured above,
            // so m_goalPreviews needs at least one entry even then.
            if (goalCount > 0)
            {
                string[] goalInfos = m_goalStrings[row].Split(',');
                m_goalPreviews[row].ButtonShare.EventData = goalInfos[(int)MegacoolSaveInfo.FileName];
                m_goalPreviews[row].ButtonIdle.EventData = row;
                m_goalPreviews[row].TextHitCar.text = string.Format("BY {0}", goalInfos[(int)MegacoolSaveInfo.HitCar]);
                
                int goleTime = 0;
                bool isSuccess = int.TryParse(goalInfos[(int)MegacoolSaveInfo.GoalTime], out goleTime);
                
                // If the time field does not parse as an integer, the time text is left as it was.
                if (isSuccess)
                {
                    m_goalPreviews[row].TextTime.text = GenerateTimeText(goleTime);
                }
                
                m_goalPreviews[row].TextScoreBlue.text = string.Format("{0:00}",goalInfos[(int)MegacoolSaveInfo.ScoreBlue]);
                m_goalPreviews[row].TextScoreRed.text = string.Format("{0:00}",goalInfos[(int)MegacoolSaveInfo.ScoreRed]);
                
                if (goalCount > 1)
                {
                    // Cloning stops once the list is as long as the record array. row counts up
                    // from 0, so the first clone takes record 1.
                    while (m_goalPreviews.Count < goalCount)
                    {
                        row++;
                        // The clone goes under the same parent as slot 0, so the grid lays it out
                        // as the next page.
                        previewObj = GameObject.Instantiate(m_goalPreviews[0].gameObject, m_goalPreviews[0].transform.parent);
                        previewView = previewObj.GetComponent<RecordHighlightItemView>();
                        
                        goalInfos = m_goalStrings[row].Split(',');
                        previewView.ButtonShare.EventData = goalInfos[(int)MegacoolSaveInfo.FileName];
                        previewView.ButtonIdle.EventData = row;
                        previewView.TextHitCar.text = string.Format("BY {0}", goalInfos[(int)MegacoolSaveInfo.HitCar]);
                        isSuccess = int.TryParse(goalInfos[(int)MegacoolSaveInfo.GoalTime], out goleTime);
                        if (isSuccess)
                        {
                            previewView.TextTime.text = GenerateTimeText(goleTime);
                        }

                        previewView.TextScoreBlue.text = string.Format("{0:00}",goalInfos[(int)MegacoolSaveInfo.ScoreBlue]);
                        previewView.TextScoreRed.text = string.Format("{0:00}",goalInfos[(int)MegacoolSaveInfo.ScoreRed]);
                        m_goalPreviews.Add(previewView);
                    }
                }
            }
            else
            {
                foreach (RecordHighlightItemView itemView in m_goalPreviews)
                {
                    itemView.gameObject.SetActive(false);
                }
            }

            RectOffset padding = m_goalLayoutGroup.padding;
            // CeilToInt rounds a fractional padding up, for example 146.5 to 147, and the same
            // value goes on both sides.
            padding.left = Mathf.CeilToInt(m_gridPaddingRL);
            padding.right = padding.left;
            m_goalLayoutGroup.padding = padding;
            int paddingTotal = padding.left * 2;
            m_goalSnapHorizontal.SetPadding(paddingTotal);
            m_goalSnapHorizontal.StartUpdateScrollRectSnap();

            // Save cards are cloned empty; ShowSavePreview fills their file names and share data
            // later. With no saves, every save card is hidden and the saves tab button stops
            // responding. With exactly one save, slot 0 is used as it is.
            if (saveCount > 1)
            {
                while (m_savePreviews.Count < saveCount)
                {
                    previewObj = GameObject.Instantiate(m_savePreviews[0].gameObject, m_savePreviews[0].transform.parent);
                    previewView = previewObj.GetComponent<RecordHighlightItemView>();
                    m_savePreviews.Add(previewView);
                }
            }
            else if (saveCount < 1)
            {
                for (int i = 0; i < m_savePreviews.Count; ++i)
                {
                    m_savePreviews[i].gameObject.SetActive(false);
                }

                m_savesToggle.GetComponent<Button>().interactable = false;
            }

            padding = m_saveLayoutGroup.padding;
            padding.left = Mathf.CeilToInt(m_gridPaddingRL);
            padding.right = padding.left;
            m_saveLayoutGroup.padding = padding;
            // The save snap list reuses the goal total, since both grids take their side padding
            // from m_gridPaddingRL.
            m_saveSnapHorizontal.SetPadding(paddingTotal);

            // The loaded sprite is handed to SetBackgroundIamge as a callback rather than returned
            // here.
            Services.Get<ResourceManager>().LoadSprite(spriteName, ATLAS_NAME, SetBackgroundIamge, BUNDLE_NAME);
        }

        #region Button Callback

        /// <summary>
        /// Marks the goal tab and activates the goal list, then ShowGoalPreview hides the save list
        /// if the view is shown.
        /// </summary>
        public void OnGoalToggleClicked()
        {
            m_goalMarkGameObject.SetActive(true);
            m_saveMarkGameObject.SetActive(false);
            m_goalList.SetActive(true);
            ShowGoalPreview();
        }

        public void OnSaveToggleClicked()
        {
            m_saveMarkGameObject.SetActive(true);
            m_goalMarkGameObject.SetActive(false);
            m_saveList.SetActive(true);
            ShowSavePreview();
        }

        /// <summary>
        /// Reads m_goalStrings, so ClonePreview must have run before this is called.
        /// </summary>
        public void ResetShareButton()
        {
            for (int i = 0; i < m_goalStrings.Length; ++i)
            {
                m_goalPreviews[i].Share_1.SetActive(false);
                m_goalPreviews[i].Share_2.SetActive(true);
            }
        }

        #endregion

        /// <summary>
        /// Also masks every goal card that has a record and shows its idle overlay, so a card
        /// unmasked earlier stays covered until the next page selection.
        /// </summary>
        private void SetBackgroundIamge(Sprite sprite)
        {
            for (int i = 0; i < m_goalStrings.Length; ++i)
            {
                m_goalPreviews[i].GifMask.sprite = sprite;
                m_goalPreviews[i].GifMask.enabled = true;
                m_goalPreviews[i].PreviewIdle.SetActive(true);
            }

            for (int i = 0; i < m_saveStrings.Length; ++i)
            {
                m_savePreviews[i].GifMask.sprite = sprite;
                m_savePreviews[i].GifMask.enabled = true;
            }
        }
    }
}
