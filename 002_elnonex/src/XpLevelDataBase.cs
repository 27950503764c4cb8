/// <summary>
/// A per-level table in which each row gives an xp value and a max_energy value.
/// </summary>
[System.Serializable]
public class XpLevelDataBaseRoot
{
    public XpLevelDataBase[] levels;
}

[System.Serializable]
public class XpLevelDataBase
{
    public int xp;
    public int max_energy;
}
