using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Melvator.UI
{
    /// <summary>
    /// Makes at run time the atlas of the decoration icons the player owns (the icons are downloaded one by one):
    /// one sprite a texture, named after the texture file ("Facility.{id}"), as UIHelper.SetDecoIcon looks them up.
    /// </summary>
    public static class DynamicAtlasMaker
    {
        private const string ImageExtension = ".png";

        public static UIAtlas CreateDecoAtlas(List<Texture> textures)
        {
            GameObject go = new GameObject("DecoAtlas");
            UIAtlas atlas = go.AddComponent<UIAtlas>();

            List<UISpriteData> sprites = new List<UISpriteData>();
            HashSet<string> names = new HashSet<string>();
            if (textures != null)
            {
                foreach (Texture texture in textures)
                {
                    if (texture == null)
                    {
                        continue;
                    }

                    string name = Path.GetFileName(texture.name ?? string.Empty);
                    if (name.EndsWith(ImageExtension))
                    {
                        name = name.Substring(0, name.Length - ImageExtension.Length);
                    }
                    if (string.IsNullOrEmpty(name) || !names.Add(name))
                    {
                        continue;
                    }

                    sprites.Add(new UISpriteData { name = name, width = texture.width, height = texture.height });
                }
            }

            atlas.spriteList = sprites;
            return atlas;
        }
    }
}
