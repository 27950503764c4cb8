using UnityEngine;

/// <summary>
/// 将图集解析为精灵的信息
/// </summary>
[System.Serializable]
public class SpriteInfor
{

    /// <summary>
    /// 图片名字唯一
    /// </summary>
    public int ID;

    /// <summary>
    /// 名字
    /// </summary>
    public string name;

    /// <summary>
    /// 中心
    /// </summary>
    public Vector2 pivot;

    /// <summary>
    /// 范围
    /// </summary>
    public Rect rect;

    /// <summary>
    /// 精灵
    /// </summary>
    public Sprite sprite;
}
