namespace ELNONEX.Card
{
    /// <summary>
    /// Number ids of the card texts in the language file.
    /// </summary>
    public static class LocaliseId
    {
        public const int COIN_332 = 332;
        public const int HUD_1111 = 1111;
        public const int CARD_UI_NOTLIMITED_1470 = 1470;
        public const int CARD_UI_NOTLIMITED_1471 = 1471;
        public const int SKILLCARD_UI_UPGRADECARD_1472 = 1472;
    }
}
