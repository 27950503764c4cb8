/*
 * Shows the rewards for every level gained since the player's last recorded level, then animates
 * the XP bar one level at a time. SetData sums the rewards and starts two iTween value tweens. The
 * bar tween chains itself through OnInfoTweenComplete, with m_levelTween and m_isLastTween as
 * shared state, until it reaches the current level. The OK button plays a button effect. Its
 * callback closes this popup and, unless a rematch is pending, returns to the matches lobby.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 * UI for the level up reward 
 */
public class LevelUpRewardUi : MonoBehaviour {

	[SerializeField]
	private TMPro.TextMeshProUGUI m_textTitleAnimation;

	[SerializeField]
	private TMPro.TextMeshProUGUI m_textLevelNow;

	[SerializeField]
	private TMPro.TextMeshProUGUI m_textLevelNext;
	
	[SerializeField]
	private UnityEngine.UI.Slider m_sliderXpBar;

	[SerializeField]
	private TMPro.TextMeshProUGUI m_textBillRewardAmount;

	[SerializeField]
	private TMPro.TextMeshProUGUI m_textCoinRewardAmount;

	[SerializeField]
	private ScBtnEffect m_okBtnEffect;

	/// <summary>
	/// m_levelCurrent is the level the bar chain stops at, and m_levelTween is the level currently
	/// being animated.
	/// </summary>
	private int m_levelCurrent = 0;
	private int m_levelTween = 0;
	private bool m_isLastTween = false;

	/// <summary>
	/// Base scale of the title text, which the title tween grows from 2 to 3.
	/// </summary>
	private Vector3 m_sizeTextInit = new Vector3(2.0f, 2.0f, 2.0f);

	public void SetData()
	{
		RiDebug.LogFormat("Level up is active {0}", gameObject.activeSelf);

		//Get reward value from the lastest level to current level
		int levelLast = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().GetLastLevel();
		m_levelCurrent = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().GetProfile().data.level;

		int billCount = 0;
		int coinCount = 0;

		// Each passed level i is read from entry i-1 of the reward array. For example, last level
		// 3 and current level 5 add entries 2 and 3. When the last level is not below the current
		// one, both totals stay 0.
		for (int i = levelLast; i < m_levelCurrent; i++)
		{
			XpLevelRewardData[] lvlRewards = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().GetXpLevelRewardData();
			billCount += lvlRewards[i-1].bills;
			coinCount += lvlRewards[i-1].coins;
		}

		//show reward value
		m_textBillRewardAmount.text = billCount.ToString();
		m_textCoinRewardAmount.text = coinCount.ToString();

		//play tween of level and expbar
		m_levelTween = levelLast;
		InfoTween(m_levelTween);

		//Tween text
		TextTitleTween();

		ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.UpdateCurrencies();

		RiDebug.LogFormat("Level up is active {0}", gameObject.activeSelf);
	}

	private void TextTitleTween()
	{
		// Stopping the named tween first keeps a repeated SetData from running two title
		// animations at once.
		iTween.StopByName(gameObject, "TextTitleTween");
		// The title stays transparent during the 0.15 s delay. It then appears at full alpha and
		// fades out while growing.
		m_textTitleAnimation.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		m_textTitleAnimation.rectTransform.localScale = m_sizeTextInit;

		Hashtable hashTable = new Hashtable();
		hashTable.Add("from", 1);
		hashTable.Add("to", 0);
		hashTable.Add("time", 0.4f);
		hashTable.Add("delay", 0.15f);
		hashTable.Add("onupdate", "OnTextTitleTweenUpdate");
		hashTable.Add("onupdatetarget", gameObject);
		hashTable.Add("name", "TextTitleTween");
		iTween.ValueTo(gameObject, hashTable);
	}

	/// <summary>
	/// iTween calls this by name with the value going from 1 to 0. At 0.5, alpha is 0.5 and the
	/// scale is 2.5 on each axis.
	/// </summary>
	public void OnTextTitleTweenUpdate(float value)
	{
		m_textTitleAnimation.color = new Color(1.0f, 1.0f, 1.0f, value);
		m_textTitleAnimation.rectTransform.localScale = m_sizeTextInit + new Vector3(1 - value, 1 - value, 1 - value);
	}

	private void InfoTween(int level)
	{
		//Update text value
		m_textLevelNow.text = level.ToString();
		m_textLevelNext.text = (level + 1).ToString();

		// Every level below the current one fills the bar completely. Only the current level gets
		// a partial fill, and that one ends the chain.
		bool isMaxLvl = (level < m_levelCurrent);
		float value = 0.0f;
		if(isMaxLvl)
		{
			value = 1.0f;
		}
		else
		{
			List<XpLevelDataBase> xpLevel = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().GetXpLevelData();

			int nextLevelXp = xpLevel[m_levelCurrent].xp;
			int currentXp = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().GetProfile().data.score;

			// The fill is score divided by the XP entry at the current level. For example, 150 /
			// 600 gives 0.25.
			value = ((float)currentXp / (float)nextLevelXp);
			m_isLastTween = true;
		}

		Hashtable hashTable = new Hashtable();
		hashTable.Add("from", 0);
		hashTable.Add("to", value);
		hashTable.Add("time", 0.4f);
		hashTable.Add("onupdate", "OnInfoTweenUpdate");
		hashTable.Add("onupdatetarget", gameObject);
		hashTable.Add("oncomplete", "OnInfoTweenComplete");
		hashTable.Add("oncompletetarget", gameObject);
		hashTable.Add("name", "XpBarTween");
		iTween.ValueTo(gameObject, hashTable);
	}

	public void OnInfoTweenUpdate(float value)
	{
		m_sliderXpBar.value = value;
	}

	/// <summary>
	/// Each finished non-final tween advances one level. With levels 3→5, the bar fills for 3 and
	/// for 4, then partially for 5.
	/// </summary>
	public void OnInfoTweenComplete()
	{
		if(!m_isLastTween)
		{
			m_levelTween += 1;
			InfoTween(m_levelTween);
		}
	}

	#region ButtonEvents
	public void OnButtonOkClick()
	{
		// Ignoring clicks while the effect is showing prevents the close callback from being
		// registered twice.
		if(m_okBtnEffect.m_IsShowing == false)
		{
			ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
			//play vfx
			m_okBtnEffect.RegisterCb(delegate {

				//refresh UI
				if(null != ManagerComponent<MainUiManager>.Instance.GroupMatchUI)
				{
					GameObject groupMatchUiGameObject = ManagerComponent<MainUiManager>.Instance.GroupMatchUI.gameObject;
					if(groupMatchUiGameObject != null)
					{
						RectTransform rect = groupMatchUiGameObject.GetComponent<RectTransform>();
						if(null != rect)
						{
							// Resets the group match panel to its local origin before the lobby is
							// shown again.
							rect.localPosition = new Vector3(0.0f, 0.0f);
						}
					}
				}

				ManagerComponent<PopupManager>.Instance.CloseWindow(gameObject);
				
				// A pending rematch skips the lobby restore, so the current page is left in place.
				if(!ELNONEX.Utils.Services.Get<NetworkDataManager>().IsReMatch)
				{
					ManagerComponent<PopupManager>.Instance.CleanCurBasePage();
					ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.m_LobbyController.OnMatchesUI();
					ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.Show();
					ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(false);
					ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowMiniChat(true);
					ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowGarageButton(true);
				}
			});
			m_okBtnEffect.ShowEffect();

		}
	}
	#endregion ButtonEvents
}
