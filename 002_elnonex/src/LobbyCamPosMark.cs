/// <summary>
/// The lobby camera place a UI_Lobby_SetLobbyCameraPos event asks for.
/// </summary>
public enum LobbyCamPosMark
{
    PlayGameCamPos
}
