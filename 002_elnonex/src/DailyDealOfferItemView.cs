/*
 * Drives one daily-deal offer slot from an inventory item. SetupItem caches the item and its Sku,
 * configures the embedded skill card with its level, progress and collect indicators hidden, picks
 * the price text and currency icon, and then clears the locked state. The slot index reaches the
 * buy button only through RIButtonAction.EventData, so click handlers identify the slot by that
 * number. The sold-out, locked and buy-button setters toggle overlapping objects, so whichever
 * runs last decides what stays visible.
 */
using UnityEngine;
using UnityEngine.UI;
using static GameInventoryServices;

public class DailyDealOfferItemView : MonoBehaviour
{
    [SerializeField]
    private Button m_buyButton;
    [SerializeField]
    private Text m_price;
    [SerializeField]
    private Text m_soldOut;
    [SerializeField]
    private SkillCard m_skillCard;
    [SerializeField]
    private GameObject m_currencyParent;
    [SerializeField]
    private Image m_softCurrencyIcon;
    [SerializeField]
    private Image m_hardCurrencyIcon;
    [SerializeField]
    private Image m_partsCurrencyIcon;
    [SerializeField]
    private RIButtonAction m_buyButtonAction;
    [SerializeField]
    private GameObject m_buyButtonParent;
    [SerializeField]
    private GameObject m_skillCardParent;
    [SerializeField]
    private GameObject m_lockSlotParent;
    [SerializeField]
    private Text m_unlockLevel;
    [SerializeField]
    private Text m_itemAmount;
    /// <summary>
    /// Null until SetupItem receives a non-null item, and exposed read-only through InventoryData.
    /// </summary>
    private InventoryDataRoot m_inventoryData;
    /// <summary>
    /// Cached Sku, shown as the price text when the item has no positive currency amount.
    /// </summary>
    private string m_sku;

    public InventoryDataRoot InventoryData { get { return m_inventoryData; } }

    public void SetupSlotIndex(int slotIndex)
    {
        // Only forwards to SetButtonActionData, so an index given here is dropped when the slot
        // has no RIButtonAction.
        SetButtonActionData(slotIndex);
    }

    public void SetupItem(InventoryDataRoot inventoryData)
    {
        // A null item is ignored, which leaves the previous item, price and icons on screen.
        if (inventoryData == null)
        {
            return;
        }

        m_inventoryData = inventoryData;
        m_sku = inventoryData.Sku;

        m_skillCard.Initial(inventoryData, false);
        m_skillCard.SetCardLevelActive(false);
        m_skillCard.SetMaxLevelProgreesActive(false);
        m_skillCard.SetSliderActive(false);
        m_skillCard.VisibleNormalLevelUpIcon(false);
        m_skillCard.VisibleCollectProgressText(false);
        m_skillCard.VisibleFullCollectProgress(false);

        SetPriceCurrencyIcon(inventoryData);
        // Clearing the lock re-shows the buy button, skill card and amount, so a locked slot must
        // call SetLockParentActive(true) after SetupItem.
        SetLockParentActive(false);
    }

    public void SetButtonActionData(int slotIndex)
    {
        if (m_buyButtonAction != null)
        {
            m_buyButtonAction.EventData = slotIndex;
        }
    }

    public void SetSoldOutActive(bool active)
    {
        m_soldOut.gameObject.SetActive(active);
        m_price.gameObject.SetActive(!active);
        m_currencyParent.SetActive(!active);
        // A sold-out slot keeps its button visible but not clickable, and hides only the price and
        // currency icons.
        m_buyButton.interactable = !active;
    }

    public void SetBuyButtonActive(bool active)
    {
        m_buyButtonParent.SetActive(active);
    }

    public void SetLockParentActive(bool active)
    {
        m_lockSlotParent.SetActive(active);
        // m_buyButtonParent is shared with SetBuyButtonActive, so a later call to either one
        // overrides the other.
        m_buyButtonParent.SetActive(!active);
        m_skillCardParent.SetActive(!active);
        m_itemAmount.gameObject.SetActive(!active);
    }

    public void SetUnlockLevel(string text)
    {
        m_unlockLevel.text = text;
    }

    public void SetItemAmount(string text)
    {
        m_itemAmount.text = text;
    }

    private void SetPriceCurrencyIcon(InventoryDataRoot inventoryData)
    {
        // Setup icons and amounts
        if (inventoryData.CurrencyData != null && inventoryData.CurrencyData.Amount > 0)
        {
            m_price.text = inventoryData.CurrencyData.Amount.ToString();
            switch (inventoryData.CurrencyData.CurrencyType)
            {
                case "hard_currency":
                    m_softCurrencyIcon.gameObject.SetActive(false);
                    m_hardCurrencyIcon.gameObject.SetActive(true);
                    m_partsCurrencyIcon.gameObject.SetActive(false);
                    break;
                case "soft_currency":
                    m_softCurrencyIcon.gameObject.SetActive(true);
                    m_hardCurrencyIcon.gameObject.SetActive(false);
                    m_partsCurrencyIcon.gameObject.SetActive(false);
                    break;
                case "parts_currency":
                    m_softCurrencyIcon.gameObject.SetActive(false);
                    m_hardCurrencyIcon.gameObject.SetActive(false);
                    m_partsCurrencyIcon.gameObject.SetActive(true);
                    break;
                default:
                    // An unrecognised type still writes the amount but leaves the three icons as
                    // they were before.
                    RiDebug.LogError("Error or null type: " + inventoryData.CurrencyData.CurrencyType);
                    break;
            }
        }
        else
        {
            m_price.text = m_sku;
            m_softCurrencyIcon.gameObject.SetActive(false);
            m_hardCurrencyIcon.gameObject.SetActive(false);
            m_partsCurrencyIcon.gameObject.SetActive(false);
        }
    }
}
