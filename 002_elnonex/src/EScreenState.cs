/// <summary>
/// The screen a UI_SetLeaguesReturnScreenEvent names as the one the leagues return to.
/// </summary>
public enum EScreenState
{
    WAGERSELECT
}
