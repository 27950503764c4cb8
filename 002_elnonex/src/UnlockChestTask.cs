/*
 * Fills an unlock-chest view with the chest's name, image, currency, card counts and minimum
 * contents, all looked up by sku through ChestService, and answers the tutorial mask query with
 * the unlock button's geometry. The constructor subscribes to that query. Init must run next to
 * store the chest data, and the button setup methods come after it, because the instant-open ones
 * read the chest's remaining time from that data.
 */
using ELNONEX.Chest;
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;

public class UnlockChestTask
{
    private UnlockChestView m_view;
    private CountdownChestData m_chestData;
    /// <summary>
    /// Holds the subscription to the tutorial mask query that the constructor makes.
    /// </summary>
    private GameEventListener m_eventLisitener;

    public UnlockChestTask(UnlockChestView view)
    {
        m_view = view;

        m_eventLisitener = new GameEventListener();
        m_eventLisitener.ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_CHEST_UNLOCK_BUTTON, OnGetChestUnlockButtonMaskData);
    }

    public void Init(int chestId, CountdownChestData chestData)
    {
        m_chestData = chestData;

        ChestService service = Services.Get<ChestService>();

        m_view.SetChestId(chestId);
        m_view.SetChestNameText(service.GetChestName(m_chestData.sku));
        m_view.SetChestImage(service.GetChestImageName(m_chestData.sku));
        m_view.SetSoftCurrencyAmountText(service.GetChestSoftCurrencyAmount(m_chestData.sku).ToString());
        m_view.SetCardAmountText(service.GetChestCardAmount(m_chestData.sku).ToString());

        // The sku "chest_ftue" hides the minimum-contents panel. Every other sku shows the panel
        // and fills its card image, amount color and amount text.
        if (m_chestData.sku == "chest_ftue")
        {
            m_view.SetCaontainAtLeastPanelActive(false);
        }
        else
        {
            m_view.SetCaontainAtLeastPanelActive(true);
            m_view.SetContainAtLeastCardImage(service.GetChestCardQualityImageName(m_chestData.sku));
            m_view.SetContainAtLeastAmountColor(service.GetChestCardQualityColor(m_chestData.sku));
            m_view.SetContainAtLeastAmountText(service.GetContainAtLeastString(m_chestData.sku));
        }
    }

    public void InitUnlockChestButton()
    {
        m_view.SetUnlockChestButtonActive(true);
    }

    public void InitInstantUnlockOtherChestButton()
    {
        m_view.SetInstantOpenOtherChestButtonActive(true);
        m_view.SetCostCurrencyIcon(Services.Get<ChestService>().GetInstantOpenCurrencyType());
        // The price shown is computed from the remaining time at the moment this runs, and nothing
        // here refreshes it as that time runs down.
        m_view.SetCostCurrencyText(Services.Get<ChestService>().GetInstantOpenCost(m_chestData.GetRemainingTime()).ToString());
    }

    public void InitInstantUnlockChestButton()
    {
        m_view.SetInstantOpenChestButtonActive(true);
        m_view.SetCostCurrencyIcon(Services.Get<ChestService>().GetInstantOpenCurrencyType());
        m_view.SetCostCurrencyText(Services.Get<ChestService>().GetInstantOpenCost(m_chestData.GetRemainingTime()).ToString());
    }

    private EventResult OnGetChestUnlockButtonMaskData(object eventData)
    {
        FtueMaskController.FtueMaskData maskData = new FtueMaskController.FtueMaskData();
        maskData.position = m_view.GetUnlockButtonPosition();
        maskData.sizeDelta = m_view.GetUnlockButtonSize();
        maskData.bias = m_view.GetUlockButtonBias();
        
        // Packs the unlock button's position, size and bias into the event result for whoever
        // raised the query.
        return new EventResult(true, maskData);
    }
}
