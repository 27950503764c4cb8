/*
 * Popup that shows a player's end-of-event reward and claims it. Init stores the reward data,
 * recreates the event listener and fills the rank, the parts count and, if present, the first car
 * and first trail reward. Init must run before collect, because collect uses both the listener and
 * the gift id. Collect shows the reconnect box, waits for ClaimGift_Success and sends the claim.
 * On success the popup hides the box, clears TournamentService.PlayerEventFinishReward, disposes
 * the listener, destroys itself and asks for a gem count refresh.
 */
using ELNONEX.Event;
using ELNONEX.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    public class EventsFinishRewardPopup : MonoBehaviour
    {
        [SerializeField] 
        private Image m_rankImg;
        [SerializeField]
        private TextMeshProUGUI m_rankTxt;
        [SerializeField]
        private TextMeshProUGUI m_goldTxt;

        [SerializeField]
        private Image m_carImg;
        [SerializeField]
        private TextMeshProUGUI m_carSubName;
        [SerializeField]
        private TextMeshProUGUI m_carName;

        [SerializeField]
        private Image m_trialImg;
        [SerializeField] 
        private TextMeshProUGUI m_trialName;
        [SerializeField]
        private TextMeshProUGUI m_trialCount;

        [SerializeField]
        private GameObject m_carRoot;
        [SerializeField]
        private GameObject m_trailRoot;

        private TournamentService.EventFinishPlayerReward m_rewardData = null;
        /// <summary>
        /// Owned by this popup; recreated on each Init and disposed once the claim succeeds.
        /// </summary>
        private ELNONEX.Event.GameEventListener m_eventListner;

        public void Init(TournamentService.EventFinishPlayerReward playerRewardData)
        {
            m_rewardData = playerRewardData;

            // Disposes any listener from an earlier Init so old subscriptions do not linger.
            if (m_eventListner != null)
            {
                m_eventListner.Destroy();
                m_eventListner = null;
            }

            m_eventListner = new ELNONEX.Event.GameEventListener();
            var tService = Services.Get<TournamentService>();

            SetRankText(playerRewardData.PlayerRank);

            // The gold text shows the parts reward count.
            m_goldTxt.text = playerRewardData.rewardData.PartsRewardNum.ToString();
            SetRewardItemImag(playerRewardData.rewardData);
        }

        public void OnClickCollect()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0.0f, 0.5f, 1.0f);
            Services.Get<EventManager>().SendEvent(EGameEvents.Show_Reconnect_Message_Box, true);
            // Subscribes before sending the claim, so a success raised during the request is still
            // caught.
            m_eventListner.ListenForEvent(EGameEvents.ClaimGift_Success, OnClaimGift);
            ELNONEX.HTTPRequests.ClaimGift.Send(m_rewardData.giftId);
        }

        private ELNONEX.Event.EventResult OnClaimGift(object eventData)
        {
            // Unsubscribes and hides the reconnect box before tearing the popup down.
            m_eventListner.StopListeningForEvent(EGameEvents.ClaimGift_Success);
            Services.Get<EventManager>().SendEvent(EGameEvents.Show_Reconnect_Message_Box, false);
            Services.Get<TournamentService>().PlayerEventFinishReward = null;

            if (m_eventListner != null)
            {
                m_eventListner.Destroy();
                m_eventListner = null;
            }

            // Unity destroys the object after the current frame's update, so the refresh event
            // below still runs.
            Destroy(gameObject);

            Services.Get<EventManager>().SendEvent(EGameEvents.RefreshGarageGemCount, true);
            return null;
        }

        private void SetRankText(int rankNum)
        {
            // Ranks 1 to 3 get "1ST", "2ND" and "3RD"; any other value gets "TH" appended, for
            // example 4 gives "4TH".
            switch (rankNum)
            {
                case 1:
                    m_rankTxt.text = "1ST";
                    break;
                case 2:
                    m_rankTxt.text = "2ND";
                    break;
                case 3:
                    m_rankTxt.text = "3RD";
                    break;
                default:
                    m_rankTxt.text = string.Format("{0}TH", rankNum);
                    break;

            }
        }

        private void SetRewardItemImag(TournamentService.EventFinishRewardData rewardData)
        {
            var garageService = Services.Get<GarageService>();
            var carResData = Services.Get<ELNONEX.RB.Data.CarResSettings>();
            var boostTrailService = Services.Get<BoostTrailService>();
            var dataM = Services.Get<MainGameDataManager>();

            //get car
            if (0 != rewardData.CarRewards.Count)
            {
                // Only the first car reward is shown, looked up by its SKU and then by its car id
                // for the image.
                var singleCarDt = garageService.GetCarInfoBySku(rewardData.CarRewards[0].SkuName);
                var carRes = carResData.GetSetting(singleCarDt.data.car_id);

                Services.Get<ResourceManager>().LoadSprite(carRes.car2Dimage, carRes.car2DimagesAtlas, m_carImg, "atlas");
                m_carSubName.text = singleCarDt.translated.display_name;
                m_carName.text = singleCarDt.translated.sub_name;

                // Each reward section is shown only when its list is non-empty and is hidden
                // otherwise.
                m_carRoot.SetActive(true);
            }
            else
            {
                m_carRoot.SetActive(false);
            }

            if (0 != rewardData.TrailRewards.Count)
            {
                // Only the first trail reward is shown; its name comes from the garage service and
                // its icon from the boost trail service.
                var skuName = rewardData.TrailRewards[0].SkuName;
                var singleDt = garageService.GetTrailInfoBySku(skuName);
                var boostTrail = boostTrailService.GetBoostTrailBySku(skuName);
                // The trail icon always loads from the fixed trail icon atlas.
                Services.Get<ResourceManager>().LoadSprite(boostTrail.icon_key
                    , "GarageTrailIconAtlas", m_trialImg, "atlas_garage_trail_icon");
                m_trialName.text = singleDt.translated.display_name;
                // The count is shown as "X" plus the number, for example 3 gives "X3".
                m_trialCount.text = string.Format("X{0}", rewardData.TrailRewards[0].Count);

                m_trailRoot.SetActive(true);
            }
            else
            {
                m_trailRoot.SetActive(false);
            }
        }
    }
}
