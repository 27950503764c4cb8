/*
 * Layout values and two text components for one mini-chat message: minimum and maximum height, a
 * left text padding, and the name and message texts.
 */
using UnityEngine;
using TMPro;

public class MiniChatMessageElements : MonoBehaviour
{
    public float MinHeight;
    public float MaxHeight;
    public float LeftTextPadding;
    public InlieText NameText;
    public InlieText MessageText;
}
