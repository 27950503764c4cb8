namespace ELNONEX.AI
{
    /// <summary>
    /// The AI roles; the values are AIRole's, which index VehicleAIData's behaviours.
    /// </summary>
    public enum Role
    {
        OffenseShooter = AIRole.OffenseShooter,
        OffensePositioner = AIRole.OffensePositioner,
        Goalie = AIRole.Goalie,
        DefenseClearer = AIRole.DefenseClearer,
        CoinGame = AIRole.CoinGame
    }
}
