/*
 * Serialized map from five model keys to their four-card decks.
 */
using System;

[Serializable]
public class EquippedSkillCardData
{
    public SingleCardDeckData truck_A;

    public SingleCardDeckData muscle_A;

    public SingleCardDeckData sports_A;

    public SingleCardDeckData sports_B;

    public SingleCardDeckData van_A;
}
