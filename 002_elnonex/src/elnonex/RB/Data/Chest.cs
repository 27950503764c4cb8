namespace ELNONEX.RB.Data
{
    /// <summary>
    /// Chest constants shared by the chest service and its data.
    /// </summary>
    public static class Chest
    {
        /// <summary>
        /// Size is the number of countdown chest slots a player has when the server sends none.
        /// </summary>
        public enum EChestSlotPosition
        {
            Size = 4,
        }
    }
}
