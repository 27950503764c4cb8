/*
 * Runs the career mode screen: it owns a CareerModeView and answers the events sent by it, by the
 * tutorial and by the network. Show(true) brings the view in, unlocks the UI and requests the
 * achievement list half a second later. When that data arrives, the server index and the current
 * country are worked out and both panels are filled. Picking a country refreshes the right panel
 * and records the choice. Start then sends Challenge_StartCareerMode, which this task also handles
 * by passing it to CareerModeService, sends StartMatch and pauses itself.
 */
namespace ELNONEX.UI.Tasks
{
	using UnityEngine;

	using ELNONEX.UI.Views;
	using ELNONEX.RB.Data;

	public class CareerModeTask : ELNONEX.StateManagement.Task
	{
		private string[] mapSpriteNames = new string[] {"Map1", "Map2", "Map3", "Map4", "Map5", "Map6", "Map7", "Map8", "Map9", "Map10"};
		private string[] flagSpriteNames = new string[] {"Flag1", "Flag2", "Flag3", "Flag4", "Flag5", "Flag6", "Flag7", "Flag8", "Flag9", "Flag10" };

		CareerModeView m_view;

		private bool m_waitGetVehiclePhysics;
		private bool m_waitGetBallPhysics;
		/// <summary>
		/// Index into the career data list, chosen by SetServerSite.
		/// </summary>
		private int serverID;
		/// <summary>
		/// The player's career play count, used as the zero-based index of the country they are on.
		/// </summary>
		private int currentCountry;
		private bool allUnlocked;
		private bool m_isLanguageModification;

		/// <summary>
		/// Set true by Show(true) and false by Pause; Show(false) leaves it unchanged.
		/// </summary>
		private bool		m_isShowing;
		
		public CareerModeTask()
		{
			m_view = new CareerModeView();
			// OnPreload runs through this callback once the view has preloaded.
			m_view.Preload(this.OnPreload);

			ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_FIRST_CAREER,EventCallback_GetFirstCareerMaskData);
			ListenForEvent (EGameEvents.FTUE_GET_MASK_DATA_CAREER_PLAY_BUTTON, EventCallback_GetCareerPlayMaskData);
			ListenForEvent(EGameEvents.Challenge_StartCareerMode, EventCallback_StartCarrirMode);
			ListenForEvent(EGameEvents.Network_GotAchievementListData, EventCallback_GotAchievementListData, false);
			ListenForEvent(EGameEvents.UI_CAREER_BackButton, OnBackButtonClicked, false);
			ListenForEvent(EGameEvents.UI_CAREER_SelectCountry, SetRightView, false);
			ListenForEvent(EGameEvents.UI_CAREER_StartMatch, OnStartGroupMatchClick, false);
		}

		public bool IsShowing()
		{
			return m_isShowing;
		}
		
		private void OnPreload()
		{
			
			m_view.SetCountryBtnIndex ();
		}
		
		public override void Destroy()
		{
			base.Destroy();

			if(m_view != null)
			{
				m_view.Destroy();
			}
		}
		
		#region IStateManagement
		public override void Pause()
		{
			// The UI is locked here; Show(true) sends the matching unlock.
			m_view.TransitionOut(null);
			ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.EVENT_UI_LOCK, true);

			m_isShowing = false;
		}
		
		public override void Resume()
		{
			Show(true);
		}
		
		public override void Show(bool show)
		{
			if(show)
			{
				m_view.TransitionIn(null);
				ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode = GameMode.Normal;
				ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.EVENT_UI_LOCK, false);

				ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.TopBar_Change, true);

				m_isShowing = true;

				ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.BACKGOURND_HIGHLIGHT_CONTROL, true);
				ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UITopBar_Change, 372);
				ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.TopBar_HighLight, false);

				// The list is requested again on every Show(true), after a 0.5 second delay rather
				// than at once.
				ELNONEX.Utils.Services.Get<TimerManager>().Schedule( 
					0.5f, 
					delegate 
					{
						ELNONEX.HTTPRequests.AchievementListRequest.Send();
					} 
				);
			}
		}
		#endregion
		
		public override void Update( float deltaTime )
		{
		}

		/// <summary>
		/// Maps the home server name to a data index: "nam-1" gives 1; "asia-1", "asia-2" and
		/// "china" give 3; "sam-1" and any other name give 0. Index 2 is never chosen.
		/// </summary>
		private void SetServerSite()
		{
			string curServer = string.Empty;

			curServer = ServIns.GameSettingsService.Data.PvpHomeServer;

			if( curServer == "nam-1" )
			{
				serverID = 1;
			}
			else if( curServer == "sam-1" )
			{
				serverID = 0;
			}
			else if( curServer == "asia-1" || curServer == "asia-2" || curServer == "china" )
			{
				serverID = 3;
			}
			else
			{
				// default
				serverID = 0;
			}
		}

		public void OnUpdateAchievementListData()
		{
			SetServerSite();
			// The play count doubles as the country index, so a count of 3 marks the fourth
			// country as current.
			currentCountry = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer (false).CareerModePlayedTimes;
			// Playing every country marks the whole route unlocked; for example, with 10
			// countries a played count of 10 or more sets it, and it is never reset back to false
			// here.
			if (currentCountry >= m_view.GetCountiesNumber ()) {
				allUnlocked = true;
			}
			m_view.SetLeftViews (serverID, currentCountry);
			SetRightView (currentCountry);
		}
		
		public ELNONEX.Event.EventResult SetRightView( object data )
		{
			// The data must be a boxed int; it comes from the country select event or from the
			// direct call in OnUpdateAchievementListData.
			int country = (int)data;
			
			CareerModeService.CareerDataRoot root = ELNONEX.Utils.Services.Get <CareerModeService>().GetDatas();
			// The choice is stored so that OnStartGroupMatchClick can read it when the match
			// starts.
			ELNONEX.Utils.Services.Get <CareerModeService>().SelectedCountry = country;
			this.m_view.ResetAllNodesScale();
			// SetServerSite must have run first, since serverID picks the entry in root.datas.
			CareerModeService.CareerData currentCareer = root.datas[ serverID ];
			
			this.SetFlagSprite(country);
			this.SetMapSprite(country);
			this.m_view.SetRightView(currentCareer, country );
			// Go shows only for the current country while the route is still open: with
			// currentCountry 3, picking country 2 hides it.
			this.m_view.SetGoButton( country == currentCountry && !allUnlocked );
			return null;
		}

		public void SetFlagSprite(int index)
		{
		}

		public void SetMapSprite(int index)
		{
		}
		
		public ELNONEX.Event.EventResult OnStartGroupMatchClick( object data )
		{
		    SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_CLICK);

			LocalPlayerCtrl p = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer(false);
			
			ELNONEX.Utils.Services.Get<NetworkDataManager>().IsReMatch = false;
			
			if( p == null )
			{
				RiDebug.LogError("Fatal error, unable to get player data!");
				return null ;
			}
			
			GameEventTypes.StartCareerModeData args = new GameEventTypes.StartCareerModeData();
			// The stored index is zero-based and is sent one-based: selecting index 3 sends
			// countryId 4.
			args.countryId = ELNONEX.Utils.Services.Get <CareerModeService>().SelectedCountry  + 1;
			args.careerId = 1;

			// Order matters: the career match is set up through this task's own handler before
			// StartMatch is sent, and Pause then locks the UI.
			ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent( EGameEvents.Challenge_StartCareerMode, args );
			ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.StartMatch);
			this.Pause();
			return null;
		}
		
		public ELNONEX.Event.EventResult OnBackButtonClicked( object data )
		{
			ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UIMainMenu_ShowClassic);
			return null;
		}

		private ELNONEX.Event.EventResult EventCallback_GetFirstCareerMaskData(object eventData)
		{
			// The tutorial mask is sized to the first country node, and the result is flagged as
			// handled.
			FtueMaskController.FtueMaskData maskData = new FtueMaskController.FtueMaskData();
			maskData.position = m_view.GetFirstNodePosition();
			maskData.sizeDelta = m_view.GetFirstNodeSizeDelta();
						
			return new ELNONEX.Event.EventResult ( true, maskData );
		}
		

		private ELNONEX.Event.EventResult EventCallback_GetCareerPlayMaskData(object eventData)
		{
			FtueMaskController.FtueMaskData maskData = new FtueMaskController.FtueMaskData();
			maskData.position = m_view.GetPlayButtonPosition();
			maskData.sizeDelta = m_view.GetPlayButtonSizeDelta();
			
			return new ELNONEX.Event.EventResult ( true, maskData );
		}

		private ELNONEX.Event.EventResult EventCallback_StartCarrirMode( object args )
		{
			var data = (GameEventTypes.StartCareerModeData)args;

			ELNONEX.Utils.Services.Get <CareerModeService>().StartCareerMatch(data);
			return null;
		}
		
		private ELNONEX.Event.EventResult EventCallback_GotAchievementListData( object eventData )
		{
			OnUpdateAchievementListData();
			return null;
		}

		/// <summary>
		/// Runs at most once per task because of the flag. Chinese system languages move the title
		/// to Y 25, while every other language only sets the flag.
		/// </summary>
		private void TextModification_Language()
		{
			if (m_isLanguageModification == false)
			{
				switch (Application.systemLanguage)
				{
				case SystemLanguage.ChineseSimplified:
				case SystemLanguage.ChineseTraditional:
				case SystemLanguage.Chinese:
					m_view.SetTitleTextPosY (25f);
					break;
				}
				m_isLanguageModification = true;
			}
		}
	}
}
