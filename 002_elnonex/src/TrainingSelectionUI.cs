/*
 * Runs the training selection screen. Show picks which training card to snap to, loads each card's
 * gold, silver and bronze achievement data, staggers the card reveal around the chosen card and
 * slides the blue background in. Achievement events and OnEnable refresh the same per-card data.
 * Closing schedules a reverse staggered animation, then deactivates the screen and restores the
 * selection grid in the same call. A block flag stops both closing and entering the garage, and it
 * is pushed down to every card.
 */
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TrainingSelectionUI : MonoBehaviour
{
    [SerializeField]
    private GameObject m_gridSelect;


    [SerializeField]
    private GameObject m_blueBgGo;

    [SerializeField]
    private SingleTrainingSelectionUi[] m_trainingDetails;
    [SerializeField]
    private Transform m_grid;
    [SerializeField]
    private Transform m_pageGrid;
    [SerializeField]
    private Color m_focusColor;
    [SerializeField]
    private Color m_unfocusColor;

    [SerializeField]
    private SnapHelper m_snapHelper;

    private MatchSelectionUi m_matchSelectionUi;

    private AchievementListRequest.AchievementListDataRoot achievementData;

    private ELNONEX.Event.GameEventListener m_eventListener;

    /// <summary>
    /// Guards OnCloseBtnClick against re-entry; OnMatchConfirmCloseAnimFinished and
    /// OnOpenGarageScreen reset it.
    /// </summary>
    private bool m_isClosing;

    /// <summary>
    /// When true, OnCloseBtnClick and OnOpenGarageScreen return early; it is set through
    /// SetBlockEntering.
    /// </summary>
    private bool m_block;

    private void Awake()
    {
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.RefreshMiniChat();
        m_eventListener = new ELNONEX.Event.GameEventListener();
        // The listener is kept so OnDestroy can unregister it; each payload is cast to the
        // achievement list type in UpdateAchievementData.
        m_eventListener.ListenForEvent((int)EGameEvents.TotalAchievementData, UpdateAchievementData, 0);
    }

    private void OnDestroy()
    {
        if (null != m_eventListener)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }
    }

    public void Show(int forceSnapIndex = -1)
    {
        // Any card still marked as showing means the reveal already ran, so a second call is
        // ignored.
        if (IsShowing())
        {
            return;
        }

        m_gridSelect.SetActive(false);

        // In case user get all rewards so that we can snap back to the "free play" card
        int snapIndexToSet = 0;
        // Picks the first card whose achievements are not all complete; if every card is complete,
        // the index stays 0.
        for (int i = 0; i < m_trainingDetails.Length; i++)
        {
            if (false == m_trainingDetails[i].IsAllAchievementsComplete())
            {
                snapIndexToSet = i;
                break;
            }
        }

        // At index 7 the recorded last training index is left untouched; otherwise a non-negative
        // record takes over and is reset to -1 so it applies only once.
        if (7 == snapIndexToSet)
        {
            RiDebug.Log("User got all training rewards, snap to \"free play\"");
        }
        else if (Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex >= 0)
        {
            snapIndexToSet = Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex;
            RiDebug.Log("User is just back from training, need to snap to the last one");

            Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = -1; // Clear
        }
        else
        {
            RiDebug.Log("User is not back from training, snap to the one which the rewards are not all got yet");
        }

        RiDebug.Log(string.Format("Training selection snap to {0}", snapIndexToSet));

        if (FtueMatchTrainingController.ShouldStart())
        {
            // The tutorial check overrides everything above with the second-to-last card, e.g. 8
            // cards give index 6.
            snapIndexToSet = m_trainingDetails.Length - 2;
        }

        float SWIPE_TO_CHANGE_THRESHOLD = 6f * 1024f;
        float gridWidth = m_grid.GetComponent<RectTransform>().sizeDelta.x;
        // The snap helper receives the grid width and half the negated threshold: -6144 / 2 =
        // -3072.
        m_snapHelper.Setup(gridWidth, (int)(-SWIPE_TO_CHANGE_THRESHOLD / 2));
        // Around the target, the left neighbour fades in, the target slides in at 0 s and the
        // right neighbour at 0.6 s; every other card appears at once with no delay.
        int showFadeIn = snapIndexToSet - 1;
        int showFadeOut = snapIndexToSet + 1;
        int showCount = 0;

        achievementData = Services.Get<PlayerManager>().GetLocalPlayer().GetAchievementListData();

        for (int i = 0; i < m_trainingDetails.Length; ++i)
        {
            string trainingStr = "Training" + (i + 1).ToString();
            // Keys are built from the 1-based position, e.g. card 0 reads Training1_Gold,
            // Training1_Silver and Training1_Bronze.
            m_trainingDetails[i].SetGoldAchievementData(achievementData.GetData(trainingStr + "_Gold"));
            m_trainingDetails[i].SetSilverAchievementData(achievementData.GetData(trainingStr + "_Silver"));
            m_trainingDetails[i].SetBronzeAchievementData(achievementData.GetData(trainingStr + "_Bronze"));
            m_trainingDetails[i].Setup();

            if (showFadeIn >= 0 && showFadeIn == i)
            {
                m_trainingDetails[i].FadeInShow();
            }
            else if (snapIndexToSet == i)
            {
                m_trainingDetails[i].Show(0.6f * showCount, false);
                showCount++;
            }
            else if (showFadeOut < m_trainingDetails.Length && showFadeOut == i)
            {
                m_trainingDetails[i].Show(0.6f * showCount, false);
                showCount++;
            }
            else
            {
                m_trainingDetails[i].Show(0, true);
            }
        }

        // Both a finished snap and a changed snap index recolour the page dots.
        m_snapHelper.SetSnapCompleteCb(SetDotStatus);
        m_snapHelper.SetSnapIndexChangedCb(SetDotStatus);
        EnableMatchDetailsScrollRect(true);
        MoveBlueBgToLeft();
        // Lobby touch is turned off while this screen is up and turned back on in OnCloseBtnClick.
        Services.Get<EventManager>().SendEvent((int)EGameEvents.Lobby_RequestTouch, false);
        m_snapHelper.SnapAndMoveToIndexEx(snapIndexToSet);
    }

    private void OnEnable()
    {
        UpdateAchievementData(Services.Get<PlayerManager>().GetLocalPlayer().GetAchievementListData());
        // Refreshes the card data and reruns Show, which returns early if any card is still
        // flagged as showing.
        Show(m_snapHelper.m_SnapToIndex);
    }

    private EventResult UpdateAchievementData(object data)
    {
        // The payload must be the achievement list root; any other type throws on this cast.
        achievementData = (AchievementListRequest.AchievementListDataRoot)data;

        for (int i = 0; i < m_trainingDetails.Length; ++i)
        {
            string trainingStr = "Training" + (i + 1).ToString();
            m_trainingDetails[i].SetGoldAchievementData(achievementData.GetData(trainingStr + "_Gold"));
            m_trainingDetails[i].SetSilverAchievementData(achievementData.GetData(trainingStr + "_Silver"));
            m_trainingDetails[i].SetBronzeAchievementData(achievementData.GetData(trainingStr + "_Bronze"));
            m_trainingDetails[i].Setup();
        }

        return null;
    }

    public void SetMatchSelectionUi(MatchSelectionUi p_selectionUi)
    {
        m_matchSelectionUi = p_selectionUi;
    }

    // Left button of top tab bar
    public void OnCloseBtnClick()
    {
        if (m_block)
        {
            RiDebug.Log("Block closing UI");
            return;
        }

        if (m_isClosing)
        {
            return;
        }

        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(false);

        m_isClosing = true;
        // Close mirrors Show from right to left. With a middle target, the right neighbour closes
        // at once, the target after 0.6 s and the left neighbour after 1.2 s, since the count is
        // not advanced after it. Every other card closes immediately, and each card is shown with
        // no delay before its close is scheduled.
        int showFadeIn = m_snapHelper.m_SnapToIndex - 1;
        int showFadeOut = m_snapHelper.m_SnapToIndex + 1;
        int showCount = 0;

        for (int i = m_trainingDetails.Length - 1; i >= 0; i--)
        {
            if (showFadeOut < m_trainingDetails.Length && i == showFadeOut)
            {
                m_trainingDetails[i].Show(0, true);
                m_trainingDetails[i].Close(0.6f * showCount, true);
                showCount++;
            }
            else if (i == m_snapHelper.m_SnapToIndex)
            {
                m_trainingDetails[i].Show(0, true);
                m_trainingDetails[i].Close(0.6f * showCount, true);
                showCount++;
            }
            else if (showFadeIn >= 0 && i == showFadeIn)
            {
                m_trainingDetails[i].Show(0, true);
                m_trainingDetails[i].Close(0.6f * showCount, true);
            }
            else
            {
                m_trainingDetails[i].Show(0, true);
                m_trainingDetails[i].Close(0, true);
            }
        }

        // Called right after the closes are scheduled, so the screen deactivates and the grid
        // returns in this same call, and m_isClosing is already false again on return.
        OnMatchConfirmCloseAnimFinished();

        // Deactivation above has already run OnDisable, which set the background's local x to
        // 3400; this then shifts it a further 4096 units right in world space.
        m_blueBgGo.transform.position += Vector3.right * 1024 * 2 * 2;
        Services.Get<EventManager>().SendEvent((int)EGameEvents.Lobby_RequestTouch, true);

        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenOpened = null;
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenClosed = null;
    }   

    /// <summary>
    /// Will be call from UnityEditor
    /// </summary>
    public void OnOpenGarageScreen()
    {
        if (m_block)
        {
            RiDebug.Log("Block entering garage");
            return;
        }

        m_isClosing = false;
        gameObject.SetActive(false);
        ManagerComponent<MainUiManager>.Instance.ShowBottomBar();
        m_gridSelect.SetActive(true);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnGarageToggle();
    }

    public void OnMatchConfirmCloseAnimFinished()
    {
        m_isClosing = false;
        gameObject.SetActive(false);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowMiniChat(true);
        m_gridSelect.SetActive(true);
    }

    /// <summary>
    /// Colours the dot at p_index with the focus colour and every other page-grid child with the
    /// unfocus colour; an index outside the child range leaves all dots unfocused.
    /// </summary>
    private void SetDotStatus(int p_index)
    {
        for (int i = 0; i < m_pageGrid.childCount; ++i)
        {
            Image image = m_pageGrid.GetChild(i).gameObject.GetComponent<Image>();
            if (i == p_index)
            {
                image.color = m_focusColor;
            }
            else
            {
                image.color = m_unfocusColor;
            }
        }
    }

    public EventResult HandleMatchDetailsScrollRectReceived(object eventData)
    {
        // The event payload must be a boxed bool.
        bool enable = (bool)eventData;
        EnableMatchDetailsScrollRect(enable);
        return null;
    }

    public void EnableMatchDetailsScrollRect(bool p_enable)
    {
        ScrollRect tempScrollRect = gameObject.GetComponent<ScrollRect>();
        if (null != tempScrollRect)
        {
            tempScrollRect.enabled = p_enable;
        }
    }

    private void OnDisable()
    {
        // Parks the background at local x 3400, the start point from which MoveBlueBgToLeft slides
        // it to 0 on the next Show.
        m_blueBgGo.transform.localPosition = new Vector3(3400f, m_blueBgGo.transform.localPosition.y, m_blueBgGo.transform.localPosition.z);
    }

    /// <summary>
    /// Slide blue bg to left and make it into position
    /// </summary>
    private void MoveBlueBgToLeft()
    {
        // iTween moves the background to local x 0 over 0.4 s; the loading window is hidden in the
        // same call without waiting for the move.
        Hashtable hashTable = new Hashtable();
        hashTable.Add("x", 0);
        hashTable.Add("time", 0.4f);
        hashTable.Add("islocal", true);
        iTween.MoveTo(m_blueBgGo, hashTable);

        ManagerComponent<MainUiManager>.Instance.ShowLoadingWindow(false);
    }

    private bool IsShowing()
    {
        for (int i = 0; i < m_trainingDetails.Length; i++)
        {
            if (true == m_trainingDetails[i].m_IsShowing)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the index just before the first locked card, clamped at 0, or -1 when no card is
    /// locked; e.g. a first lock at 3 gives 2, and a first lock at 0 gives 0.
    /// </summary>
    private int LastUnlocked()
    {
        int lastUnlocked = -1;
        for (int i = 0; i < m_trainingDetails.Length; i++)
        {
            if (true == m_trainingDetails[i].IsLocked())
            {
                lastUnlocked = i;
                break;
            }
        }

        if (-1 == lastUnlocked)
        {
            return lastUnlocked;
        }
        else
        {
            // By --1, select the last unlocked one
            lastUnlocked--;
            if (lastUnlocked < 0)
            {
                lastUnlocked = 0;
            }
            return lastUnlocked;
        }
    }

    public void EnableTrainingScrollRect(bool p_enable)
    {
        ScrollRect tempScrollRect = gameObject.GetComponent<ScrollRect>();
        if (null != tempScrollRect)
        {
            tempScrollRect.enabled = p_enable;
        }
    }

    public bool m_Block
    {
        get
        {
            return m_block;
        }
    }

    /// <summary>
    /// Stores the flag for the close and garage checks and forwards it to every non-null card.
    /// </summary>
    public void SetBlockEntering(bool p_block)
    {
        m_block = p_block;
        for (int i = 0; i < m_trainingDetails.Length; i++)
        {
            if (null != m_trainingDetails[i])
            {
                m_trainingDetails[i].SetBlockEntering(p_block);
            }
        }
    }
}
