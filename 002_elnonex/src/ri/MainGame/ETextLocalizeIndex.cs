namespace ri.MainGame
{
    /// <summary>
    /// Ids of the room invitation texts in the language file.
    /// </summary>
    public enum ETextLocalizeIndex
    {
        TEXT_INDEX_INVITE_ROOM_DONT_INVITE_ME_FOR,
        TEXT_INDEX_INVITE_ROOM_YOUR_INVITE_TO_MATCH_IS_WAITING,
        TEXT_INDEX_INVITE_ROOM_YOUR_INVITE_TO_EVENT_IS_WAITING,
        TEXT_INDEX_INVITE_ROOM_YOUR_INVITE_TO_WAGER_IS_WAITING,
        TEXT_INDEX_INVITE_ROOM_YOUR_INVITE_TO_FRIENDS_IS_WAITING
    }
}
