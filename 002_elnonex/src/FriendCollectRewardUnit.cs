/*
 * Shows one referred friend's row: profile image, name, level, a progress bar toward the next
 * referrer reward, the reward amount, a collect button and online or in-match marks. Initial fills
 * the row from a profile and from InviteRewardService, which supplies the pending reward id, the
 * progress level and the nearest reward thresholds. Game events keep it current: a claimed gift
 * with this row's reward id makes InviteRewardService reset its data, and a status change for this
 * user updates the marks.
 */
using UnityEngine;
using UnityEngine.UI;

using ELNONEX;
using ELNONEX.HTTPRequests;
using static ELNONEX.HTTPRequests.GetProfile;
using ELNONEX.Service;
using ELNONEX.Utils;

public class FriendCollectRewardUnit : MonoBehaviour {

    [SerializeField]
    private ProfileImageView m_profileImageView = null;

    // Image_BaseのImageコンポーネントにセットしてあるプロフィール画像

    [SerializeField]
    private Text m_textName = null;

    // プレイヤー名を表示するText

    [SerializeField]
    private Text m_textLevel = null;

    // レベルを表示するText

    [SerializeField]
    private RectTransform m_transBackground = null;

    // 背景のRectTransform

    [SerializeField]
    private RectTransform m_transProcess = null;

    // 進捗のサイズを変更して表示する為の背景のImageへのRectTransformのサイズ変更用の参照

    [SerializeField]
    private Text m_textReward = null;

    // 報酬で表示されるコインの数を表示するText

    [SerializeField]
    private GameObject m_goButtonCollect = null;

    // OnCollectClick()が登録されたボタン

    [SerializeField]
    private GameObject m_onlineCheck;

    [SerializeField]
    private GameObject m_inMatchCheck;


    /// <summary>
    /// Compared with the user id in status-change events, so only this friend's row reacts.
    /// </summary>
    private long m_userID = 0; // ユーザーID。

    public long UserID
    {
        get { return m_userID; }
    }

    /// <summary>
    /// A value of -1 means there is nothing to collect: Initial hides the button and OnCollectClick
    /// returns early.
    /// </summary>
    private int m_rewardID;


    private ELNONEX.Event.GameEventListener m_eventListener;

    private void Awake()
    {
        m_eventListener = new ELNONEX.Event.GameEventListener();

        m_eventListener.ListenForEvent(EGameEvents.Network_GotClaimGift, OnClaimedGift);
        m_eventListener.ListenForEvent(EGameEvents.Network_OnlineStatusChanged, OnUserStatusChanged);
    }

    // 破棄されたとき
    private void OnDestroy()
    {
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }
    }

    private ELNONEX.Event.EventResult OnClaimedGift(object evtResult)
    {
        // The payload must be a GiftData array. The service data is reset at most once per event,
        // on the first gift whose id matches this row's reward.
        ClaimGift.GiftData[] gifts = (ClaimGift.GiftData[])evtResult;

        for (int i = 0; i < gifts.Length; i++)
        {
            if (gifts[i].id == m_rewardID)
            {
                Services.Get<InviteRewardService>().ResetData();
                return null;
            }
        }
        return null;
    }

    private ELNONEX.Event.EventResult OnUserStatusChanged(object evtData)
    {
        var changedStatus = (GameEventTypes.UserStatusChanged)evtData;
        if (changedStatus.userId == m_userID)
        {
            SetOnlineCheckMark(changedStatus.status);
        }

        return null;
    }

    public void SetOnlineCheckMark(OnlineStatusChecker.UserStatus status)
    {
        if (m_onlineCheck != null)
        {
            // Any status other than Offline shows the online mark, and InMatch also shows the
            // in-match mark, so a friend in a match shows both.
            m_onlineCheck.SetActive(status != OnlineStatusChecker.UserStatus.Offline);
        }

        if (m_inMatchCheck != null)
        {
            m_inMatchCheck.SetActive(status == OnlineStatusChecker.UserStatus.InMatch);
        }
    }

    /// <summary>
    /// 必要な値を初期化する
    /// </summary>
    /// <param name="data"> プレイヤーのプロフィールデータ </param>
    public void Initial(ProfileDataRoot data, bool myUnit)
    {
        // Unity's Destroy takes effect at the end of the frame, so the rest of Initial still runs
        // on this row. The row for the player's own unit is kept even when every gift is claimed.
        if (Services.Get<InviteRewardService>().IsClaimAllGift(data.userId, data.data.level) && !myUnit)
        {
            GameObject.Destroy(this.gameObject);
        }

        m_userID = data.userId;
        m_rewardID = Services.Get<InviteRewardService>().GetNowProcessRewardID(data.userId);

        int nowFriendLevel = data.data.level; // フレンドの現在レベル
        int nowProcessLevel = Services.Get<InviteRewardService>().GetNowProcessLevel(data.userId);
        if (nowProcessLevel == -1)
        {
            // With no stored progress level, the friend's current level is used to look up the
            // nearby thresholds.
            nowProcessLevel = data.data.level;  // 進捗レベルが無ければ、プレイヤーのレベルを使う
        }
        XpLevelRewardData[] nearRewardLevel = Services.Get<InviteRewardService>().GetNearReferrerRewardLevel(nowProcessLevel);
        int beforeReferrerLevel = 0;
        int beforeReferrerReward = 0;
        // Initial reads index 0 as the reward threshold at or below the progress level and index 1
        // as the next one. When index 0 is null, the lower level and the reward both stay 0.
        if (nearRewardLevel[0] != null)
        {
            beforeReferrerLevel = nearRewardLevel[0].level;
            beforeReferrerReward = nearRewardLevel[0].referrer_bills;
        }

        // The bar is full and the button shown only when the friend has reached the lower
        // threshold and a reward id is pending.
        if (nowFriendLevel >= beforeReferrerLevel && m_rewardID != -1)
        {
            ShowButtonCollect(true);
            SetProcess(1.0f);
        }
        else
        {
            ShowButtonCollect(false);
            if (nearRewardLevel[1] != null)
            {
                // Fraction of the way from the lower to the next threshold; for example, with
                // thresholds 5 and 10 and a friend at level 7, this is 2 / 5 = 0.4.
                SetProcess((float)(nowFriendLevel - beforeReferrerLevel) / (float)((float)nearRewardLevel[1].level - (float)beforeReferrerLevel));
            }
            else
            {
                // ゲーム終了レベルの場合
                SetProcess(1.0f);
            }
        }
        LoadProfileImage(data.userId);
        SetTextName(data.appDisplayName);
        SetTextLevel(nowFriendLevel);
        // With nothing pending, the text shows the next threshold's reward; otherwise it shows the
        // lower threshold's reward, which is the one being collected.
        SetTextReward((m_rewardID == -1 && nearRewardLevel[1] != null) ? nearRewardLevel[1].referrer_bills : beforeReferrerReward);
        SetOnlineCheckMark(Services.Get<OnlineStatusChecker>().GetUserStatus(m_userID));
    }
    /// <summary>
    /// 報酬受け取りボタンが押されたときの処理
    /// </summary>
    public void OnCollectClick()
    {
        if (m_rewardID == -1)
        {
            return;
        }

        // Shows the loading bar before sending the claim. The row reacts to the result through the
        // Network_GotClaimGift handler.
        Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UI_ShowSlidebarLoading, true); //ローディング表示
        ClaimGift.Send(m_rewardID);
    }


    /// <summary>
    /// プロフィール画像を読み込む
    /// </summary>
    private void LoadProfileImage(long userId)
    {
        Services.Get<ProfileImageService>().UpdateProfileImage(m_profileImageView, userId);
    }

    private void SetTextName(string name)
    {
        m_textName.text = name;
    }

    private void SetTextLevel(int level)
    {
        m_textLevel.text = string.Format(LocalizationManager.Localize(709), level);
    }

    // レベルを表示しているTextにレベルをセットする

    private void SetProcess(float process)
    {
        // Progress is shown by scaling the bar's local x, clamped to 0–1, so values outside that
        // range fill the bar completely or empty it.
        m_transProcess.localScale = new Vector3(Mathf.Clamp(process, 0.0f, 1.0f), m_transProcess.localScale.y, m_transProcess.localScale.z);
    }

    // 現在の進捗をリュボンの四角い背景につける

    private void SetTextReward(int reward)
    {
        m_textReward.text = reward.ToString();
    }

    // 報酬の数をTextに表示する

    // 報酬受け取りボタンを表示したり、非表示にしたりする処理
    private void ShowButtonCollect(bool isShow)
    {
        m_goButtonCollect.SetActive(isShow);
    }
}
