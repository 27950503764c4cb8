/*
 * Runs the achievements screen: tab panels holding an achievement list, a friend bonus list and an
 * invite code field, plus a row of badge icons. Preload announces the view through the event
 * manager and starts hidden, and Destroy announces its removal. Every transition toggles both
 * scroll rects alongside showing or hiding through the UI manager. Items are cloned from template
 * views into their grids and also kept in lists, which the lookup, FTUE and friend update methods
 * search in insertion order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using ELNONEX.UI.Views;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.HTTPRequests;

namespace ELNONEX.UI.Views
{
    public class AchievementsView : MonoBehaviour, IView
    {
        public const string UI_PREFAB_PATH = "converted/AchievementsUi.prefab";
        /// <summary>
        /// Tab panels indexed by the TAB_ constants; SetPanel keeps at most one of them active.
        /// </summary>
        [SerializeField] GameObject[] m_panels = null;
        [Header("Achievement")]
        [SerializeField] private ScrollRect m_achievementsScrollRect = null;
        [SerializeField] private GameObject m_achievementsListGridObject = null;
        [SerializeField] private SingleAchievementView m_singleAchievementViewTemplete = null;
        [SerializeField] private Image[] m_badgesIcon = null;
        [Header("Friend Bonus")]
        [SerializeField] private ScrollRect m_friendBonusScrollRect = null;
        [SerializeField] private GameObject m_friendBonusListGridObject = null;
        [SerializeField] private SingleFriendBonusView m_singleFriendBonusViewTemplete = null;
        [Header("Invite Code")]
        [SerializeField] private InputField m_inputFieldCode = null;

        /// <summary>
        /// Mirrors the achievement grid's children in creation order. ClearAchievements empties
        /// both together, so later searches don't reach views it deleted.
        /// </summary>
        private List<SingleAchievementView> m_achievements = new List<SingleAchievementView>();
        private List<SingleFriendBonusView> m_friendBonusItem = new List<SingleFriendBonusView>();
        public readonly int TAB_ACHIEVEMENT = 0;
        public readonly int TAB_FRIEND_BONUS = 1;
        public readonly int TAB_FRIEND_CODE = 2;


        public void Preload(IViewDelegates.OnPreloaded callback = null)
        {
            // Registers this instance with listeners before hiding it; the callback runs only
            // after both steps.
            Services.Get<EventManager>().SendEvent((int)EGameEvents.AchievementOn, this);
            TransitionOut(null);

            if (callback != null)
            {
                callback();
            }
        }

        public void Close()
        {
            this.gameObject.SetActive(false);
        }

        public void Destroy()
        {
            // Unity defers Object.Destroy to the end of the frame, so the off event is sent while
            // the object still exists.
            GameObject.Destroy(gameObject);

            Services.Get<EventManager>().SendEvent((int)EGameEvents.AchievementOff, null);
        }

        /// <summary>
        /// The scroll rects are enabled only while the view is shown. TransitionBackIn and
        /// TransitionBackOut repeat the same steps as TransitionIn and TransitionOut.
        /// </summary>
        public void TransitionIn(IViewDelegates.TransitionDone callback = null)
        {
            SetScrollRect(true);
            MainUiManager.Instance.ShowUI(transform);

            if (callback != null)
            {
                callback();
            }
        }

        public void TransitionOut(IViewDelegates.TransitionDone callback = null)
        {
            SetScrollRect(false);
            MainUiManager.Instance.HideUI(transform);

            if (callback != null)
            {
                callback();
            }
        }

        public void TransitionBackIn(IViewDelegates.TransitionDone callback)
        {
            SetScrollRect(true);
            MainUiManager.Instance.ShowUI(transform);

            if (callback != null)
            {
                callback();
            }
        }

        public void TransitionBackOut(IViewDelegates.TransitionDone callback)
        {
            SetScrollRect(false);
            MainUiManager.Instance.HideUI(transform);

            if (callback != null)
            {
                callback();
            }
        }

        public void SetScrollRect(bool enabled)
        {
            m_achievementsScrollRect.enabled = enabled;
            m_friendBonusScrollRect.enabled = enabled;
        }

        /// <summary>
        /// Activates the panel whose index matches and deactivates the rest. For example,
        /// TAB_FRIEND_CODE (2) shows only m_panels[2], and an index outside the array hides every
        /// panel.
        /// </summary>
        public void SetPanel(int index)
        {
            for (int i = 0; i < m_panels.Length; i++)
            {
                m_panels[i].SetActive(i == index);
            }
        }

        public void AddAchievementItem(string achievementId, int infoId, int progress, int progressMax, int rewardAmount, AchievementService.RewardType rewardType, AchievementService.RewardStates rewardState, string badgeName, bool displayBadge, bool showRankProgress, int stars)
        {
            // The clone is created at the origin and then reparented. Its local scale, position
            // and rotation are reset because SetParent keeps world values.
            SingleAchievementView AchvObj = Instantiate(m_singleAchievementViewTemplete, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
            if(null != AchvObj)
            {
                AchvObj.transform.SetParent(m_achievementsListGridObject.transform);
                AchvObj.transform.localScale = UnityEngine.Vector3.one;
                AchvObj.transform.localPosition = UnityEngine.Vector3.zero;
                AchvObj.transform.localRotation = UnityEngine.Quaternion.identity;
                AchvObj.gameObject.SetActive(true);

                m_achievements.Add(AchvObj);
                // Claimable or claimed achievements always show a full bar, whatever progress
                // was reported.
                if(rewardState == AchievementService.RewardStates.Claimable || rewardState == AchievementService.RewardStates.Claimed)
                {
                    progress = progressMax;
                }

                // progressMax is formatted with "N0", which adds group separators for the current
                // culture, e.g. 12000 becomes "12,000" in English cultures. The result is then
                // placed into the localized description.
                AchvObj.SetValues(achievementId, LocalizationManager.LocalizeFormat(infoId,progressMax.ToString("N0")), progress, progressMax, rewardAmount, rewardType, rewardState, badgeName, displayBadge, showRankProgress, stars);
            }
        }

        public void ClearAchievements()
        {
            GameObjectUtils.DeleteAllChilds(m_achievementsListGridObject);
            m_achievements.Clear();
        }

        /// <summary>
        /// Returns mask data for the first achievement whose collect button is active. If none is
        /// active, the default-constructed data is returned unchanged.
        /// </summary>
        public FtueMaskController.FtueMaskData GetFtueCollectButtonMaskData()
        {
            FtueMaskController.FtueMaskData maskData = new FtueMaskController.FtueMaskData();
            for (int i = 0; i < m_achievements.Count; i++)
            {
                if (m_achievements[i].GetCollectButtonActive())
                {
                    maskData.position = m_achievements[i].GetCollectButtonPosition();
                    maskData.sizeDelta = m_achievements[i].GetCollectButtonSizeDelta();
                    break;
                }
            }

            return maskData;
        }

        /// <summary>
        /// Targets the first achievement that has neither its collect button nor its tick image
        /// active. With items in the order ticked, collectable, other, it picks the third.
        /// </summary>
        public FtueMaskController.FtueMaskData GetFtueNextAchievementMaskData()
        {
            FtueMaskController.FtueMaskData maskData = new FtueMaskController.FtueMaskData();
            for (int i = 0; i < m_achievements.Count; i++)
            {
                if (!m_achievements[i].GetCollectButtonActive() && !m_achievements[i].GetTcikImageActive())
                {
                    maskData.position = m_achievements[i].GetFtueMaskPosition();
                    maskData.sizeDelta = m_achievements[i].GetFtueMaskSizeDelta();
                    break;
                }
            }

            return maskData;
        }

        /// <summary>
        /// Returns the id of the same item that GetFtueCollectButtonMaskData picks, or null when no
        /// collect button is active.
        /// </summary>
        public string GetFtueClaimData()
        {
            string name = null;
            for (int i = 0; i < m_achievements.Count; i++)
            {
                if (m_achievements[i].GetCollectButtonActive())
                {
                    name = m_achievements[i].GetAchievementId();
                    break;
                }
            }

            return name;
        }

        /// <summary>
        /// Applies to every item with the given id, not just the first.
        /// </summary>
        public void ShowCollectButton(string name, bool show)
        {
            for (int i = 0; i < m_achievements.Count; i++)
            {
                if (m_achievements[i].GetAchievementId() == name)
                {
                    m_achievements[i].ShowCollectButton(show);
                }
            }
        }

        /// <summary>
        /// Slots from availableSlots to the end get the locked sprite. For example, 5 icons with 3
        /// available lock indices 3 and 4, and 5 or more available lock none. Lower slots are left
        /// for SetBadgeImage.
        /// </summary>
        public void SetBadgesLock(int availableSlots)
        {
            for (int i = availableSlots; i < m_badgesIcon.Length; i++)
            {
                Services.Get<ResourceManager>().LoadSprite("Icon_Bdg_Locked", "AchievementsUIAtlas", m_badgesIcon[i], "ui_achievementsui");
            }
        }

        public void SetBadgeImage(int index, string icon)
        {
            // A null or empty icon name falls back to the empty-badge sprite from the same atlas
            // and bundle.
            if (string.IsNullOrEmpty(icon))
            {
                Services.Get<ResourceManager>().LoadSprite("Icon_Bdg_Empty", "AchievementsUIAtlas", m_badgesIcon[index], "ui_achievementsui");
            }
            else
            {
                Services.Get<ResourceManager>().LoadSprite(icon, "AchievementsUIAtlas", m_badgesIcon[index], "ui_achievementsui");
            }

        }

        public void SetSingleAchievementDisplayBox(string achieveName, bool display)
        {
        }

        /// <summary>
        /// Linear search by id; when nothing matches, the method returns without moving the list.
        /// </summary>
        public void MoveToAchieveElement(string achieveName)
        {
            int i = 0;
            SingleAchievementView achievement = null;
            for(; i < m_achievements.Count; i++)
            {
                if (m_achievements[i].GetAchievementId() == achieveName)
                {
                    achievement = m_achievements[i];
                    break;
                }
            }
            
            if(i < 0 || achievement == null)
            {
                return;
            }

            // The grid shifts up by 156 for each preceding item, e.g. the fourth item (i = 3) sets
            // y to 468, and x is forced to 0.
            float height = i * 156;
            m_achievementsListGridObject.GetComponent<RectTransform>().anchoredPosition = new UnityEngine.Vector2(0,height);
            achievement.PlayHightlight();
        }

        public void SetDisplayBadgeButtonAction(int index, string achieveID)
        {
            // Badges without RIButtonAction are skipped; otherwise the achievement id is stored as
            // the button's event data.
            var button= m_badgesIcon[index].GetComponent<RIButtonAction>();
            if (null != button)
            {
                button.EventData = achieveID;
            }
        }

        public string GetInputInviteCode()
        {
            return m_inputFieldCode.text;
        }

        public void AddFriendBonusItem(GetProfile.ProfileDataRoot data)
        {
            SingleFriendBonusView itemObj = Instantiate(m_singleFriendBonusViewTemplete, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
            if (null != itemObj)
            {
                itemObj.transform.SetParent(m_friendBonusListGridObject.transform);
                itemObj.transform.localScale = UnityEngine.Vector3.one;
                itemObj.transform.localPosition = UnityEngine.Vector3.zero;
                itemObj.transform.localRotation = UnityEngine.Quaternion.identity;
                itemObj.gameObject.SetActive(true);

                m_friendBonusItem.Add(itemObj);

                itemObj.SetValues(data);

            }
        }

        /// <summary>
        /// Refreshes every friend bonus item whose user id matches data.userId. No item is added
        /// when none matches.
        /// </summary>
        public void UpdateFriendBonusItem(GetProfile.ProfileDataRoot data)
        {
            for (int i = 0; i < m_friendBonusItem.Count; i++)
            {
                if (m_friendBonusItem[i].GetUserID() == data.userId)
                {
                    m_friendBonusItem[i].SetValues(data);
                }
            }
        }

        /// <summary>
        /// Calls Destory on every item whose user id matches, searching the list the same way as
        /// UpdateFriendBonusItem.
        /// </summary>
        public void RemoveFriendBonusItem(long userID)
        {
            for (int i = 0; i < m_friendBonusItem.Count; i++)
            {
                if (m_friendBonusItem[i].GetUserID() == userID)
                {
                    m_friendBonusItem[i].Destory();
                }
            }
        }
    }
}
