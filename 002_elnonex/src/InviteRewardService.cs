/*
 * Tracks the invite and referral reward settings and the local player's referral gift lists, and
 * turns network and share events into popups, analytics records and gold grants. The constructor
 * subscribes to five game events. ResetData clears both load flags and re-enables the invite
 * reward button. It then requests both referral lists, and CheckLoaded raises the screen-init
 * event once both replies have arrived. Reward amounts come from data roots handed in through
 * SetInviteRewardData and SetReferralRewardData, and their getters return -1 until those are set.
 * Level lookups match gift entries against the local player's XP level reward table by user id
 * string and by referrer bill amount.
 */
using System;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using static ELNONEX.HTTPRequests.ClaimGift;
using static ELNONEX.HTTPRequests.GetProfile;
using static ELNONEX.HTTPRequests.SendInviteCode;
using static ELNONEX.HTTPRequests.SharedFriendCodeReward;
using ELNONEX.RB.Data;
using ELNONEX.Service;
using ELNONEX.Utils;
using UnityEngine;

/// <summary>
/// Plain class with no base type; its event subscriptions live in the listener created by the
/// constructor.
/// </summary>
public class InviteRewardService
{
    /// <summary>
    /// Set from outside through SetInviteRewardData; null until then, which makes the invite
    /// getters return -1.
    /// </summary>
    private InviteRewardDataRoot m_inviteRewardDataRoot;
    /// <summary>
    /// Set through SetReferralRewardData; null until then, which makes GetReferralReward return -1.
    /// </summary>
    private ReferralRewardDataRoot m_referralRewardDataRoot;
    /// <summary>
    /// Filled by the Network_GotReferralList event payload; null before the first reply.
    /// </summary>
    private GiftReferralData[] m_referralData;
    /// <summary>
    /// Filled by the Network_GotReferralLevelUpList event payload; searched by the per-user lookups
    /// below.
    /// </summary>
    private GiftReferralData[] m_referralLevelUpData;
    private GameEventListener m_eventListener;
    /// <summary>
    /// Set by OnGotReferralList and cleared by ResetData; together with the next flag it gates
    /// CheckLoaded.
    /// </summary>
    private bool m_isLoadedReferralList;
    private bool m_isLoadedReferralLevelUpList;

    public InviteRewardService()
    {
        // The listener is owned by this instance and is released only in the finalizer, since the
        // class has no explicit teardown method.
        m_eventListener = new GameEventListener();
        m_eventListener.ListenForEvent(EGameEvents.Network_GotReferralList,
                                       new EventListener.EventCallback(OnGotReferralList));
        m_eventListener.ListenForEvent(EGameEvents.Network_GotReferralLevelUpList,
                                       new EventListener.EventCallback(OnGotReferralLevelUpList));
        m_eventListener.ListenForEvent(EGameEvents.Network_SendInviteCode,
                                       new EventListener.EventCallback(OnNetworkSendInviteCode));
        m_eventListener.ListenForEvent(EGameEvents.FB_SHARE_SUCCESS, new EventListener.EventCallback(OnFbShareSuccess));
        m_eventListener.ListenForEvent(EGameEvents.Network_GotSharedFriendCodeReward,
                                       new EventListener.EventCallback(OnGotSharedFriendCodeReward));
    }

    /// <summary>
    /// Runs only when the garbage collector finalizes the instance, so the subscriptions stay
    /// active until then.
    /// </summary>
    ~InviteRewardService()
    {
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }
    }

    /// <summary>
    /// Both flags drop to false before the two requests go out, so CheckLoaded waits for fresh
    /// replies to both lists, in either order.
    /// </summary>
    public void ResetData()
    {
        m_isLoadedReferralList = false;
        m_isLoadedReferralLevelUpList = false;

        Services.Get<EventManager>().SendEvent((int)EGameEvents.Event_EnableInviteRewardButton, true);

        GetReferralList.Send();
        GetReferralLevelupList.Send();
    }

    private EventResult OnGotReferralList(object eventData)
    {
        // The payload must be a GiftReferralData array or null; any other type throws
        // InvalidCastException here.
        m_referralData = (GiftReferralData[])eventData;
        m_isLoadedReferralList = true;
        // Raises the init event only if the level-up list has also arrived since the last
        // ResetData.
        CheckLoaded();
        return null;
    }

    private EventResult OnGotReferralLevelUpList(object eventData)
    {
        m_referralLevelUpData = (GiftReferralData[])eventData;
        m_isLoadedReferralLevelUpList = true;
        CheckLoaded();
        return null;
    }

    /// <summary>
    /// A success payload is an InviteCodeRoot. Any other payload is unboxed as an int error code,
    /// so a payload of another type throws. Codes other than -1, -2 and -3 leave the body empty, so
    /// no popup appears.
    /// </summary>
    private EventResult OnNetworkSendInviteCode(object evtData)
    {
        string title       = string.Empty;
        string body        = string.Empty;
        InviteCodeData pdr = null;

        if (evtData is InviteCodeRoot)
        {
            var icr = (InviteCodeRoot)evtData;
            pdr   = icr.data;
            title = LocalizationManager.Localize(991); //CONGRATULATIONS!
            body  = LocalizationManager.Localize(937); //You have successfully entered your friend's promo code
            // Records the referral reward amount, which is -1 when no referral data root has been
            // set.
            Services.Get<CountlyService>().SendGoldPlayerGot("fcode", GetReferralReward());
        }
        else
        {
            switch ((int)evtData)
            {
                case -1:
                    title = LocalizationManager.Localize(938); //INVALID PROMO CODE
                    body  = LocalizationManager.Localize(939); //We can't find any promo code that matches what was typed
                    break;
                case -2:
                    title = LocalizationManager.Localize(938); //INVALID PROMO CODE
                    body  = LocalizationManager.Localize(940); //You cannot enter your own promo code
                    break;
                case -3: //User already have invite code.
                    title = LocalizationManager.Localize(985); //oops
                    if (pdr != null)
                    {
                        body = string.Format(LocalizationManager.Localize(941), pdr.displayname);
                    }
                    else
                    {
                        // Looks up the profile whose id is the local player's ReferredBy value and
                        // names that player in the message.
                        ProfileDataRoot profile =
                            Services.Get<PlayerManager>().GetProfile(
                                                                     Services.Get<PlayerManager>().GetLocalPlayer(false)
                                                                             .ReferredBy);
                        body = string.Format(LocalizationManager.Localize(941), profile.appDisplayName);
                    }
                    break;
            }
        }

        // An empty body means no case matched, so nothing is shown.
        if (!String.IsNullOrEmpty(body))
        {
            PopupManager.Instance.LoadDialoguePopup(delegate(DialoguePopup p_popup)
            {
                // Moving the popup to the last sibling makes Unity draw it above its sibling UI
                // elements.
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(title);
                p_popup.SetBodyText(body);
            },false);
        }

        return null;
    }

    private EventResult OnFbShareSuccess(object evtData)
    {
        // The reply to this request comes back as the Network_GotSharedFriendCodeReward event,
        // handled by OnGotSharedFriendCodeReward.
        Services.Get<EventManager>().SendEvent((int)EGameEvents.Event_EnableInviteRewardButton, true);
        //HTTP Request No need callback Callback --> OnGotSharedFriendCodeReward
        SharedFriendCodeReward.Send();
        return null;
    }

    private EventResult OnGotSharedFriendCodeReward(object evtData)
    {
        // The button is disabled on every reply, including a null payload that grants nothing.
        Services.Get<EventManager>().SendEvent((int)EGameEvents.Event_EnableInviteRewardButton, false);

        if (evtData != null)
        {
            SharedData d = (SharedData)evtData;
            //Give coin rewards
            Services.Get<CountlyService>().SendGoldPlayerGot("invite", Services.Get<InviteRewardService>().GetInviteReward());
            // The amounts are read through the InviteRewardService registered in Services, not
            // directly from this instance's fields.
            Services.Get<PlayerManager>().GetLocalPlayer(false).AddGold(Services.Get<InviteRewardService>().GetInviteReward());
            
            // The bonus needs an exact match. With daily_limit 5, only the reply reporting 5
            // invites adds the bonus on top of the base reward; replies at 4 or 6 add only the
            // base.
            if (d.total_invites == d.daily_limit)
            {
                Services.Get<CountlyService>().SendGoldPlayerGot("invite", Services.Get<InviteRewardService>().GetInviteDailyLimitReward());
                Services.Get<PlayerManager>().GetLocalPlayer(false).AddGold(Services.Get<InviteRewardService>().GetInviteDailyLimitReward());
            }
        }
        
        return null;
    }

    private void CheckLoaded()
    {
        // The screen is initialised only after both lists have loaded.
        if (m_isLoadedReferralList && m_isLoadedReferralLevelUpList)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.Event_InitInviteRewardScreen, null);
        }
    }

    public void SetInviteRewardData(InviteRewardDataRoot data)
    {
        m_inviteRewardDataRoot = data;
    }

    public void SetReferralRewardData(ReferralRewardDataRoot data)
    {
        m_referralRewardDataRoot = data;
    }

    /// <summary>
    /// Logs and reports true when the invite root is missing; the invite getters turn that into -1.
    /// </summary>
    private bool IsInviteDataNull()
    {
        if (m_inviteRewardDataRoot == null)
        {
            RiDebug.LogError("InviteRewardDataRoot is Null.");
            return true;
        }

        return false;
    }

    private bool IsReferralDataNull()
    {
        if (m_referralRewardDataRoot == null)
        {
            RiDebug.LogError("InviteRewardDataRoot is Null.");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns -1 as a sentinel when the invite data root has not been set.
    /// </summary>
    public int GetInviteReward()
    {
        if (IsInviteDataNull())
        {
            return -1;
        }

        return m_inviteRewardDataRoot.invite_reward;
    }

    public int GetInviteDailyLimit()
    {
        if (IsInviteDataNull())
        {
            return -1;
        }

        return m_inviteRewardDataRoot.daily_friend_limit;
    }

    public int GetInviteDailyLimitReward()
    {
        if (IsInviteDataNull())
        {
            return -1;
        }

        return m_inviteRewardDataRoot.daily_friend_limit_bonus;
    }

    public int GetReferralReward()
    {
        if (IsReferralDataNull())
        {
            return -1;
        }

        return m_referralRewardDataRoot.referred.bills;
    }

    /// <summary>
    /// Sums referrer_bills over the whole XP level reward table. For example, entries with 0, 100
    /// and 200 bills give 300.
    /// </summary>
    public int GetTotalReferralReward()
    {
        int reward = 0;

        var refs = Services.Get<PlayerManager>().GetLocalPlayer(false).GetXpLevelRewardData();

        for (int i = 0; i < refs.Length; i++)
        {
            reward += refs[i].referrer_bills;
        }

        return reward;
    }

    public GiftReferralData[] GetReferralData()
    {
        return m_referralData;
    }

    /// <summary>
    /// Linear search by user id string that returns the first match. It returns null when the list
    /// has not loaded or no entry matches.
    /// </summary>
    public GiftReferralData GetReferralData(string userID)
    {
        if (m_referralData != null)
        {
            for (int i = 0; i < m_referralData.Length; i++)
            {
                if (userID == m_referralData[i].data.user)
                {
                    return m_referralData[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// True only at level 40 or above when no pending level-up gift is found for the user.
    /// </summary>
    public bool IsClaimAllGift(long userId, int level)
    {
        int actionId = GetNowProcessRewardID(userId);
        return (level >= 40 && actionId == -1);
    }

    /// <summary>
    /// Compares the decimal string of userId with each entry's user field and returns the first
    /// matching gift id, or -1.
    /// </summary>
    public int GetNowProcessRewardID(long userId)
    {
        if (m_referralLevelUpData != null)
        {
            for (int i = 0; i < m_referralLevelUpData.Length; i++)
            {
                if (userId.ToString() == m_referralLevelUpData[i].data.user)
                {
                    return m_referralLevelUpData[i].id;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns the lowest reward level among the user's gifts; 10000 is the starting minimum and
    /// marks "no match". For example, gifts worth 100 and 300 bills that map to levels 10 and 20
    /// give 10. With no matching gift the result is -1.
    /// </summary>
    public int GetNowProcessLevel(long userId)
    {
        if (m_referralLevelUpData != null)
        {
            int reward = 10000;

            for (int i = 0; i < m_referralLevelUpData.Length; i++)
            {
                if (userId.ToString() == m_referralLevelUpData[i].data.user)
                {

                    // int.Parse throws a FormatException if the first change's data is not
                    // numeric. An amount missing from the table maps to level 0 and then wins the
                    // minimum.
                    int level = GetReferrerRewardLevel(int.Parse(m_referralLevelUpData[i].changes[0].data));
                    if (level < reward)
                    {
                        reward = level;
                    }
                }
            }

            return (reward == 10000) ? -1 : reward;
        }

        return -1;
    }

    /// <summary>
    /// Returns the level of the first table entry whose referrer_bills equals the amount, or 0 when
    /// none does.
    /// </summary>
    public int GetReferrerRewardLevel(int reward)
    {
        var refs = Services.Get<PlayerManager>().GetLocalPlayer(false).GetXpLevelRewardData();

        for (int i = 0; i < refs.Length; i++)
        {
            if (reward == refs[i].referrer_bills)
            {
                return refs[i].level;
            }
        }

        return 0;
    }

    /// <summary>
    /// Builds a pair from the table in order. Slot 0 is the last entry at or below the level with
    /// positive bills, and slot 1 is the first entry above it. With entries at levels 5, 10 and 15,
    /// level 12 gives [10, 15], level 20 gives [15, null] and level 2 gives [null, 5].
    /// </summary>
    public XpLevelRewardData[] GetNearReferrerRewardLevel(int level)
    {
        var refs = Services.Get<PlayerManager>().GetLocalPlayer(false).GetXpLevelRewardData();
        XpLevelRewardData[] nearReward = new XpLevelRewardData[2];

        for (int i = 0; i < refs.Length; i++)
        {
            if (refs[i].level <= level && refs[i].referrer_bills > 0)
            {
                nearReward[0] = refs[i];
            }

            // Both inner branches return, so the scan stops at the first rewarded entry above the
            // level.
            if (refs[i].level > level && refs[i].referrer_bills > 0)
            {
                nearReward[1] = refs[i];
                if (nearReward[0] == null)
                {
                    return nearReward;
                }
                else if (nearReward[0] != null && nearReward[1] != null)
                {
                    return nearReward;
                }
            }
        }

        return nearReward;
    }

    /// <summary>
    /// Same search as GetNowProcessRewardID, but reports 0 instead of -1 when the list is missing
    /// or nothing matches.
    /// </summary>
    public int GetGiftId(long userId)
    {
        if (m_referralLevelUpData == null)
        {
            return 0;
        }

        for (int i = 0; i < m_referralLevelUpData.Length; i++)
        {
            if (userId.ToString() == m_referralLevelUpData[i].data.user.ToString())
            {
                return m_referralLevelUpData[i].id;
            }
        }

        return 0;
    }
}
