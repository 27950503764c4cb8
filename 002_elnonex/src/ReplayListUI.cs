/*
 * Shows a list of rows titled from the local player's MGoalList. The grid select and mini chat are
 * hidden while it is open and restored on close.
 */
using ELNONEX;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ReplayListUI : MonoBehaviour
{
	[SerializeField] private GameObject m_gridSelect;
    [SerializeField] private RectTransform m_content;
    [SerializeField] private SingleReplaySelectionUI m_singleUI;
	
    void Start()
    {
        
    }


    // Update is called once per frame
    void Update()
    {
		
    }

    private void InitList()
    {
	    int count = Services.Get<PlayerManager>().GetLocalPlayer(false).MGoalList.Length;
	    
	    // Congifgure content size
	    Vector2 sizeDelta = m_content.sizeDelta;
	    sizeDelta.y = count * 100; // each instantiated prefab height is 100
	    m_content.sizeDelta = sizeDelta;

	    int childCount = m_content.transform.childCount - 1; // First prefab is for hide template
	    // Only entries beyond the existing rows are instantiated, so repeated Show calls add new
	    // items without redoing old ones. For example, 5 goals with the template plus 2 rows gives
	    // childCount 2 and creates rows for entries 2 to 4.
	    int instanceN = count - childCount;
	    for (int i = 0; i < instanceN; ++i)
	    {
		    SingleReplaySelectionUI ui = Instantiate(m_singleUI, m_content.transform);
		    ui.SetTitle(Services.Get<PlayerManager>().GetLocalPlayer(false).MGoalList[childCount + i]);
		    ui.gameObject.SetActive(true);
	    }


    }
    
    public void Show()
	{
		// The list is brought up to date each time before the panel is shown.
		InitList();

		ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowMiniChat(false);
		m_gridSelect.SetActive(false);
	}

	public void OnCloseBtnClick()
    {
        CloseReplayListUi();
    }

	private void CloseReplayListUi()
    {
        this.gameObject.SetActive(false);
        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowMiniChat(true);
        m_gridSelect.SetActive(true);
    }

}
