/*
 * Serialized wrapper pairing a size value with the per-model card decks.
 */
using System;

[Serializable]
public class EquippedSkillCardDataRoot
{
    public int size;

    public EquippedSkillCardData Models;
}
