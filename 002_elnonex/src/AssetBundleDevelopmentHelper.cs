using UnityEngine;

/// <summary>
/// AssetBundleDevelopmentHelper can be used to debug ressource locations
/// </summary>
public class AssetBundleDevelopmentHelper : MonoBehaviour
{
    /// <summary>
    /// AssetBundle loading test
    /// </summary>
    public string[] allBundleNames;

    /// <summary>
    /// AssetBundle loading test
    /// </summary>
    public bool ClearCache;

    private void Awake()
    {
    }

    /// <summary>
    /// If the bundle isn't loaded yet, this only sets a flag and everything loads once it arrives.
    /// </summary>
    private void LoadBundle(AssetBundleRequest request)
    {
        request.LoadAllResources();
    }

}
