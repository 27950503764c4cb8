/// <summary>
/// Button sets of a dialogue popup, as the number of buttons SetButtonCount shows: OK alone is one
/// button.
/// </summary>
public enum ButtonFlags
{
    OK = 1
}
