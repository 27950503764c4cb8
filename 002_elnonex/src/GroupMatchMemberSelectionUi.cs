/*
 * Builds the list of candidate players for a group match and lets the user split them into red
 * (orange) and blue teams within per-team caps. Show first collects the local player and, only
 * when no extra players were added, the checked invite sources into m_matchMemberDatas,
 * deduplicated by user id. RebuildUIList then destroys old rows, creates one row per entry plus
 * one per extra player, and sorts, filters by online status and resizes the grid. Rows report team
 * picks through SetPrevSelectedOrange/Blue, which use the remembered last pick per team to undo a
 * pick that pushes a team over its cap. SetGroupMatchUiRef must run before Show, since rebuilding
 * reads m_groupMatchUi.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ri.MainGame;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using static ELNONEX.HTTPRequests.GetFriends;
using static ELNONEX.HTTPRequests.GetOnlineStatus;
using ELNONEX.RB.Data;
using ELNONEX.Service;
using ELNONEX.Utils;
using SendBird;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extension;

public class GroupMatchMemberSelectionUi : MonoBehaviour
{
  /// <summary>
  /// Name and id pair for one candidate row; AddMatchMemeberData treats two entries as the same
  /// player only by userId, whatever their names.
  /// </summary>
  public class MatchMemberData
  {
    public string userName;
    public long userId;

    public MatchMemberData(string userName, long userId)
    {
      this.userName = userName;
      this.userId = userId;
    }
  }

  [SerializeField] private SingleGroupMatchFriend m_friendTemplate;
  [SerializeField] private GroupMatchAddAiPlayer m_addAiPlayer;
  [SerializeField] private Transform m_gridRoot;
  [SerializeField] private TextMeshProUGUI m_numNeededText;
  [SerializeField] private TextMeshProUGUI m_costText;
  [SerializeField] private ToggleGroup m_toggleGroup;
  [SerializeField] private GameObject m_customOptionParent;
  [SerializeField] private GameObject m_customOn;
  [SerializeField] private TextMeshProUGUI m_customText;
  [SerializeField] private Image m_imageDropDown;
  [SerializeField] private Toggle[] m_teamMemberToggles;
  [SerializeField] private ScBtnEffect m_btnEffect;

  /// <summary>
  /// Filled from the current group chat channel's members in GetOnlineStatusData and read only
  /// there.
  /// </summary>
  private List<User> m_groupUsers;
  private GroupMatchUi m_groupMatchUi;
  private ELNONEX.Event.GameEventListener m_eventListener;

  /// <summary>
  /// Last non-self row picked into each team, kept so an overflow can be undone by cancelling it;
  /// OnEnable resets both to null.
  /// </summary>
  private SingleGroupMatchFriend m_prevSelectedOrange;
  private SingleGroupMatchFriend m_prevSelectedBlue;

  /// <summary>
  /// Set true by OnFriendUpdate and back to false in OnDisable.
  /// </summary>
  private bool m_refreshedFriendList;

  private readonly List<SingleGroupMatchFriend> m_groupFriendUis = new List<SingleGroupMatchFriend>();
  private readonly List<GroupMatchAddAiPlayer> m_addAiPlayers = new List<GroupMatchAddAiPlayer>();
  /// <summary>
  /// Players added through AddExtraPlayer; while any exist, the invite sources are skipped, and
  /// their rows get a fixed team and stay visible even when offline or in a match.
  /// </summary>
  private readonly List<ExtraPlayerData> m_extraPlayers = new List<ExtraPlayerData>();

  private List<MatchMemberData> m_matchMemberDatas;

  /// <summary>
  /// Default is 2 vs 2. The full count drives the needed-count text and the cost lookup, while the
  /// red and blue counts are the caps IsTeamOver checks.
  /// </summary>
  public int m_matchMemberFullNum = 4;
  public int m_matchMemberRedNum = 2;
  public int m_matchMemberBlueNum = 2;
  public List<SingleGroupMatchFriend> m_GroupFriendUis => m_groupFriendUis;

  private void Awake()
  {
    // Subscribes to statuses on Awake, before any row exists, so the first rebuild can already
    // sort and filter by status.
    GetOnlineStatusData();
    m_eventListener = new ELNONEX.Event.GameEventListener();
    m_eventListener.ListenForEvent((int)EGameEvents.FriendsListUpdated, this.OnFriendUpdate);
    m_eventListener.ListenForEvent((int)EGameEvents.UserStateChanged, this.OnUserStatusChanged);
  }

  private void OnEnable()
  {
    // Clears the remembered picks so they never point at rows destroyed by Clear in OnDisable.
    m_prevSelectedOrange = null;
    m_prevSelectedBlue = null;
  }

  private void OnDestroy()
  {
    m_eventListener.Destroy();
  }

  /// <summary>
  /// Called after p_selected joined red. Example with cap 2: A (remembered) and B are red and C is
  /// picked, so the count is 3. A is not self, so A is cancelled; C becomes the remembered pick and
  /// stays, since the count is back to 2. If the remembered pick is the local player, C is
  /// cancelled instead, so the local player is never bumped.
  /// </summary>
  public void SetPrevSelectedOrange(SingleGroupMatchFriend p_selected)
  {
    if (IsTeamOver(TeamType.Red) && null != m_prevSelectedOrange)
    {
      if (!m_prevSelectedOrange.m_IsSelf)
        m_prevSelectedOrange.CancelSelect();
      else
        p_selected.CancelSelect();
    }

    if (!p_selected.m_IsSelf)
    {
      m_prevSelectedOrange = p_selected;

      if (IsTeamOver(TeamType.Red))
        p_selected.CancelSelect();
    }
    else
      m_prevSelectedOrange = GetLastSelectedAsTeam(TeamType.Red);
  }

  /// <summary>
  /// Mirrors SetPrevSelectedOrange for the blue team and its cap.
  /// </summary>
  public void SetPrevSelectedBlue(SingleGroupMatchFriend p_selected)
  {
    if (IsTeamOver(TeamType.Blue) && null != m_prevSelectedBlue)
    {
      if(!m_prevSelectedBlue.m_IsSelf)
        m_prevSelectedBlue.CancelSelect();
      else
        p_selected.CancelSelect();
    }

    if (!p_selected.m_IsSelf)
    {
      m_prevSelectedBlue = p_selected;

      if (IsTeamOver(TeamType.Blue))
        p_selected.CancelSelect();
    }
    else
      m_prevSelectedBlue = GetLastSelectedAsTeam(TeamType.Blue);
  }

  /// <summary>
  /// Every team-size handler runs this before changing caps, so choices made under the old sizes
  /// are reset row by row.
  /// </summary>
  private void SetAllSelectedToogleOff()
  {
    for (int i = 0; i < m_groupFriendUis.Count; i++)
    {
      m_groupFriendUis[i].SelfSelect();
      m_groupFriendUis[i].CancelSelect();
    }
  }

  /// <summary>
  /// Group Match Uiのpref入れて
  /// </summary>
  /// <param name="p_ref"></param>
  public void SetGroupMatchUiRef(GroupMatchUi p_ref)
  {
    m_groupMatchUi = p_ref;
  }

  public void Show()
  {
    // Order matters: the data list must be rebuilt before RebuildUIList reads it.
    AddGameInviteUsers();
    RebuildUIList();
  }

  private void RebuildUIList()
  {
    // Destroys every existing row and AI row first, so repeated rebuilds never stack duplicates.
    Clear();

    // After AddGameInviteUsers the list holds at least the local player, so only a call made
    // before any Show skips row creation.
    if (m_matchMemberDatas != null && m_matchMemberDatas.Count != 0)
    {
      for (int i = 0; i < m_matchMemberDatas.Count; i++)
      {
        GameObject groupMemberUi = (GameObject)Instantiate(m_friendTemplate.gameObject, Vector3.zero, Quaternion.identity);
        if (null != groupMemberUi)
        {
          SingleGroupMatchFriend suiComponent = groupMemberUi.GetComponent<SingleGroupMatchFriend>();
          if (null != suiComponent)
          {
            suiComponent.Show(m_matchMemberDatas[i].userName, m_matchMemberDatas[i].userId, this);
            // SetParent keeps world values here, so scale and rotation are reset afterwards to fit
            // the row to the grid.
            suiComponent.transform.SetParent(m_gridRoot);
            suiComponent.transform.localScale = Vector3.one;
            suiComponent.transform.localRotation = Quaternion.identity;
            suiComponent.gameObject.SetActive(true);

            m_groupFriendUis.Add(suiComponent);
          }
          else
            RiDebug.LogError("Unable to instantiate SingleGroupMatchFriend");
        }
        else
          RiDebug.LogError("Unable to instantiate SingleGroupMatchFriend");
      }

      // Extra rows are added after the data rows. Sorting then puts self and extras first, the
      // filter hides rows, and ResizeGrid must follow the filter because it counts only active
      // rows.
      CreateExtraPlayerUi();
      SortFriends();
      StatusFilter();
      ResizeGrid();
      ScrollToTop();

      // A quick friends match hides the needed-count text and every row's team toggles.
      if (m_groupMatchUi.QuickFriendsMatch)
        ShowUisInFriendMatch(false);
    }

    UpdateTeamNumberInfoText();
    m_groupMatchUi.m_RulesUi.UpdateMatchCostText(m_matchMemberFullNum);
  }

  private void AddGameInviteUsers()
  {
    // A new list on each Show drops the previous candidates; the own player goes in first, so
    // deduplication always keeps that entry.
    m_matchMemberDatas = new List<MatchMemberData>();

    AddOwnPlayer();
    if (m_extraPlayers == null || m_extraPlayers.Count == 0)
    {
      AddGameInviteFriends();
      AddGameInviteTeams();
      AddGameInviteNearby();
    }
  }

  private void AddOwnPlayer()
  {
    string playerName = Services.Get<PlayerManager>().GetLocalPlayer().Name;
    long playerId = Services.Get<PlayerManager>().GetLocalPlayer().UserId;

    MatchMemberData data = new MatchMemberData(playerName, playerId);
    AddMatchMemeberData(data);
  }

  /// <summary>
  /// Returns the checked state of the first child in the invite grid that has component T; returns
  /// false when no child has it, and later matches are ignored.
  /// </summary>
  private bool IsInviteOptionSelected<T>() where  T : MonoBehaviour, ri.UI.IsCheckedInterface
  {
    T gameInviteWithUi = null;
    var contentRoot = m_groupMatchUi.m_GameInviteUI.Grid;
    var childCount = contentRoot.childCount;
    for (var index = 0; index < childCount; ++index)
    {
      gameInviteWithUi = contentRoot.GetChild(index).GetComponent<T>();
      if (null != gameInviteWithUi)
        break;
    }

    return gameInviteWithUi != null && gameInviteWithUi.IsChecked();
  }
  
  private void AddGameInviteFriends()
  {
    // Friends are added only when the friend invite option is checked.
    if (!IsInviteOptionSelected<GameInviteWithFriendUI>())
      return;
    
    List<FriendListData> friends = Services.Get<FriendsService>().GetFriendsList();
    MatchMemberData memberData = null;
    for (int i = 0; i < friends.Count; ++i)
    {
      memberData = new MatchMemberData(friends[i].user.appDisplayName, friends[i].user.userId);
      AddMatchMemeberData(memberData);
    }
  }

  /// <summary>
  /// Unlike friends and nearby, there is no checked test here: every team invite row in the grid
  /// contributes its members.
  /// </summary>
  private void AddGameInviteTeams()
  {
    var contentRoot = m_groupMatchUi.m_GameInviteUI.Grid;
    var childCount = contentRoot.childCount;
    GameInviteWithTeamUI gameInvitWithTeam = null;
    List<User> teamMembers = null;
    for (int i = 0 ; i < childCount; ++i)
    {
      gameInvitWithTeam = contentRoot.GetChild(i).GetComponent<GameInviteWithTeamUI>();
      if (null == gameInvitWithTeam)
        continue;

      teamMembers = gameInvitWithTeam.GetTeamMembers();
      if (teamMembers == null)
        continue;

      MatchMemberData memberData = null;
      long userId = 0;
      for (int j = 0; j < teamMembers.Count; ++j)
      {
        // TryParse leaves 0 on failure, so every member whose id fails to parse maps to id 0, and
        // deduplication keeps only the first of them.
        long.TryParse(teamMembers[j].UserId, out userId);
        memberData = new MatchMemberData(teamMembers[j].Nickname, userId);
        AddMatchMemeberData(memberData);
      }
    }
  }

  private void AddGameInviteNearby()
  {
    if (!IsInviteOptionSelected<GameInviteWithNearbyUI>())
      return;

    
    // The subscription works as an in-flight guard: while a query awaits its result, another Show
    // sends no second query. Results arrive later through OnNearbyPlayersFound.
    if (!m_eventListener.isListeningForEvent((int) EGameEvents.NearbyPlayersFound))
    {
      m_eventListener.ListenForEvent((int)EGameEvents.NearbyPlayersFound, OnNearbyPlayersFound);
      QueryNearbyPlayers.Send(100.0f, 120);
    }
    
  }

  private EventResult OnNearbyPlayersFound(object evtData)
  {
    // Unsubscribes first, so the next Show can send a new query even when this result is empty.
    m_eventListener.StopListeningForEvent((int)EGameEvents.NearbyPlayersFound);
    if (null == evtData)
    {
      RiDebug.LogError("no evt dat");
      return null;
    }

    // Results are appended to the list built by the latest Show, and the whole list is rebuilt. A
    // null payload returns with no rebuild.
    List<UserAccessTimeData> nearbyPlayers = (List<UserAccessTimeData>)evtData;
    RiDebug.LogErrorFormat("neabry players count is {0}", nearbyPlayers.Count);
    for (int i = 0; i < nearbyPlayers.Count; ++i)
      AddMatchMemeberData(new MatchMemberData(nearbyPlayers[i].appDisplayName, nearbyPlayers[i].userId));

    RebuildUIList();
    return null;
  }

  /// <summary>
  /// Linear scan by userId; the first entry for an id wins. For example, a friend or nearby player
  /// with the local player's id is dropped.
  /// </summary>
  private void AddMatchMemeberData(MatchMemberData data)
  {
    var count = m_matchMemberDatas.Count;
    MatchMemberData tmpData = null;
    bool find = false;
    for (int i = 0 ; i < count; ++i)
    {
      tmpData = m_matchMemberDatas[i];
      if (tmpData.userId == data.userId)
      {
        find =true;
        break;
      }
    }

    if (!find)
      m_matchMemberDatas.Add(data);
  }

  /// <summary>
  /// Status changes reorder and re-filter the existing rows without rebuilding them, then resize
  /// for the new count of visible rows.
  /// </summary>
  private EventResult OnUserStatusChanged(object evtData)
  {
    SortFriends();
    StatusFilter();
    ResizeGrid();
    return null;
  }

  private void GetOnlineStatusData()
  {
    BaseChannel curChannel = SendbirdChat.GetCurChannel();
    // Group channel members are subscribed only when their string id parses to a nonzero value;
    // every friend is subscribed as well.
    if (null != curChannel && curChannel.IsGroupChannel())
    {
      GroupChannel groupChannel = curChannel as GroupChannel;
      if (null != groupChannel)
      {
        m_groupUsers = groupChannel.Members;
        for (int i = 0; i < m_groupUsers.Count; i++)
        {
          long userId = 0;
          long.TryParse(m_groupUsers[i].UserId, out userId);
          if(userId != 0)
            Services.Get<OnlineStatusChecker>().SubscribeToUser(userId);
        }
      }
    }

    List<FriendListData> friendsList = Services.Get<FriendsService>().GetFriendsList();
    for (int i = 0; i < friendsList.Count; i++)
      Services.Get<OnlineStatusChecker>().SubscribeToUser(friendsList[i].user.userId);
  }

  /// <summary>
  /// プレイヤー以外のメンバーの名前とID入れて
  /// </summary>
  /// <param name="name"></param>
  /// <param name="userId"></param>
  public void AddExtraPlayer(string name, long userId, bool isRedTeam)
  {
    // Ids of zero or below are ignored. Duplicates are not checked, so adding one id twice makes
    // CreateExtraPlayerUi build two rows for it.
    if (userId <= 0)
      return;

    ExtraPlayerData data = new ExtraPlayerData();
    data.name = name;
    data.userId = userId;
    data.isRedTeam = isRedTeam;

    m_extraPlayers.Add(data);
  }

  /// <summary>
  /// Appends one row per friend without calling Clear first, so any rows already present stay, and
  /// it marks rows whose id is among the extra players.
  /// </summary>
  private void ShowFromFriendList()
  {
    List<FriendListData> friendsList = Services.Get<FriendsService>().GetFriendsList();
    for (int i = 0; i < friendsList.Count; i++)
    {
      GameObject groupMemberUi = (GameObject)Instantiate(m_friendTemplate.gameObject, Vector3.zero, Quaternion.identity);
      if (null != groupMemberUi)
      {
        SingleGroupMatchFriend suiComponent = groupMemberUi.GetComponent<SingleGroupMatchFriend>();
        if (null != suiComponent)
        {
          suiComponent.Show(friendsList[i].user.appDisplayName, friendsList[i].user.userId, this);
          suiComponent.transform.SetParent(m_gridRoot);
          suiComponent.transform.localScale = Vector3.one;
          suiComponent.transform.localRotation = Quaternion.identity;
          suiComponent.gameObject.SetActive(true);

          m_groupFriendUis.Add(suiComponent);
          if (IsInExtraPlayers(friendsList[i].user.userId))
            suiComponent.m_IsExtra = true;
        }
        else
          RiDebug.LogError("Unable to instantiate SingleGroupMatchFriend");
      }
      else
        RiDebug.LogError("Unable to instantiate SingleGroupMatchFriend");
    }
    ResizeGrid();
  }

  /// <summary>
  /// Builds the local player's row, marks it as extra if its id was added through AddExtraPlayer,
  /// and subscribes to its own status.
  /// </summary>
  private void CreateSelfUi()
  {
    string playerName = Services.Get<PlayerManager>().GetLocalPlayer().Name;
    long playerId = Services.Get<PlayerManager>().GetLocalPlayer().UserId;

    GameObject groupMemberUi = (GameObject)Instantiate(m_friendTemplate.gameObject, Vector3.zero, Quaternion.identity);
    if (null != groupMemberUi)
    {
      SingleGroupMatchFriend suiComponent = groupMemberUi.GetComponent<SingleGroupMatchFriend>();
      if (null != suiComponent)
      {
        suiComponent.Show(playerName, playerId, this);
        suiComponent.transform.SetParent(m_gridRoot);
        suiComponent.transform.localScale = Vector3.one;
        suiComponent.transform.localRotation = Quaternion.identity;
        suiComponent.gameObject.SetActive(true);

        if (IsInExtraPlayers(playerId))
          suiComponent.m_IsExtra = true;

        m_groupFriendUis.Add(suiComponent);
        Services.Get<OnlineStatusChecker>().SubscribeToUser(playerId);
      }
      else
        RiDebug.LogError("Unable to instantiate SingleGroupMatchFriend");
    }
  }

  /// <summary>
  /// Creates a row for each extra player with its stored team applied. The local player is skipped
  /// because AddOwnPlayer already gave it a data row.
  /// </summary>
  private void CreateExtraPlayerUi()
  {
    if (m_extraPlayers.Count == 0)
      return;

    var friendService = Services.Get<FriendsService>();
    for (int i = 0; i < m_extraPlayers.Count; i++)
    {
      ExtraPlayerData extraPlayer = m_extraPlayers[i];

      if (extraPlayer.userId == Services.Get<PlayerManager>().GetLocalPlayer().UserId)
        continue;

      GameObject groupMemberUi = (GameObject)Instantiate(m_friendTemplate.gameObject, Vector3.zero, Quaternion.identity);
      if (null != groupMemberUi)
      {
        SingleGroupMatchFriend suiComponent = groupMemberUi.GetComponent<SingleGroupMatchFriend>();
        if (null != suiComponent)
        {
          suiComponent.Show(extraPlayer.name, extraPlayer.userId, this);
          suiComponent.transform.SetParent(m_gridRoot);
          suiComponent.transform.localScale = Vector3.one;
          suiComponent.transform.localRotation = Quaternion.identity;
          suiComponent.m_IsExtra = true;
          suiComponent.gameObject.SetActive(true);
          // Called with opposite flags, so the stored team decides which of the two setters
          // receives true.
          suiComponent.SetToOrangeTeam(extraPlayer.isRedTeam);
          suiComponent.SetToBlueTeam(!extraPlayer.isRedTeam);

          m_groupFriendUis.Add(suiComponent);
          Services.Get<OnlineStatusChecker>().SubscribeToUser(extraPlayer.userId);
        }
        else
          RiDebug.LogError("Unable to instantiate SingleGroupMatchFriend");
      }
    }
  }

  /// <summary>
  /// AIのUIを作る
  /// </summary>
  public void CreateAddAiUi()
  {
    // AI rows are tracked in m_addAiPlayers, so Clear and RemoveAi can destroy them. ResizeGrid
    // does not count them, since it counts only friend rows.
    GameObject groupMemberUi = (GameObject)Instantiate(m_addAiPlayer.gameObject, Vector3.zero, Quaternion.identity);
    if (null != groupMemberUi)
    {
      GroupMatchAddAiPlayer suiComponent = groupMemberUi.GetComponent<GroupMatchAddAiPlayer>();
      m_addAiPlayers.Add(suiComponent);
      suiComponent.SetToAddStatus();
      suiComponent.SetGroupMatchUiRef(this);
      groupMemberUi.transform.SetParent(m_gridRoot);
      groupMemberUi.transform.localScale = Vector3.one;
      groupMemberUi.transform.localRotation = Quaternion.identity;
      groupMemberUi.SetActive(true);
    }
  }

  /// <summary>
  /// リストから消す用
  /// </summary>
  /// <param name="p_remove"></param>
  public void RemoveAi(GroupMatchAddAiPlayer p_remove)
  {
    // Only tracked AI rows are destroyed; any other object passed in is ignored.
    if (m_addAiPlayers.Contains(p_remove))
    {
      m_addAiPlayers.Remove(p_remove);
      Destroy(p_remove.gameObject);
    }
  }

  private void Clear()
  {
    if (null != m_groupFriendUis)
    {
      for (int i = 0; i < m_groupFriendUis.Count; i++)
        Destroy(m_groupFriendUis[i].gameObject);
      m_groupFriendUis.Clear();
    }

    if (null != m_addAiPlayers)
    {
      for (int i = 0; i < m_addAiPlayers.Count; i++)
        Destroy(m_addAiPlayers[i].gameObject);
      m_addAiPlayers.Clear();
    }

    // Forces a full garbage collection each time Clear runs, which includes every rebuild and
    // every disable.
    System.GC.Collect();
  }

  private void OnDisable()
  {
    // Rows are destroyed when the panel is hidden, so reopening needs Show to rebuild them.
    m_refreshedFriendList = false;
    Clear();
  }

  public void OnNextPageClicked()
  {
    // With no button effect the page turns at once. Otherwise the turn is registered as the
    // effect's callback, and clicks while the effect is showing are ignored.
    if (null == m_btnEffect)
    {
      m_groupMatchUi.GetComponent<ScrollRectSnapHorizontal>().OnRightButtonClicked();
    }
    else
    {
      if (!m_btnEffect.m_IsShowing)
      {
        m_btnEffect.RegisterCb(() =>
          { m_groupMatchUi.GetComponent<ScrollRectSnapHorizontal>().OnRightButtonClicked(); });
        m_btnEffect.ShowEffect();
      }
    }
  }

  public void OnPreviousPageClicked()
  {
    // Same flow as OnNextPageClicked, paging left.
    if (null == m_btnEffect)
    {
      m_groupMatchUi.GetComponent<ScrollRectSnapHorizontal>().OnLeftButtonClicked();
    }
    else
    {
      if (!m_btnEffect.m_IsShowing)
      {
        m_btnEffect.RegisterCb(() =>
          { m_groupMatchUi.GetComponent<ScrollRectSnapHorizontal>().OnLeftButtonClicked(); });
        m_btnEffect.ShowEffect();
      }
    }
  }

  /// <summary>
  /// グリッドレイアウトの大きさを調整する
  /// </summary>
  public void ResizeGrid()
  {
    GridLayoutGroup grid = m_gridRoot.GetComponent<GridLayoutGroup>();
    if (null != grid)
    {
      int activeUiCount = 0;
      for (int i = 0; i < m_groupFriendUis.Count; i++)
      {
        if (m_groupFriendUis[i].gameObject.activeSelf)
          activeUiCount++;
      }
      // Height is (cell height + spacing) times the active rows. For example, 100 + 10 with 5
      // visible rows gives 550. Width is left unchanged.
      float newHeight = (grid.cellSize.y + grid.spacing.y) * activeUiCount;
      RectTransform gridRect = grid.GetComponent<RectTransform>();
      gridRect.sizeDelta = new Vector2(gridRect.sizeDelta.x, newHeight);
    }
  }

  /// <summary>
  /// ウインドウ開くと、最初に上にスクロールする
  /// </summary>
  private void ScrollToTop()
  {
    RectTransform gridRect = m_gridRoot.GetComponent<RectTransform>();
    if (null != gridRect)
      gridRect.anchoredPosition = new Vector2(gridRect.anchoredPosition.x, -410f);
  }

  public void OnTeamNumToggleClicked(int p_num)
  {
    SetAllSelectedToogleOff();

    m_customOptionParent.SetActive(false);
    m_customOn.SetActive(false);
    m_customText.text = "CUSTOM";
    m_customText.color = Color.white;
    m_imageDropDown.sprite = Services.Get<ResourceManager>().LoadSprite("Drop_Down_White", "UIAtlas");
    ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
    // The size is split by integer division: p_num 4 gives caps 2 and 2, while p_num 5 gives caps
    // 2 and 2 with a full count of 5.
    m_matchMemberFullNum = p_num;
    m_matchMemberRedNum = p_num / 2;
    m_matchMemberBlueNum = p_num / 2;

    // Only when a team still exceeds its new cap after the reset: cancel the remembered pick and
    // remember the last row still in that team.
    if (IsTeamOver(TeamType.Red))
    {
      m_prevSelectedOrange.CancelSelect();
      m_prevSelectedOrange = GetLastSelectedAsTeam(TeamType.Red);
    }

    if (IsTeamOver(TeamType.Blue))
    {
      m_prevSelectedBlue.CancelSelect();
      m_prevSelectedBlue = GetLastSelectedAsTeam(TeamType.Blue);
    }

    UpdateTeamNumberInfoText();
    UpdateMatchCostText();
    m_groupMatchUi.m_RulesUi.UpdateMatchCostText(m_matchMemberFullNum);
  }

  public void OnCustomTeamNumberClicked()
  {
    m_customOptionParent.SetActive(!m_customOptionParent.activeInHierarchy);
    // The drop-down arrow turns 180 degrees while the custom options are open and returns to zero
    // when they close.
    m_imageDropDown.transform.localEulerAngles = m_customOptionParent.activeInHierarchy ? Vector3.forward * 180f : Vector3.zero;
  }

  public void OnCustomTeam1vs2ButtonClicked()
  {
    // Turns off the preset size toggles so none looks active while a custom size is used.
    m_toggleGroup.SetAllTogglesOff();

    SetAllSelectedToogleOff();

    m_customOptionParent.SetActive(false);
    m_customOn.SetActive(true);
    m_imageDropDown.sprite = Services.Get<ResourceManager>().LoadSprite("Drop_Down_Black", "UIAtlas");
    m_imageDropDown.transform.localEulerAngles = Vector3.zero;
    m_customText.text = "1 VS 2";
    m_customText.color = Color.black;
    m_matchMemberRedNum = 1;
    m_matchMemberBlueNum = 2;
    // The full count is derived from the two caps: 1 + 2 = 3.
    m_matchMemberFullNum = m_matchMemberRedNum + m_matchMemberBlueNum;
    UpdateTeamNumberInfoText();
    UpdateMatchCostText();
    m_groupMatchUi.m_RulesUi.UpdateMatchCostText(m_matchMemberFullNum);
  }

  public void OnCustomTeam1vs3ButtonClicked()
  {
    m_toggleGroup.SetAllTogglesOff();

    SetAllSelectedToogleOff();

    m_customOptionParent.SetActive(false);
    m_customOn.SetActive(true);
    m_imageDropDown.sprite = Services.Get<ResourceManager>().LoadSprite("Drop_Down_Black", "UIAtlas");
    m_imageDropDown.transform.localEulerAngles = Vector3.zero;
    m_customText.text = "1 VS 3";
    m_customText.color = Color.black;
    m_matchMemberRedNum = 1;
    m_matchMemberBlueNum = 3;
    // Same flow as 1 vs 2, with caps 1 and 3, so the full count is 4.
    m_matchMemberFullNum = m_matchMemberRedNum + m_matchMemberBlueNum;
    UpdateTeamNumberInfoText();
    UpdateMatchCostText();
    m_groupMatchUi.m_RulesUi.UpdateMatchCostText(m_matchMemberFullNum);
  }

  public void OnCustomTeam2vs3ButtonClicked()
  {
    m_toggleGroup.SetAllTogglesOff();

    SetAllSelectedToogleOff();

    m_customOptionParent.SetActive(false);
    m_customOn.SetActive(true);
    m_imageDropDown.sprite = Services.Get<ResourceManager>().LoadSprite("Drop_Down_Black", "UIAtlas");
    m_imageDropDown.transform.localEulerAngles = Vector3.zero;
    m_customText.text = "2 VS 3";
    m_customText.color = Color.black;
    m_matchMemberRedNum = 2;
    m_matchMemberBlueNum = 3;
    // Same flow, with caps 2 and 3, so the full count is 5.
    m_matchMemberFullNum = m_matchMemberRedNum + m_matchMemberBlueNum;
    UpdateTeamNumberInfoText();
    UpdateMatchCostText();
    m_groupMatchUi.m_RulesUi.UpdateMatchCostText(m_matchMemberFullNum);
  }
  
  /// <summary>
  /// TEAM NUMBER
  /// </summary>
  public void UpdateTeamNumberInfoText()
  {
    if (m_groupMatchUi.QuickFriendsMatch)
      return;

    // Counts rows assigned to any team. Example: a full count of 4 with 3 assigned leaves 1, which
    // is formatted into message 492. Zero or fewer shows message 602.
    int numSelected = 0;
    for (int i = 0; i < m_groupFriendUis.Count; i++) 
    {
      if (m_groupFriendUis[i].GetSelectedTeam() != TeamType.NONE)
        numSelected++;
    }

    int numNeeded = m_matchMemberFullNum - numSelected;
    if (numNeeded <= 0)
      m_numNeededText.text = LocalizationManager.Localize(602);
    else
      m_numNeededText.text = string.Format(LocalizationManager.Localize(492), numNeeded);
  }

  public void UpdateMatchCostText()
  {
    MainGameDataManager mainGameDataManager = Services.Get<MainGameDataManager>();
    GroupMatchCostDataArray costData = mainGameDataManager.m_GroupMatchCostData;
    if (null != costData)
    {
      // Cost is looked up by the full member count. A missing entry shows "--", and a missing cost
      // table leaves the text as it was.
      GroupMatchCostData curCostData = costData.GetDataByTeamNum(m_matchMemberFullNum);
      if (curCostData != null)
        m_costText.text = curCostData.cost.ToString();
      else
        m_costText.text = "--";
    }
  }

  private IEnumerator DelaySort()
  {
    // Waits half a second before re-sorting the rows.
    yield return new WaitForSeconds(0.5f);
    SortFriends();
  }

  public void SortFriends()
  {
    // Order: local player, then extra players, then online rows, each group by name; offline rows
    // are also compared by name.
    m_groupFriendUis.Sort(delegate (SingleGroupMatchFriend x, SingleGroupMatchFriend y)
    {
      if (x.m_IsSelf && !y.m_IsSelf)//if player is in the group then it always stay at top
        return -1;
      if (!x.m_IsSelf && y.m_IsSelf)
        return 1;

      if(x.m_IsExtra && !y.m_IsExtra)//追加したプレイヤーだったらば、上位にいる
        return -1;
      if (!x.m_IsExtra && y.m_IsExtra)
        return 1;

      bool xOnline = x.GetStatus() == OnlineStatusChecker.UserStatus.Online;
      bool yOnline = y.GetStatus() == OnlineStatusChecker.UserStatus.Online;

      OnlineStatusChecker.UserStatus yStatus = y.GetStatus();

      if (xOnline && yOnline)
        return x.GetUserName().CompareTo(y.GetUserName());
      else if (xOnline)
        return -1;
      else if (yOnline)
        return 1;
      else
        return x.GetUserName().CompareTo(y.GetUserName());
    });

    // Moving each row to the end in sorted order leaves the grid children in list order. AI rows,
    // which are not moved, end up before all friend rows.
    for (int i = 0; i < m_groupFriendUis.Count; i++)
      m_groupFriendUis[i].transform.SetAsLastSibling();
  }

  private void StatusFilter()
  {
    for (int i = 0; i < m_groupFriendUis.Count; i++)
    {
      if (!m_groupFriendUis[i].m_IsSelf)
      {
        // Offline and in-match rows are hidden unless the player is an extra; the local player and
        // rows with any other status are always shown.
        if (m_groupFriendUis[i].GetStatus() == OnlineStatusChecker.UserStatus.Offline ||
            m_groupFriendUis[i].GetStatus() == OnlineStatusChecker.UserStatus.InMatch)
        {
          m_groupFriendUis[i].gameObject.SetActive(false);
          if (IsInExtraPlayers(m_groupFriendUis[i].m_UserId))
            m_groupFriendUis[i].gameObject.SetActive(true);
        }
        else
        {
          m_groupFriendUis[i].gameObject.SetActive(true);
        }
      }
      else
      {
        m_groupFriendUis[i].gameObject.SetActive(true);
      }
    }
  }

  /// <summary>
  /// Linear search of the extra players by id.
  /// </summary>
  private bool IsInExtraPlayers(long userId)
  {
    for (int i = 0; i < m_extraPlayers.Count; i++)
    {
      if (m_extraPlayers[i].userId == userId)
        return true;
    }

    return false;
  }

  private bool IsTeamFull(TeamType p_team)
  {
    int maxMemberNumOfTeam = 0;
    switch (p_team)
    {
      case TeamType.Red:
        maxMemberNumOfTeam = m_matchMemberRedNum;
        break;
      case TeamType.Blue:
        maxMemberNumOfTeam = m_matchMemberBlueNum;
        break;
    }

    // True once the team reaches its cap, for example 2 members with a cap of 2. IsTeamOver below
    // needs strictly more, so 2 of 2 is full but not over. An unknown team gets a cap of 0.
    return GetCurrentMemberNumOfTeam(p_team) >= maxMemberNumOfTeam;
  }

  private bool IsTeamOver(TeamType p_team)
  {
    int maxMemberNumOfTeam = 0;
    switch (p_team)
    {
      case TeamType.Red:
        maxMemberNumOfTeam = m_matchMemberRedNum;
        break;
      case TeamType.Blue:
        maxMemberNumOfTeam = m_matchMemberBlueNum;
        break;
    }

    return GetCurrentMemberNumOfTeam(p_team) > maxMemberNumOfTeam;
  }

  /// <summary>
  /// プレイヤーのチームの参加人数
  /// </summary>
  /// <param name="p_team"></param>
  /// <returns></returns>
  private int GetCurrentMemberNumOfTeam(TeamType p_team)
  {
    int maxMemberNumOfTeam = 0;
    switch (p_team)
    {
      case TeamType.Red:
        maxMemberNumOfTeam = m_matchMemberRedNum;
        break;
      case TeamType.Blue:
        maxMemberNumOfTeam = m_matchMemberBlueNum;
        break;
    }

    int num = 0;
    // The result is the number of rows whose selected team equals p_team.
    for (int i = 0; i < m_groupFriendUis.Count; i++)
    {
      if (m_groupFriendUis[i].GetSelectedTeam() == p_team)
        num++;
    }
    return num;
  }

  private SingleGroupMatchFriend GetLastSelectedAsTeam(TeamType p_team)
  {
    // Searches from the end of the list. Because SortFriends reorders the list, this gives the
    // lowest-sorted row in the team, not the most recent pick.
    for (int i = m_groupFriendUis.Count - 1; i >= 0; i--)
    {
      if (m_groupFriendUis[i].GetSelectedTeam() == p_team)
        return m_groupFriendUis[i];
    }

    return null;
  }

  public int GetMatchMemberNum()
  {
    return m_matchMemberFullNum;
  }

  private EventResult OnFriendUpdate(object p_arg)
  {
    m_refreshedFriendList = true;
    return null;
  }

  //追加したプレイヤーのチームを再設定する
  private void UpdateExtraPlayerTeams()
  {
    // Rows are matched to the stored extra player data by userId; only rows flagged as extra are
    // touched.
    for (int i = 0; i < m_groupFriendUis.Count; i++)
    {
      SingleGroupMatchFriend friend = m_groupFriendUis[i];
      if (!friend.m_IsExtra)
        continue;

      for (int j = 0; j < m_extraPlayers.Count; j++)
      {
        if (m_extraPlayers[j].userId == friend.m_UserId)
        {
          m_groupFriendUis[i].SetToOrangeTeam(m_extraPlayers[j].isRedTeam);
          m_groupFriendUis[i].SetToBlueTeam(!m_extraPlayers[j].isRedTeam);
        }
      }
    }
  }

  public void SetTeamMemberToggle(int p_index)
  {
    // p_index must be a valid index into m_teamMemberToggles; the toggle is only switched on,
    // never off.
    m_teamMemberToggles[p_index].isOn = true;
  }

  private void ShowUisInFriendMatch(bool value)
  {
    // Passing false hides the needed-count text, if assigned, and the team toggles on every row.
    if (m_numNeededText != null)
      m_numNeededText.gameObject.SetActive(value);

    SetToggleActive(value);
  }

  private void SetToggleActive(bool value)
  {
    for (int i = 0; i < m_groupFriendUis.Count; i++)
    {
      if (m_groupFriendUis[i] != null)
        m_groupFriendUis[i].SetAllTogglesActive(value);
    }
  }

  /// <summary>
  /// A struct, so reading an entry from m_extraPlayers gives a copy; changing that copy does not
  /// change the stored entry.
  /// </summary>
  private struct ExtraPlayerData
  {
    public string name;
    public long userId;
    public bool isRedTeam;
  }
}
