/*
 * Debug buttons that run the chest-reward flow with a canned server reply instead of a real
 * request. Each button first hides the debug UI. It then stores a CountdownChestData with a chest
 * sku in ChestService.OpeningChestData and passes a fixed JSON reply to ClaimChestGift.Callback
 * with 0 as its first argument. Each reply has code 0 and one gift of category chest_gacha, whose
 * changes list entries with a kind, a target, and string data and result fields. GetSpecificCard
 * builds its reply around the sku typed into the input field.
 */
using UnityEngine;
using SimpleUnitTesting;

using ELNONEX.Service;
using ELNONEX.Utils;
using ELNONEX.Networking.Client;
using ELNONEX.Chest;
using ELNONEX.StateManagement;
using ELNONEX.Card;
using ELNONEX.Event;

public class UnitTest_OpenFakeChest : BaseUnitTesting
{
    /// <summary>
    /// Holds the sku typed into the input field. It stays empty until something is entered, and
    /// GetSpecificCard does nothing while it is empty.
    /// </summary>
    private string m_sku = string.Empty;

    public UnitTest_OpenFakeChest()
    {
    }

    [TestButton]
    public void OpenFakeSilverChest()
    {
        MainUiManager.Instance.HideScDebugUI();

        // The opening chest is set before the callback is invoked, so the chest sku is already
        // stored when the fake reply is processed.
        CountdownChestData chestData = new CountdownChestData();
        chestData.sku = "chest_silver_1";
        Services.Get<ChestService>().OpeningChestData = chestData;

        // Silver reply: two profile_inc currency entries, soft and hard, each with data 999 and
        // result 99999, followed by three inventory_inc card entries with data 1, 2 and 3.
        string strJson = "{\n  \"code\": 0,\n  \"data\": {\n    \"gifts\": [\n      {\n        \"id\": 48832,\n        \"userId\": 13027,\n        \"category\": \"chest_gacha\",\n        \"wonTime\": \"20180405044518\",\n        \"claimedTime\": \"20180405044519\",\n        \"changes\": [\n          {\n            \"kind\": \"profile_inc\",\n            \"target\": \"soft_currency\",\n            \"data\": \"999\",\n            \"result\": \"99999\"\n          },\n          {\n            \"kind\": \"profile_inc\",\n            \"target\": \"hard_currency\",\n            \"data\": \"999\",\n            \"result\": \"99999\"\n          },\n          {\n            \"kind\": \"inventory_inc\",\n            \"target\": \"card_sports_A_ground_boost\",\n            \"data\": \"1\",\n            \"result\": \"1\"\n          },\n          {\n            \"kind\": \"inventory_inc\",\n            \"target\": \"card_van_A_jump_height\",\n            \"data\": \"2\",\n            \"result\": \"2\"\n          },\n          {\n            \"kind\": \"inventory_inc\",\n            \"target\": \"card_van_A_recover\",\n            \"data\": \"3\",\n            \"result\": \"3\"\n          }\n        ]\n      }\n    ]\n  }\n}";
        // The canned text stands in for what a claim request would return, so nothing goes to a
        // server.
        ClaimChestGift.Callback(0, strJson);
    }

    [TestButton]
    public void OpenFakeGoldChest()
    {
        MainUiManager.Instance.HideScDebugUI();

        CountdownChestData chestData = new CountdownChestData();
        chestData.sku = "chest_gold_1";
        Services.Get<ChestService>().OpeningChestData = chestData;

        // Gold reply: one inventory_own entry, then a soft currency profile_inc with data 1000 and
        // result 8200, then three inventory_inc cards, each with data and result 100.
        string strJson = "{\n  \"code\": 0,\n  \"data\": {\n    \"gifts\": [\n      {\n        \"id\": 49119,\n        \"userId\": 13570,\n        \"category\": \"chest_gacha\",\n        \"wonTime\": \"20180410060208\",\n        \"claimedTime\": \"20180410060209\",\n        \"changes\": [\n          {\n            \"kind\": \"inventory_own\",\n            \"target\": \"paint\",\n            \"data\": \"1\",\n            \"result\": \"1\"\n          },\n          {\n            \"kind\": \"profile_inc\",\n            \"target\": \"soft_currency\",\n            \"data\": \"1000\",\n            \"result\": \"8200\"\n          },\n          {\n            \"kind\": \"inventory_inc\",\n            \"target\": \"card_truck_A_recover\",\n            \"data\": \"100\",\n            \"result\": \"100\"\n          },\n          {\n            \"kind\": \"inventory_inc\",\n            \"target\": \"card_sports_B_side_flip\",\n            \"data\": \"100\",\n            \"result\": \"100\"\n          },\n          {\n            \"kind\": \"inventory_inc\",\n            \"target\": \"card_van_A_air_boost\",\n            \"data\": \"100\",\n            \"result\": \"100\"\n          }\n        ]\n      }\n    ]\n  }\n}";
        ClaimChestGift.Callback(0, strJson);
    }

    [TestButton]
    public void OpenFakePlatinumChest()
    {
        MainUiManager.Instance.HideScDebugUI();

        CountdownChestData chestData = new CountdownChestData();
        chestData.sku = "chest_platinum_1";
        Services.Get<ChestService>().OpeningChestData = chestData;

        // Platinum reply: identical to the silver reply except for one extra inventory_own entry
        // placed first.
        string strJson = "{\n  \"code\": 0,\n  \"data\": {\n    \"gifts\": [\n      {\n        \"id\": 48832,\n        \"userId\": 13027,\n        \"category\": \"chest_gacha\",\n        \"wonTime\": \"20180405044518\",\n        \"claimedTime\": \"20180405044519\",\n        \"changes\": [\n          {\n            \"kind\": \"inventory_own\",\n            \"target\": \"1K\",\n            \"data\": \"1\",\n            \"result\": \"1\"\n          },\n          {\n            \"kind\": \"profile_inc\",\n            \"target\": \"soft_currency\",\n            \"data\": \"999\",\n            \"result\": \"99999\"\n          },\n          {\n            \"kind\": \"profile_inc\",\n            \"target\": \"hard_currency\",\n            \"data\": \"999\",\n            \"result\": \"99999\"\n          },\n          {\n            \"kind\": \"inventory_inc\",\n            \"target\": \"card_sports_A_ground_boost\",\n            \"data\": \"1\",\n            \"result\": \"1\"\n          },\n          {\n            \"kind\": \"inventory_inc\",\n            \"target\": \"card_van_A_jump_height\",\n            \"data\": \"2\",\n            \"result\": \"2\"\n          },\n          {\n            \"kind\": \"inventory_inc\",\n            \"target\": \"card_van_A_recover\",\n            \"data\": \"3\",\n            \"result\": \"3\"\n          }\n        ]\n      }\n    ]\n  }\n}";
        ClaimChestGift.Callback(0, strJson);
    }

    [TestButton]
    public void OpenFakeDiamondChest()
    {
        MainUiManager.Instance.HideScDebugUI();

        CountdownChestData chestData = new CountdownChestData();
        chestData.sku = "chest_diamond_1";
        Services.Get<ChestService>().OpeningChestData = chestData;

        // Diamond reply: five inventory_own entries followed by the same currency and card changes
        // as the silver reply.
        string strJson = "{\n  \"code\": 0,\n  \"data\": {\n    \"gifts\": [\n      {\n        \"id\": 48832,\n        \"userId\": 13027,\n        \"category\": \"chest_gacha\",\n        \"wonTime\": \"20180405044518\",\n        \"claimedTime\": \"20180405044519\",\n        \"changes\": [\n          {\n            \"kind\": \"inventory_own\",\n            \"target\": \"paint\",\n            \"data\": \"1\",\n            \"result\": \"1\"\n          },\n          {\n            \"kind\": \"inventory_own\",\n            \"target\": \"wheel_fire_green\",\n            \"data\": \"1\",\n            \"result\": \"1\"\n          },\n          {\n            \"kind\": \"inventory_own\",\n            \"target\": \"Confetti\",\n            \"data\": \"1\",\n            \"result\": \"1\"\n          },\n          {\n            \"kind\": \"inventory_own\",\n            \"target\": \"pixels\",\n            \"data\": \"1\",\n            \"result\": \"1\"\n          },\n          {\n            \"kind\": \"inventory_own\",\n            \"target\": \"1D\",\n            \"data\": \"1\",\n            \"result\": \"1\"\n          },\n          {\n            \"kind\": \"profile_inc\",\n            \"target\": \"soft_currency\",\n            \"data\": \"999\",\n            \"result\": \"99999\"\n          },\n          {\n            \"kind\": \"profile_inc\",\n            \"target\": \"hard_currency\",\n            \"data\": \"999\",\n            \"result\": \"99999\"\n          },\n          {\n            \"kind\": \"inventory_inc\",\n            \"target\": \"card_sports_A_ground_boost\",\n            \"data\": \"1\",\n            \"result\": \"1\"\n          },\n          {\n            \"kind\": \"inventory_inc\",\n            \"target\": \"card_van_A_jump_height\",\n            \"data\": \"2\",\n            \"result\": \"2\"\n          },\n          {\n            \"kind\": \"inventory_inc\",\n            \"target\": \"card_van_A_recover\",\n            \"data\": \"3\",\n            \"result\": \"3\"\n          }\n        ]\n      }\n    ]\n  }\n}";
        ClaimChestGift.Callback(0, strJson);
    }

    /// <summary>
    /// Input-field hook that only stores the text; it takes effect when the GetSpecificCard button
    /// is pressed.
    /// </summary>
    [TestInputField()]
    public void SetupFakeCarSku(string value)
    {
        m_sku = value;
    }

    [TestButton()]
    public void GetSpecificCard()
    {
        // The sku is used only if it is non-empty and CardFactory.CreateCard returns a card for
        // it. Otherwise the button returns before hiding the UI or touching chest state.
        if (string.IsNullOrEmpty(m_sku))
        {
            return;
        }

        ICard m_card = CardFactory.CreateCard(m_sku);
        if (m_card == null)
        {
            return;
        }

        MainUiManager.Instance.HideScDebugUI();

        CountdownChestData chestData = new CountdownChestData();
        chestData.sku = "chest_diamond_1";
        Services.Get<ChestService>().OpeningChestData = chestData;

        // The typed sku is placed unescaped as the target of a single inventory_own entry, reusing
        // the diamond chest sku set above.
        string strJson = "{\n  \"code\": 0,\n  \"data\": {\n    \"gifts\": [\n      {\n        \"id\": 48832,\n        \"userId\": 13027,\n        \"category\": \"chest_gacha\",\n        \"wonTime\": \"20180405044518\",\n        \"claimedTime\": \"20180405044519\",\n        \"changes\": [\n          {\n            \"kind\": \"inventory_own\",\n            \"target\": \"" + m_sku + "\",\n            \"data\": \"1\",\n            \"result\": \"1\"\n          }\n        ]\n      }\n    ]\n  }\n}";
        ClaimChestGift.Callback(0, strJson);
    }
}
