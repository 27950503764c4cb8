/// <summary>
/// Response wrapper that returns the player's ProfileData under a result code.
/// </summary>
[System.Serializable]
public class PreMatchDataRoot
{
    public int code;

    public ProfileData data;

    public PreMatchDataRoot()
    {
    }
}
