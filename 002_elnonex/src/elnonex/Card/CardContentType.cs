namespace ELNONEX.Card {
    /// <summary>
    /// What a card sku holds, as CardUtility.GetCardContentType finds it; None for an unknown sku.
    /// </summary>
    public enum CardContentType {
        None,
        SoftCurrency,
        PartCurrency,
        HardCurrency,
        Skill,
        Trail,
        Topper,
        Wheel,
        Skin
    }
}
