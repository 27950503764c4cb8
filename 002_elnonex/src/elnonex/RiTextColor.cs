namespace ELNONEX
{
    /// <summary>
    /// Named text colours of the chest rarities; None leaves a text's colour as it is.
    /// </summary>
    public enum RiTextColor
    {
        None,
        White,
        Chest_Gold,
        Chest_Platium,
        Chest_Diamond
    }
}
