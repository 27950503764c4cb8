/// <summary>
/// The lobby music a LOBBY_PLAY_MUSIC_COMMAND event asks for.
/// </summary>
public enum MusicIDs
{
    LOBBY_ACHIEVEMENTS
}
