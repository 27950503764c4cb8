/*
 * Debug buttons that open the reward popup with fake currency rewards. Each button builds a list
 * of CURRENCY inventory items, one per named currency type, and passes it to
 * PopupManager.ShowRewardUI with null and true as the remaining arguments. The combined button
 * lists soft and hard currency together, in that order.
 */
using UnityEngine;
using SimpleUnitTesting;
using System.Collections.Generic;

using ELNONEX;
using ELNONEX.Service;
using static GameInventoryServices;

public class UnitTest_ShowRewardUI : BaseUnitTesting
{
    public UnitTest_ShowRewardUI()
    {
    }

    /// <summary>
    /// Builds a CURRENCY item for the given currency type string. A fresh CurrencyData is attached
    /// first because the type and amount are written into it.
    /// </summary>
    private InventoryDataRoot CreateCurrencyTestData(string type)
    {
        InventoryDataRoot invData = new InventoryDataRoot();
        invData.InventoryType = InventoryTypeEnum.CURRENCY;
        invData.CurrencyData = new GameInventoryServices.CurrencyData();
        invData.CurrencyData.CurrencyType = type;
        // Every fake currency reward uses this fixed amount of 50.
        invData.CurrencyData.Amount = 50;
        return invData;
    }

    /// <summary>
    /// Builds an item with only its inventory type set and no currency data attached.
    /// </summary>
    private InventoryDataRoot CreateOtheTestData(InventoryTypeEnum type)
    {
        InventoryDataRoot invData = new InventoryDataRoot();
        invData.InventoryType = type;
        return invData;
    }

    [TestButton]
    public void ShowCoinRewardUI()
    {
        PopupManager.Instance.ShowRewardUI(
            new List<InventoryDataRoot> { CreateCurrencyTestData("soft_currency") }, null, true);
    }

    [TestButton]
    public void ShowBillRewardUI()
    {
        PopupManager.Instance.ShowRewardUI(
            new List<InventoryDataRoot> { CreateCurrencyTestData("hard_currency") }, null, true);
    }

    [TestButton]
    public void ShowPartsRewardUI()
    {
        PopupManager.Instance.ShowRewardUI(
            new List<InventoryDataRoot> { CreateCurrencyTestData("parts_currency") }, null, true);
    }

    [TestButton]
    public void ShowCoinAndBillRewardUI()
    {
        PopupManager.Instance.ShowRewardUI(
            new List<InventoryDataRoot> { CreateCurrencyTestData("soft_currency"), CreateCurrencyTestData("hard_currency") }, null, true);
    }
}
