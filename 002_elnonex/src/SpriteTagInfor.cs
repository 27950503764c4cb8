/*
 * Serializable holder for a sprite tag's name, index, size and length.
 */
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

[System.Serializable]
public class SpriteTagInfor
{
    public string name;
    public int index;
    public Vector2 size;
    public int Length;
}
