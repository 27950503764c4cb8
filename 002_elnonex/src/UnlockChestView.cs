/*
 * Fills in a chest-unlock popup from values that callers push in through its setters: chest sprite
 * and name, reward amounts, the cost currency icon and text, and a chest id. The view writes each
 * value straight to its serialized UI components and keeps no state of its own. Passing true to
 * any of the three Set...ButtonActive methods shows that one button and hides the other two. The
 * Get region returns the unlock button's world position, size and pivot-to-centre offset.
 */
using UnityEngine;
using UnityEngine.UI;

using ELNONEX;
using ELNONEX.RB;
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using ELNONEX.UI;

public class UnlockChestView : MonoBehaviour, IPopupClosed
{
	[SerializeField]
	Image m_chestImage;

	[SerializeField]
	Text m_chestNameText;

	[SerializeField]
	RIButtonAction m_unlockChestButtonAction;

	[SerializeField]
	GameObject m_unlockChestButton;

	[SerializeField]
	RIButtonAction m_instantOpenOtherChestButtonAction;

	[SerializeField]
	GameObject m_instantOpenOtherChestButton;

	[SerializeField]
	IconWithText m_instantOpenOtherChestIconWithText;

	[SerializeField]
	RIButtonAction m_instantOpenChestButtonAction;

	[SerializeField]
	GameObject m_instantOpenChestButton;

	[SerializeField]
	IconWithText m_instantOpenChestIconWithText;

	[Header("Soft Currency")]
	[SerializeField]
	private RiText m_softCurrencyAmountText;

	[Header("Card")]
	[SerializeField]
	private RiText m_cardAmountText;

	[Header("Contain At Least")]
	[SerializeField]
	private GameObject m_containAtLeastCardPanel;

	[SerializeField]
	private Image m_containAtLeastCardImage;

	[SerializeField]
	private RiText m_containAtLeastAmountText;
	
	public void SetChestImage(string imageName)
	{
		// The sprite comes from "ChestAtlas", while the contain-at-least card image loads from
		// "UnlockChestAtlas".
		Services.Get<ResourceManager>().LoadSprite(imageName, "ChestAtlas", m_chestImage, "ui_lobby", false);
	}
	
	public void SetChestNameText(string text)
	{
		m_chestNameText.text = text;
	}

	/// <summary>
	/// Passing false hides the unlock button but shows both instant-open buttons, so false is not
	/// simply "hide". The two sibling methods below follow the same pattern.
	/// </summary>
	public void SetUnlockChestButtonActive(bool active)
	{
		m_unlockChestButton.SetActive(active);
		m_instantOpenChestButton.SetActive(!active);
		m_instantOpenOtherChestButton.SetActive(!active);
	}

	public void SetInstantOpenChestButtonActive(bool active)
	{
		m_instantOpenChestButton.SetActive(active);
		m_unlockChestButton.SetActive(!active);
		m_instantOpenOtherChestButton.SetActive(!active);        
	}

	public void SetInstantOpenOtherChestButtonActive(bool active)
	{
		m_instantOpenOtherChestButton.SetActive(active);
		m_instantOpenChestButton.SetActive(!active);
		m_unlockChestButton.SetActive(!active);        
	}

	public void SetCostCurrencyIcon(IAPSettings.EItemType itemType)
	{
		// Both instant-open buttons share one cost display, so the icon here and the text in
		// SetCostCurrencyText are always written to both.
		m_instantOpenChestIconWithText.SetIconSprite(itemType);
		m_instantOpenOtherChestIconWithText.SetIconSprite(itemType);
	}

	public void SetCostCurrencyText(string text)
	{
		m_instantOpenChestIconWithText.SetText(text);
		m_instantOpenOtherChestIconWithText.SetText(text);
	}

	public void SetChestId(int id)
	{
		// The same id goes to all three button actions, so whichever button fires carries this
		// chest's id as its EventData.
		m_unlockChestButtonAction.EventData = id;
		m_instantOpenChestButtonAction.EventData = id;
		m_instantOpenOtherChestButtonAction.EventData = id;
	}

	// Soft Currency
	public void SetSoftCurrencyAmountText(string text)
	{
		m_softCurrencyAmountText.text = text;
	}

	// Card
	public void SetCardAmountText(string text)
	{
		m_cardAmountText.text = text;
	}

	// Contain At Least
	public void SetContainAtLeastCardImage(string imageName)
	{
		Services.Get<ResourceManager>().LoadSprite(imageName, "UnlockChestAtlas", m_containAtLeastCardImage, "ui_lobby", false);
	}

	public void SetContainAtLeastAmountText(string text)
	{
		m_containAtLeastAmountText.text = text;
	}

	public void SetContainAtLeastAmountColor(Color color)
	{
		m_containAtLeastAmountText.color = color;
	}

	#region IPopupClosed Interface
	/// <summary>
	/// Always returns true and does nothing else.
	/// </summary>
	public bool OnPopupClosed()
	{
		return true;
	}
	#endregion
	
	#region OnAction
	public void OnCloseUI()
	{
		gameObject.SetActive(false);
	}
	#endregion

	#region Get
	public Vector3 GetUnlockButtonPosition()
	{
		return m_unlockChestButton.transform.position;
	}

	public Vector2 GetUnlockButtonSize()
	{
		return m_unlockChestButton.GetComponent<RectTransform>().sizeDelta;
	}

	/// <summary>
	/// Gives the offset from the pivot to the rect's centre in the button's local units, whereas
	/// GetUnlockButtonPosition is a world position. For example, pivot (0, 1) with size (200, 80)
	/// gives (0.5 × 200, -0.5 × 80) = (100, -40). Because size is read from sizeDelta, the result
	/// matches the real size only when the anchors are not stretched.
	/// </summary>
	public Vector3 GetUlockButtonBias()
	{
		Vector2 pivot = m_unlockChestButton.GetComponent<RectTransform>().pivot;

		Vector3 bias = new Vector3(0.5f - pivot.x, 0.5f - pivot.y);

		bias.x *= GetUnlockButtonSize().x;
		bias.y *= GetUnlockButtonSize().y;

		return bias;
	}
	#endregion

	public void SetCaontainAtLeastPanelActive(bool active)
	{
		// The panel is optional; if it is not assigned, the call does nothing.
		if (null != m_containAtLeastCardPanel)
		{
			m_containAtLeastCardPanel.SetActive(active);
		}
	}
}
