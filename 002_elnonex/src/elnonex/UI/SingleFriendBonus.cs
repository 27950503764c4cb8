/*
 * Fills one invite-reward row for a referred friend from profile data. SetValues asks
 * InviteRewardService for the pending reward id, the level being worked toward and the surrounding
 * reward levels. It then shows either a claim button or a progress bar toward the next reward
 * level, and sets the icon, the name, the reward amount and the claim button's reward id.
 */
using System;
using UnityEngine;
using ELNONEX.HTTPRequests;

namespace ELNONEX.UI
{
	public class SingleFriendBonus
	{
		private SingleFriendBonusElements m_uiElements;
		private long m_userID = 0;
		private int m_rewardID;

		public SingleFriendBonus( SingleFriendBonusElements elements )
		{
			m_uiElements = elements;
		}
		
		public void DestoryElements()
		{
			if (null != m_uiElements)
				UnityEngine.Object.Destroy(m_uiElements);
		}

		public void SetValues( GetProfile.ProfileDataRoot data )
		{
			if (ELNONEX.Utils.Services.Get<InviteRewardService>().IsClaimAllGift(data.userId, data.data.level))
			{
				DestoryElements();
			}
			
			m_userID = data.userId;
			
			m_rewardID = ELNONEX.Utils.Services.Get<InviteRewardService>().GetNowProcessRewardID(data.userId);
			
			int nowLevel = data.data.level;
			
			int cacheNextRewardLevel = ELNONEX.Utils.Services.Get<InviteRewardService>().GetNowProcessLevel(data.userId);
			// -1 means no level is cached for this friend, so the friend's current level is used
			// for the lookup.
			if (cacheNextRewardLevel == -1)
			{
				cacheNextRewardLevel = data.data.level;
			}
			
			// Read at indices 0 and 1, so the array must have at least two slots; index 0 supplies
			// the current reward level and amount, index 1 the next level, and a null slot means
			// no reward level there.
			XpLevelRewardData[] reawrdlevels = ELNONEX.Utils.Services.Get<InviteRewardService>().GetNearReferrerRewardLevel(cacheNextRewardLevel);
			
			int cacheCurrentRewardLevel = 0;
			int cacheCurrentRewardAmount = 0;
			if (reawrdlevels[0] != null)
			{
				cacheCurrentRewardLevel = reawrdlevels[0].level;
				cacheCurrentRewardAmount = reawrdlevels[0].referrer_bills;
			}
			
			// Claim is offered only when the friend has reached the current reward level and a
			// reward id is pending (not -1).
			if(nowLevel >= cacheCurrentRewardLevel && m_rewardID != -1)
			{
				ShowClaimButton(true);
				ShowProgress(false);
			}
			else
			{
				ShowClaimButton(false);
				ShowProgress(true);
				
				if (reawrdlevels[1] != null)
				{
					// Progress is measured between the two reward levels: level 7 between 5 and 10
					// gives (7-5)/(10-5) = 0.4.
					SetProgressValue(((float)(nowLevel - cacheCurrentRewardLevel)) / (reawrdlevels[1].level - cacheCurrentRewardLevel));
					SetProgressText(nowLevel, reawrdlevels[1].level);
				}
			}
			
			SetPlayerIcon(data.userId);
			SetPlayerName(data.appDisplayName);
			// A pending reward, or no next level, shows the current amount; otherwise the next
			// level's amount is shown.
			if (m_rewardID != -1 || reawrdlevels[1] == null)
				SetRewardAmount(cacheCurrentRewardAmount) ;
			else
				SetRewardAmount(reawrdlevels[1].referrer_bills);
			// The reward id, including -1, becomes the claim button's event data.
			SetClaimButtonValue(m_rewardID);
		}

		public long GetUserID()
		{
			return m_userID;
		}
		
		public void SetPlayerIcon( long userID )
		{
			m_uiElements.HeadIconUI.Initial( userID );
		}
		
		public void SetPlayerName( string name )
		{
			m_uiElements.TextPlayerName.text = name;
		}
		
		public void SetRewardAmount( int amount )
		{
			m_uiElements.TextRewardAmount.text = amount.ToString();
		}
		
		public void ShowProgress( bool show )
		{
			m_uiElements.GoProgress.SetActive( show );
		}
		
		public void SetProgressText( float current, float total )
		{
			// Localized format 1288 receives the current and target levels as its two arguments,
			// passed as floats.
			m_uiElements.TextProcess.text = string.Format(LocalizationManager.Localize(1288), current, total);
		}
		
		public void SetProgressValue( float value )
		{
			m_uiElements.SliderProgress.value = value;
		}
		
		public void ShowClaimButton( bool show )
		{
			m_uiElements.GoClaimButton.SetActive( show );
		}

		public void SetClaimButtonValue( int rewardId )
		{
			m_uiElements.ClaimButton.EventData = rewardId;
		}
	}
}
