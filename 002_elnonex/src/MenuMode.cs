/// <summary>
/// The main menu's mode a MainMenu_SetMode event sets.
/// </summary>
public enum MenuMode
{
    MatchLobby
}
