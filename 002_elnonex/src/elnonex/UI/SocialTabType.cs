namespace ELNONEX.UI
{
    /// <summary>
    /// The social screen's tabs; a tab's index on the screen is its value less one.
    /// </summary>
    public enum SocialTabType
    {
        NONE,
        Chat,
        Friends,
        Match,
        System
    }
}
