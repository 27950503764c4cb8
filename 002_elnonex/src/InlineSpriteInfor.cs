using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 初始化在字符串中的图片信息
/// </summary>
[System.Serializable]
public class InlineSpriteInfor
{
    /// <summary>
    /// 红色三角位置
    /// </summary>
    public Vector3 textpos;
    /// <summary>
    /// 图片顶点
    /// </summary>
    public Vector3[] vertices;
    /// <summary>
    /// 图片uv
    /// </summary>
    public Vector2[] uv;
    /// <summary>
    /// 三角形
    /// </summary>
    public int[] triangles;
}
