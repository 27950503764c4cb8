/*
 * Drives one match card in the stadium list. Setup fills the fee, reward and time texts and loads
 * the stadium and tier sprites from a StadiumResData. It also greys the card out when the entry
 * fee is below the stadium's share of the player's coins, and colours the costs red when the
 * player cannot pay. A tap runs an optional button effect, then checks network, lock state and
 * currency in that order before entering the match. Entering configures NetworkDataManager,
 * MainGameDataManager and the stadium service, then raises Lobby_TournamentMenu_EnterMatch. One
 * lazily created GameEventListener handles both the coin-purchase and arena-unlock events and is
 * destroyed with the object.
 */
using ELNONEX;
using ELNONEX.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SingleMatchDetailsUi : MonoBehaviour
{
    [SerializeField]
    private int m_index;

    [Header("MatchInfo")]
    [SerializeField]
    private TextMeshProUGUI m_timeText;
    [SerializeField]
    private TextMeshProUGUI m_rewardText;
    [SerializeField]
    private TextMeshProUGUI m_entryCostText;
    [SerializeField]
    private GameObject m_entryCosts;
    [SerializeField]
    private TextMeshProUGUI m_entryFeeOnCoinInfoText;
    [SerializeField]
    private Image m_NotifyIconCoin;
    [SerializeField]
    private ScBtnEffect m_btnEffect;

    [Header("StadiumImg")]
    [SerializeField]
    private Image m_stadiumImg;
    [SerializeField]
    private Image m_lockIcon;
    [SerializeField]
    private Image m_BG;
    [SerializeField]
    private Image m_element;

    [SerializeField]
    private Material m_grayMat;

    private StadiumResData m_data;

    private int m_matchUIIndex;

    private ELNONEX.Event.GameEventListener m_eventListener;
    private GameObject m_loadingWindow;

    private NetworkReachability reachabilty;

    public void Setup(StadiumResData p_data, int matchUIIndex)
    {
        m_matchUIIndex = matchUIIndex;
        m_data = p_data;

        // Locked stadiums hide the entry cost block.
        if (m_data.IsLocked())
        {
            m_entryCosts.SetActive(false);
        }
        else
        {
            m_entryCosts.SetActive(true);
        }

        // Stays true when PlayerManager is missing or entry_percentage is 1 or more. For example,
        // a percentage of 0.1 with 5,000 coins gives a limit of 500, so a fee of 200 marks the
        // card out of range.
        bool isInEntryCoinRange = true;
        if (Services.Has<ELNONEX.PlayerManager>())
        {
            if (m_data.m_serverData.data.entry_percentage < 1.0f)
            {
                if (m_data.m_serverData.data.entry_fee < m_data.m_serverData.data.entry_percentage * Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().Coin)
                {
                    isInEntryCoinRange = false;
                }
            }
        }
        else
        {
            RiDebug.LogError("Unable to find PlayerManager!");
        }

        if (isInEntryCoinRange == false)
        {
            // Greying needs m_grayMat; without it only an error is logged and the button stays
            // interactable.
            if (null != m_grayMat)
            {
                m_stadiumImg.material = m_grayMat;
                Button btn = GetComponent<Button>();
                if (null != btn)
                {
                    btn.interactable = false;
                }
                m_lockIcon.gameObject.SetActive(true);
            }
            else
            {
                RiDebug.LogError("Unable to find GrayEffect shader");
            }
        }
        else
        {
            // In range: restores the default material and hides the lock icon.
            m_stadiumImg.material = null;
            m_lockIcon.gameObject.SetActive(false);
        }

        // "N0" adds group separators and drops decimals according to the current culture, so 12000
        // becomes "12,000" in English cultures.
        m_rewardText.text = m_data.GetReward().ToString("N0");

        // 150 seconds gives m = 2 and s = 30, shown as "2:30".
        int s = m_data.m_serverData.data.roundtimeinsecs % 60;
        int m = m_data.m_serverData.data.roundtimeinsecs / 60;
        m_timeText.text = string.Format("{0}:{1,00}", m, s);
        m_NotifyIconCoin.gameObject.SetActive(false);
        m_entryFeeOnCoinInfoText.text = m_data.m_serverData.data.entry_fee.ToString("N0");

        Services.Get<ResourceManager>().LoadSprite(m_data.stadiumImage, m_data.stadiumImageAtlas, m_stadiumImg, "atlas", false);

        // Created only once, so repeated Setup calls do not register the coin handler again.
        if (m_eventListener == null)
        {
            m_eventListener = new ELNONEX.Event.GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.MainGame_BuyCoinSuccess, HandleBuyCoinSuccess);
        }

        // Only Bronze, Silver and Gold have card art; any other tier keeps whatever BG and element
        // sprites are already set.
        if (m_data.m_serverData.data.tier == Client_BattleArenas.Tier.Bronze)
        {
            Services.Get<ResourceManager>().LoadSprite("Layer0_Bronze_Card_BG", m_data.stadiumImageAtlas, m_BG, "atlas", false);
            Services.Get<ResourceManager>().LoadSprite("Bronze_Element", m_data.stadiumImageAtlas, m_element, "atlas", false);
        }
        else if (m_data.m_serverData.data.tier == Client_BattleArenas.Tier.Silver)
        {
            Services.Get<ResourceManager>().LoadSprite("Layer0_Silver_Card_BG", m_data.stadiumImageAtlas, m_BG, "atlas", false);
            Services.Get<ResourceManager>().LoadSprite("Silver_Element", m_data.stadiumImageAtlas, m_element, "atlas", false);
        }
        else if (m_data.m_serverData.data.tier == Client_BattleArenas.Tier.Gold)
        {
            Services.Get<ResourceManager>().LoadSprite("Layer0_Gold_Card_BG", m_data.stadiumImageAtlas, m_BG, "atlas", false);
            Services.Get<ResourceManager>().LoadSprite("Gold_Element", m_data.stadiumImageAtlas, m_element, "atlas", false);
        }


        // Colours the cost texts from the current coin balance.
        ShowNotifyIcon();
    }

    static PopupManager.LoadPopupComplete<DialoguePopup> OnNetworkConnectionLost;

    private void OnDestroy()
    {
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
        }
    }

    public void OnEnterBtnClick()
    {
        // Cards with a zero or negative fee ignore taps.
        if (m_data.m_serverData.data.entry_fee <= 0)
        {
            return;
        }

        if (null == m_btnEffect)
        {
            ExecuteEnterBtnClick();
            return;
        }
        // Taps are dropped while the effect is playing, and the registered callback runs
        // ExecuteEnterBtnClick.
        if (!m_btnEffect.m_IsShowing)
        {
            m_btnEffect.RegisterCb(ExecuteEnterBtnClick);
            m_btnEffect.ShowEffect();
        }
    }

    private void ExecuteEnterBtnClick()
    {
        // The network check comes before the lock and currency checks, so an offline player sees
        // only the connection dialog.
        if (!CheckNetwork())
        {
            PopupManager.Instance.LoadDialoguePopup(
                (p_popup) =>
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize(11));
                    p_popup.SetBodyText(LocalizationManager.Localize(12));
                    p_popup.SetRightButtonText(LocalizationManager.Localize(13));
                });
            return;
        }

        if (m_data.IsLocked())
        {
            PopupManager.Instance.LoadDialoguePopup(
                (p_popup) =>
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize(37));
                    p_popup.SetBodyText(string.Format(LocalizationManager.Localize(38), m_data.m_serverData.data.unlock_cost));
                    p_popup.SetButtonCount(2);
                    // Only the right button continues into the unlock flow.
                    p_popup.SetRightButtonCallback(OnUnlockStadiumCb);
                }
                );
        }
        else if (!PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog(m_data.m_serverData.data.entry_fee, "soft_currency"))
        {
            // The match starts only when NeedToShowNotEnoughCurrencyDialog returns false for the
            // fee in soft currency.
            StartMatch();
        }
    }

    private void OnUnlockStadiumCb()
    {
        // The loading window arrives asynchronously; its reference is kept so OnUnlockedArena can
        // close it.
        PopupManager.Instance.LoadFromResThenShowWindowAsync<SimpleLoadingUI>("Assets/Bundles/UIPrefabs/SimpleLoadingUI.prefab", (p_popup) =>
        {
            m_loadingWindow = p_popup.gameObject;
        }, "ui_prefabs", true);
        if (m_eventListener == null)
        {
            m_eventListener = new ELNONEX.Event.GameEventListener();
        }
        // OnUnlockedArena unsubscribes on the first unlock event, so each subscription closes one
        // loading window.
        m_eventListener.ListenForEvent(EGameEvents.Lobby_TournamentMenu_UnlockedArena, OnUnlockedArena);
    }

    private ELNONEX.Event.EventResult OnUnlockedArena(object evtData)
    {
        m_eventListener.StopListeningForEvent(EGameEvents.Lobby_TournamentMenu_UnlockedArena);
        PopupManager.Instance.CloseWindow(m_loadingWindow);
        return null;
    }

    public void EnterMatchClickedImp()
    {
        // Needs a GameObject named CameraCanvas that has a Camera; Find returns null otherwise and
        // the next line throws. Depth-only clearing stops that camera from clearing colour.
        GameObject canvasCam = GameObject.Find("CameraCanvas");
        canvasCam.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
        NetworkDataManager netDM = Services.Get<NetworkDataManager>();
        MainGameDataManager mainGameMgr = Services.Get<MainGameDataManager>();

        mainGameMgr.m_RedTeamAiCarIds = null;
        mainGameMgr.m_BlueTeamAiCarIds = null;
        // Fresh arrays sized by the AI car counts; their entries stay zero here.
        mainGameMgr.m_RedTeamAiCarIds = new int[netDM.AI_RED_CAR_NUM];
        mainGameMgr.m_BlueTeamAiCarIds = new int[netDM.AI_BLUE_CAR_NUM];

        // Selects the stadium, then sets PLAYER_NUM from its player count and HUMANS_ONLY from its
        // data, before announcing the entry with m_data as the payload.
        Services.Get<ri.StadiumDataService>().SelectStadium(m_data.m_serverData.id, -1);
        NetworkDataManager netDm = Services.Get<NetworkDataManager>();
        netDm.PLAYER_NUM = Services.Get<ri.StadiumDataService>().GetPlayerCount(m_data.m_serverData.id);
        netDm.HUMANS_ONLY = m_data.m_serverData.data.humans_only;

        Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Lobby_TournamentMenu_EnterMatch, m_data);
    }

    private bool CheckNetwork()
    {
        bool result = false;
        // internetReachability only reports whether a network interface is available, not whether
        // a server can actually be reached.
        reachabilty = Application.internetReachability;
        if (reachabilty == NetworkReachability.NotReachable)
        {
            result = false;
        }
        else
        {
            result = true;
        }
        return result;
    }

    private bool CheckEnoughCoin()
    {
        if (Services.Has<ELNONEX.PlayerManager>())
        {
            LocalPlayerCtrl player = Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer();
            // Returns false when PlayerManager or the local player is missing, so the costs then
            // show in red.
            return player != null ? (player.Coin >= m_data.m_serverData.data.entry_fee) : false;
        }
        return false;
    }

    private bool CheckEnoughBill(int needBill)
    {
        LocalPlayerCtrl player = Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer();
        return player != null ? (player.Gold >= needBill) : false;
    }

    private void StartMatch()
    {
        ELNONEX.Challenge.ChallengeManager challengeManager = Services.Get<ELNONEX.Challenge.ChallengeManager>();
        ELNONEX.Challenge.Data currentChallenge = challengeManager.GetCurrentChallenge();

        // When a challenge is active, its id is sent with Lobby_SendWinToServer before the match
        // is entered.
        if (currentChallenge != null)
        {
            Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Lobby_SendWinToServer, currentChallenge.id);
        }

        EnterMatchClickedImp();
    }

    private void ShowNotifyIcon()
    {
        if (CheckEnoughCoin())
        {
            m_entryFeeOnCoinInfoText.color = Color.white;
            m_entryCostText.color = Color.white;
        }
        else
        {
            m_entryFeeOnCoinInfoText.color = Color.red;
            m_entryCostText.color = Color.red;
        }
    }

    /// <summary>
    /// A coin purchase only recolours the costs; the grey-out from Setup is not recomputed.
    /// </summary>
    public ELNONEX.Event.EventResult HandleBuyCoinSuccess(object eventData)
    {
        ShowNotifyIcon();
        return null;
    }
}
