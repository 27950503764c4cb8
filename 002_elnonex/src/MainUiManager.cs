// Merged: other part of the partial class ELNONEX.MainUiManager (elnonex/MainUiManager.cs); the global alias keeps global-namespace callers binding it.
global using MainUiManager = ELNONEX.MainUiManager;
using System;
using ELNONEX;
using ELNONEX.Utils;
using UnityEngine;
using ri;
using ELNONEX.Event;
namespace ELNONEX
{
/// <summary>
/// Main user interface manager component.
/// </summary>
public partial class MainUiManager : ManagerComponent<MainUiManager>
{
	/// <summary>
	/// UI camera assigned in the inspector and exposed read-only through m_UiCamera.
	/// </summary>
	[SerializeField]
	private Camera                  m_uiCamera;

	private BottomTabBar m_bottomTabBar;

	private VictoryResultsUI m_victoryResultUI;

	private GroupMatchUi m_groupMatchUI;
	
	MatchSelectionUi _m_MatchSelectionUi = null;
	public MatchSelectionUi m_MatchSelectionUi
	{
		get { return _m_MatchSelectionUi; }
		set { _m_MatchSelectionUi = value; }
	}
	
	/// <summary>
	/// Canvas that the group match, victory result and bottom bar UIs are parented under, with
	/// worldPositionStays false.
	/// </summary>
	public Transform m_UiCanvas
	{
		get { return m_uiCanvas; }
	}
	
	public Transform m_UiPopupCanvas
	{
		get { return m_uiPopupCanvas; }
	}
	
	public Camera m_UiCamera
	{
		get { return m_uiCamera; }
	}
	
	public BottomTabBar m_BottomTabBar
	{
		get { return m_bottomTabBar; }
	}

	public VictoryResultsUI VictoryResultUI
	{
		get { return m_victoryResultUI; }
	}

	public GroupMatchUi GroupMatchUI
	{
		get { return m_groupMatchUI; }
	}

	/// <summary>
	/// Bundle asset paths passed to CreateUi. The news center path has no use in the shown methods.
	/// </summary>
	private const string m_bottomTabBarResPath        = "Assets/Bundles/UIPrefabs/MainUi/BottomTabBar.prefab";
	private const string m_newsCenterResPath = "Assets/Bundles/UIPrefabs/MainUi/NewsCenterUIRoot.prefab";
	private const string m_victoryResultUIPath = "Assets/Bundles/UIPrefabs/VictoryResultsUI.prefab";
	private const string m_groupMatchUIPath = "Assets/Bundles/UIPrefabs/Popup/GroupMatchUi.prefab";
	
    ELNONEX.Event.GameEventListener m_listener;

	/// <summary>
	/// Preload group match UI.
	/// </summary>
	public void PreloadGroupMatchUI()
	{
		// Any existing instance is destroyed first, so at most one group match UI exists. The new
		// one stays inactive until OpenGroupMatchUI shows it.
		DestroyGroupMatchUI();
		
		m_groupMatchUI = CreateUi<GroupMatchUi>(m_groupMatchUIPath, "ui_prefabs");
		m_groupMatchUI.transform.SetParent(m_uiCanvas, false);
		m_groupMatchUI.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// create Group Match ui
	/// </summary>
	public void OpenGroupMatchUI()
	{
		// Creates the UI on first open, or after a close has destroyed it.
		if (m_groupMatchUI == null) {
			PreloadGroupMatchUI();
		}
		
		GroupMatchUI.Show();
		GroupMatchUI.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// close/hide the group match ui.
	/// </summary>
	public void CloseGroupMatchUI()
	{
		// Closing destroys the instance, so the next open builds a fresh one from the prefab.
		DestroyGroupMatchUI();
	}
	
	public void DestroyGroupMatchUI()
	{
		if (m_groupMatchUI != null)
		{
			GameObject.Destroy(m_groupMatchUI.gameObject);
			// Clearing the field makes repeated calls do nothing and tells OpenGroupMatchUI to
			// recreate the UI.
			m_groupMatchUI = null;
		}
	}
	
	/// <summary>
	/// create VictoryResult ui
	/// </summary>
	public void CreateVictoryResultUI()
	{
		// Each call stores a new instance under the "victory_result_ui" bundle name and hides it.
		// Close and Enable only toggle that instance's active state.
		m_victoryResultUI = CreateUi<VictoryResultsUI>(m_victoryResultUIPath, "victory_result_ui");
		m_victoryResultUI.transform.SetParent(m_uiCanvas, false);
		m_victoryResultUI.Hide();
	}
	
	/// <summary>
	/// close/hide the victory result ui.
	/// </summary>
	public void CloseVictoryResultUI()
	{
		if (m_victoryResultUI != null)
		{
			m_victoryResultUI.gameObject.SetActive(false);
		}
	}
	
	public void EnableVictoryResultUI()
	{
		if (m_victoryResultUI != null)
		{
			m_victoryResultUI.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Show/Hide the loading window.
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	public void ShowLoadingWindow(bool show)
	{
		// Does nothing when the requested state already holds. For example, show true with a
		// window present gives true == true, and show false with none gives false == false.
		if((m_loadingWindow != null) == show)
			return;
		if(show)
		{
			m_loadingWindow = PopupManager.Instance.LoadFromResThenShowWindow<SimpleLoadingUI>("Assets/Bundles/UIPrefabs/SimpleLoadingUI.prefab",
								(SimpleLoadingUI p_popup) =>
			                    {
									// The loading popup is made partly transparent at 0.4 once it
									// loads.
									p_popup.SetTransparent(0.4f);
								});
		}
		else
		{
			PopupManager.Instance.CloseWindow(m_loadingWindow);
			m_loadingWindow = null;
		}
	}

	/// <summary>
	/// Show the bottom tab bar.
	/// </summary>
	public void ShowBottomBar()
	{
		// The bar is created once and reused. Every call reparents it and moves it to the last
		// sibling, so it draws above the canvas's other children.
		if (null == m_bottomTabBar)
		{
			m_bottomTabBar = CreateUi<BottomTabBar>(m_bottomTabBarResPath);
		}
		m_bottomTabBar.transform.SetParent(m_uiCanvas, false);
		m_bottomTabBar.transform.SetAsLastSibling();

		if (null != m_bottomTabBar)
		{
			m_bottomTabBar.Show();
			// Rebuilds the lobby arena background from the local player's LastArenaName on every
			// show.
			m_bottomTabBar.m_LobbyController.CreateArenaBG(Services.Get<PlayerManager>().GetLocalPlayer().LastArenaName);
		}
	}

	/// <summary>
	/// Hide the bottom tab bar.
	/// </summary>
	public void HideBottomBar()
	{
		if (null != m_bottomTabBar)
		{
			m_bottomTabBar.Hide();
		}
	}
	
	/// <summary>
	/// show or hide the item in bottom tab bar.
	/// </summary>
	public void ShowBottomBarItems(bool value)
	{
		if (null != m_bottomTabBar)
		{
			m_bottomTabBar.ShowUserProfileBtn(value);
			m_bottomTabBar.ShowDailyBonusBtn(value);
			m_bottomTabBar.ShowMiniChat(value);
			m_bottomTabBar.ShowCoinBtn(value);
			m_bottomTabBar.ShowBillBtn(value);
			m_bottomTabBar.ShowGarageButton(value);
			m_bottomTabBar.ShowTrainingButton(value);
			
			// The currency bar is reset only when the items are being shown.
			if (value)
			{
				m_bottomTabBar.ResetCurrencyBar();
			}
		}
	}

	public void Clear()
	{
		// The bottom bar is only hidden and kept for reuse, while the information widgets are
		// cleared and destroyed before a forced garbage collection.
		HideBottomBar();

		if (null != m_informationWidgets)
		{
			m_informationWidgets.Clear();
			GameObject.Destroy(m_informationWidgets.gameObject);
		}

		m_informationWidgets = null;
        GC.Collect();
	}

	public void InActiveEventSystem()
	{
		if (IsEventSystemActive())
		{
			m_eventSystem.gameObject.SetActive(false);
		}
	}

    private EventResult OnGotProfile(System.Object evtData)
    {
        // Re-runs Show to refresh the bar after a profile arrives, but only when the bar exists
        // and is active in the hierarchy.
        if (null != m_bottomTabBar && m_bottomTabBar.gameObject.activeInHierarchy)
        {
            m_bottomTabBar.Show();
        }
        return null;
    }
}
}
