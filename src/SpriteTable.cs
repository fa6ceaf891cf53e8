using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Gravity
{
    /// <summary>
    /// Finds sprites by name among the sprite paths of its config, loading each from Resources once.
    /// </summary>
    public class SpriteTable : ScriptableObject
    {
        public SpriteTableConfig config;

        private readonly Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();

        /// <summary>
        /// The sprite whose file name is spriteName, or null when the config lists none.
        /// </summary>
        public Sprite GetSprite(string spriteName)
        {
            Sprite sprite;
            if (cache.TryGetValue(spriteName, out sprite))
            {
                return sprite;
            }
            if (config == null)
            {
                return null;
            }
            foreach (var item in config.itemList)
            {
                foreach (var path in item.spritePathList)
                {
                    if (Path.GetFileNameWithoutExtension(path) != spriteName)
                    {
                        continue;
                    }
                    // Resources paths are relative to the Resources folder and have no extension.
                    var resourcePath = Path.ChangeExtension(path, null).Replace('\\', '/');
                    int root = resourcePath.LastIndexOf("Resources/");
                    if (root >= 0)
                    {
                        resourcePath = resourcePath.Substring(root + "Resources/".Length);
                    }
                    sprite = Resources.Load<Sprite>(resourcePath);
                    cache[spriteName] = sprite;
                    return sprite;
                }
            }
            return null;
        }
    }
}
