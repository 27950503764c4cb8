/*
 * Drives the friend-invite page. On show, it hides the friend text status, updates the Facebook
 * login/invite button pair, shows the action buttons instead of search results and refreshes the
 * Facebook bonus label. On hide, it destroys any search result rows. Invite buttons play a click
 * sound and then do one of four things: open an email or SMS composer, open an external link,
 * request a permission before the QR popup or Facebook invite dialog, or start a Facebook login. A
 * name search sends a player query from the search button effect's callback, and the
 * FriendSearchComplete event then rebuilds the result rows. A friend-request cancel event
 * re-enables the matching row's request button.
 */
using System;
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
#pragma warning disable 0649
    /// <summary>
    /// Show and Hide run from OnEnable and OnDisable, so toggling this page's GameObject is what
    /// refreshes or clears it.
    /// </summary>
    public class FriendsUiInvitePage : MonoBehaviourUi
    {
        [SerializeField] private GameObject         m_buttonAchievement;
        [SerializeField] private GameObject         m_iconGooglePlay;
        [SerializeField] private GameObject         m_iconGameCenter;
        [SerializeField] private GameObject         m_fbBtn;
        [SerializeField] private GameObject         m_fbInvitePlayBtn;
        [SerializeField] private GameObject         m_singleFriendTemplate;

        [SerializeField] Text                       m_searchInputText;
        [SerializeField] private GameObject         m_buttonsObject;
        [SerializeField] private GameObject         m_playerObject;
        [SerializeField] private RectTransform      m_playerListRoot;
        [SerializeField] private GameObject         m_playerUnitPrefab;
        [SerializeField] private ScBtnEffect        m_searchBtnEffect;
        [SerializeField] private GameObject         m_searchByNamePage;

        [Header ("Facebook")]
        [SerializeField] private GameObject         m_textBonus;
        [SerializeField] private Text               m_textBonustext;
        [SerializeField] private RectTransform      m_textFacebook;

        /// <summary>
        /// The listener is created in Awake and torn down in OnDestroy, not in OnEnable or
        /// OnDisable, so the handlers are tied to the object's lifetime rather than its visibility.
        /// </summary>
        private GameEventListener m_gameEventListener;
        /// <summary>
        /// listGO keeps each result row's GameObject so Reset can destroy it, and listPlayerUnits
        /// keeps the matching FriendSearchUnit for lookup by user id. Both are appended during a
        /// rebuild and cleared together in Reset.
        /// </summary>
        private List<GameObject> listGO = new List<GameObject>();
        private List<FriendSearchUnit> listPlayerUnits = new List<FriendSearchUnit>();
        private const string APP_URL = "https://invite.example/app";
        /// <summary>
        /// The gap added after each result row when summing content height; three rows of height
        /// 100 give 3 × (100 + 12) = 336.
        /// </summary>
        private float cellPaddingSize = 12;
        /// <summary>
        /// Caps the loop index, not the row count: null entries and the local player's own entry
        /// still use up indices, so at most 30 rows appear and possibly fewer.
        /// </summary>
        private int maxSearchNumber = 30;

        private void Awake()
        {
            m_gameEventListener = new GameEventListener();
            m_gameEventListener.ListenForEvent ( ( int ) EGameEvents.FriendSearchComplete,         OnSearchPlayersComplete );
            m_gameEventListener.ListenForEvent ( ( int ) EGameEvents.FB_Update_Profile_Image,   OnFacebookUpdateProfileImage );
            m_gameEventListener.ListenForEvent ( ( int ) EGameEvents.FRIEND_REQUEST_CANCELED,                OnFriendDeclined );
        }

    
        public override void Show()
        {
            Services.Get<EventManager>().SendEvent ( ( int ) EGameEvents.FRIEND_SHOW_TEXTSTATU , new GameEventTypes.FriendShowTextStatus { show = false } );
            // OnLoginCallback only hides the login button after a successful login; when not
            // logged in it leaves the pair as it was, unlike UpdateFBStatus, which sets both
            // states.
            OnLoginCallback ();

            // The page always opens on the button panel with results hidden, whatever view it was
            // left in.
            ShowSearchResult(false);

            // set achievement btn enable
            m_buttonAchievement.SetActive(Services.Get<SocialManager>().IsAuthenticated()) ;
            // The Google Play icon is shown unconditionally, while the achievement button depends
            // on authentication.
            m_iconGooglePlay.SetActive(true);

            UpdateFacebookBonusText ();
        }


        public override void Hide()
        {
            // Destroying the rows on hide means a reopened page never shows stale search results.
            Reset();
        }

      

        private void OnDestroy()
        {
            if ( m_gameEventListener != null )
            {
                m_gameEventListener.Destroy ();
                m_gameEventListener = null;
            }
        }


        private void OnEnable()
        {
            Show ();
        }


        private void OnDisable()
        {
            Hide();
        }


        /// <summary>
        /// Looks up the achievement named "facebook_incentive". While its unlockedTime is null or
        /// empty, the bonus label is shown and the Facebook text sits at x = -50; once unlocked,
        /// the label is hidden and the text moves to x = 45. If no entry has that name, nothing
        /// changes.
        /// </summary>
        private void UpdateFacebookBonusText()
        {
            HTTPRequests.AchievementListRequest.AchievementListDataRoot achievement = Services.Get<PlayerManager>().GetLocalPlayer ( ).GetAchievementListData ( );
            HTTPRequests.AchievementListRequest.AchievementData data = null;

            for ( int i = 0 ; i < achievement.data.Length ; i++ )
            {
                data = achievement.data[i];
                if ( data.name == "facebook_incentive" )
                {
                    m_textBonus.SetActive                        ( string.IsNullOrEmpty ( data.unlockedTime ) );
                    m_textFacebook.anchoredPosition              = new Vector2 ( string.IsNullOrEmpty ( data.unlockedTime ) ? -50f : 45f , -5f);
                    // For example, a login bonus of 50 gives the label "+50".
                    m_textBonustext.text                         = "+"  + ServiceLocator<SDK.FaceBookManager>.Instance.LoginFBBonus.ToString ( );
                    // Stops at the first match, so a later entry with the same name is ignored.
                    break;
                }
            }
        }

        private void OnLoginCallback()
        {
            if(ServiceLocator<SDK.FaceBookManager>.Instance.IsLogInSuccess)
            {
                SetFbButtonVisible(false);
            }
        }

        /// <summary>
        /// On resume (p_pause false), the button pair is re-synced with the current login state;
        /// pausing itself does nothing.
        /// </summary>
        private void OnApplicationPause ( bool p_pause )
        {
            if(!p_pause)
            {
                UpdateFBStatus();
            }
        }

        private void UpdateFBStatus()
        {
            bool isLogIn = ServiceLocator<SDK.FaceBookManager>.Instance.IsLogInSuccess;
            SetFbButtonVisible(!isLogIn);
        }

        /// <summary>
        /// The two buttons are exclusive: the login button shows when visible is true, and the
        /// invite button shows otherwise.
        /// </summary>
        private void SetFbButtonVisible(bool visible)
        {
            m_fbBtn.SetActive(visible);
            m_fbInvitePlayBtn.SetActive(!visible);
        }

        public void OnFbBtnClick()
        {         
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);   
            // With no Facebook manager registered, the click ends silently after the sound has
            // already played.
            if ( ServiceLocator<ELNONEX.SDK.FaceBookManager>.Instance == null )
                return;


            ServiceLocator<SDK.FaceBookManager>.Instance.LoginFb ( );

        }

        public void OnFbInvitePlayClick()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);   
            if ( ServiceLocator<ELNONEX.SDK.FaceBookManager>.Instance == null )
                return;

            // 先確認權限
            AndroidPermissionManager.Instance.RequestFacebookPremission (
                () => // onPermissionAllow
                {
                    OnFacebookShare();
                },
                null , // onPermissionForbid
                null  // onPermissionNoNeedAnswer
            );
        }

        ///fb Invite
        private void OnFacebookShare()
        {
            ServiceLocator<SDK.FaceBookManager>.Instance.ShowInviteFbFriendsWin ();
        }

        public void OnGpBtnClick()
        {
        }

        public void OnEmailBtnClick()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);   
            // An empty recipient opens the mail composer with only the subject and body filled in.
            OnSendEmailOkClick ( string.Empty );
        }

        public void OnShareTrayBtnClick()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);   
            OnSendShareTrayOkClick ( );
        }

        public void OnSmsBtnClick()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);   
            // An empty p_str gives an "sms:?body=…" URI with no recipient number.
            OnSendSmsOkClick ( string.Empty );
        }

        public void OnQRBtnClick ()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);   
            // When camera permission is already granted, the popup opens directly; otherwise it
            // opens only from the permission request's allow callback.
            if (!AndroidPermissionManager.Instance.IsPermitted( "android.permission.CAMERA" ))
            {
                AndroidPermissionManager.Instance.RequestQRCodePremission (
                        () => // onPermissionAllow
                        {
                            ShowQRCodeUI ();
                        } , // onAllow
                        null , // onPermissionForbid
                        null  // onPermissionNoNeedAnswer
                );
            }

            else
            {
                ShowQRCodeUI ();
            }

        }

        private void ShowQRCodeUI()
        {
            // Loads the QR code popup prefab by its asset path and shows it.
            PopupManager.Instance.LoadFromResThenShowPopup<QRCodeUI> ( "Assets/Bundles/UIPrefabs/Popup/QRCodeUI.prefab" , null , "ui_qrcode", false );
        }

        public void OnButtonAchievementClick()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
            // This button is only active when SocialManager reports authentication, as set in
            // Show.
            Services.Get<SocialManager>().ShowAchievements();
        }

        public void OnButtonDiscordClick()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
            // Opens the fixed channel link through the operating system's URL handler.
            Application.OpenURL ( "https://discordapp.com/channels/000000000000000000/000000000000000000" );
        }

        /// <summary>
        /// Title and body are escaped and joined into the mailto URL. An empty p_str leaves
        /// the recipient blank for the user to fill in.
        /// </summary>
        void OnSendEmailOkClick ( string p_str )
        {
            string s_email = p_str;
            string title = LocalizationManager.Localize ( 542 );
            // The title is localized text 542, and the body is text 543 plus a newline and the
            // invite link. Both pass through Uri.EscapeDataString so spaces and & cannot break the
            // query; for example, "A & B" becomes "A%20%26%20B".
            string content = LocalizationManager.Localize ( 543 )+" \n https://invite.example/app";
            Application.OpenURL ( "mailto:" + s_email + "?subject=" + Uri.EscapeDataString ( title ) + "&body=" + Uri.EscapeDataString ( content ) );
        }

        void OnSendShareTrayOkClick()
        {
            // Builds the same body text as the email and writes it to the log.
            string content = LocalizationManager.Localize ( 543 ) + " \n https://invite.example/app";
            RiDebug.Log ( "Share Text: " + content );
        }

        void OnSendSmsOkClick ( string p_str )
        {
            // The SMS reuses text 542, the email subject, with APP_URL appended directly and no
            // separator.
            string txt = LocalizationManager.Localize ( 542 ) + APP_URL;
            Application.OpenURL ( "sms:" + p_str + "?body=" + Uri.EscapeDataString ( txt ) );
        }

        /// <summary>
        /// Runs on FRIEND_REQUEST_CANCELED. The payload must be a FriendInviteData, since a direct
        /// cast of another type throws. It re-enables the request button on the first row with that
        /// user id; if no row matches, nothing happens.
        /// </summary>
        private EventResult OnFriendDeclined ( object eventData )
        {
            GameEventTypes.FriendInviteData data = ( GameEventTypes.FriendInviteData ) eventData;

            for (int i = 0 ; i < listPlayerUnits.Count ; i ++)
            {
                if(listPlayerUnits[i].GetUserId()== data.userId)
                {
                    listPlayerUnits[i].SetFriendRquestBtnInteractable(true);
                    break;
                }
            }

            return null;
        }

        public void BackToButtons()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
            m_buttonsObject.SetActive(true);
            m_searchByNamePage.SetActive(false);
        }

        /// <summary>
        /// OpenAddByNamePage and BackToButtons swap between the button panel and the name search
        /// page.
        /// </summary>
        public void OpenAddByNamePage()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
            m_buttonsObject.SetActive(false);
            m_searchByNamePage.SetActive(true);
        }

        public void OnSearchBtnClick ()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
            // Clicks while the effect is already showing are ignored, so repeated taps do not
            // queue extra searches.
            if ( !m_searchBtnEffect.m_IsShowing )
            {
                // The query is sent from the callback handed to the effect, not directly from the
                // click.
                m_searchBtnEffect.RegisterCb ( ( ) =>
                {
                    // Whitespace-only input returns to the button panel without querying; "  bob "
                    // is sent as "bob".
                    if ( m_searchInputText.text.Trim ( ).Length <= 0 )
                    {
                        ShowSearchResult ( false );
                        return;
                    }
                    else
                    {
                        HTTPRequests.QueryPlayers.Send ( m_searchInputText.text.Trim ( ) );
                    }


                } );

                m_searchBtnEffect.ShowEffect ( );
            }
        }

        /// <summary>
        /// Runs on FriendSearchComplete and clears the previous rows first. The payload is read
        /// with an as-cast, so anything other than a UserAccessTimeData array skips row building
        /// and just shows an empty result view.
        /// </summary>
        private EventResult OnSearchPlayersComplete ( object args )
        {

            Reset ();

            HTTPRequests.GetOnlineStatus.UserAccessTimeData[] _datas = args as HTTPRequests.GetOnlineStatus.UserAccessTimeData[];
            if ( _datas != null )
            {
                for ( int i = 0 ; i < _datas.Length ; i++ )
                {
                    HTTPRequests.GetOnlineStatus.UserAccessTimeData _accessTime = _datas[i];
                    // Null entries and entries without match data are logged and skipped here but
                    // stay in the array. CreatePlayersList skips the null ones again, while
                    // entries whose data is null still get rows.
                    if ( _accessTime == null )
                    {
                        RiDebug.LogWarning ( "Access Time is null!" );
                        continue;
                    }

                    // CalculateStatus runs on every non-null entry before its match data is
                    // checked.
                    _accessTime.CalculateStatus ( );
                    HTTPRequests.GetOnlineStatus.InMatchData _data = _accessTime.data;
                    if(_data == null)
                    {
                        RiDebug.LogWarning ( "in match data is null!" );
                        continue;
                    }

                    _accessTime.data.PostProcess ( );
                }

                CreatePlayersList (_datas);
            }

            // The result view is shown even when the payload was not an array or produced no rows.
            ShowSearchResult ( true );
            return null;
        }

        private void CreatePlayersList(HTTPRequests.GetOnlineStatus.UserAccessTimeData[] playerDataList)
        {
            if ( playerDataList == null )
                return;

            // Without a local player no rows are built, because the user's own id could not be
            // filtered out.
            LocalPlayerCtrl userData = Services.Get<PlayerManager> ( ).GetLocalPlayer ( );
            if ( userData == null )
                return;

            float height = 0;
            m_playerListRoot.sizeDelta = new Vector2 ( m_playerListRoot.sizeDelta.x , 0 );
            if ( playerDataList != null )
            {
                for ( int i = 0 ; i < playerDataList.Length && i < maxSearchNumber; i++ )
                {
                    HTTPRequests.GetOnlineStatus.UserAccessTimeData info = playerDataList[i];
                    if ( info == null )
                        continue;

                    // The searching player is left out of their own results.
                    if ( info.userId == userData.UserId )
                        continue;

                    FriendSearchUnit unit = CreatePlayer (info.appDisplayName, info.userId);
                    listPlayerUnits.Add(unit);
                    // The content height sums each row's height plus padding, including the
                    // padding after the last row.
                    height += unit.GetHeight ( ) + cellPaddingSize;
                    
                }

                // Writing the total into sizeDelta.y sizes the scroll content to fit the rows.
                Vector2 newSize = m_playerListRoot.sizeDelta;
                newSize.y = height;
                m_playerListRoot.sizeDelta = newSize;
            }
        }

        /// <summary>
        /// A profile image update reuses the login check to hide the login button once login has
        /// succeeded.
        /// </summary>
        private EventResult OnFacebookUpdateProfileImage ( object eventData )
        {
            OnLoginCallback();
            return null;
        }

        private FriendSearchUnit CreatePlayer ( string userName, long userId )
        {
            // The row is instantiated, gets its shaders reassigned and is parented with
            // worldPositionStays false so it takes the list root's local space. Its scale and
            // rotation are then reset, and it is recorded in listGO so Reset can destroy it.
            GameObject obj = UnityEngine.Object.Instantiate ( m_playerUnitPrefab );
            ApplyShader.ReassignShader ( obj );
            obj.transform.SetParent ( m_playerListRoot , false );
            obj.transform.localScale = Vector3.one;
            obj.transform.localRotation = Quaternion.identity;
            listGO.Add ( obj );

            // The prefab must carry a FriendSearchUnit component, because Initial is called on it
            // without a null check.
            FriendSearchUnit unit = obj.GetComponent<FriendSearchUnit> ( );
            unit.Initial ( userName , userId );
            unit.root.anchoredPosition = Vector2.zero;
       
            return unit;
        }

        /// <summary>
        /// true shows the results and hides the buttons; false does the reverse.
        /// </summary>
        void ShowSearchResult ( bool value )
        {
            m_buttonsObject.SetActive ( !value );
            m_playerObject.SetActive(value);
        }

      
        /// <summary>
        /// Unity defers Object.Destroy to the end of the frame, so the rows stay in the hierarchy
        /// briefly even though both lists are already empty.
        /// </summary>
        private void Reset ()
        {
            for ( int i = 0 ; i < listGO.Count ; i++ )
            {
                UnityEngine.Object.Destroy ( listGO[i] );
            }
            listGO.Clear ( );
            listPlayerUnits.Clear();
        }
    }
}
