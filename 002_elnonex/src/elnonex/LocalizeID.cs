namespace ELNONEX
{
    /// <summary>
    /// Ids of the scoreboard texts in the language file.
    /// </summary>
    public enum LocalizeID
    {
        UI_Screen_Main_Rounds,
        UI_Screen_Common_Over_Time
    }
}
