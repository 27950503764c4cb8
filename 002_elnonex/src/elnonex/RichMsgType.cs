namespace ELNONEX
{
    /// <summary>
    /// Kinds of rich chat messages, sent as JSON text through the chat.
    /// </summary>
    public enum RichMsgType
    {
        None,
        /// <summary>
        /// A match result announced in the system channel.
        /// </summary>
        MatchResult,
        /// <summary>
        /// A room code shared to the public chat.
        /// </summary>
        ShareRoom,
        /// <summary>
        /// Withdraws a shared room code.
        /// </summary>
        HideShareRoom,
        /// <summary>
        /// Tells a room's chat the room was created.
        /// </summary>
        CreatedRoom,

        MatchResultAnnouncement = MatchResult,
    }
}
