/*
 * Moves the lobby cameras between four tab views (garage, matches, leaderboard, social) with
 * iTween. The arena camera, found under "LobbyBG" in Awake, flies between fixed local poses, and
 * the garage camera, taken from the GarageController on the current page, slides between a start
 * point and an end point. Each On…UI entry point stores its target in _UIIndex, works out which
 * view the arena camera is nearest by its distance to MatchesPoint and LeaderPoint, and then
 * starts a transition. The transition is finished either by iTween oncomplete callbacks, called by
 * method name, or by TurnEnd, which clears IsTransitioning, turns the event system back on and
 * shows the tab's bar UI. The class also creates and destroys the arena background prefab.
 */
using System;
using System.Collections;
using UnityEngine;

using ELNONEX.Event;
using ELNONEX.Utils;

using UnityStandardAssets.ImageEffects;

public class LobbyController : MonoBehaviour
{
	#region Member Variables

	/// <summary>
	/// Values stored in _UIIndex and switched on in OtherBack, ArenaMoveIn, MoveOutEnd and TurnEnd.
	/// TurnEnd has no GarageIdx case, so for the garage it leaves the transition state alone.
	/// </summary>
	private const int 		GarageIdx = 1;
	private const int		MatchesIdx = 2;
	private const int		BoardIdx = 3;
	private const int		SocialIdx = 4;

	[SerializeField]
	BottomTabBar				_BarManager = null;

	/// <summary>
	/// All poses are local, matching the "islocal" flag that every tween passes. The garage camera
	/// tweens to the start point when moving in and to the end point when moving out.
	/// </summary>
	Vector3 GarageCamStartPoint = new Vector3(0f, 0.67f, -1.7f);
	Vector3 GarageCamEndPoint = new Vector3(1.7f, 0.9f, 6.11f);
	Vector3 MatchesPoint = new Vector3(-1.3f, 3.8f, -0.6f);
	/// <summary>
	/// A zero Euler rotation: the matches view looks straight down the parent's forward axis.
	/// </summary>
	Vector3 MatchesRotation = new Vector3();
	
	Vector3 LeaderPoint = new Vector3(-1.3f, 2.6f, -11f);
	Vector3 LeaderRotation = new Vector3(15f, 173f, 0f);

	Vector3 SocialPoint = new Vector3(0f, 4.5f, 0f);
	Vector3 SocialRotation = new Vector3(20f, 90f, 0f);

	GameObject				_LobbyBG = null;
	GameObject				_ArenaCam = null;
	GameObject				_LobbyArena = null;

	GameObject				_GarageCam = null;
	GameObject				_GarageDoor = null;
	GameObject				_GarageHanger = null;
	MotionBlur				motionBlur = null;
	
	/// <summary>
	/// Lets MoveInEnd run once per GarageMoveIn, which sets this false. Both the iTween callback
	/// and a 0.25 s timer call MoveInEnd.
	/// </summary>
	bool					m_movedIn = true;

	bool					m_isTransitioning = false;

	/// <summary>
	/// The target tab. It is set at the start of each entry point and read later by the completion
	/// callbacks, so it must not change while a tween is running.
	/// </summary>
	int						_UIIndex = GarageIdx;

	
	Material				_DoorMaterial = null;
	
	/// <summary>
	/// Set to zero before each garage exit; OpenDoor counts up from it.
	/// </summary>
	float					time_1 = 0f;
	#endregion // Member Variables

	private ELNONEX.Event.GameEventListener	m_eventListener = null;

	public bool                     IsTransitioning {
		get { return m_isTransitioning;}
		private set {
			m_isTransitioning = value;
			// Shows the bottom bar's mask object while the flag is true and hides it when the flag
			// is false.
			_BarManager.m_goMask.SetActive (value);
		}
	}

	void Awake()
	{
		_LobbyBG = GameObject.Find("LobbyBG");
		// Throws if "LobbyBG" or its "Camera" child does not exist. The arena camera starts
		// disabled until a transition or SetArenaCam turns it on.
		_ArenaCam = _LobbyBG.transform.Find("Camera").gameObject;
		_ArenaCam.GetComponent<Camera>().enabled = false;

		this.m_eventListener = new ELNONEX.Event.GameEventListener();

		// Perform event registration.
		this.m_eventListener.ListenForEvent(EGameEvents.Lobby_SocialToggleClicked,	OnSocialToggleClicked);
	}
	
	public void OnGarageUI()
	{
		// Nothing to do if the garage page is already open.
		if( ManagerComponent<PopupManager>.Instance.InGarage )
			return;

		IsTransitioning = true;
		ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(true);
		ManagerComponent<MainUiManager>.Instance.InActiveEventSystem();
		_UIIndex = GarageIdx;

		// When the current page is neither the garage nor one of the three arena pages, no arena
		// view is showing. OtherBack places the garage camera at its start pose and GarageMoveIn
		// plays the entry. The flag and event system are restored at once here, without waiting
		// for MoveInEnd.
		if( !ManagerComponent<PopupManager>.Instance.InGarage &&
		   !ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("MatchSelectionUi") &&
		   !ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("LeaderBoardUi") && 
		   !ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("SocialUI"))
		{
			OtherBack();
			GarageMoveIn();
			IsTransitioning = false;
			ManagerComponent<MainUiManager>.Instance.ActiveEventSystem();
			return;
		}

		if( ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("MatchSelectionUi") )
		{
			// Resets the match selection page before the camera leaves it.
			ManagerComponent<PopupManager>.Instance.GetCurrentBasePage().GetComponent<MatchSelectionUi>().ResetMatchSelectionUi();
		}

		// Example: with the camera at MatchesPoint, Dis is 0 and BoardDis is √(1.2² + 10.4²) ≈
		// 10.47. With the camera at SocialPoint, Dis ≈ 1.59 and BoardDis ≈ 11.24, so the social
		// view also counts as near matches.
		float Dis = (_ArenaCam.transform.localPosition - MatchesPoint).magnitude;
		float BoardDis = (_ArenaCam.transform.localPosition - LeaderPoint).magnitude;
		bool needResetSelection = false;
		if( ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("MatchSelectionUi") ||
		    ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("LeaderBoardUi") ||
		    ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("SocialUI"))
		{
			needResetSelection = true;
		}
		_BarManager.ShowGarageUi();
		// Both distances are over 5 units, so the camera is at neither arena view; only the bar UI
		// switches and no animation plays.
		if( Dis > 5f && BoardDis > 5f )
		{
			IsTransitioning = false;
			ManagerComponent<MainUiManager>.Instance.ActiveEventSystem();
			return;
		}

		if( null == _GarageCam )
		{
			GetGarageObj();
		}

		// Parks the garage camera at its exit pose and disabled; GarageMoveIn later enables it and
		// tweens it to the start point.
		if( needResetSelection )
		{
			_GarageCam.transform.localPosition = GarageCamEndPoint;
			_GarageCam.GetComponent<Camera>().enabled = false;
		}

		// Both paths end in ArenaMoveOut, whose completion callback calls GarageMoveIn.
		if( Dis > BoardDis )
		{
			// board is closer
			LeaderBoardToGarage();
		}
		else
		{
			// matches is closer
			MatchesToGarage();
		}
	}
	
	public void OnMatchesUI()
	{
		if( ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("MatchSelectionUi") )
		{
			return;
		}

		IsTransitioning = true;
		ManagerComponent<MainUiManager>.Instance.InActiveEventSystem();
		_UIIndex = MatchesIdx;
		// Unlike the other entry points, SocialUI is not excluded here, so from the social page
		// the distance check below runs instead of OtherBack.
		if( !ManagerComponent<PopupManager>.Instance.InGarage &&
		    !ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("MatchSelectionUi") &&
		    !ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("LeaderBoardUi"))
		{
			OtherBack();
			IsTransitioning = false;
			ManagerComponent<MainUiManager>.Instance.ActiveEventSystem();
			return;
		}

		if( ManagerComponent<PopupManager>.Instance.InGarage )
		{
			// Starts the garage page's close animation before the camera leaves.
			OnGarageScreenClosed();
		}

		float Dis = (_ArenaCam.transform.localPosition - MatchesPoint).magnitude;
		float BoardDis = (_ArenaCam.transform.localPosition - LeaderPoint).magnitude;
		// Far from both arena views means the garage view. The event system comes back at once,
		// while IsTransitioning stays true until MoveOutEnd.
		if( Dis > 5f && BoardDis > 5f)
		{
			if( null == _GarageCam )
			{
				GetGarageObj();
			}
			time_1 = 0f;
			
			GarageToMatches();
			ManagerComponent<MainUiManager>.Instance.ActiveEventSystem();
			return;
		}
		
		if( Dis > BoardDis )
		{
			// board is closer
			LeaderBoardToMatches();
		}
		else
		{
			// matches is closer
			TurnEnd();
		}
	}
	
	/// <summary>
	/// Does not set IsTransitioning or turn off the event system itself; TurnToLeader and
	/// GarageMoveOut set the flag when they start.
	/// </summary>
	public void OnLeaderBoardUI()
	{
		if( ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("LeaderBoardUi") )
		{
			return;
		}

		_UIIndex = BoardIdx;
		
		if( !ManagerComponent<PopupManager>.Instance.InGarage &&
		    !ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("MatchSelectionUi") &&
		    !ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("LeaderBoardUi") && 
		   !ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("SocialUI"))
		{
			OtherBack();
			return;
		}

		if( ManagerComponent<PopupManager>.Instance.InGarage )
		{
			OnGarageScreenClosed();
		}
		
		float Dis = (_ArenaCam.transform.localPosition - MatchesPoint).magnitude;
		float BoardDis = (_ArenaCam.transform.localPosition - LeaderPoint).magnitude;
		if( Dis > 5f && BoardDis > 5f )
		{
			if( null == _GarageCam )
			{
				GetGarageObj();
			}
			time_1 = 0f;
			
			GarageToLeaderBoard();
			
			return;
		}
		
		// Example: at MatchesPoint, BoardDis ≈ 10.47 > Dis = 0, so the camera turns toward the
		// board. At LeaderPoint the camera is already in place, and TurnEnd only switches the bar
		// UI.
		if( BoardDis > Dis )
		{
			// matches is closer
			MatchesToLeaderBoard();
		}
		else
		{
			// board is closer
			TurnEnd();
		}
	}

	public void OnSocialUI()
	{
		if( ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("SocialUI") )
		{
			return;
		}

		_UIIndex = SocialIdx;
		
		if( !ManagerComponent<PopupManager>.Instance.InGarage &&
		    !ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("MatchSelectionUi") &&
		    !ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("LeaderBoardUi") && 
		   !ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("SocialUI"))
		{
			OtherBack();
			return;
		}

		if( ManagerComponent<PopupManager>.Instance.InGarage )
		{
			OnGarageScreenClosed();
		}
		
		float Dis = (_ArenaCam.transform.localPosition - MatchesPoint).magnitude;
		float BoardDis = (_ArenaCam.transform.localPosition - LeaderPoint).magnitude;
		if( Dis > 5f && BoardDis > 5f )
		{
			if( null == _GarageCam )
			{
				GetGarageObj();
			}
			time_1 = 0f;
			
			GarageToSocial();
			
			return;
		}
		
		// Example: at LeaderPoint, Dis ≈ 10.47 > BoardDis = 0, so the else branch turns from the
		// board.
		if( BoardDis > Dis )
		{
			// matches is closer
			MatchesToSocial();
		}
		else
		{
			// board is closer
			LeaderBoardToSocial();
		}
	}

	public void SetCameraEnabled( bool enabled )
	{
		_ArenaCam.GetComponent<Camera>().enabled = enabled;
	}

	/// <summary>
	/// Jumps straight to the target tab when the current page is not camera-driven. The garage case
	/// swaps cameras without a tween, while the arena cases reuse the turn transitions.
	/// </summary>
	void OtherBack()
	{
		switch(_UIIndex)
		{
		case GarageIdx:
				_BarManager.ShowGarageUi();
				// GetGarageObj fills _GarageCam only while the garage page is current.
				if( null == _GarageCam )
				{
					GetGarageObj();
				}
				_GarageCam.transform.localPosition = GarageCamStartPoint;
				_GarageCam.GetComponent<Camera>().enabled = true;
				_ArenaCam.GetComponent<Camera>().enabled = false;
				ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(true);
				break;
		case MatchesIdx:
			_ArenaCam.GetComponent<Camera>().enabled = true;
			// LeaderBoardToMatches leads to TurnToMatches, which runs TurnEnd and then tweens to
			// the matches pose from wherever the camera is.
			LeaderBoardToMatches();
			ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(false);
			break;
		case BoardIdx:
			_ArenaCam.GetComponent<Camera>().enabled = true;
			MatchesToLeaderBoard();
			ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(true);
			break;
		case SocialIdx:
			_ArenaCam.GetComponent<Camera>().enabled = true;
			MatchesToSocial();
			ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(true);
			break;
		}
	}

	/// <summary>
	/// Each route first stops any tween on both cameras so a new transition does not fight a
	/// running one. Several routes share the same body and differ only in their name.
	/// </summary>
	void GarageToMatches()
	{
		StopAllTween();
		GarageMoveOut();
	}
	
	void GarageToLeaderBoard()
	{
		StopAllTween();
		GarageMoveOut();
	}

	void GarageToSocial()
	{
		StopAllTween();
		GarageMoveOut();
	}

	void MatchesToGarage()
	{
		StopAllTween();
		ArenaMoveOut();
	}

	void MatchesToLeaderBoard()
	{
		StopAllTween();
		TurnToLeader();
	}

	void MatchesToSocial()
	{
		StopAllTween();
		TurnToSocial();
	}

	void LeaderBoardToGarage()
	{
		StopAllTween();
		ArenaMoveOut();
	}
	
	void LeaderBoardToMatches()
	{
		StopAllTween();
		TurnToMatches();
	}

	void LeaderBoardToSocial()
	{
		StopAllTween();
		TurnToSocial();
	}
	
	// Garage MoveOut -----------------------------------------	
	public void GarageMoveOut()
	{
		// Needs motionBlur and _GarageCam from GetGarageObj. The garage camera slides out over 0.2
		// s while ArenaMoveIn moves the arena camera over 0.3 s, and the arena tween's MoveOutEnd
		// ends the transition.
		IsTransitioning = true;
		time_1 = 0f;		
		// enable blur
		motionBlur.enabled = true;
		_ArenaCam.GetComponent<Camera>().enabled = true;

		Hashtable cameraMoveParams = new Hashtable();
		cameraMoveParams.Add("position", GarageCamEndPoint);
		cameraMoveParams.Add("islocal", true);
		cameraMoveParams.Add("time", 0.2f);
		cameraMoveParams.Add("easetype", iTween.EaseType.easeInCubic);
		// No oncomplete method name is given, so this tween triggers no callback.
		cameraMoveParams.Add("oncompletetarget", gameObject);
		iTween.MoveTo(_GarageCam, cameraMoveParams);

		ArenaMoveIn();

		// start garage ui screen closed animation
		OnGarageScreenClosed();
	}
	
	private void OnGarageScreenOpened()
	{
		// Assumes the current base page carries a GarageUi component, as both garage screen
		// helpers do.
		ManagerComponent<PopupManager>.Instance.GetCurrentBasePage().GetComponent<GarageUi>().OnGarageScreenOpened();
	}
	
	private void OnGarageScreenClosed()
	{
		ManagerComponent<PopupManager>.Instance.GetCurrentBasePage().GetComponent<GarageUi>().OnGarageScreenClosed();
	}

	// ARENA MoveIn -----------------------------------------
	public void ArenaMoveIn()
	{
		// The target pose comes from _UIIndex; GarageIdx and MatchesIdx both go to the matches
		// pose.
		_GarageCam.GetComponent<Camera>().enabled = false;

		Hashtable cameraMoveParams = new Hashtable();
		if( _UIIndex == BoardIdx)
		{
			cameraMoveParams.Add("position", LeaderPoint);
		}
		else if( _UIIndex == SocialIdx )
		{
			cameraMoveParams.Add("position", SocialPoint);
		}
		else
		{
			cameraMoveParams.Add("position", MatchesPoint);
		}
		cameraMoveParams.Add("easetype", iTween.EaseType.easeOutCubic);
		cameraMoveParams.Add("islocal", true);
		cameraMoveParams.Add("time", 0.3f);
		// iTween calls this method by name on this GameObject, so MoveOutEnd must stay public and
		// keep its name.
		cameraMoveParams.Add("oncomplete", "MoveOutEnd");
		cameraMoveParams.Add("oncompletetarget", gameObject);
		iTween.MoveTo(_ArenaCam, cameraMoveParams);
		
		cameraMoveParams.Clear();
		if( _UIIndex == BoardIdx)
		{
			cameraMoveParams.Add("rotation", LeaderRotation);
		}
		else if( _UIIndex == SocialIdx )
		{
			cameraMoveParams.Add("rotation", SocialRotation);
		}
		else
		{
			cameraMoveParams.Add("rotation", MatchesRotation);
		}
		cameraMoveParams.Add("islocal", true);
		cameraMoveParams.Add("time", 0.3f);
		// The rotation tween has no callback; the position tween above decides when the move ends.
		iTween.RotateTo(_ArenaCam, cameraMoveParams);
	}
	
	public void MoveOutEnd()
	{
		IsTransitioning = false;
		ManagerComponent<MainUiManager>.Instance.ActiveEventSystem();
		// GarageIdx matches no branch, so the bar UI stays as it is.
		if(_UIIndex == MatchesIdx)
			_BarManager.ShowMatchesUi();
		else if( _UIIndex == BoardIdx )
			_BarManager.ShowLeaderboardUi();
		else if( _UIIndex == SocialIdx )
			_BarManager.ShowSocialUi();
	}
	
	// ARENA MoveOut -----------------------------------------
	public void ArenaMoveOut()
	{
		// Swings the arena camera to a fixed side pose over 0.3 s and then calls GarageMoveIn.
		// motionBlur must already have been fetched by GetGarageObj.
		IsTransitioning = true;
		motionBlur.enabled = true;
		
		Hashtable cameraMoveParams = new Hashtable();
		cameraMoveParams.Add("position", new Vector3(-10.5f, 0.7f, -0.6f));
		cameraMoveParams.Add("easetype", iTween.EaseType.easeInCubic);
		cameraMoveParams.Add("islocal", true);
		cameraMoveParams.Add("time", 0.3f);
		cameraMoveParams.Add("oncomplete", "GarageMoveIn");
		cameraMoveParams.Add("oncompletetarget", gameObject);
		iTween.MoveTo(_ArenaCam, cameraMoveParams);

		cameraMoveParams.Clear();
		cameraMoveParams.Add("rotation", new Vector3(20f, 65f, 0f));
		cameraMoveParams.Add("islocal", true);
		cameraMoveParams.Add("time", 0.3f);
		iTween.RotateTo(_ArenaCam, cameraMoveParams);
	}
	
	public void GarageMoveIn()
	{
		_GarageCam.GetComponent<Camera>().enabled = true;
		_ArenaCam.GetComponent<Camera>().enabled = false;

		// Arms MoveInEnd. The tween below completes after 0.2 s and the timer after 0.25 s, and
		// whichever call comes first finishes the move-in while the other returns at the guard.
		m_movedIn = false;

		Hashtable cameraMoveParams = new Hashtable();
		cameraMoveParams.Add("position", GarageCamStartPoint);
		cameraMoveParams.Add("islocal", true);
		cameraMoveParams.Add("time", 0.2f);
		cameraMoveParams.Add("easetype", iTween.EaseType.easeOutCubic);
		cameraMoveParams.Add("oncomplete", "MoveInEnd");
		cameraMoveParams.Add("oncompletetarget", gameObject);
		iTween.MoveTo(_GarageCam, cameraMoveParams);
		
		OnGarageScreenOpened();

		// MoveInEnd still runs even if StopAllTween cancels the garage tween before its callback.
		Services.Get<ELNONEX.TimerManager>().Schedule(0.25f, (timer) => {
			MoveInEnd();
			return;
		}, null, false);
	}
	
	public void MoveInEnd()
	{
		if (m_movedIn) {
			return;
		}

		m_movedIn = true;
		// Turns off the blur that GarageMoveOut or ArenaMoveOut turned on.
		motionBlur.enabled = false;
		IsTransitioning = false;
		ManagerComponent<MainUiManager>.Instance.ActiveEventSystem();
	}

	public void TurnToLeader()
	{
		IsTransitioning = true;
		// TurnEnd runs before the tweens start, so the target bar UI appears at once and
		// IsTransitioning is already false again for the arena indices. OnTurnToLeaderComplete
		// clears it once more at the end.
		TurnEnd();

		Hashtable cameraMoveParams = new Hashtable();
		cameraMoveParams.Add("rotation", LeaderRotation);
		cameraMoveParams.Add("easetype", iTween.EaseType.easeOutQuint);
		cameraMoveParams.Add("islocal", true);
		cameraMoveParams.Add("time", 0.3f);
		cameraMoveParams.Add("oncomplete", "OnTurnToLeaderComplete");
		cameraMoveParams.Add("oncompletetarget", gameObject);
		iTween.RotateTo(_ArenaCam, cameraMoveParams);
		
		cameraMoveParams.Clear();
		cameraMoveParams.Add("position", LeaderPoint);
		cameraMoveParams.Add("easetype", iTween.EaseType.easeOutQuint);
		cameraMoveParams.Add("islocal", true);
		cameraMoveParams.Add("time", 0.2f);
		// Starting 0.1 s late and lasting 0.2 s, the move ends at 0.3 s, together with the
		// rotation.
		cameraMoveParams.Add("delay", 0.1f);
		iTween.MoveTo(_ArenaCam, cameraMoveParams);
	}

	public void OnTurnToLeaderComplete()
	{
		IsTransitioning = false;
		ManagerComponent<MainUiManager>.Instance.ActiveEventSystem();
	}

	public void TurnToSocial()
	{
		IsTransitioning = true;
		TurnEnd();
		
		Hashtable cameraMoveParams = new Hashtable();
		cameraMoveParams.Add("rotation", SocialRotation);
		cameraMoveParams.Add("easetype", iTween.EaseType.easeOutQuint);
		cameraMoveParams.Add("islocal", true);
		cameraMoveParams.Add("time", 0.3f);
		cameraMoveParams.Add("oncomplete", "OnTurnToSocialComplete");
		cameraMoveParams.Add("oncompletetarget", gameObject);
		iTween.RotateTo(_ArenaCam, cameraMoveParams);
		
		cameraMoveParams.Clear();
		cameraMoveParams.Add("position", SocialPoint);
		cameraMoveParams.Add("easetype", iTween.EaseType.easeOutQuint);
		cameraMoveParams.Add("islocal", true);
		cameraMoveParams.Add("time", 0.2f);
		cameraMoveParams.Add("delay", 0.1f);
		iTween.MoveTo(_ArenaCam, cameraMoveParams);
	}

	public void OnTurnToSocialComplete()
	{
		IsTransitioning = false;
		ManagerComponent<MainUiManager>.Instance.ActiveEventSystem();
	}

	public void TurnToMatches()
	{
		IsTransitioning = true;
		TurnEnd();
		
		Hashtable cameraMoveParams = new Hashtable();
		cameraMoveParams.Add("rotation", MatchesRotation);
		cameraMoveParams.Add("easetype", iTween.EaseType.easeOutQuint);
		cameraMoveParams.Add("islocal", true);
		// Here the rotation is the delayed one (0.1 s + 0.2 s), and the 0.3 s position tween
		// carries the completion callback.
		cameraMoveParams.Add("time", 0.2f);
		cameraMoveParams.Add("delay", 0.1f);
		iTween.RotateTo(_ArenaCam, cameraMoveParams);
		
		cameraMoveParams.Clear();
		cameraMoveParams.Add("position", MatchesPoint);
		cameraMoveParams.Add("easetype", iTween.EaseType.easeInQuint);
		cameraMoveParams.Add("islocal", true);
		cameraMoveParams.Add("time", 0.3f);
		cameraMoveParams.Add("oncomplete", "OnTurnToMatchesComplete");
		cameraMoveParams.Add("oncompletetarget", gameObject);
		iTween.MoveTo(_ArenaCam, cameraMoveParams);
	}

	public void OnTurnToMatchesComplete()
	{
		IsTransitioning = false;
		ManagerComponent<MainUiManager>.Instance.ActiveEventSystem();
	}

	/// <summary>
	/// Snaps quickly to the matches pose (0.1 s) and then chains into ArenaMoveOut and
	/// GarageMoveIn. It does not set IsTransitioning; ArenaMoveOut does that when it starts.
	/// </summary>
	public void TurnToMatches2()
	{
		Hashtable cameraMoveParams = new Hashtable();
		cameraMoveParams.Add("rotation", MatchesRotation);
		cameraMoveParams.Add("easetype", iTween.EaseType.easeOutQuint);
		cameraMoveParams.Add("islocal", true);
		cameraMoveParams.Add("time", 0.1f);
		cameraMoveParams.Add("oncomplete", "ArenaMoveOut");
		cameraMoveParams.Add("oncompletetarget", gameObject);
		iTween.RotateTo(_ArenaCam, cameraMoveParams);
		
		cameraMoveParams.Clear();
		cameraMoveParams.Add("position", MatchesPoint);
		cameraMoveParams.Add("easetype", iTween.EaseType.easeInQuint);
		cameraMoveParams.Add("islocal", true);
		cameraMoveParams.Add("time", 0.1f);
		iTween.MoveTo(_ArenaCam, cameraMoveParams);
	}

	public void TurnEnd()
	{
		// Turns the arena camera back on for callers that reach this method with it disabled, such
		// as routes from the garage.
		if( !_ArenaCam.GetComponent<Camera>().enabled )
		{
			_ArenaCam.GetComponent<Camera>().enabled = true;
		}
		switch(_UIIndex)
		{
		case MatchesIdx:
			_BarManager.ShowMatchesUi();
			IsTransitioning = false;
			ManagerComponent<MainUiManager>.Instance.ActiveEventSystem();
			break;
		case BoardIdx:
			_BarManager.ShowLeaderboardUi();
			IsTransitioning = false;
			ManagerComponent<MainUiManager>.Instance.ActiveEventSystem();
			break;
		case SocialIdx:
			_BarManager.ShowSocialUi();
			IsTransitioning = false;
			ManagerComponent<MainUiManager>.Instance.ActiveEventSystem();
			break;
		}
	}

	/// <summary>
	/// Clears the transition state and puts the arena camera at the matches position without
	/// changing its rotation.
	/// </summary>
	public void ForceResetAndDefaultOnMatchPage()
	{
		IsTransitioning = false;
		ManagerComponent<MainUiManager>.Instance.ActiveEventSystem();
		if( null != _ArenaCam )
		{
			_ArenaCam.transform.localPosition = MatchesPoint;
		}
	}

	void StopAllTween()
	{
		if( null != _ArenaCam )
		{
			// iTween.Stop removes the object's tweens without firing their oncomplete callbacks,
			// so the next transition is responsible for ending the transition state.
			iTween.Stop( _ArenaCam );
		}
		if( null != _GarageCam )
		{
			iTween.Stop( _GarageCam );
		}
	}

	public void GetGarageObj()
	{
		// Outside the garage page the fields keep their previous values, which may still be null.
		if( !ManagerComponent<PopupManager>.Instance.InGarage )
			return;

		_GarageCam = ManagerComponent<PopupManager>.Instance.GetCurrentBasePage().GetComponent<GarageController>().GarageCam;

		_GarageHanger = ManagerComponent<PopupManager>.Instance.GetCurrentBasePage().GetComponent<GarageController>().GarageHanger;
		// This blur is the one GarageMoveOut, ArenaMoveOut and MoveInEnd turn on and off.
		motionBlur = _GarageCam.GetComponent<MotionBlur> ();
		ApplyShader.ReassignShader (motionBlur.gameObject);
	}
	
	public void CreateArenaBG(string arenaName)
	{
		string path = arenaName + "_Bullet.prefab";
		// Example: "Arenas/Desert" gives path "Arenas/Desert_Bullet.prefab" and part name
		// "desert_bullet". With no '/', LastIndexOf returns -1, so Remove(0, 0) keeps the whole
		// name.
		string partName = arenaName.Remove(0, arenaName.LastIndexOf('/')+1);
		partName = partName.ToLower() + "_bullet";
		
		if( null != _LobbyArena )
		{
			// Only one arena background exists at a time; the previous one is destroyed first.
			GameObject.Destroy(_LobbyArena);
			_LobbyArena = null;
		}

		_LobbyArena = GameObject.Instantiate(Services.Get<ELNONEX.ResourceManager>().Load(path, partName) as GameObject);
		// Parented under LobbyBG at its origin with unit scale, so it shares the arena camera's
		// local space.
		_LobbyArena.transform.parent = _LobbyBG.transform;
		_LobbyArena.transform.localPosition = Vector3.zero;
		_LobbyArena.transform.localScale = Vector3.one;
		_LobbyArena.name = "ArenaBg";

		ApplyShader.ReassignShader (_LobbyArena);
	}
	
	public void DestroyArenaBG()
	{
		_ArenaCam.GetComponent<Camera>().enabled = false;
		GameObject.Destroy(_LobbyArena);
		_LobbyArena = null;
		// Forces a managed garbage collection right after the arena is released.
		System.GC.Collect();
	}

	public void SetArenaCam(bool _open)
	{
		_ArenaCam.GetComponent<Camera> ().enabled = _open;
	}

	public void ResetMatchPoint()
	{
		_ArenaCam.transform.localPosition = MatchesPoint;
		_ArenaCam.transform.localRotation = Quaternion.Euler( MatchesRotation );
	}

	IEnumerator OpenDoor()
	{
		while (time_1 < 0.2f)
		{
			time_1 += Time.deltaTime;
			// t rises from 0 to 1 over 0.2 s. Because each frame lerps from the current colour,
			// the alpha falls faster than linearly; for example, at t = 0.5 half of the remaining
			// alpha goes in one frame.
			float t = time_1/0.2f;
			Color c = _DoorMaterial.color;
			c.a = 0f;
			_DoorMaterial.color = Color.Lerp(_DoorMaterial.color, c, t);
			yield return 0;
		}
		yield return 0;
	}

	void CloseDoor()
	{
		// Sets an opaque black door colour at once, with no fade.
		Color c = Color.black;
		c.a = 1f;
		_DoorMaterial.color = c;
	}

	#region Event Handlers

	private ELNONEX.Event.EventResult OnSocialToggleClicked(object eventData)
	{
		// Routes the social toggle event into the same path as the social tab; the null result
		// ends processing.
		OnSocialUI();
		
		// Finish processing.
		return null;
	}

	#endregion // Event Handlers
}
