using System;
using UnityEngine;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;

/// <summary>
/// Upgrade tables for each skill card, one field per card, read by field name.
/// </summary>
[Serializable]
public class SkillCardDataRoot
{
    public SkillCardSingleDataRoot card_turn_in;
    public SkillCardSingleDataRoot card_side_flip;
    public SkillCardSingleDataRoot card_forward_flip;
    public SkillCardSingleDataRoot card_recover;
    public SkillCardSingleDataRoot card_jump_height;
    public SkillCardSingleDataRoot card_do_damage;
    public SkillCardSingleDataRoot card_respawn;
    public SkillCardSingleDataRoot card_air_boost;
    public SkillCardSingleDataRoot card_acceleration;
    public SkillCardSingleDataRoot card_ground_boost;
    public SkillCardSingleDataRoot card_top_speed;
}

[Serializable]
public class SkillCardSingleDataRoot
{
    /// <summary>
    /// One entry per level. What each level costs to upgrade, and what it improves, is given by its
    /// own entry.
    /// </summary>
    public SkillCardSingleData[] data;
}

[Serializable]
public class SkillCardSingleData
{
    public int level;
    public int cards_to_upgrade;
    public int upgrade_cost;
    public string upgrade_cost_type;
    public string attribute;
    public float attribute_improvement;
}

[Serializable]
public class CardDeckSettingData
{
    /// <summary>
    /// Deck size limits and the price for expanding the deck.
    /// </summary>
    public int min_size;
    public int max_size;
    public int expand_cost;
    public string expand_cost_currency;
}

/// <summary>
/// Skill cards: the upgrade tables from app data (cards_all_data) and the player's cards from the
/// inventory (Category:SkillCard, read page by page at start-up). Each card improves one skill of
/// the cars of one model by the value its level gives.
/// </summary>
public class SkillCardService
{
    public enum SkillCardsType
    {
        NONE,
        Card_Turn_In,
        Card_Side_Flip,
        Card_Forward_Flip,
        Card_Recover,
        Card_Jump_Height,
        Card_Do_Damage,
        Card_Respawn,
        Card_Air_Boost,
        Card_Acceleration,
        Card_Ground_Boost,
        Card_Top_Speed,
    }

    public enum CarModelType
    {
        NONE,
        truck_A,
        muscle_A,
        sports_A,
        sports_B,
        van_A,
    }

    public static int MAX_REQUEST_ITEMS = 40;

    /// <summary>
    /// Text id of each skill name, in SkillCardsType order from Card_Turn_In.
    /// </summary>
    private static readonly int[] SKILL_NAME_TEXT_IDS = { 1430, 1431, 1432, 1433, 1434, 1435, 1436, 1437, 1438, 1439, 1440 };
    /// <summary>
    /// Text id of each car model name, in CarModelType order from truck_A.
    /// </summary>
    private static readonly int[] CAR_MODEL_TEXT_IDS = { 1452, 1453, 1454, 1455, 1456 };

    private SkillCardDataRoot m_data;
    private CardDeckSettingData m_cardDeckSettingData;
    private ELNONEX.RB.Data.VehicleModelPhysics m_vehicleModelPhysics;

    private GarageData m_skillCardData;
    private int m_currentItemOffset = 0;
    private bool m_finishingInventory;
    private GameEventListener m_eventListener;

    public SkillCardService()
    {
        m_eventListener = new GameEventListener();
        m_eventListener.ListenForEvent((int)EGameEvents.GetAllSkillCardsInventoryCompleted, OnGotAllSkillCardsInventory);
        m_eventListener.ListenForEvent((int)EGameEvents.GetAllSkillCardsInventoryNone, OnGotAllSkillCardsInventoryDone);
    }

    public GarageData SkillCardData
    {
        get { return m_skillCardData; }
    }

    public void ClearSkillCardData()
    {
        m_currentItemOffset = 0;
        m_skillCardData = null;
    }

    public void SetData(SkillCardDataRoot data)
    {
        m_data = data;
    }

    public void SetCardDeckSettingData(CardDeckSettingData data)
    {
        m_cardDeckSettingData = data;
    }

    public void SetVehicleModelPhysicValue(ELNONEX.RB.Data.VehicleModelPhysics data)
    {
        m_vehicleModelPhysics = data;
    }

    /// <summary>
    /// Appends the page and asks for the next one; an empty page ends the chain.
    /// </summary>
    private EventResult OnGotAllSkillCardsInventory(object eventData)
    {
        GarageData.AppendGarageData(ref m_skillCardData, eventData as GarageData);
        m_currentItemOffset += MAX_REQUEST_ITEMS;
        ELNONEX.HTTPRequests.GetAllSkillCardsInventory.Send(m_currentItemOffset);
        return null;
    }

    /// <summary>
    /// A player with no cards at all still ends with an empty list, so the start-up task can go
    /// on.
    /// </summary>
    private EventResult OnGotAllSkillCardsInventoryDone(object eventData)
    {
        // The done event below may be the same event as the empty page; it is handled once.
        if (m_finishingInventory)
        {
            return null;
        }
        m_finishingInventory = true;
        if (m_skillCardData == null)
        {
            m_skillCardData = new GarageData();
            m_skillCardData.items = new SingleCarDataRoot[0];
        }
        m_skillCardData.PostProcess();
        m_currentItemOffset = 0;
        Services.Get<EventManager>().SendEvent((int)EGameEvents.Network_GotSkillCardInventoryDone, m_skillCardData);
        m_finishingInventory = false;
        return null;
    }

    /// <summary>
    /// upgrade_type of a card item, e.g. "card_turn_in", to its type; NONE when unknown.
    /// </summary>
    public SkillCardsType GetSkillTypeLocal(string upgradeType)
    {
        if (!string.IsNullOrEmpty(upgradeType))
        {
            foreach (SkillCardsType type in Enum.GetValues(typeof(SkillCardsType)))
            {
                if (string.Equals(type.ToString(), upgradeType, StringComparison.OrdinalIgnoreCase))
                {
                    return type;
                }
            }
        }
        return SkillCardsType.NONE;
    }

    /// <summary>
    /// target_model of a card item, e.g. "truck_A", to its model; NONE when unknown.
    /// </summary>
    public CarModelType GetCarTypeLocal(string targetModel)
    {
        if (!string.IsNullOrEmpty(targetModel))
        {
            foreach (CarModelType type in Enum.GetValues(typeof(CarModelType)))
            {
                if (string.Equals(type.ToString(), targetModel, StringComparison.OrdinalIgnoreCase))
                {
                    return type;
                }
            }
        }
        return CarModelType.NONE;
    }

    public int GetSkillTypeLocalizationID(SkillCardsType type)
    {
        if (type == SkillCardsType.NONE)
        {
            return 0;
        }
        return SKILL_NAME_TEXT_IDS[(int)type - 1];
    }

    public int GetCarTypeLocalizationID(CarModelType type)
    {
        if (type == CarModelType.NONE)
        {
            return 0;
        }
        return CAR_MODEL_TEXT_IDS[(int)type - 1];
    }

    /// <summary>
    /// The upgrade table of one card type, read from the cards_all_data field of the same name.
    /// </summary>
    private SkillCardSingleDataRoot GetCardTable(SkillCardsType type)
    {
        if (m_data == null)
        {
            return null;
        }
        switch (type)
        {
            case SkillCardsType.Card_Turn_In: return m_data.card_turn_in;
            case SkillCardsType.Card_Side_Flip: return m_data.card_side_flip;
            case SkillCardsType.Card_Forward_Flip: return m_data.card_forward_flip;
            case SkillCardsType.Card_Recover: return m_data.card_recover;
            case SkillCardsType.Card_Jump_Height: return m_data.card_jump_height;
            case SkillCardsType.Card_Do_Damage: return m_data.card_do_damage;
            case SkillCardsType.Card_Respawn: return m_data.card_respawn;
            case SkillCardsType.Card_Air_Boost: return m_data.card_air_boost;
            case SkillCardsType.Card_Acceleration: return m_data.card_acceleration;
            case SkillCardsType.Card_Ground_Boost: return m_data.card_ground_boost;
            case SkillCardsType.Card_Top_Speed: return m_data.card_top_speed;
        }
        return null;
    }

    public SkillCardSingleData GetSkillCardSingleLevelData(SkillCardsType type, int level)
    {
        SkillCardSingleDataRoot table = GetCardTable(type);
        if (table == null || table.data == null)
        {
            return null;
        }
        for (int i = 0; i < table.data.Length; i++)
        {
            if (table.data[i] != null && table.data[i].level == level)
            {
                return table.data[i];
            }
        }
        return null;
    }

    /// <summary>
    /// How much a card of this type at this level improves its skill; 0 for a level the table
    /// does not hold.
    /// </summary>
    public float GetCardAddValue(SkillCardsType type, int level)
    {
        SkillCardSingleData levelData = GetSkillCardSingleLevelData(type, level);
        return levelData != null ? levelData.attribute_improvement : 0f;
    }

    public int GetCardMaxLevel(SkillCardsType type)
    {
        SkillCardSingleDataRoot table = GetCardTable(type);
        int maxLevel = 0;
        if (table != null && table.data != null)
        {
            for (int i = 0; i < table.data.Length; i++)
            {
                if (table.data[i] != null && table.data[i].level > maxLevel)
                {
                    maxLevel = table.data[i].level;
                }
            }
        }
        return maxLevel;
    }

    /// <summary>
    /// Cards needed to take a card of this level to the next one.
    /// </summary>
    public int GetCardMaxNumToNextLevel(SkillCardsType type, int level)
    {
        SkillCardSingleData levelData = GetSkillCardSingleLevelData(type, level);
        return levelData != null ? levelData.cards_to_upgrade : 0;
    }

    /// <summary>
    /// The first card the player owns that fits the model of the given car, or null.
    /// </summary>
    public SingleCarDataRoot GetFirstOwnedCard(int carId)
    {
        if (m_skillCardData == null || m_skillCardData.items == null)
        {
            return null;
        }
        SingleCarDataRoot car = Services.Get<GarageService>().GetCarInfoById(carId);
        if (car == null)
        {
            return null;
        }
        CarModelType carModel = car.GetCarModelType();
        for (int i = 0; i < m_skillCardData.items.Length; i++)
        {
            SingleCarDataRoot card = m_skillCardData.items[i];
            if (card != null && card.owned && card.data != null && GetCarTypeLocal(card.data.target_model) == carModel)
            {
                return card;
            }
        }
        return null;
    }
}
