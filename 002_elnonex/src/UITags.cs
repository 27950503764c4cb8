/*
 * Holds one string and one integer on a GameObject, with no behaviour.
 */
using UnityEngine;

public class UITags : MonoBehaviour
{
    public string Str;
    public int Int;
}
