/*
 * Switches tabs: Start wires every button to OnClickTabBtn and selects the first. A click shows
 * the root whose button name matches, disables that button and sizes each tab's grid cells.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TabBtnController : MonoBehaviour {

	[SerializeField] private List<Button> tabBtns;
	[SerializeField] private List<GameObject> tabRootObjs;
	[SerializeField] private List<GridLayoutGroup> tabGrids;

	private void Start()
	{
		for (int i = 0; i < tabBtns.Count; i++)
		{
			UIEventListener.Get(tabBtns[i].gameObject).onClickGameObject = OnClickTabBtn;
		}
		OnClickTabBtn(tabBtns[0].gameObject);
	}

	private void OnEnable()
	{
		// Fits the buttons plus one spare slot into the parent width less 100; for example, a
		// width of 900 with 3 tabs gives 800/4 = 200.
		GetComponent<GridLayoutGroup>().cellSize = new Vector2((transform.parent.GetComponent<RectTransform>().sizeDelta.x - 100f) / (tabBtns.Count + 1), 100f);
	}

	private void OnClickTabBtn(GameObject obj)
	{
		for (int i = 0; i < tabBtns.Count; i++)
		{
			tabRootObjs[i].SetActive(tabBtns[i].name == obj.name);
			tabBtns[i].interactable = tabBtns[i].name != obj.name;
			tabGrids[i].cellSize = new Vector2(obj.transform.parent.parent.parent.GetComponent<RectTransform>().sizeDelta.x, 100f);
		}
	}
}
