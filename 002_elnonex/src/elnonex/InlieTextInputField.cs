/*
 * Re-picks the alignment on every vertex rebuild, after the base call, by comparing the text's
 * preferred width with its rect width; equal widths keep left alignment.
 */
using UnityEngine;

namespace ELNONEX
{
    /// <summary>
    /// 處理 TextInputField TextObject 字數超出 Canvas 範圍時無法顯示後面的字 
    /// 當沒超出範圍時強制文字向左對齊 反之文字向右對齊
    /// </summary>
    public class InlieTextInputField : InlieText
    {        
        public override void SetVerticesDirty()
        {
            base.SetVerticesDirty();

            if (preferredWidth > rectTransform.rect.size.x)
            {
                alignment = TextAnchor.MiddleRight;
            }
            else
            {
                alignment = TextAnchor.MiddleLeft;
            }
        }
    }
}
