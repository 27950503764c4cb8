/*
 * Plays the chest-opening sequence. When item data arrives, it is queued and the opening animation
 * is requested. Show(true) loads the animation prefab and wraps it in an OpenChestAnimationTask.
 * Each open-finish event or card-close callback advances through PlayNextCard: skins go to the
 * garage upgrade flow and other items to a card popup. When the queue is empty, a result screen
 * lists every item with staggered card animations. Show(false) tears the animation down and drops
 * the queue.
 */
using System;
using System.Collections.Generic;
using ELNONEX;
using ELNONEX.Card;
using ELNONEX.Chest;
using ELNONEX.Utils;
using ELNONEX.Res;
using UnityEngine;
using ELNONEX.Event;
using ChestGiftItemData = ELNONEX.Chest.ClaimChestGift.ChestGiftItemData;

public class ChestAnimationTask : ELNONEX.StateManagement.Task {

    #region Fields (7) 

    const string OPEN_CHEST_ANIMATION_PATH = "Assets/Bundles/UIPrefabs/Popup/OpenChestAnimation.prefab";
    const string OPEN_CHEST_ANIMATION_BUNDLE = "ui_chestanimation";

    /// <summary>
    /// Keeps the full item list for the result screen. m_itemQueue is consumed card by card.
    /// </summary>
    List<ChestGiftItemData> m_itemList;
    Queue<ChestGiftItemData> m_itemQueue;
    GameObject m_openChestAnimation;
    GameEventListener m_eventListener;
    CardAnimationTask m_currentCardAnimationTask;
    GameObject m_chestResultView;
    OpenChestAnimationTask m_openChestAnimationTask;
    /// <summary>
    /// Lets the first card skip the second-open animation. Nothing in this class sets it back to
    /// true.
    /// </summary>
    bool m_firstOpen = true;

    #endregion Fields 

    #region Constructors (1) 

    public ChestAnimationTask () {
        ListenForEvent(EGameEvents.ChestAnimation_DataReady, OnChestAnimationDataReady, true, 0);
        ListenForEvent(EGameEvents.ChestAnimation_ChestOpenFinish, OnChestOpenFinish, false, 0);
        ListenForEvent(EGameEvents.VehiclePlatform_DebutFinish, OnShowResultScreen, false, 0);
    }

    #endregion Constructors 

    #region Methods (13) 

    // Public Methods (6) 

    public override void Destroy () {
        // The open-chest animation task is destroyed before the base teardown and released so it
        // cannot be destroyed twice.
        if (m_openChestAnimationTask != null) {
            m_openChestAnimationTask.Destroy();
            m_openChestAnimationTask = null;
        }
        base.Destroy ();
    }

    public override void Pause () {
        Show (false);
    }

    public override void Resume () {
        Show (true);
    }

    public override void Show (bool show) {
        if ( show) {
            // The animation prefab loads only when item data has been queued by
            // OnChestAnimationDataReady.
            if ( m_itemQueue != null ) {
                Services.Get<ResourceManager> ().LoadBundleAssetAsync (OPEN_CHEST_ANIMATION_PATH, OPEN_CHEST_ANIMATION_BUNDLE, delegate (AssetbundleAssets res, string assetName, System.Object userData) {
                    Services.Get<EventManager>().SendEvent((int)EGameEvents.AnimationEvents_ChestAnimationStart, null, false);
                    m_openChestAnimation = GameObject.Instantiate (res.asset) as GameObject;
                    ApplyShader.ReassignShader(m_openChestAnimation);
                    m_openChestAnimation.transform.localPosition = Vector3.zero;
                    // The animation is placed at the origin at unit scale, turned 120 degrees
                    // about Y.
                    m_openChestAnimation.transform.localEulerAngles = new Vector3 (0, 120, 0);
                    m_openChestAnimation.transform.localScale = Vector3.one;
                    m_openChestAnimationTask = new OpenChestAnimationTask(m_openChestAnimation.GetComponent<OpenChestAnimationView> ());
                });
            }
        } else {
            if ( m_openChestAnimation != null) {
                GameObject.Destroy (m_openChestAnimation);
            }
            // Instantiated Unity objects get "(Clone)" appended to the prefab name, so only these
            // two popups are closed.
            if ( PopupManager.Instance != null && PopupManager.Instance.m_currentWindow != null) {
                if ( PopupManager.Instance.m_currentWindow.name == "ChestResultUI(Clone)" || PopupManager.Instance.m_currentWindow.name == "OpenChestAnimation(Clone)") {// not sure why it needs to use clone
                    PopupManager.Instance.CloseCurrentPopup ();
                }
            }
            // Clearing the queue means a later Show(true) does nothing until new item data
            // arrives.
            m_itemQueue = null;
        }
    }

    public override void Update (float deltaTime) {
    }

    // Private Methods (7) 

    void PlayNextCard () {
        if (m_currentCardAnimationTask != null) {
            m_currentCardAnimationTask.Destroy ();
            m_currentCardAnimationTask = null;
        }
        if ( m_itemQueue == null || m_itemQueue.Count == 0 ) {
            OnShowResultScreen (null);
            return;
        }
        if (m_firstOpen)
        {
            m_firstOpen = false;
        }
        else
        {
            m_openChestAnimation.GetComponent<OpenChestAnimationView>().PlaySecondOpenAnimation();
        }
        ChestGiftItemData gift = m_itemQueue.Dequeue ();
        // Skins leave the card popup flow. Their VehiclePlatform_DebutFinish event later opens the
        // result screen directly.
        if ( CardUtility.GetCardContentType(gift.target) == CardContentType.Skin) {
            PlaySkinAnimation (gift);
        } else {
            PlayCardAnimation (gift);
        }



    }

    void PlaySkinAnimation(ChestGiftItemData data) {

        m_openChestAnimation.GetComponent<OpenChestAnimationView>().SetCameraActive(false);
        // Looks up the skin's car by its SKU and asks the garage to show that car's skin upgrade.
        int carId = Services.Get<GarageService>().GetCarInfoBySku(data.target).data.car_id;
        Services.Get<EventManager>().SendEvent((int)EGameEvents.GarageEvents_RequestToUpgradeSkin, new MainGameDataManager.SelectedCarData(carId, 0), false);
    }


    void PlayCardAnimation (ChestGiftItemData contentData) {
        PopupManager.Instance.LoadFromResThenShowWindowAsync<CardAnimationView> ("Assets/Bundles/UIPrefabs/converted/CardAnimationUI.prefab", delegate (CardAnimationView popup) {
            // Closing the card popup advances to the next item, which chains the cards one after
            // another.
            popup.SetCloseButtonCallback (PlayNextCard);
            // Passes the number of items still queued, counted after this item was dequeued.
            m_currentCardAnimationTask = new CardAnimationTask (popup, contentData, m_itemQueue.Count);
        }, "ui_prefabs", true, true, false, false);
    }

    void OnChestOpenResultFinish () {
        if (null != m_chestResultView) {
            GameObject.Destroy(m_chestResultView);
            m_chestResultView = null;
        }
        Services.Get<EventManager>().SendEvent((int)EGameEvents.AnimationEvents_ChestOpenResultFinish, null, false);
    }
    
    /// <summary>
    /// Copies the received list into a fresh queue. A null, empty or differently typed payload is
    /// ignored.
    /// </summary>
    EventResult OnChestAnimationDataReady (object eventData) {
        m_itemList = eventData as List<ChestGiftItemData>;

        if (m_itemList == null || m_itemList.Count == 0) {
            return null;
        }

        m_itemQueue = new Queue<ChestGiftItemData> ();
        for ( int i = 0, iMax = m_itemList.Count ; i < iMax; i ++ ) {
            m_itemQueue.Enqueue(m_itemList[i]);
        }
        Services.Get<EventManager> ().SendEvent ((int)EGameEvents.AnimationEvents_ShowOpenChestAnimation, null, false);
       
        return null;
    }

    EventResult OnChestOpenFinish (object eventData) {
        PlayNextCard ();
        return null;
    }

    EventResult OnShowResultScreen (object eventData) {
        PopupManager.Instance.ShowChestOpenResultUI (delegate (ChestResultView p_popup) {
            m_chestResultView= p_popup.gameObject;
            // m_openChestAnimation must exist here, because the result screen reuses its camera
            // and result animation.
            m_openChestAnimation.GetComponent<OpenChestAnimationView> ().SetCameraActive (true);
            m_openChestAnimation.GetComponent<OpenChestAnimationView> ().PlayResultAnimation ();
            p_popup.SetConfirmButtonCallback (OnChestOpenResultFinish);
            p_popup.PlayBackgroundImageAnimation ();
            ChestGiftItemData gift = null;

            ICard card = null;
            ResultCardView resultCard = null;
            BaseCardTask baseCardTask = null;
            for (int i = 0, iMax = m_itemList.Count; i < iMax; i++) {
                gift = m_itemList[i];

                card = CardFactory.CreateCard(gift.target);
                resultCard = p_popup.CreateNewCard();
                baseCardTask = new BaseCardTask(resultCard.GetBaseCardView(), gift.target);
                resultCard.SetAwardAmountTextColor(card.GetTypeColor());
                resultCard.SetAwardAmountText(string.Format("+{0}", gift.data));
                // Currency and skill cards show a "+amount" label and raise the image by 25. Other
                // cards get a centred image and no amount label.
                if ( CardUtility.GetCardContentType(gift.target) == CardContentType.HardCurrency || CardUtility.GetCardContentType(gift.target) == CardContentType.SoftCurrency
                    || CardUtility.GetCardContentType(gift.target) == CardContentType.PartCurrency || CardUtility.GetCardContentType(gift.target) == CardContentType.Skill) {
                    resultCard.GetBaseCardView().SetCardImagePosition(Vector3.up * 25);
                } else {
                    resultCard.GetBaseCardView().SetCardImagePosition(Vector3.zero);
                    resultCard.SetAwardAmountText(string.Empty);
                }
                // Each card's Animator is enabled after a delay of 0.15 times its index. For
                // example, the fourth card starts at 0.45.
                Services.Get<TimerManager>().Schedule(0.15f * i, delegate (Timer timer) {
                    GameObject card1 = (GameObject)timer.Data;
                    card1.GetComponent<Animator> ().enabled = true;
                }, resultCard.gameObject);
            }

            // Clearing the list after building the cards stops a later result screen from showing
            // the same items again.
            m_itemList.Clear();
        });
        return null;
    }

    #endregion Methods 
}
