using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 图集配置文件
/// </summary>
public class SpriteAsset : ScriptableObject
{
    /// <summary>
    /// 源图片
    /// </summary>
    public Texture texSource;

    /// <summary>
    /// 将图片解析为精灵
    /// </summary>
    public List<SpriteInfor> listSpriteInfor;
}
