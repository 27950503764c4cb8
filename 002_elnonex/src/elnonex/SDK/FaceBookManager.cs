  /*
   * Wraps the Facebook Unity SDK for the game. Initialize subscribes to three game events and
   * starts FB.Init; its completion refreshes the access token, and RefreshCallback sets
   * IsLogInSuccess from the result. LoginFb opens the read-permission login, and LoginComplete
   * then compares the Facebook user id with the id derived from the local player's avatar: it
   * either reloads the picture and friends, asks the player to link an old or new game account, or
   * sends a link request with migrate type "no". The server answer comes back as an event, and the
   * handler reads the m_migrateType stored before the request. Friend lists, profile pictures,
   * invites and video upload set RiEngine.Instance.isIgnoreOverTimeRestart while a Facebook dialog
   * or login is pending, and each one clears it in its callback.
   */
  using UnityEngine;
  using Facebook.Unity;
  using System.Collections.Generic;
  using System.Linq;
  using System.Collections;
  using ELNONEX.UI;
  using Tools;
  using ELNONEX.Service;
  using ELNONEX.Utils;

  namespace ELNONEX.SDK
  {
  	public class FaceBookManager : MonoBehaviour
  	{
  		/// <summary>
  		/// Signature of the single callback that RegisterGetFriendListCb stores and that
  		/// GetFriendListComplete runs after every friend-list response, whether it parsed or
  		/// failed.
  		/// </summary>
  		public delegate void GetFriendListCb();

        /// <summary>
        /// Called each time the player's Facebook picture has been fetched (or dropped on an error).
        /// </summary>
        public System.Action UpdateIconCallback;
  		
  		/// <summary>
  		/// Null until a friend-list response parses; an error or unparsable response leaves the
  		/// previous array in place.
  		/// </summary>
  		public FacebookFriendData[] m_FriendList
  		{
  			get{ return m_friends; }
  		}

  		/// <summary>
  		/// Becomes true in OnInitComplete, when FB.Init finishes, not when Initialize is called;
  		/// LoginFb, JoinFBGroup and the friend, picture and video paths check it.
  		/// </summary>
  		public bool HasInitialized
  		{
  			get{ return m_hasInitialized; }
  		}

  		public int LoginFBBonus
  		{
  			get { return loginFBBonus; }
  			set { loginFBBonus = value; }
  		}

        public bool IsLogInSuccess
        {
            get { return this.m_isLogInSuccess; }
            // Each assignment of true raises Social_FB_LinkSuccess again, even when the value was
            // already true; assigning false raises no event.
            set
            {
                this.m_isLogInSuccess = value;

                if (this.m_isLogInSuccess)
                {
                    Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Social_FB_LinkSuccess, null); //刷新按鈕狀態
                }
            }

        }

  		/// <summary>
  		/// The guard flag is static, so only the first call made on any instance in the process
  		/// registers the listeners and calls FB.Init; later calls, even on a new instance, return
  		/// at once.
  		/// </summary>
  		public void Initialize()
  		{
  			if(m_initCalled)
  				return;
  			
  			m_initCalled = true;
  			
  			m_eventListener = new ELNONEX.Event.GameEventListener();
  			m_eventListener.ListenForEvent(EGameEvents.Network_SocialLinkSuccess, OnSocialLinkSuccess);
  			m_eventListener.ListenForEvent(EGameEvents.Network_SocialLinkFail, OnSocialLinkFail);
  			m_eventListener.ListenForEvent(EGameEvents.Network_GotProfile, OnGotProfile);

  			FB.Init(OnInitComplete, OnHideUnity);
  		}

  		private void OnInitComplete()
  		{ 
  			FB.ActivateApp();
  			m_hasInitialized = true;
              RiDebug.Log("FB OnInitComplete");

  			// Login state is settled only in RefreshCallback, so IsLogInSuccess stays at its
  			// default false until the refresh answers.
  			FB.Mobile.RefreshCurrentAccessToken(RefreshCallback);
        }

        /// <summary>
        /// 刷新TOKEN的callback
        /// </summary>
        /// <param name="result"></param>
        private void RefreshCallback(IAccessTokenRefreshResult result)
        {
            // A refresh without a token means there is no usable session, so the SDK is logged out
            // and the link flag cleared.
            if (result.AccessToken == null)
            {
                FB.LogOut();
                this.IsLogInSuccess = false;
            }
            else
            {
                if (FB.IsLoggedIn)
                {
                    RiDebug.Log("Has login FB before.");
                    Services.Get<CountlyService>().SendFacebookConnected();
                    Services.Get<CountlyService>().SendFacebookConnectedCustom();
                }

                // With a token, the flag mirrors FB.IsLoggedIn; the two connection analytics
                // events are sent only in the logged-in case.
                this.IsLogInSuccess = FB.IsLoggedIn;
            }
        }

  		private void OnHideUnity(bool isGameShown)
  		{
  			RiDebug.Log("FB OnHideUnity isGameShown = " + isGameShown);
  		}

  		public void OpenFbFanPage()
  		{
  			Application.OpenURL(FB_FAN_PAGE_URL);
  		}

  		public void OpenFbBrazilGroupPage()
  		{
  			Application.OpenURL(FB_BRAZIL_GROUP_URL);
  		}

		/// <summary>
		/// Used twice: as the achievement unlocked after a link, and as the name ShowRewardUI
		/// searches for in the player's achievement list.
		/// </summary>
		public const string INCENTIVE_NAME = "facebook_incentive";        
  		
  		private FacebookFriendData[] m_friends;
  		private FaceBookManager.GetFriendListCb m_getFriendListCb;
  		/// <summary>
  		/// Static, so it is shared by every instance, unlike m_hasInitialized.
  		/// </summary>
  		private static bool m_initCalled = false;
  		private bool m_hasInitialized;

  		/// <summary>
  		/// 取消邀請Fb朋友回應碼
  		/// </summary>
  		private const string INVITE_CANCEL = "cancelled";
  		/// <summary>
  		/// 成功邀請Fb朋友回應碼
  		/// </summary>
  		private const string INVITE_SUCCESS = "didComplete";
  		/// <summary>
  		/// 成功綁定FB玩家就能獲得遊戲幣
  		/// </summary>
  		private const int SUCCESS_AWARD = 50;
  		/// <summary>
  		/// 前往FB粉絲專頁
  		/// </summary>
  		private const string FB_FAN_PAGE_URL = "https://www.facebook.com/ExampleFanPage";
  		private const string FB_BRAZIL_GROUP_URL = "https://www.facebook.com/groups/examplegroup/about/";
  		private const string ANDROID_APP_URL = "https://fb.me/YOUR_APP_LINK_ID";
  		private const string IOS_APP_URL = "https://fb.me/YOUR_APP_LINK_ID";
  		/// <summary>
  		/// Holds "no", "old" or "new"; it is written just before each FacebookSocialLinkRequest and
  		/// read when the link result event arrives, where only "no" leads to the reward path.
  		/// </summary>
  		private string m_migrateType;

  		private int loginFBBonus;

        private string m_profileUrl;
        /// <summary>
        /// Cleared by OpenFacebookPage before it opens the app link, set by OnApplicationPause, and
        /// read after a one-second wait.
        /// </summary>
        private bool leftApp;

        /// <summary>
        /// 目前FB是否已連結成功，若登入時有失敗，則回復成false
        /// </summary>
        private bool m_isLogInSuccess;
        private ELNONEX.Event.GameEventListener m_eventListener;

  		/// <summary>
  		/// The event data is cast to bool and passed to ShowRewardUI as the force-migrate flag, so
  		/// this event must carry a boolean. Links made with "old" or "new" skip the reward and only
  		/// raise Server_Error.
  		/// </summary>
  		private ELNONEX.Event.EventResult OnSocialLinkSuccess(object data)
  		{
  			if(m_migrateType == "no")
  			{
  				ShowRewardUI((bool)data);
                this.IsLogInSuccess = true;

                // Unlocks the incentive achievement after the reward check reads its unlockedTime.
                HTTPRequests.AchievementUnlockRequest.Send(new List<string>() { INCENTIVE_NAME });

                //讀取FB 照片跟朋友列表
                Services.Get<ProfileImageService>().LoadFacebookProfileImageWithUserId(Services.Get<PlayerManager>().GetLocalPlayer().UserId, SetProfile);
  				HTTPRequests.GetFriends.Send();
  			}
  			else
  			{
  				Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Server_Error, null);
  			}
  			return null;
  		}

  		/// <summary>
  		/// 顯示獲得50遊戲幣介面
  		/// </summary>
  		private void ShowRewardUI(bool isForceMigrate)
  		{
  			// Searches the achievement list for the incentive entry; if no entry matches, no popup
  			// is shown and the follow-up action never runs.
  			HTTPRequests.AchievementListRequest.AchievementListDataRoot _achiveListData = Services.Get<PlayerManager>().GetLocalPlayer().GetAchievementListData();
  			HTTPRequests.AchievementListRequest.AchievementData _achiveData = null;

  			for(int i = 0; i < _achiveListData.data.Length; i++)
  			{
  				_achiveData = _achiveListData.data[i];

  				if(_achiveData.name == INCENTIVE_NAME)
  				{
  					System.Action<GameObject> actionCallBack = null;

  					// The follow-up runs when the reward popup is closed, or at once if the reward
  					// was already taken: a forced migration raises Server_Error, otherwise the
  					// profile is requested again.
  					if(isForceMigrate == true)
  						actionCallBack = _obj => { Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Server_Error, null); };
  					else
  						actionCallBack = _obj => { HTTPRequests.GetProfile.Send(); };

  					// An empty unlockedTime means the reward was not yet given: a popup shows 50
  					// hard_currency, the 50 gold is added locally, and the gain is reported to
  					// analytics with source "fb".
  					if(string.IsNullOrEmpty(_achiveData.unlockedTime))
  					{
  						GameInventoryServices.InventoryDataRoot _invenItem = new GameInventoryServices.InventoryDataRoot();
  						_invenItem.InventoryType = GameInventoryServices.InventoryTypeEnum.CURRENCY;
  						_invenItem.CurrencyData = new GameInventoryServices.CurrencyData();
  						_invenItem.CurrencyData.CurrencyType = "hard_currency";
  						_invenItem.CurrencyData.Amount = SUCCESS_AWARD;

  						PopupManager.Instance.ShowRewardUI(new List<GameInventoryServices.InventoryDataRoot>() { _invenItem }, actionCallBack);

  						Services.Get<PlayerManager>().GetLocalPlayer().AddGold(SUCCESS_AWARD);
  						Services.Get<ELNONEX.Service.CountlyService>().SendGoldPlayerGot("fb", SUCCESS_AWARD);
  					}
  					else
  					{
  						if(actionCallBack != null)
  							actionCallBack(null);
  					}

  					// Only the first matching entry is handled.
  					break;
  				}
  			}
  		}

  		/// <summary>
  		/// A failed server link reopens the same three-choice dialog that LoginComplete shows when
  		/// the Facebook id differs from the avatar's id.
  		/// </summary>
  		private ELNONEX.Event.EventResult OnSocialLinkFail(object data)
  		{
  			OnConnectFacebookAccount();
  			return null;
        }

        /// <summary>
        /// Runs on every Network_GotProfile, which SetProfile raises. It logs in only when the
        /// player has an avatar and the auto-login flag is set, then clears the flag, so the later
        /// Network_GotProfile from the login's own picture load does not start another login.
        /// </summary>
        private ELNONEX.Event.EventResult OnGotProfile(object evtData)
        {
        	LocalPlayerCtrl _player = Services.Get<PlayerManager>().GetLocalPlayer();
            //依靠圖示hashcode自動判斷是否曾經登入過 ; 如果曾經登入過 
            if (!string.IsNullOrEmpty(_player.Avatar) && _player.GetAutoLoginFB())
            {
                this.LoginFb();
                _player.SetAutoLoginFB(false);
            }
            return null;
        }

  		/// <summary>
  		/// Needs both initialization and a logged-in session; otherwise it only logs, and the
  		/// registered friend-list callback is not run.
  		/// </summary>
  		public void GetFbFriendList()
  		{
  			if(m_hasInitialized)
  			{
  				if(FB.IsLoggedIn)
  				{
                    FB.API("/me/friends", HttpMethod.GET, GetFriendListComplete);
  				}
  				else
  				{
  					RiDebug.LogError("FB is not login");
  				}
  			}
  			else
  			{
  				RiDebug.LogError("FB is not initialized");
  			}
        }

        private void GetFriendListComplete(IGraphResult p_result)
        {
        	if(p_result != null)
        	{
        		// On a Graph error the session is dropped, and SetProfile(null) still raises
        		// Network_GotProfile and UpdateIconCallback.
        		if(!string.IsNullOrEmpty(p_result.Error))
        		{
        			RiDebug.LogError(string.Format("FB get friends error : {0}", p_result.Error));
                    FB.LogOut();
                    SetProfile(null);
        		}
        		else
        		{
        			string _data = p_result.RawResult;
        			
        			// The raw JSON is expected to wrap the friends in a "data" array, as the Graph
        			// friends edge returns.
        			FacebookFriendWrapData _wrapData = Json.FromJson<FacebookFriendWrapData>(_data);
        			if(_wrapData != null)
        			{
        				m_friends = _wrapData.data;
        			}
        			else
        			{
        				RiDebug.LogError(string.Format("Unable to parse the raw data of friends, data:{0}", _data));
        			}
        		}
        	}
        	else
        	{
        		RiDebug.LogError("Get FB friends error, the return result is null");
        	}

        	// Runs on every path, including a null result and a parse failure, so listeners must
        	// check m_FriendList themselves.
        	if(m_getFriendListCb != null)
  			{
  				m_getFriendListCb();
  			}
        }

  		// friendData
  		public void RegisterGetFriendListCb(FaceBookManager.GetFriendListCb p_cb)
  		{
  			// Only one callback is kept; a new registration replaces the previous one, and passing
  			// null stops callbacks.
  			m_getFriendListCb = p_cb;
  		}

        /// <summary>
        /// If the SDK is already logged in, this only sets IsLogInSuccess to true, which raises the
        /// link event, and opens no login. Otherwise it shows the login mask, suppresses the
        /// overtime restart and asks for read permissions, continuing in LoginComplete.
        /// </summary>
        public void LoginFb()
        {
            if (!m_hasInitialized)
            {
                RiDebug.LogError("Need to call FaceBookManager.Initialize() first.");
                return;
            }
            this.IsLogInSuccess = FB.IsLoggedIn;
            if (!FB.IsLoggedIn)
            {
                //登入中的過場
                ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Network_FB_LoginMask, true);
                RiEngine.Instance.isIgnoreOverTimeRestart = true;
                FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, this.LoginComplete);
            }
        }
        private void LoginComplete(ILoginResult p_result)
        {
        	// Cleared before any branch, since every outcome of the login dialog ends here.
        	RiEngine.Instance.isIgnoreOverTimeRestart = false;
  			// Without network, the mask is hidden and an error popup is shown whose right button
  			// raises Server_Error.
  			if (!Tools.Network.CheckNetwork())
  			{
  				ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Network_FB_LoginMask, false);
  				UIEventListener.VoidDelegate Func = () => ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Server_Error, null);
  				PopupManager.Instance.LoadDialoguePopup(p_popup => {p_popup.transform.SetAsLastSibling(); p_popup.SetTitleText(LocalizationManager.Localize("UI_Error")); p_popup.SetBodyText(LocalizationManager.Localize("UI_Error_NetworkError")); p_popup.SetRightButtonCallback(Func);}, false);
  			}
  			else
  			{
  				//check FB
  				if (FB.IsLoggedIn)
				{

  					RiDebug.Log("FB login");
  					// The next steps need the token's user id and token string; without a token
  					// nothing further happens here.
  					if(p_result != null && p_result.AccessToken != null)
  					{
  						Services.Get<CountlyService>().SendFacebookConnected();
						Services.Get<CountlyService>().SendFacebookConnectedCustom();
  						
  						PlayerManager _plerMgr = Services.Get<PlayerManager>();
  						// Three cases: an avatar id equal to the Facebook user id means the same
  						// account, so the picture and friends reload; a different non-empty id
  						// means another account owns the avatar, so the player chooses old or new;
  						// an empty id means the game account was never linked.
  						string _hashCode = Services.Get<ProfileImageService>().AvatarToFacebookID(_plerMgr.GetLocalPlayer().Avatar);
  						if(_hashCode == p_result.AccessToken.UserId)
  						{
  							this.IsLogInSuccess = true;
  							RiDebug.Log("Login with the same account.");
  							Services.Get<ProfileImageService>().LoadFacebookProfileImageWithUserId(_plerMgr.GetLocalPlayer().UserId, SetProfile);

  							//登入中的過場
  							ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Network_FB_LoginMask, false);
  							HTTPRequests.GetFriends.Send();
  							
  						}
  						else if(!string.IsNullOrEmpty(_hashCode))
  						{
  							OnConnectFacebookAccount();
  						}
  						else
  						{
  							// For example, a new player with no avatar id links at once with type
  							// "no", and OnSocialLinkSuccess then gives the reward.
  							m_migrateType = "no";
  							HTTPRequests.FacebookSocialLinkRequest.Send(p_result.AccessToken.TokenString, m_migrateType);
  						}
  					}
				}
				else
				{
                    // Reached when the player cancels or declines the login dialog.
                    this.IsLogInSuccess = false;
					RiDebug.Log("FB login failed");

					//登入中的過場
					ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Network_FB_LoginMask, false);
				}
  			}
        }

		/// <summary>
		/// 多重FB帳號錯誤
		/// </summary>
        private void OnMultipleAccountError()
        {
            this.IsLogInSuccess = false;
			ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Network_FB_LoginMask, false);
			PopupManager.Instance.LoadDialoguePopup(p_popup =>
			{
				p_popup.transform.SetAsLastSibling();
				p_popup.SetTitleText(LocalizationManager.Localize("UI_Facebook_DuplicateAccount_Title"));
				p_popup.SetBodyText(LocalizationManager.Localize("UI_Facebook_DuplicateAccount_Body"));
				p_popup.SetRightButtonCallback(() => { FB.LogOut();});
			}, false);
        }

		/// <summary>
		/// 連結Facebook帳號
		/// </summary>
        private void OnConnectFacebookAccount()
        {
			// Hides the mask, then offers three buttons: Cancel logs out, the center button goes
			// to OnConnectOldGame and the right button to OnConnectNewGame.
			ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Network_FB_LoginMask, false);
			PopupManager.Instance.LoadDialoguePopup(p_popup =>
			{
				p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize("UI_Facebook_FirsTime_Title"));
				p_popup.SetBodyText(LocalizationManager.Localize("UI_Facebook_FirsTime_Body"));

				// Three buttons are needed here; the old and new confirmations use two.
				p_popup.SetButtonCount(3);

				p_popup.SetButtonColor(DialoguePopup.ButtonType.Left, DefaultImageColor.ColorType.Red);
				p_popup.SetLeftButtonText(LocalizationManager.Localize("UI_Button_Cancel"));
				p_popup.SetLeftButtonCallback(() => 
				{
                    this.IsLogInSuccess = false;
                    FB.LogOut();
				});

				p_popup.SetButtonColor(DialoguePopup.ButtonType.Center, DefaultImageColor.ColorType.Yellow);
				p_popup.SetCenterButtonText(LocalizationManager.Localize("UI_Button_OldAccount"));
				p_popup.SetCenterButtonCallback(OnConnectOldGame);

				p_popup.SetButtonColor(DialoguePopup.ButtonType.Right, DefaultImageColor.ColorType.Yellow);
				p_popup.SetRightButtonText(LocalizationManager.Localize("UI_Button_NewAccount"));
				p_popup.SetRightButtonCallback(OnConnectNewGame);
			}, false);
        }

		/// <summary>
		/// 連結舊帳號
		/// </summary>
        private void OnConnectOldGame()
        {
			// Confirmation step; only OK sends the link request, using the token currently held by
			// the SDK.
			PopupManager.Instance.LoadDialoguePopup(p_popup =>
			{
				p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize("UI_Facebook_Account_Old_Connect"));
				p_popup.SetBodyText(LocalizationManager.Localize("UI_Facebook_Account_Old_Connect_Body"));

				p_popup.SetButtonCount(2);

				p_popup.SetButtonColor(DialoguePopup.ButtonType.Left, DefaultImageColor.ColorType.Red);
				p_popup.SetLeftButtonText(LocalizationManager.Localize("UI_Button_Cancel"));
				p_popup.SetLeftButtonCallback(() => 
				{
                    this.IsLogInSuccess = false;
                    FB.LogOut();
				});
				p_popup.SetRightButtonText(LocalizationManager.Localize("UI_Button_OK"));
				p_popup.SetRightButtonCallback(() =>
				{
					// The flag is set, raising its event, before the server answers; a failure
					// comes back through OnSocialLinkFail.
					this.IsLogInSuccess = true;
					m_migrateType = "old";
					HTTPRequests.FacebookSocialLinkRequest.Send(AccessToken.CurrentAccessToken.TokenString, m_migrateType);
				});
			}, false);
        }

		/// <summary>
		/// 連結新帳號
		/// </summary>
        private void OnConnectNewGame()
        {
			// Same confirmation as the old-account path, but the request carries migrate type
			// "new".
			PopupManager.Instance.LoadDialoguePopup(p_popup =>
			{
				p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize("UI_Facebook_Account_New_Connect"));
				p_popup.SetBodyText(LocalizationManager.Localize("UI_Facebook_Account_New_Connect_Body"));

				p_popup.SetButtonCount(2);

				p_popup.SetButtonColor(DialoguePopup.ButtonType.Left, DefaultImageColor.ColorType.Red);
				p_popup.SetLeftButtonText(LocalizationManager.Localize("UI_Button_Cancel"));
				p_popup.SetLeftButtonCallback(() => 
				{
                    this.IsLogInSuccess = false;
                    FB.LogOut();
				});
				p_popup.SetRightButtonText(LocalizationManager.Localize("UI_Button_OK"));
				p_popup.SetRightButtonCallback(() =>
				{
					this.IsLogInSuccess = true;
					m_migrateType = "new";
					HTTPRequests.FacebookSocialLinkRequest.Send(AccessToken.CurrentAccessToken.TokenString, m_migrateType);
				});
			}, false);
        }

        public void ShowInviteFbFriendsWin()
        {
        	// The one localized string fills the message, the data and the title of the request
        	// dialog; InviteComplete clears the restart flag set just after this call.
        	FB.AppRequest(LocalizationManager.Localize("MAIN_MENU_FB_FRIENDS_MSG"), null, null, null,
                null, LocalizationManager.Localize("MAIN_MENU_FB_FRIENDS_MSG"), LocalizationManager.Localize("MAIN_MENU_FB_FRIENDS_MSG"), InviteComplete);
            RiEngine.Instance.isIgnoreOverTimeRestart = true;
        }
        private void InviteComplete(IAppRequestResult p_result)
        {
        	// "to" holds the invited ids joined by commas, so "a,b,c" splits into 3, and that
        	// count goes to analytics.
        	if(!p_result.Cancelled && p_result.ResultDictionary.ContainsKey("to"))
        	{
        		string _friendIdList = p_result.ResultDictionary["to"].ToString();
        		if(_friendIdList != string.Empty)
        		{
        			string[] _friendCounter = _friendIdList.Split(new char[]{','});
        			Services.Get<CountlyService>().SendStoreSelectGoldShare(_friendCounter.Length);
                    ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Social_FBInviteFriendClick, null);
        		}
        	}

        	// Cleared on every outcome, including cancellation.
        	RiEngine.Instance.isIgnoreOverTimeRestart = false;
        }


  		/// <summary>
  		/// redirect=false makes the Graph API return JSON with the picture's url instead of the
  		/// image, which GetPictureComplete reads before downloading.
  		/// </summary>
  		public void LoadProfileImageFromFacebook()
  		{
  			if (m_hasInitialized && FB.IsLoggedIn)
  			{
  				FB.API("me/picture?redirect=false", HttpMethod.GET, GetPictureComplete);
  			}
  		}

  		private void GetPictureComplete(IGraphResult p_result)
  		{
  			if(p_result != null)
  			{
  				if(!string.IsNullOrEmpty(p_result.Error))
  				{
  					RiDebug.LogError(string.Format("get FB icon error:{0}", p_result.Error));
                    FB.LogOut();
                    SetProfile(null);
  				}
  				else if(p_result.ResultDictionary != null && p_result.ResultDictionary["data"] != null)
  				{
  					var imgDic = p_result.ResultDictionary["data"] as IDictionary;
  					m_profileUrl = imgDic["url"] as string;
  					if (!string.IsNullOrEmpty(m_profileUrl))
  					{
  						HTTPRequests.DownloadTextureRequest.Send(m_profileUrl, OnProfileFromFacebookReady);
  					}
  				}
  			}
  		}

  		private void OnProfileFromFacebookReady(Texture2D profile)
  		{
  			SetProfile(profile);
  		}

  		private void SetProfile(Texture2D profile)
  		{
            // The texture is not used. Only the Network_GotProfile event, which can start
            // OnGotProfile's auto-login, and UpdateIconCallback reach listeners.
            Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Network_GotProfile, null);
            // SetProfile is also called with null on the Graph error paths, so listeners get the
            // same notice on failure as on success.
            if (UpdateIconCallback != null)
            {
                UpdateIconCallback();
            }
  		}

  		/// <summary>
  		/// Uploads only with the publish_actions permission, requesting it if missing and uploading
  		/// only when the answer grants it. A logged-out player first goes through a read-permission
  		/// login, and on success the method calls itself again to repeat the checks.
  		/// </summary>
  		public void DoUploadVideo(string videoPath)
  		{
  			if (m_hasInitialized)
  			{
                // Cleared in ShareComplete, or in a login callback when the player cancels or declines.
                RiEngine.Instance.isIgnoreOverTimeRestart = true;
  				if (FB.IsLoggedIn)
  				{
  					// Logs each granted permission at error level.
  					foreach (var _p in AccessToken.CurrentAccessToken.Permissions)
  					{
                        RiDebug.LogErrorFormat("[AccessToken]: {0}", _p);
  					}

  					if (AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
  					{
  						RiDebug.Log("[FB Permissions] - have publish actions");
  						StartCoroutine(UploadVideo(videoPath));
  					}
  					else
  					{
  						RiDebug.LogWarning("[FB Permissions] - no publish actions");
  						FB.LogInWithPublishPermissions(new List<string>(){"publish_actions"}, (ILoginResult result) =>
  							{
  								if (AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
  								{
  									StartCoroutine(UploadVideo(videoPath));
  								}
  								else
  								{
  									RiDebug.LogError("[FB Permissions] - no publish actions");
  									RiEngine.Instance.isIgnoreOverTimeRestart = false;
  								}
  							});
  					}
  				}
  				else
  				{
                    RiDebug.LogError("FB is not login");

                    ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Network_FB_LoginMask, true);

                    FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, (ILoginResult result) =>
  					{
  						ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Network_FB_LoginMask, false);

  						if(result.Cancelled)
  						{
                            RiDebug.LogError("[DoUploadVideo]: Cancel login");
                            RiEngine.Instance.isIgnoreOverTimeRestart = false;
  							return;
  						}
  						// The recursive call re-checks the login and permissions; if the player is
  						// still logged out it starts another login.
  						DoUploadVideo(videoPath);
  					});
  				}
  			}
  			else
  			{
  				RiDebug.LogError("FB is not initialized");
  			}
        }

		private static IEnumerator UploadVideo(string videoPath)
		{
			yield return new WaitForEndOfFrame();
			
			RiDebug.LogFormat("[VideoPath] - {0}", videoPath);
			
			WWW www = new WWW("file://" + videoPath);
            
			while (!www.isDone)
			{
				yield return null;
                RiDebug.LogWarning("progress : " + www.progress);
			}

            RiDebug.LogFormat("[VideoSize]: {0}", www.size);

			WWWForm wwwForm = new WWWForm();
			// The upload name is always "Video.mp4", whatever the source file's name.
			wwwForm.AddBinaryData("file", www.bytes, "Video.mp4", "multipart/form-data");

			FB.API("me/videos", HttpMethod.POST, ShareComplete, wwwForm);
		}

		/// <summary>
		/// Clears the restart flag first, then handles three cases: cancelled only logs, an error
		/// shows a popup with the raw error text, and a non-empty raw result marks the share in
		/// MainGameDataManager and shows a status message.
		/// </summary>
		private static void ShareComplete(IGraphResult result)
		{
            RiEngine.Instance.isIgnoreOverTimeRestart = false;
			if(result.Cancelled)
			{
				RiDebug.LogWarning("[Share Warning] - Share Cancelled");
            }
            else if (!string.IsNullOrEmpty(result.Error))
            {
                RiDebug.LogErrorFormat("[Share Error] - {0}", result.Error);

                PopupManager.Instance.LoadDialoguePopup(p_popup =>
                {
                    p_popup.SetButtonCount(1);
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize("UI_Facebook_ShareError_Title"));
                    p_popup.SetBodyText(result.Error);
                }, false);
			}
			else if(!string.IsNullOrEmpty(result.RawResult))
			{
				RiDebug.Log("[Share] - Success on share");

                Services.Get<MainGameDataManager>().HasShard = true;

                PopupManager.Instance.ShowStatusMessagePopup(LocalizationManager.Localize("UI_Facebook_ShareComplete"));
			}
		}

        /// <summary>
        /// Needs initialization like the login; the page is opened by the coroutine below.
        /// </summary>
        public void JoinFBGroup()
        {
            if (!m_hasInitialized)
            {
                RiDebug.LogError("Need to call FaceBookManager.Initialize() first.");
                return;
            }
            StartCoroutine(OpenFacebookPage());
        }

        /// <summary>
        /// Tries the Facebook app's group link first; if the app did not pause within one second,
        /// the link was not handled, so the web group page opens instead.
        /// </summary>
        IEnumerator OpenFacebookPage()
        {
            leftApp = false;
            Application.OpenURL("fb://group/0000000000000000");
            yield return new WaitForSeconds(1);
            if (leftApp)
            {
                leftApp = false;
            }
            else
            {
                Application.OpenURL("http://www.facebook.com/groups/examplegroup/about/");
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // Any pause callback sets the flag, on pause and on resume alike, since pauseStatus is
            // not checked.
            leftApp = true;
        }
    }
}
