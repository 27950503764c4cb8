/*
 * UI graphic that draws with the source texture of its assigned SpriteAsset, falling back to the
 * shared white texture when no asset or source texture is set.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 图片渲染组件
/// </summary>
public class SpriteGraphic : MaskableGraphic
{
    public SpriteAsset m_spriteAsset;

    /// <summary>
    /// 图集源图
    /// </summary>
    public override Texture mainTexture
    {
        get
        {
            if (m_spriteAsset == null)
            {
                return s_WhiteTexture;
            }

            if (m_spriteAsset.texSource == null)
            {
                return s_WhiteTexture;
            }

            return m_spriteAsset.texSource;
        }
    }

    /// <summary>
    /// Empty override: the base class enable logic is not run.
    /// </summary>
    protected override void OnEnable()
    {
    }

    protected override void OnRectTransformDimensionsChange()
    {
    }

    /// <summary>
    /// Makes the protected base material update callable from outside.
    /// </summary>
    public void UpdateMaterial()
    {
        base.UpdateMaterial();
    }
}
