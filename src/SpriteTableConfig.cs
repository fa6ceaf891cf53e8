/*
 * Asset data listing source folders, whether each is scanned recursively, and the sprite paths
 * collected for each.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 九宫格图片表的配置文件
/// </summary>
public class SpriteTableConfig : ScriptableObject
{
    public List<Item> itemList = new List<Item>();

    [System.Serializable]
    public class Item
    {
        public string folderPath;
        public bool recursive;
        public List<string> spritePathList = new List<string>();
    }
}
