/// <summary>
/// The garage page a UI_Garage_ShowPage event asks for.
/// </summary>
public enum CarPage
{
    Stats_Garage
}
