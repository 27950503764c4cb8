using UnityEngine;

/// <summary>
/// Keeps its object alive across scene loads; ToolKit.DontDestroyOnLoad adds it once.
/// </summary>
public class DontDestroy : MonoBehaviour
{
    void Awake()
    {
        Object.DontDestroyOnLoad(gameObject);
    }
}
