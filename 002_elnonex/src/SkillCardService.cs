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
