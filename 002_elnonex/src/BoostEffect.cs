/// <summary>
/// Serializable plain data: a table wrapping an array of boost effect entries, each holding an
/// integer item id and string fields.
/// </summary>
[System.Serializable]
public class BoostEffectTable {
    public BoostEffectData[] list;
}

[System.Serializable]
public class BoostEffectData {
    public int boost_item_id;
    public string id;
    public string sku;
    public string bundleName;
    public string resPath;
    public string name_key;
    public string icon_key;
}
