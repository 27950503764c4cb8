/// <summary>
/// The screen a UI_OpenMD event names as opened.
/// </summary>
public enum EMDName
{
    ShareCode
}
