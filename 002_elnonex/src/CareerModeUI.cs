/*
 * Drives the career-mode map screen, which shows a row of node images, one per country. The first
 * node whose career achievement is still locked becomes the playable one. On enable, the nodes up
 * to that one get the active sprite and it is selected. Clicking any node goes through SetCountry,
 * which fills the country, city, flag, map, match time and coin labels from the first career entry
 * of the service data and pulses the chosen node with a looping scale tween. The GO button appears
 * only on the playable node, and starting the match sends its 1-based country id and closes the
 * screen.
 */
using System.Collections;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using ELNONEX.HTTPRequests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/**
 * Displays CareerMode information.
 */
public class CareerModeUI : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI m_cupTitle;

	[SerializeField]
	private Image[] m_Nodes;

	[SerializeField]
	private RectTransform[] m_NodesTrans;

	[SerializeField]
	private TextMeshProUGUI m_countryTitle;

	[SerializeField]
	private TextMeshProUGUI m_cityTitle;

	[SerializeField]
	private GameObject m_GOButton;

	[SerializeField]
	private GameObject m_gridSelect;

	[SerializeField]
	private Image m_flag;

	[SerializeField]
	private Image m_map;

	[SerializeField]
	private TextMeshProUGUI m_EntryCoins;

	[SerializeField]
	private TextMeshProUGUI m_MatchTitle;

	[SerializeField]
	private TextMeshProUGUI m_MatchTime;

	[SerializeField]
	private TextMeshProUGUI m_MatchType;
		
	/// <summary>
	/// selectedCountry starts at -1 so the first SetCountry call never matches it and always fills
	/// the panel. currentCountry is the index of the playable node found in OnEnable.
	/// </summary>
	private int selectedCountry = -1, currentCountry;
	private CareerModeService.CareerDataRoot rootData;
	/// <summary>
	/// Node currently carrying the pulsing iTween scale, kept so the tween can be stopped before
	/// another node is highlighted or when this object is destroyed.
	/// </summary>
	private GameObject m_hightNode;
	private bool allUnlocked = false;

	// Use this for initialization
	private void Awake()
	{
		rootData = Services.Get<CareerModeService>().GetDatas();
		// Rects
		m_NodesTrans = new RectTransform[m_Nodes.Length];
		for (int i = 0; i < m_NodesTrans.Length; ++i) {
			m_NodesTrans[i] = m_Nodes [i].GetComponent<RectTransform> ();;
		}
	}

	private void Start()
	{
		// Add on click event
		for (int i = 0;i < m_Nodes.Length;i++) 
		{
			// Each node's click handler passes the clicked object to SetCountry, which maps it
			// back to its index.
			UIEventListener.Get (m_Nodes [i].gameObject).onClickGameObject = delegate(GameObject button) {
				SetCountry (button);
			};
		}

	}

	private void OnDisable()
	{
		
	}

	void OnEnable()
	{
		AchievementListRequest.AchievementListDataRoot achievementListData = Services.Get<PlayerManager>().GetLocalPlayer(false).GetAchievementListData();

		// Every node is reset to the inactive sprite first, so nodes beyond the playable one stay
		// inactive.
		for (int i = 0; i < m_Nodes.Length; i++) {
			m_Nodes [i].sprite = Services.Get<ResourceManager> ().LoadSprite ("Map_Node_Inactive", "CareerMode");
		}

		for (int i = 0; i < m_Nodes.Length; i++) {
			currentCountry = i;
			m_Nodes [i].sprite = Services.Get<ResourceManager> ().LoadSprite ("Map_Node_Active", "CareerMode");

			// Achievement ids are 1-based, so node 0 checks career_1_1, and an empty unlockedTime
			// means locked. For example, with nodes 0 and 1 unlocked and node 2 locked, nodes 0 to
			// 2 get the active sprite, currentCountry is 2 and node 2 is selected.
			string unlocked = achievementListData.GetData("career_1_" + (i + 1)).unlockedTime;
			if (string.IsNullOrEmpty(unlocked))
			{
				SetCountry (m_Nodes [i].gameObject);
				break;
			}

			// All unlocked, set to last node
			if (i == m_Nodes.Length - 1) {
				allUnlocked = true;
				SetCountry (m_Nodes [i].gameObject);
			}
		}

		m_cupTitle.text = LocalizationManager.Localize (rootData.datas [0].titleID);

	}

    private void OnDestroy()
    {
        if( m_hightNode != null )
        {
            iTween.Stop(m_hightNode);
        }
    }

    void SetCountry(GameObject button)
	{
		// Starts one past the last valid index and stays there only if the object is not one of
		// the nodes.
		int index = m_Nodes.Length;

		for (int i = 0;i < m_Nodes.Length;i++) 
		{
			if (m_Nodes [i].gameObject == button) {
				index = i;
				break;
			}
		}
			
		// dont allow setting same button
		if (selectedCountry == index) {
			m_GOButton.SetActive (index == currentCountry && !allUnlocked);
			return;
		}

		// Reset scales
		for (int i = 0; i < m_NodesTrans.Length; ++i) {
			m_NodesTrans [i].localScale = Vector3.one;
		}

		// Impementation
		m_MatchTitle.text = string.Format(LocalizationManager.Localize(432), (index + 1).ToString());
		m_countryTitle.text = LocalizationManager.Localize(rootData.datas [0].countries [index]);
		m_cityTitle.text = LocalizationManager.Localize(rootData.datas [0].cities [index]);

		m_flag.sprite = Services.Get<ResourceManager> ().LoadSprite ("Flag" + (index + 1).ToString (), "CareerMode");
		m_map.sprite = Services.Get<ResourceManager> ().LoadSprite ("Map" + (index + 1).ToString (), "CareerMode");
		m_map.SetNativeSize ();

		m_MatchTime.text = string.Format(LocalizationManager.Localize(177), rootData.datas [0].matchInfo [index].match_time);
		m_MatchType.text = string.Format(LocalizationManager.Localize(567), 2, 2);

		m_EntryCoins.text = rootData.datas [0].matchInfo [index].win_amount_coins.ToString ();

		// Tween stuff
		if( m_hightNode != null )
		{
			iTween.Stop(m_hightNode);
		}
		m_hightNode = button;
        Hashtable param = new Hashtable();
        // Scales the node to 1.2 in local space over 0.4 s and ping-pongs back, looping until
        // iTween.Stop is called.
        param.Add("scale", new Vector3(1.2f, 1.2f, 1.2f));
        param.Add("islocal", true);
        param.Add("time", 0.4f);
        param.Add("looptype", iTween.LoopType.pingPong);
        iTween.ScaleTo(button, param);

		// save
		selectedCountry = index;

		// GO is shown only on the playable node, and only while some node is still locked.
		m_GOButton.SetActive (index == currentCountry && !allUnlocked);
	}
		
	public void Show()
	{
		// Paired with Close: the back button, the main scroll event and the grid select visibility
		// are set one way here and reversed there.
		ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(true);
		Services.Get<EventManager>().SendEvent(EGameEvents.EVENT_MAIN_UI_SCROLL_RECT, false);
		m_gridSelect.SetActive(false);
	}

	public void Close() 
	{
		ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(false);
		Services.Get<EventManager>().SendEvent(EGameEvents.EVENT_MAIN_UI_SCROLL_RECT, true);
		m_gridSelect.SetActive(true);
		this.gameObject.SetActive(false);
		// Close also clears the bottom bar's settings-screen callbacks.
		if (ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenOpened != null)
			ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenOpened = null;

		if (ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenClosed != null)
			ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnSettingScreenClosed = null;
	}

	public void OnStartGroupMatchClick()
	{
		ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
		LocalPlayerCtrl localPlayerCtrl = Services.Get<PlayerManager>().GetLocalPlayer(false);
		Services.Get<NetworkDataManager>().IsReMatch = false;
		// The rematch flag is cleared before the null check, so it is reset even when the match is
		// not started.
		if (null == localPlayerCtrl)
		{
			RiDebug.LogError("Fatal error, unable to get player data!");
			return;
		}

		GameEventTypes.StartCareerModeData data = new GameEventTypes.StartCareerModeData();
		// countryId is 1-based, so node 0 is sent as 1. careerId is fixed at 1, matching the
		// career_1_ achievement prefix read in OnEnable.
		data.countryId = selectedCountry + 1;
		data.careerId = 1;

		Services.Get<EventManager>().SendEvent(EGameEvents.EVENT_START_CAREER_MODE, data);

		this.Close();
	}
	public void OnBackButtonClicked(){
		ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.OnBackClicked();
	}

}
