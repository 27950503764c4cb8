/*
 * Builds and runs a daily check-in calendar popup. Awake loads a card prefab asynchronously, and
 * only when it arrives does Init create one card per day key from the calendar service's data,
 * plus extra cards for the side and bottom panels. When the service reports a reward is due, Show
 * either plays the check-in animation on the current day's card and then opens rewards, or opens
 * rewards at once. The day's rewards open one popup at a time, and m_currentRewardDataCount is the
 * cursor that each close advances. Skin rewards instead leave for a vehicle debut in the lobby and
 * reopen the calendar when it ends.
 */
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Res;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    public class CalendarUI : MonoBehaviourUi, IPopupClosed
    {
        /// <summary>
        /// Number of day slots in the main grid, read from keys "1" to "28". It is also the
        /// denominator of the check-in text and of the collect slider, e.g. 5 check-ins show
        /// "5/28".
        /// </summary>
        private const int CALENDAR_ITEM_NUMBERS = 28;
        private const int ITEM_SIZE_X = 220;
        private const int ITEM_SIZE_Y = 180;
        /// <summary>
        /// Uniform X/Y scale applied to each card's CardPanelTransform, while the card's own
        /// RectTransform is resized to ITEM_SIZE_X by ITEM_SIZE_Y.
        /// </summary>
        private const float SCALE_VALUE=0.55f;

        /// <summary>
        /// Sprite shown in place of the reward art on any card whose day has more than one reward.
        /// </summary>
        private const string CHEST_IMAGE = "chest_silver";
        private const string CHEST_ATLAS = "ChestAtlas";
        private const string CHEST_BUNDLE = "ui_lobby";
        private const int CHEST_SIZE_X = 200;
        private const int CHEST_SIZE_Y = 150;

        [SerializeField] GameObject m_rightUpPanel = null;
        [SerializeField] GameObject m_bottomPanel = null;
        [SerializeField] GameObject m_calendarItemListGridObject = null;
        [SerializeField] Slider m_collectProgressSlider = null;
        [SerializeField] RiText m_resetDaysText = null;
        [SerializeField] RiText m_checkInDaysText = null;

        GameObject m_skillCardTemplate;
        ELNONEX.Event.GameEventListener m_gameEventListener;
        /// <summary>
        /// Reward currently shown in a popup, and its index within the current day's reward list.
        /// The index advances in OnRewardUiClosed and resets to 0 once it passes the end of the
        /// list.
        /// </summary>
        GetCalendarDataRequest.CalendarData m_currentRewardData;
        int m_currentRewardDataCount = 0;
        /// <summary>
        /// Card for the current check-in day, or the bonus card once the counter exceeds 28. It
        /// stays null until Init finds such a card, and while it is null Show opens reward popups
        /// with no animation.
        /// </summary>
        SkillCard m_animObj;

        /// <summary>
        /// Closing through the popup system hides the calendar through the UI manager, the same
        /// path as Close.
        /// </summary>
        public bool OnPopupClosed()
        {
            MainUiManager.Instance.HideCalendarUI();
            return true;
        }

        private void Awake()
        {
            m_gameEventListener = new GameEventListener();
            // Cards cannot be built until the template prefab is loaded, so Init runs from this
            // callback rather than here.
            Services.Get<ResourceManager>().LoadBundleAssetAsync("Assets/Bundles/UIPrefabs/converted/SkillCardTemplate.prefab", "ui_skillcard", ReadyToCreateCards);
        }

        private void ReadyToCreateCards(AssetbundleAssets res, string assetName, object specificData)
        {
            // A failed load leaves m_skillCardTemplate null, so no cards are built and m_animObj
            // stays null.
            if (null == res || res.asset == null)
            {
                RiDebug.LogError(string.Format("Unable to load {0}", assetName));
                return;
            }
            m_skillCardTemplate = (GameObject)res.asset;
            Init(Services.Get<CalendarService>().CalendarData);
        }

        public override void Show()
        {
            bool isGetReward = Services.Get<CalendarService>().IsGetReward();
            if (isGetReward)
            {
                // Input stays off until OnCheckedCardAnimFinish turns the event system back on.
                // That callback then opens the first reward popup.
                if(m_animObj != null)
                {
                    MainUiManager.Instance.DeactiveEventSystem();
                    m_animObj.CardCheckedAnimFinishCb = OnCheckedCardAnimFinish;
                    m_animObj.ShowCardHighLight(true);
                    m_animObj.PlayUIAnimation("CardCheckedAnim");
                }
                else
                {
                    ShowRewardUI(Services.Get<CalendarService>().CalendarData, Services.Get<CalendarService>().GetCheckinCounter());
                }
                // This runs right after starting the animation or the first popup, not after the
                // rewards have been closed.
                Services.Get<CalendarService>().UpdateCheckInCounter();
            }
        }

        public override void Hide()
        {
            
        }

        void OnDestroy()
        {
            if (m_gameEventListener != null)
            {
                m_gameEventListener.Destroy();
                m_gameEventListener = null;
            }
            // Destroying the calendar raises the check-in event with true, whatever path closed
            // it.
            Services.Get<EventManager>().SendEvent(EGameEvents.OnCalendarCheckedIn, true);
        }

        public void Close()
        {
            MainUiManager.Instance.HideCalendarUI();
        }

        public void Update()
        {
        }

        void Init(Dictionary<string, List<GetCalendarDataRequest.CalendarData>> calendarData)
        {
            if (null == calendarData || null == m_skillCardTemplate)
            {
                RiDebug.LogError("Unablb to show Calendar UI");
                return;
            }

            int checkinCounter = Services.Get<CalendarService>().GetCheckinCounter();
            for (int i = 1; i <= CALENDAR_ITEM_NUMBERS; ++i)
            {
                // Days are looked up by their number as a string key, and missing days or empty
                // lists get no card. Only the first reward of a day is drawn, and a second entry
                // switches the card to the chest icon. For checkinCounter 3, days 1 to 3 are
                // masked and day 3's card becomes m_animObj.
                if (calendarData.ContainsKey(i.ToString()))
                {
                    var dataList = calendarData[i.ToString()];
                    if (null != dataList && dataList.Count > 0)
                    {
                        var card = AddCalendarItem(dataList[0], m_calendarItemListGridObject, i <= checkinCounter, i, dataList.Count > 1);
                        if (i == checkinCounter)
                        {
                            m_animObj = card;
                        }
                    }
                }
            }

            if (null != m_rightUpPanel)
            {
                // Day 28's reward is shown a second time in the upper-right panel, with no mask
                // and day number 0. Because it sits outside the grid, it can also show its collect
                // slider.
                if (calendarData.ContainsKey(CALENDAR_ITEM_NUMBERS.ToString()))
                {
                    var dataList = calendarData[CALENDAR_ITEM_NUMBERS.ToString()];
                    if (null != dataList && dataList.Count > 0)
                    {                       
                        AddCalendarItem(dataList[0], m_rightUpPanel);
                    }
                }
            }

            if (null != m_bottomPanel)
            {
                // Key "29" holds a card beyond the 28 grid days. It is masked, and becomes the
                // animated card, only once the counter passes 28, e.g. at counter 29.
                if (calendarData.ContainsKey("29"))
                {
                    var dataList = calendarData["29"];
                    if (null != dataList && dataList.Count > 0)
                    {
                        var card = AddCalendarItem(dataList[0], m_bottomPanel, checkinCounter > CALENDAR_ITEM_NUMBERS, 0, dataList.Count > 1);
                        if (checkinCounter > CALENDAR_ITEM_NUMBERS)
                        {
                            m_animObj = card;
                        }
                    }
                }
            }



            // Days left until reset, with a floor of 1. Clamp raises anything below 1 to 1, so
            // with 30 total and 30 elapsed the text shows 1 rather than 0. Using days itself as
            // the maximum lets values above 1 pass through unchanged.
            int days = Services.Get<CalendarService>().GetTotalDays() - Services.Get<CalendarService>().GetNowDays();
            days = Mathf.Clamp(days, 1, days);
            m_resetDaysText.text = string.Format(LocalizationManager.Localize(1507), days);
            m_checkInDaysText.text = Services.Get<CalendarService>().GetCheckinCounter() + "/" + CALENDAR_ITEM_NUMBERS;
        }

        /// <summary>
        /// Undoes the input block set in Show and detaches itself from the card before opening the
        /// first reward popup.
        /// </summary>
        private void OnCheckedCardAnimFinish()
        {
            MainUiManager.Instance.ActiveEventSystem();
            m_animObj.CardCheckedAnimFinishCb = null;
            ShowRewardUI(Services.Get<CalendarService>().CalendarData, Services.Get<CalendarService>().GetCheckinCounter());
        }

        /// <summary>
        /// Opens the reward at index m_currentRewardDataCount in the list for the given counter's
        /// day. A missing key or an empty list logs an error and opens nothing.
        /// </summary>
        void ShowRewardUI(Dictionary<string, List<GetCalendarDataRequest.CalendarData>> calendarData, int checkinCounter)
        {
            if (!calendarData.ContainsKey(checkinCounter.ToString()))
            {
                RiDebug.LogErrorFormat("calendarData no this key = {0}", checkinCounter);
                return;
            }
            var dataList = calendarData[checkinCounter.ToString()];
            if (null == dataList || dataList.Count <= 0)
            {
                RiDebug.LogErrorFormat("calendar data is null or no data");
                return;
            }

            // Past the end of the day's list, the cursor goes back to 0 and nothing opens. With
            // two rewards, closes advance the cursor 0, 1, 2, and at 2 it resets.
            if (m_currentRewardDataCount >= dataList.Count)
            {
                m_currentRewardDataCount = 0;
                return;
            }
            
            m_currentRewardData = dataList[m_currentRewardDataCount];
            var itemData = Services.Get<CalendarService>().CreateInventoryData(m_currentRewardData);
            if (null != itemData)
            {
                // Non-skin rewards open a popup whose close callback advances the cursor and calls
                // this method again.
                if (itemData.InventoryType != GameInventoryServices.InventoryTypeEnum.SKIN)
                {
                    PopupManager.Instance.ShowRewardUIWithType(itemData, OnRewardUiClosed);
                }
                else
                {
                    // A skin with a matching car hides the calendar and asks the lobby to run the
                    // chest-opening task with that car selected. The listener is registered before
                    // those events are sent, so the debut-finished event can reach
                    // OnVehicleShowFinish.
                    var data = Services.Get<GarageService>().GetCarInfoBySku(itemData.Sku);
                    if (null != data)
                    {
                        MainUiManager.Instance.HideCalendarUI();
                        int carID = data.data.car_id;
                        m_gameEventListener.ListenForEvent(EGameEvents.VehiclePlatform_DebutFinish, OnVehicleShowFinish);

                        Services.Get<EventManager>().SendEvent(EGameEvents.LobbyStateTask, ELNONEX.StateManagement.LobbyState.ETask.CHEST_OPENING);
                        Services.Get<EventManager>().SendEvent(EGameEvents.OnSelectedKartChanged, new MainGameDataManager.SelectedCarData(carID));
                    }
                }               
            }
        }

        /// <summary>
        /// Unregistering first means later debuts do not reopen the calendar. The lobby then goes
        /// back to its UI task and the calendar is shown again.
        /// </summary>
        ELNONEX.Event.EventResult OnVehicleShowFinish(object eventData)
        {
            // Stops the debut listener registered above.
            m_gameEventListener.StopListeningForEvent(EGameEvents.VehiclePlatform_DebutFinish);
            Services.Get<EventManager>().SendEvent(EGameEvents.LobbyStateTask, ELNONEX.StateManagement.LobbyState.ETask.LobbyUI);
            MainUiManager.Instance.ShowCalendarUI();
            return null;
        }

        /// <summary>
        /// Clones the card template under parentObject and sets it up for one day's reward. It
        /// returns null when the template, the data or its inventory data is missing. num is the
        /// day label (0 for panel copies), showMask marks a day already checked in, and
        /// multiplerewards switches the icon to the chest.
        /// </summary>
        SkillCard AddCalendarItem(GetCalendarDataRequest.CalendarData data, GameObject parentObject,bool showMask = false,int num = 0,bool multiplerewards = false)
        {
            if (null == m_skillCardTemplate)
            {
                RiDebug.LogError("Unable to load skillCardTemplate");
                return null;
            }

            if (null == data)
            {
                RiDebug.LogError("Unable to get Calendar Data");
                return null;
            }

            GameObject calendarItem = GameObject.Instantiate(m_skillCardTemplate);
            SkillCard skillCard = calendarItem.GetComponent<SkillCard>();
            if (null != skillCard)
            {
                var itemStoreData = Services.Get<CalendarService>().CreateInventoryData(data);
                if(null == itemStoreData)
                {
                    RiDebug.LogError("Unable to get Inventory Data");
                    return null;
                }

                // SetParent keeps world values by default, so local scale, position and rotation
                // are reset to place the card in the parent's layout.
                skillCard.transform.SetParent(parentObject.transform);
                skillCard.transform.localScale = Vector3.one;
                skillCard.transform.localPosition = Vector3.zero;
                skillCard.transform.localRotation = Quaternion.identity;

                skillCard.CardPanelTransform.localScale = new Vector3(SCALE_VALUE, SCALE_VALUE);
                RectTransform rect = skillCard.GetComponent<RectTransform>();   
                Vector2 size = rect.sizeDelta;
                size.x = ITEM_SIZE_X;
                size.y = ITEM_SIZE_Y;
                rect.sizeDelta = size;

                skillCard.gameObject.SetActive(true);
                skillCard.Initial(itemStoreData, multiplerewards);

                // Any target other than the two currency kinds counts as a collectible. It gets
                // the vehicle text color, a gray icon once checked, and a slider when placed
                // outside the main grid.
                bool isSlider = data.target != "soft_currency" && data.target != "hard_currency" ;
                if (isSlider){
                    skillCard.SetCurrencyTextColor(ELNONEX.RB.Consts.TextColor.VEHICLE_COLOR);
                }else{
                    skillCard.SetCurrencyTextColor(ELNONEX.RB.Consts.TextColor.CURRENCY_COLOR);
                }

                // Grid cards never show the slider; only the upper-right and bottom panel copies
                // can.
                skillCard.SetSliderActive(isSlider && (m_calendarItemListGridObject != parentObject));
                int checkinCounter = Services.Get<CalendarService>().GetCheckinCounter();
                skillCard.SetMaxLevelProgreesActive(false);
                // The slider shows checkinCounter out of 28, e.g. 14 fills half of it, and the
                // full-progress marker appears from 28 on.
                skillCard.VisibleFullCollectProgress(checkinCounter >= CALENDAR_ITEM_NUMBERS);
                skillCard.VisibleFullIcon(false);
                skillCard.VisibleNormalLevelUpIcon(false);
                skillCard.VisibleCollectProgressText(false);

                //Set slider
                skillCard.SetCollectProgressSlider(checkinCounter,CALENDAR_ITEM_NUMBERS);
                skillCard.SetCalendarDayNumber(num);
                skillCard.SetCalendarDayNumberAlpha(showMask);
                skillCard.ShowItemImageMask(showMask);
                if(showMask && isSlider)
                {
                    skillCard.ChangeCardIconColor(Color.gray);
                    skillCard.EnableItemImageMaskColor(false);
                }

                skillCard.ShowCardHighLight(false);
                ApplyShader.ReassignShader(skillCard.gameObject);

                // A day with several rewards has its icon replaced by the chest sprite at 200 by
                // 150.
                if(multiplerewards)
                {
                    skillCard.SetCardIcon(CHEST_IMAGE, CHEST_ATLAS, CHEST_BUNDLE,CHEST_SIZE_X,CHEST_SIZE_Y);
                }
            }
            return skillCard;
        }

        public void OnConfirmButtonClick()
        {
            MainUiManager.Instance.HideCalendarUI();
            // Confirm both hides the calendar and raises the check-in event, the same event
            // OnDestroy raises.
            Services.Get<EventManager>().SendEvent(EGameEvents.OnCalendarCheckedIn, true);
        }

        /// <summary>
        /// Close callback of each non-skin popup. Advancing the cursor before calling ShowRewardUI
        /// again opens the next reward of the same day.
        /// </summary>
        private void OnRewardUiClosed()
        {
            ++m_currentRewardDataCount;
            ShowRewardUI(Services.Get<CalendarService>().CalendarData, Services.Get<CalendarService>().GetCheckinCounter());
        }
    }
}
