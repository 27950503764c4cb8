/*
 * Runs the gacha slot popup, from the start press through the reward reveal and the server claim
 * to an optional paid or free spin again and the return to the garage. Initial, SetGarageUIRef and
 * SetGatchaData must run before a spin. StartSlot resets the counters and starts the slot
 * controller. The public OnSpinningStart and OnSpinningEnd callbacks act on their third call, and
 * the end callback branches on the kind of the gift's first change. The coin branch chains
 * ShowAddCoins, FadeOutCoinsBar and ShowButtons, while SendGacha and OnGotGatcha restart the slot
 * with a new result; m_gacha and one shared event listener carry state between these steps.
 */
#region

using System;
using System.Collections;
using System.Linq;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

#endregion

public class GachaSlotUI : MonoBehaviour
{
    /// <summary>
    /// Created lazily by ClaimGiftData or SendGacha and shared by the CLAIMED_GIFT and GOT_GATCHA
    /// handlers; each handler stops its own event when done.
    /// </summary>
    ELNONEX.Event.GameEventListener eventListener;
    Button m_startBtn;

    Button m_CollectBtn;
    Button m_SpinAgain;

    RectTransform m_startBtnRect;
    RectTransform m_CollectBtnRect;
    RectTransform m_SpinAgainRect;

    GarageUi m_garageUi;

    SingleCarDataRoot prizeData;

    /// <summary>
    /// Cached in Awake; used as the SendMessage target for iTween callbacks and as the popup closed
    /// by Back and BackWithNewCar.
    /// </summary>
    GameObject Root;

    [SerializeField] private Button m_freeCrateBtn;
    [SerializeField] private TextMeshProUGUI m_priceText;
    [SerializeField] private Image m_billIcon;
    [SerializeField] private Image m_coinIcon;
    [SerializeField] private Image m_priceFrame;

    [SerializeField] private Button m_skipBtn;

    [SerializeField] private TextMeshProUGUI m_textCoinsAmount;
    [SerializeField] private RectTransform m_imageCoins;

    /// <summary>
    /// Current spin result, set by SetGatchaData or OnGotGatcha and cleared to null after a claim
    /// or discard. OnSpinningEnd, ShowAddCoins, FadeOutCoinsBar and ClaimGiftData read
    /// gift.changes[0] without a null check, so it must be set while they run.
    /// </summary>
    Gacha.GachaData m_gacha;
    GachaInfoData m_gachaInfoData;
    /// <summary>
    /// Chooses which gacha_N_progress counter is read and updated, and is sent as a string to
    /// Gacha.Send; values other than 1 to 3 leave progress untouched.
    /// </summary>
    private int m_currentTier = 1;

    [SerializeField] private ScBtnEffect m_startBtnEffect;
    [SerializeField] private ScBtnEffect m_collectBtnEffect;
    [SerializeField] private ScBtnEffect m_spinAgainBtnEffect;
    [SerializeField] private ScBtnEffect m_freePurchaseBtnEffect;

    /// <summary>
    /// Root is cached here so that Initial, which looks up children under it by path, can run after
    /// Awake.
    /// </summary>
    void Awake()
    {
        Root = gameObject;
    }

    /// <summary>
    /// Finds the Start, Collect and SpinAgain children by path and hooks up all five buttons. Each
    /// call adds listeners again, so a second call makes every click run its handler twice.
    /// </summary>
    public void Initial()
    {
        m_startBtn = GameObjectUtils.FindChildByPath(Root, "Start").GetComponent<Button>();
        m_startBtn.onClick.AddListener(StartSlot);

        m_CollectBtn = GameObjectUtils.FindChildByPath(Root, "Collect").GetComponent<Button>();
        m_CollectBtn.onClick.AddListener(CollectEx);

        m_SpinAgain = GameObjectUtils.FindChildByPath(Root, "SpinAgain").GetComponent<Button>();
        m_SpinAgain.onClick.AddListener(SpinAgain);

        m_skipBtn.onClick.AddListener(SkipSpinning);

        m_freeCrateBtn.onClick.AddListener(FreeGacha);

        m_startBtnRect = m_startBtn.GetComponent<RectTransform>();
        m_CollectBtnRect = m_CollectBtn.GetComponent<RectTransform>();
        m_SpinAgainRect = m_SpinAgain.GetComponent<RectTransform>();

    }

    public void SetGarageUIRef(GarageUi ui)
    {
        m_garageUi = ui;
    }

    /// <summary>
    /// Releases the shared listener and nulls it, so the next ClaimGiftData or SendGacha creates a
    /// fresh one.
    /// </summary>
    void Destroy()
    {
        if (eventListener != null)
        {
            eventListener.Destroy();
            eventListener = null;
        }
    }

    public void ShowStartBtn(bool active)
    {
        m_startBtn.gameObject.SetActive(active);
    }

    /// <summary>
    /// Taps are ignored while the button effect is playing, and the real work runs only in the
    /// effect callback. Setting isEnd to false re-arms OnSpinningEnd, and setting spinEndOrder to 0
    /// makes the next skip stop the first reel again.
    /// </summary>
    void StartSlot()
    {
        if (m_startBtnEffect.m_IsShowing == false)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0.0f, 0.5f);
            m_startBtnEffect.RegisterCb(() =>
                {
                    isEnd = false;
                    spinningEndCount = 0;
                    spinningStartCount = 0;
                    spinEndOrder = 0;
                    m_startBtn.gameObject.SetActive(false);
                    m_garageUi.gachaSlotController.StartSpinning();
                    m_skipBtn.gameObject.SetActive(true);
                });
            m_startBtnEffect.ShowEffect();
        }
    }

    /// <summary>
    /// Builds an iTween ValueTo table that interpolates a Vector2 from one value to another over
    /// the given duration on the reel object. iTween sends the OnUpdate method name to Root every
    /// frame, so the named methods must stay public on this component and keep their names.
    /// OnComplete is only wired when it is given.
    /// </summary>
    void StartSlotAnimation(Vector2 from, Vector2 to, float duration, GameObject reel, string OnUpdate, string OnComplete = null, iTween.LoopType loop = iTween.LoopType.none)
    {
        Hashtable ht = new Hashtable();
        ht.Add("from", from);
        ht.Add("to", to);
        ht.Add("time", duration);
        ht.Add("looptype", loop);
        if (OnUpdate != null)
        {
            ht.Add("onupdatetarget", Root);
            ht.Add("onupdate", OnUpdate);
        }
        if (OnComplete != null)
        {
            ht.Add("oncompletetarget", Root);
            ht.Add("oncomplete", OnComplete);
        }
        iTween.ValueTo(reel, ht);
    }

    int spinningStartCount = 0;
    /// <summary>
    /// Acts only on the third call: it resets the count and shows the start button again, and calls
    /// one and two only count.
    /// </summary>
    public void OnSpinningStart()
    {
        spinningStartCount++;
        if (spinningStartCount == 3)
        {
            spinningStartCount = 0;
            ShowStartBtn(true);
        }
    }
    /// <summary>
    /// Latches after the end handling runs, so end calls past the third do nothing until StartSlot
    /// clears it.
    /// </summary>
    bool isEnd = false;
    int spinningEndCount = 0;
    /// <summary>
    /// Fires when the count reaches 3 with isEnd false, or at once when forceEnd is true, even if
    /// the spin already ended. For example, calls one and two only count, and the third stops the
    /// spinning sound and resets the count to 0.
    /// </summary>
    public void OnSpinningEnd(bool forceEnd = false)
    {
        spinningEndCount++;
        if ((spinningEndCount == 3 && !isEnd) || forceEnd)
        {
            ManagerComponent<SoundManager>.Instance.StopSfx(SoundManager.SFX_DEFINE.SFX_GACHA_SPINNING);
            isEnd = true;
            spinningEndCount = 0;
            // Only the first change is examined; the kind "inventory_own" selects the car branch,
            // and any other kind takes the coin branch.
            ClaimGift.GiftChangeData change = m_gacha.gift.changes[0];
            var isGetNewCar = change.kind == "inventory_own";
            if (isGetNewCar)
            {
                ManagerComponent<PopupManager>.Instance.ShowGachaEffect();
                // Both timers start from the same moment, so the other objects are hidden at 0.8 s
                // and BackWithNewCar runs at 3 s.
                Services.Get<TimerManager>().Schedule(
                    0.8f,
                    timer =>
                    {
                        m_garageUi.gachaSlotController.HideAllObjectExceptTarget();
                    });
                Services.Get<TimerManager>().Schedule(
                    3f,
                    timer =>
                    {
                        BackWithNewCar();
                    });
            }
            else
            {
                // The coin branch plays the flash, then after 1 s switches the bottom bar to show
                // coins and fades it in with ShowAddCoins as the completion callback.
                m_garageUi.gachaSlotController.PlayFlash();

                Services.Get<TimerManager>().Schedule(
                    1f,
                    timer =>
                    {
                        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowCoinBtn(true);
                        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBillBtn(false);
                        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.FadeInCurrecies(ShowAddCoins);
                    });
            }
        }

    }

    /// <summary>
    /// Shows the raw change.data string as the amount, resets the coin image to the anchor origin
    /// and moves it over 1 s to the bar's coin counter. iTween then calls FadeOutCoinsBar by name
    /// on this object.
    /// </summary>
    void ShowAddCoins()
    {
        m_imageCoins.gameObject.SetActive(true);
        ClaimGift.GiftChangeData change = m_gacha.gift.changes[0];
        m_textCoinsAmount.text = change.data;
        m_imageCoins.anchoredPosition = Vector2.zero;
        Hashtable ht = new Hashtable();
        ht.Add("position", ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.GetCoinsAmountPosition());
        ht.Add("time", 1.0f);
        ht.Add("oncomplete", "FadeOutCoinsBar");
        ht.Add("oncompletetarget", gameObject);
        iTween.MoveTo(m_imageCoins.gameObject, ht);

    }

    void FadeOutCoinsBar()
    {
        ClaimGift.GiftChangeData change = m_gacha.gift.changes[0];
        m_imageCoins.gameObject.SetActive(false);
        int coin = 0;
        // When parsing fails, coin is 0, so nothing is added but the counter animation still runs.
        int.TryParse(change.data, out coin);
        int coinBefore = Services.Get<PlayerManager>().GetLocalPlayer().Coin;
        Services.Get<PlayerManager>().GetLocalPlayer().AddCoin(coin);
        // Animates the counter from the old to the new total; with 500 coins and data "120", it
        // runs from 500 to 620.
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.UpperBar.IncreaseCoinsAnimation(coinBefore, coinBefore + coin);

        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.PlayCoinsFX();
        // After 1.2 s the bar FX close and the currencies fade out, then ShowButtons runs.
        Services.Get<TimerManager>().Schedule(1.2f, timer =>
        {
            ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.CloseFX();
            ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.FadeOutCurrecies(ShowButtons);
        });
    }

    /// <summary>
    /// Claims the gift without leaving, so OnClaimedGift handles the reply. It marks the quit
    /// state, so Escape goes Back, and relabels Collect.
    /// </summary>
    void ShowButtons()
    {
        ClaimGiftData(false);
        m_isQuitState = true;
        GameObjectUtils.FindChild(m_CollectBtn.gameObject, "Label").GetComponent<TextMeshProUGUI>().text =
            LocalizationManager.Localize(139);

        // The check compares Bill for every currency. With no info data or too few bills, Collect
        // is centred at x 0 and no spin-again button appears; otherwise Collect moves left to -350
        // and UpdateProgress places the second button.
        if (m_gachaInfoData == null || Services.Get<PlayerManager>().GetLocalPlayer().Bill < m_gachaInfoData.price)
        {
            FadeInCollectBtn(0f);
            return;
        }

        FadeInCollectBtn(- 350 );
        UpdatePrice();
        UpdateProgress();
    }

    /// <summary>
    /// Starts the button fully transparent, slides it from y -840 to -540 over 0.3 s, and fades
    /// Background and Label alpha from 0 to 1 over the same time.
    /// </summary>
    public void FadeInCollectBtn( float xPos )
    {
        m_CollectBtn.gameObject.SetActive( true );

        GameObjectUtils.FindChild( m_CollectBtn.gameObject , "Background" ).GetComponent<Image>().color = new Color( 1 , 1 , 1 , 0 );
        GameObjectUtils.FindChild( m_CollectBtn.gameObject , "Label" ).GetComponent<TextMeshProUGUI>().color = new Color( 1 , 1 , 1 , 0 );

        StartSlotAnimation( new Vector2( xPos , -840 ) , new Vector2( xPos - 0 , -540 ) , 0.3f , m_CollectBtn.gameObject , "CollectAnimationUpdate" );
        new ELNONEX.Utils.RiLinearTweener( 0.0f , 1.0f , 0.3f , 0.0f , delegate( float p_val )
            {
                GameObjectUtils.FindChild( m_CollectBtn.gameObject , "Background" ).GetComponent<Image>().color = new Color( 1 , 1 , 1 , p_val );
                GameObjectUtils.FindChild( m_CollectBtn.gameObject , "Label" ).GetComponent<TextMeshProUGUI>().color = new Color( 1 , 1 , 1 , p_val );
            } , 0.03f );
    }

    /// <summary>
    /// Hides the free button, so only one of the two shows, and fades the price text, both currency
    /// icons and the frame in step with the button.
    /// </summary>
    public void FadeInSpinAgainBtn( float xPos )
    {
        m_SpinAgain.gameObject.SetActive( true );
        m_freeCrateBtn.gameObject.SetActive( false );

        m_SpinAgain.GetComponent<Image>().color = new Color( 1 , 1 , 1 , 0 );
        GameObjectUtils.FindChild( m_SpinAgain.gameObject , "TextBuy" ).GetComponent<TextMeshProUGUI>().color = new Color( 1 , 1 , 1 , 0 );
        m_priceText.color = new Color( 1 , 1 , 1 , 0 );
        m_billIcon.color = new Color( 1 , 1 , 1 , 0 );
        m_coinIcon.color = new Color( 1 , 1 , 1 , 0 );
        m_priceFrame.color = new Color( 1 , 1 , 1 , 0 );

        StartSlotAnimation( new Vector2( xPos , -840 ) , new Vector2( xPos , -540 ) , 0.3f , m_SpinAgain.gameObject , "SpinAgainAnimationUpdate" );
        new ELNONEX.Utils.RiLinearTweener( 0.0f , 1.0f , 0.3f , 0.0f , delegate( float p_val )
            {
                m_SpinAgain.GetComponent<Image>().color = new Color( 1 , 1 , 1 , p_val );
                GameObjectUtils.FindChild( m_SpinAgain.gameObject , "TextBuy" ).GetComponent<TextMeshProUGUI>().color = new Color( 1 , 1 , 1 , p_val );
                m_priceText.color = new Color( 1 , 1 , 1 , p_val );
                m_billIcon.color = new Color( 1 , 1 , 1 , p_val );
                m_coinIcon.color = new Color( 1 , 1 , 1 , p_val );
                m_priceFrame.color = new Color( 1 , 1 , 1 , p_val );
            } , 0.03f );
    }

    /// <summary>
    /// Hides the spin-again button and fades in the free button's image and its TextBuy label.
    /// </summary>
    public void FadeInFreeBtn( float xPos )
    {
        m_freeCrateBtn.gameObject.SetActive( true );
        m_SpinAgain.gameObject.SetActive( false );

        m_freeCrateBtn.GetComponent<Image>().color = new Color( 1 , 1 , 1 , 0 );
        GameObjectUtils.FindChild( m_freeCrateBtn.gameObject , "TextBuy" ).GetComponent<TextMeshProUGUI>().color = new Color( 1 , 1 , 1 , 0 );

        StartSlotAnimation( new Vector2( xPos , -840 ) , new Vector2( xPos , -540 ) , 0.3f , m_SpinAgain.gameObject , "SpinAgainAnimationUpdate" );
        new ELNONEX.Utils.RiLinearTweener( 0.0f , 1.0f , 0.3f , 0.0f , delegate( float p_val )
            {
                m_freeCrateBtn.GetComponent<Image>().color = new Color( 1 , 1 , 1 , p_val );
                GameObjectUtils.FindChild( m_freeCrateBtn.gameObject , "TextBuy" ).GetComponent<TextMeshProUGUI>().color = new Color( 1 , 1 , 1 , p_val );
            } , 0.03f );
    }

    /// <summary>
    /// Public because iTween invokes it by name each frame with the tweened position.
    /// </summary>
    public void CollectAnimationUpdate(Vector2 value)
    {
        m_CollectBtnRect.anchoredPosition = value;
    }

    /// <summary>
    /// Must run before a spin; the tier picks the progress counter, and the info data supplies
    /// price, currency and max_progress.
    /// </summary>
    public void SetGatchaData(Gacha.GachaData gacha, int tier, GachaInfoData gachaInfoData)
    {
        m_gacha = gacha;
        m_currentTier = tier;
        m_gachaInfoData = gachaInfoData;
    }

    /// <summary>
    /// Hides Collect once the effect finishes. The car branch plays its sound and goes to
    /// BackWithNewCar, while a coin result, or an m_gacha already cleared by a claim, goes Back.
    /// </summary>
    void CollectEx()
    {
        if (m_collectBtnEffect.m_IsShowing == false)
        {
            m_collectBtnEffect.RegisterCb(() =>
                {
                    m_CollectBtn.gameObject.SetActive(false);
                    if (m_gacha != null)
                    {
                        var change = m_gacha.gift.changes[0];
                        var isGetNewCar = change.kind == "inventory_own";
                        if (isGetNewCar)
                        {
                            ManagerComponent<SoundManager>.Instance.PlaySfx(70, false,
                                false, 0.0f, 0.5f);
                            BackWithNewCar();
                        }
                        else
                        {
                            Back();
                        }
                    }
                    else
                    {
                        Back();
                    }
                });
            m_collectBtnEffect.ShowEffect();
        }
    }

    /// <summary>
    /// Shows the loading sandglass, registers the CLAIMED_GIFT handler chosen by leave, and only
    /// then sends the claim, so the handler is in place when the reply event arrives.
    /// </summary>
    void ClaimGiftData(bool leave)
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx(69, false, false, 0.0f, 0.5f);
        Services.Get<EventManager>().SendEvent( (int) EGameEvents.LOADING_SANDGLASS, true);

        if (eventListener == null)
        {
            eventListener = new GameEventListener();
        }
        if (leave)
        {
            eventListener.ListenForEvent((int) EGameEvents.CLAIMED_GIFT, OnClaimedGiftAndLeave);
        }
        else
        {
            eventListener.ListenForEvent((int)EGameEvents.CLAIMED_GIFT, OnClaimedGift);

        }
        ClaimGift.Send(m_gacha.gift.id);
    }

    /// <summary>
    /// For a car gift, hands the target to the garage. It then hides the sandglass, stops listening
    /// so a later claim can register again, and clears m_gacha, which makes a later Collect go to
    /// Back.
    /// </summary>
    EventResult OnClaimedGift(object evtResult)
    {
        if (m_gacha != null && m_gacha.gift != null && m_gacha.gift.changes != null && m_gacha.gift.changes.Length > 0)
        {
            var change = m_gacha.gift.changes[0];
            var isGetNewCar = change.kind == "inventory_own";
            if (isGetNewCar)
            {
                m_garageUi.GetNewCarFromGacha(m_gacha.gift.changes[0].target);
            }
        }

        Services.Get<EventManager>().SendEvent( (int) EGameEvents.LOADING_SANDGLASS, false);
        eventListener.StopListeningForEvent((int)EGameEvents.CLAIMED_GIFT);
        m_gacha = null;

        return null;
    }

    /// <summary>
    /// Same as OnClaimedGift, but also leaves the popup through Back after clearing m_gacha.
    /// </summary>
    EventResult OnClaimedGiftAndLeave(object evtResult)
    {
        if (m_gacha != null && m_gacha.gift != null && m_gacha.gift.changes != null && m_gacha.gift.changes.Length > 0)
        {
            var change = m_gacha.gift.changes[0];
            var isGetNewCar = change.kind == "inventory_own";
            if (isGetNewCar)
            {
                m_garageUi.GetNewCarFromGacha(m_gacha.gift.changes[0].target);
            }
        }

        Services.Get<EventManager>().SendEvent( (int) EGameEvents.LOADING_SANDGLASS, false);
        eventListener.StopListeningForEvent((int)EGameEvents.CLAIMED_GIFT);
        m_gacha = null;

        Back();
        return null;
    }

    /// <summary>
    /// Reads the gift id for the discard before m_gacha is cleared, then returns to the garage.
    /// </summary>
    void OnFailedToGetSlot()
    {
        Services.Get<EventManager>().SendEvent( (int) EGameEvents.LOADING_SANDGLASS, false);
        DiscardGift.Send(m_gacha.gift.id);
        m_gacha = null;
        Back();
    }

    /// <summary>
    /// Back runs while m_gacha is still set; it is cleared afterwards.
    /// </summary>
    void Discard()
    {
        DiscardGift.Send(m_gacha.gift.id);
        Back();
        m_gacha = null;
    }

    public void SpinAgainAnimationUpdate(Vector2 value)
    {
        m_SpinAgainRect.anchoredPosition = value;
    }

    /// <summary>
    /// SendGacha runs first to charge and request. The three result buttons are hidden, and the
    /// quit state is cleared, so Escape skips reels instead of leaving.
    /// </summary>
    void ExecuteSpinAgain()
    {
        SendGacha();
        m_CollectBtnRect.gameObject.SetActive(false);
        m_SpinAgainRect.gameObject.SetActive(false);
        m_freeCrateBtn.gameObject.SetActive(false);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowCoinBtn(false);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBillBtn(false);
        m_isQuitState = false;
    }

    /// <summary>
    /// Guarded by the button effect; the spin starts only from the effect callback.
    /// </summary>
    void SpinAgain()
    {
        if (m_spinAgainBtnEffect.m_IsShowing == false)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0.0f, 0.5f);
            m_spinAgainBtnEffect.RegisterCb(() =>
                {
                    ExecuteSpinAgain();
                });
            m_spinAgainBtnEffect.ShowEffect();
        }
    }

    /// <summary>
    /// Goes through the same ExecuteSpinAgain and SendGacha path as a paid spin, including its
    /// price deduction.
    /// </summary>
    private void FreeGacha()
    {
        if (m_freePurchaseBtnEffect.m_IsShowing == false)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0.0f, 0.5f);
            m_freePurchaseBtnEffect.RegisterCb(() =>
                {
                    ExecuteSpinAgain();
                });
            m_freePurchaseBtnEffect.ShowEffect();
        }
    }

    /// <summary>
    /// Deducts the price locally before the request: bills for "hard_currency", coins for
    /// "soft_currency", and nothing for any other string. It then listens for GOT_GATCHA and sends
    /// the tier as a string.
    /// </summary>
    void SendGacha()
    {
        ManagerComponent<MainUiManager>.Instance.ShowLoadingWindow(true);
        if (m_gachaInfoData.currency == "hard_currency")
        {
            Services.Get<PlayerManager>().GetLocalPlayer().AddBill(-m_gachaInfoData.price, "gacha", "0");
        }
        else if (m_gachaInfoData.currency == "soft_currency")
        {
            Services.Get<PlayerManager>().GetLocalPlayer().AddCoin(-m_gachaInfoData.price, "gacha", "0", true);
        }

        if (eventListener == null)
        {
            eventListener = new GameEventListener();
        }
        eventListener.ListenForEvent((int) EGameEvents.GOT_GATCHA, OnGotGatcha);
        Gacha.Send(m_currentTier.ToString());
    }

    /// <summary>
    /// Stores the result and hides the loading window. A null result returns at that point, before
    /// the restart and before the listener is stopped.
    /// </summary>
    EventResult OnGotGatcha(object evtData)
    {
        Gacha.GachaData gacha = (Gacha.GachaData) evtData;
        m_gacha = gacha;

        ManagerComponent<MainUiManager>.Instance.ShowLoadingWindow(false);
        if (gacha == null)
        {
            return null;
        }
        GetProfile.ProfileDataRoot playerProfile = Services.Get<PlayerManager>().GetLocalPlayer().GetProfile();

        int currentProgress = 0;

        // A counter below max_progress goes up by one, and one at or above it resets to 0. With
        // max_progress 5, a counter of 4 becomes 5 and a counter of 5 becomes 0.
        switch (m_currentTier)
        {
            case 1:
                  currentProgress = playerProfile.data.gacha_1_progress ;
                    if (playerProfile.data.gacha_1_progress < m_gachaInfoData.max_progress)
                    {
                        playerProfile.data.gacha_1_progress++;
                    }
                    else
                    {
                        playerProfile.data.gacha_1_progress = 0;
                    }
                    break;
                case 2:
                      currentProgress = playerProfile.data.gacha_2_progress ;
                    if (playerProfile.data.gacha_2_progress < m_gachaInfoData.max_progress)
                    {
                        playerProfile.data.gacha_2_progress++;
                    }
                    else
                    {
                        playerProfile.data.gacha_2_progress = 0;
                    }
                      break;
                case 3:
                      currentProgress = playerProfile.data.gacha_3_progress ;
                    if (playerProfile.data.gacha_3_progress < m_gachaInfoData.max_progress)
                    {
                        playerProfile.data.gacha_3_progress++;
                    }
                    else
                    {
                        playerProfile.data.gacha_3_progress = 0;
                    }
                    break;
            default:
				break;
        }

        SpinAgainSlot();

        eventListener.StopListeningForEvent((int) EGameEvents.GOT_GATCHA);
        return null;
    }

    /// <summary>
    /// Stamps the current tier onto the new result, reinitialises the slot controller with it and
    /// starts through the same effect-guarded StartSlot.
    /// </summary>
    void SpinAgainSlot()
    {
        m_gacha.tier = m_currentTier;

        m_garageUi.gachaSlotController.Initial(m_gacha, true);
        StartSlot();
    }

    /// <summary>
    /// Does nothing if the info data or either icon is missing. A currency other than the two known
    /// strings updates the text but leaves the icons as they were.
    /// </summary>
    void UpdatePrice()
    {
        if (m_gachaInfoData != null && m_billIcon != null && m_coinIcon != null)
        {
            m_priceText.text = m_gachaInfoData.price.ToString();

            if ("hard_currency" == m_gachaInfoData.currency)
            {
                m_billIcon.gameObject.SetActive(true);
                m_coinIcon.gameObject.SetActive(false);
            }
            else if ("soft_currency" == m_gachaInfoData.currency)
            {
                m_billIcon.gameObject.SetActive(false);
                m_coinIcon.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Wraps a counter that exceeds max_progress with a modulo: with max 5 and a stored 7, it
    /// stores 2, but currentProgress keeps 7, so the free button still shows this time. A
    /// max_progress of 0 with a positive counter divides by zero.
    /// </summary>
    void UpdateProgress()
    {
        if (m_SpinAgain == null || m_freeCrateBtn == null)
        {
            return;
        }

        GetProfile.ProfileDataRoot playerProfile = Services.Get<PlayerManager>().GetLocalPlayer().GetProfile();

        int currentProgress = 0;

        switch (m_currentTier)
        {
            case 1:
                  currentProgress = playerProfile.data.gacha_1_progress ;
                if (currentProgress > m_gachaInfoData.max_progress)
                {
                    playerProfile.data.gacha_1_progress = playerProfile.data.gacha_1_progress % m_gachaInfoData.max_progress;
                }
                break;
            case 2:
                  currentProgress = playerProfile.data.gacha_2_progress ;
                if (currentProgress > m_gachaInfoData.max_progress)
                {
                    playerProfile.data.gacha_2_progress = playerProfile.data.gacha_2_progress % m_gachaInfoData.max_progress;
                }
                break;
            case 3:
                  currentProgress = playerProfile.data.gacha_3_progress ;
                if (currentProgress > m_gachaInfoData.max_progress)
                {
                    playerProfile.data.gacha_3_progress = playerProfile.data.gacha_3_progress % m_gachaInfoData.max_progress;
                }
                break;
			default:
				break;
        }

        // At or above the max, the free button appears at x 350. Otherwise spin-again appears at x
        // 250 and the bottom bar switches to the bill display and fades in.
        if ( currentProgress >= m_gachaInfoData.max_progress)
        {
            currentProgress = m_gachaInfoData.max_progress;
            FadeInFreeBtn(350);            
        }
        else
        {
            FadeInSpinAgainBtn( 250 );
            ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowCoinBtn(false);
            ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBillBtn(true);
            ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.FadeInCurrecies(null);
        }
    }

    /// <summary>
    /// Restores the garage side bars, the news centre and the bottom bar items, closes the popup
    /// and fades the gacha sound. It then runs the garage's return transition and shows any queued
    /// gacha prizes.
    /// </summary>
    public void Back()
    {
        m_garageUi.LeftSideBar.gameObject.SetActive(true);
        m_garageUi.RightSideBar.gameObject.SetActive(true);
        ManagerComponent<MainUiManager>.Instance.ShowNewsCenterUI();
        ManagerComponent<MainUiManager>.Instance.ShowBottomBarItems(true);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(true);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowLogoImage(true);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowGarageButton(false);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowTrainingButton(false);
        m_garageUi.SetCurrentCarActive(true);
        ManagerComponent<PopupManager>.Instance.ClosePopup(Root);
        ManagerComponent<SoundManager>.Instance.PlaySfxVolumeFade(true, SoundManager.SFX_DEFINE.SFX_GACHA_INTO, 0.0f, 0.5f, true, 5.0f);
        m_garageUi.ReSetupSubNameWidth();
        m_garageUi.StartBackToGarageTransition();
        m_garageUi.ShowQueuedGachaPrizes();
    }

    /// <summary>
    /// For a car gift, adds the car to the garage and passes the spin data to the new-car view,
    /// logging an error when that view or the gift kind is wrong. It then closes the popup and
    /// moves to the podium show, without the bar restoration that Back does.
    /// </summary>
    public void BackWithNewCar()
    {
        var emptySlot = Services.Get<MainGameDataManager>().m_GarageData.FreeSlotCount() > 0 ? true:false;

        if (m_gacha != null && m_gacha.gift != null && m_gacha.gift.changes != null && m_gacha.gift.changes.Length > 0)
        {
            ClaimGift.GiftChangeData change = m_gacha.gift.changes[0];
            var isGetNewCar = change.kind == "inventory_own";
            if (isGetNewCar)
            {
                m_garageUi.GetNewCarFromGacha(m_gacha.gift.changes[0].target);
                if (m_garageUi.m_GarageGetNewCar != null)
                {
                    m_garageUi.m_GarageGetNewCar.SetGatchaData(m_gacha, m_currentTier, m_gachaInfoData);
                }
                else
                {
					RiDebug.LogError("m_garageUi.m_GarageGetNewCar null reference!!!");
                }
            }
            else
            {
				RiDebug.LogError( "Gacha Data Error!!!" );
            }
        }
        m_garageUi.SetCurrentCarActive(true);
        ManagerComponent<PopupManager>.Instance.ClosePopup(Root);
        ManagerComponent<SoundManager>.Instance.PlaySfxVolumeFade(true, SoundManager.SFX_DEFINE.SFX_GACHA_INTO, 0.0f, 0.5f, true, 5.0f);
        m_garageUi.BakcToPodiumShow();
    }

    /// <summary>
    /// Leaves only after the result buttons are showing and Collect is active; at any other time
    /// Escape acts as a skip.
    /// </summary>
    public void OnEscape()
    {
        if (m_isQuitState && m_CollectBtn.IsActive())
        {
            Back();
        }
        else
        {
            SkipSpinning();
        }
    }

    bool m_isQuitState;
    int spinEndOrder = 0;
    /// <summary>
    /// Each call stops the next reel in order 0, 1, 2, and the third call also hides the skip
    /// button. Further calls do nothing until StartSlot resets spinEndOrder.
    /// </summary>
    public void SkipSpinning()
    {
        if (spinEndOrder == 0)
        {
            m_garageUi.gachaSlotController.SkipSpinning(spinEndOrder);
            spinEndOrder += 1;
        }
        else if (spinEndOrder == 1)
        {
            m_garageUi.gachaSlotController.SkipSpinning(spinEndOrder);
            spinEndOrder += 1;
        }
        else if (spinEndOrder == 2)
        {
            m_garageUi.gachaSlotController.SkipSpinning(spinEndOrder);
            m_skipBtn.gameObject.SetActive(false);
            spinEndOrder += 1;
        }
        if (!m_skipBtn.gameObject.activeSelf)
        {
            return;
        }
    }

    /// <summary>
    /// Runs whenever this object is disabled and needs m_garageUi set by SetGarageUIRef.
    /// </summary>
    void OnDisable()
    {
        m_garageUi.gachaSlotController.Close2DFX();
    }
}
