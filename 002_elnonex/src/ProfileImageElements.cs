/*
 * Wraps a single RawImage as a reusable profile picture holder. A RawImage shows a Texture rather
 * than a Sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProfileImageElements : MonoBehaviour
{
    public RawImage ProfileImage;
}
