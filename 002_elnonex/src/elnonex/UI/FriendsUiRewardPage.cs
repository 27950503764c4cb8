/*
 * Builds the friends reward page when Friend_RewardPagePrepareComplete arrives. Setup requests the
 * profile of the local player's referrer and of each referred user, and records each id in a
 * waiting list. The replies arrive as Network_GotOthersProfile events, which the page hears only
 * while it is enabled. Each reply fills the referrer card, or creates, refreshes or removes that
 * user's reward unit, and then drops the id from the waiting list. When the list empties,
 * UI_FriendShowTextLoading is sent with false.
 */
using UnityEngine;
using System.Collections.Generic;
using ELNONEX.Event;

namespace ELNONEX.UI
{
	public class FriendsUiRewardPage : MonoBehaviourUi 
	{
		/// <summary>
		/// Created in Awake and destroyed in OnDestroy. The two Awake subscriptions last for the
		/// object's life, while the profile subscription is added in OnEnable and dropped in
		/// OnDisable.
		/// </summary>
		private ELNONEX.Event.GameEventListener m_eventListener;
		
		[SerializeField]
		Transform	m_rewardListRoot;
		[SerializeField]
		GameObject	m_rewardUnitPrefab;
		[SerializeField]
		FriendCollectRewardUnit	m_myRewardUnit;
		[SerializeField]
		GameObject 	m_goTextTipBonusFromFriendsCode;
		[SerializeField]
		GameObject	m_goTextTipFriendYouInvited;

		/// <summary>
		/// Kept in step with m_rewardObjectList. An id here means a unit already exists, so a
		/// repeated reply refreshes that unit instead of adding a second one.
		/// </summary>
		private List<long> m_rewardUserId = new List<long>();
		private List<FriendCollectRewardUnit> m_rewardObjectList = new List<FriendCollectRewardUnit>();
		/// <summary>
		/// Holds the ids whose profiles were requested but have not come back;
		/// AddWaitingLoadProflieUserId never adds the same id twice.
		/// </summary>
		private List<long> m_waitingLoadProflie = new List<long>();

		void Awake()
		{
			m_eventListener = new ELNONEX.Event.GameEventListener ();
			m_eventListener.ListenForEvent( EGameEvents.UI_Friend_OnInviteRewardHelpClicked, OnInviteRewardHelpClicked );
			m_eventListener.ListenForEvent( EGameEvents.Friend_RewardPagePrepareComplete, OnRewardPagePrepareComplete );
		}

		void OnEnable()
		{
			m_eventListener.ListenForEvent( EGameEvents.Network_GotOthersProfile, OnGotOthersProfile );

			ELNONEX.Utils.Services.Get<InviteRewardService>().ResetData();
		}

		void OnDisable()
		{
			m_eventListener.StopListeningForEvent( EGameEvents.Network_GotOthersProfile );
		}

		void OnDestroy()
		{
			if (m_eventListener != null)
			{
				m_eventListener.Destroy();
				m_eventListener = null;
			}
		}

		public override void Show()
		{
			// Showing the page only hides the shared status text; the list itself is built when
			// Friend_RewardPagePrepareComplete arrives.
			ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UI_FriendShowTextStatus, new GameEventTypes.FriendShowTextStatus(){show = false} );
		}
		
		public override void Hide()
		{
		}

		#region event response

		EventResult OnGotOthersProfile(System.Object eventData)
		{
			// The event data must be a ProfileDataRoot or null, because any other type makes the
			// cast throw.
			ELNONEX.HTTPRequests.GetProfile.ProfileDataRoot profile = (ELNONEX.HTTPRequests.GetProfile.ProfileDataRoot)eventData;
			if( profile != null)
			{
				// One reply can match the referrer and also have referral data, so both blocks
				// below may run for the same profile.
				if( profile.userId == ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer(false).ReferredBy)
				{
					// set local from person
					ShowBonusFromFriendsTip( false );
					SetMyRewardUnitData( profile );
					ShowMyRewardUnit( true );
					CheckLoadedProfile( profile.userId );
				}

				ELNONEX.HTTPRequests.ClaimGift.GiftReferralData data = ELNONEX.Utils.Services.Get<InviteRewardService>().GetReferralData( profile.userId.ToString());
				if( data != null )
				{
					// A user whose gifts are all claimed at their current level gets no unit, and
					// any existing unit for them is removed.
					bool isClained = ELNONEX.Utils.Services.Get<InviteRewardService>().IsClaimAllGift( profile.userId, profile.data.level);
					if( isClained == false )
					{
						CreateRewardUnit( profile.userId,  data );
					}
					else
					{
						FriendCollectRewardUnit rewardUnit = GetRewardUnit( profile.userId );
						if( rewardUnit != null)
						{
							// The unit leaves m_rewardObjectList and its id leaves m_rewardUserId,
							// so a later reply for this user creates a new unit.
							m_rewardObjectList.Remove( rewardUnit );
							m_rewardUserId.Remove( profile.userId );
							Destroy( rewardUnit.gameObject);
						}
					}
					// Only replies that match the referrer or have referral data shrink the
					// waiting list; any other profile leaves it unchanged.
					CheckLoadedProfile( profile.userId );
				}
			}
			return null;
		}

		void CheckLoadedProfile(long userID)
		{
			// check all profile has been downloaded
			if( m_waitingLoadProflie.Contains( userID ) )
			{
				m_waitingLoadProflie.Remove( userID);
			}

			if( m_waitingLoadProflie.Count == 0 )
			{
				// download completed
				ELNONEX.Utils.Services.Get<EventManager>().SendEvent( EGameEvents.UI_FriendShowTextLoading, false );
			}
		}

		EventResult OnInviteRewardHelpClicked(System.Object args)
		{
			PopupManager.Instance.LoadDialoguePopup(delegate(DialoguePopup popup){
				popup.transform.SetAsLastSibling();
				popup.SetTitleText(LocalizationManager.Localize(958) );
				popup.SetBodyText(LocalizationManager.Localize(959) );
			}, false);
		
			return null;
		}

		EventResult OnRewardPagePrepareComplete(System.Object args)
		{
			Setup();
			return null;
		}
		#endregion

		#region setup
		void Setup()
		{
			// Clearing first drops ids still pending from an earlier setup, so only the requests
			// made below are awaited.
			m_waitingLoadProflie.Clear();

			ShowBonusFromFriendsTip(false);
			ShowFriendYouInvitedTip(false);
			ShowMyRewardUnit(false);

			SetupBonusFromFriends();
			SetupFriendYouInvited();

			// Called with 0 just to run the count check: with no referrer and no referral data,
			// the list stays empty and the loading text is hidden at once.
			CheckLoadedProfile(0);
		}

		void AddWaitingLoadProflieUserId( long userID )
		{
			if( m_waitingLoadProflie.Contains(userID) == false)
			{
				m_waitingLoadProflie.Add(userID);
			}
		}

		void SetupBonusFromFriends()
		{
			ShowBonusFromFriendsTip(true);
			// local player has inviter
			if( ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer(false).ReferredBy != 0 )
			{	
				// must wait getOtherProflie ok. otherwise ProfileBackgroundCtrl unit reset back to default
				AddWaitingLoadProflieUserId( ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer(false).ReferredBy );
				ELNONEX.Utils.Services.Get<PlayerManager>().UpdateProfile( ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer(false).ReferredBy );
			}
		}

		void SetupFriendYouInvited()
		{
			ELNONEX.HTTPRequests.ClaimGift.GiftReferralData[] referralDataArray = ELNONEX.Utils.Services.Get<InviteRewardService>().GetReferralData();

			if( referralDataArray != null && referralDataArray.Length > 0 )
			{
				CreateList( referralDataArray  );
			}
			else
			{
				ShowFriendYouInvitedTip(true);
			}
		}

		void CreateList( ELNONEX.HTTPRequests.ClaimGift.GiftReferralData[] data )
		{
			long id = 0;
			for( int i=0; i<data.Length; i++)
			{
				// The user field holds the id as a decimal string; Int64.Parse throws on null or
				// non-numeric text, which ends the loop there.
				id = System.Int64.Parse(data[i].data.user);
				AddWaitingLoadProflieUserId(id);
				ELNONEX.Utils.Services.Get<PlayerManager>().UpdateProfile( id );
			}
		}

		void CreateRewardUnit(long userId,  ELNONEX.HTTPRequests.ClaimGift.GiftReferralData data )
		{
			FriendCollectRewardUnit rewardUnitCtrler = null;
			if( m_rewardUserId.Contains( userId ) == false )
			{
				m_rewardUserId.Add( userId );
				GameObject go = CreateRewardUnit();
				rewardUnitCtrler = go.GetComponent< FriendCollectRewardUnit >();
				if( rewardUnitCtrler != null )
				{
					// The profile is read from PlayerManager rather than from the event object.
					// The flag is false here and true only for the referrer card in
					// SetMyRewardUnitData.
					rewardUnitCtrler.Initial( ELNONEX.Utils.Services.Get<PlayerManager>().GetProfile( userId ) , false );
					m_rewardObjectList.Add( rewardUnitCtrler );
				}
			}
			else
			{
				// already has unit, just update data.
				rewardUnitCtrler = GetRewardUnit( userId );
				if( rewardUnitCtrler != null )
				{
					rewardUnitCtrler.Initial( ELNONEX.Utils.Services.Get<PlayerManager>().GetProfile( userId ) , false );
				}
			}
		}

		FriendCollectRewardUnit GetRewardUnit(long userId)
		{
			for(int i=0; i<  m_rewardObjectList.Count; ++i)
			{
				if( m_rewardObjectList[i].UserID == userId )
				{
					return m_rewardObjectList[i];
				}
			}
			return null;
		}

		void ClearRewardUnit()
		{
			Transform item;
			// Walks from the last child down, so detaching each child does not shift the indices
			// still to be visited.
			for( int i=m_rewardListRoot.childCount-1; i>=0; --i)
			{
				item = m_rewardListRoot.GetChild( i );
				item.SetParent( null );				
				Destroy( item.gameObject );
			}
		}

		GameObject CreateRewardUnit()
		{
			GameObject go = GameObject.Instantiate( m_rewardUnitPrefab );
			// Keeping the world position on parenting can leave odd local values, so scale and
			// rotation are then reset to match the list root.
			go.transform.SetParent( m_rewardListRoot, true );
			go.transform.localScale = Vector3.one;
			go.transform.localRotation = Quaternion.identity;
			
			return go;
		}
		
		void ShowMyRewardUnit(bool isShow)
		{
			m_myRewardUnit.gameObject.SetActive(isShow);
		}
		
		void SetMyRewardUnitData( ELNONEX.HTTPRequests.GetProfile.ProfileDataRoot data )
		{
			m_myRewardUnit.Initial( data,true);
		}

		void ShowBonusFromFriendsTip(bool isShow)
		{
			m_goTextTipBonusFromFriendsCode.SetActive( isShow);
		}
		
		void ShowFriendYouInvitedTip(bool isShow)
		{
			m_goTextTipFriendYouInvited.SetActive(isShow);
		}
		#endregion
	}
}
