/*
 * Drives one slot in the group match member list that switches between an "add AI" state and a
 * filled AI state. Clicking add turns this slot into the AI layout, then asks the owning selection
 * UI to create a new add slot and resize its grid. Clicking remove passes this instance back to
 * that UI.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GroupMatchAddAiPlayer : MonoBehaviour
{
	[SerializeField]
	private GameObject m_addBtn = null;
	[SerializeField]
	private GameObject m_removeBtn = null;
	[SerializeField]
	private TextMeshProUGUI m_aiNameText = null;
	[SerializeField]
	private GameObject m_redToggle = null;
	[SerializeField]
	private GameObject m_blueToggle = null;

	private GroupMatchMemberSelectionUi m_groupMatchUi = null;

	/// <summary>
	/// Must run before either click handler, since both use the stored UI without a null check.
	/// </summary>
	public void SetGroupMatchUiRef(GroupMatchMemberSelectionUi p_ui)
	{
		m_groupMatchUi = p_ui;
	}

	public void OnAddAiPlayerBtnClick()
	{
		SetToAiStatus();
		m_groupMatchUi.CreateAddAiUi();
		m_groupMatchUi.ResizeGrid();
	}

	public void OnRemoveAiPlayerBtnClick()
	{
		m_groupMatchUi.RemoveAi(this);
		m_groupMatchUi.ResizeGrid();
	}

	public void SetToAddStatus()
	{
		m_addBtn.gameObject.SetActive(true);
		m_removeBtn.gameObject.SetActive(false);
		m_aiNameText.gameObject.SetActive(false);
		m_redToggle.gameObject.SetActive(false);
		m_blueToggle.gameObject.SetActive(false);
	}

	public void SetToAiStatus()
	{
		m_addBtn.gameObject.SetActive(false);
		m_removeBtn.gameObject.SetActive(true);
		m_aiNameText.gameObject.SetActive(true);
		m_redToggle.gameObject.SetActive(true);
		m_blueToggle.gameObject.SetActive(true);
	}

}
