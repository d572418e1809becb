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
            List<Texture2D> packed = new List<Texture2D>();
            HashSet<string> names = new HashSet<string>();
            if (textures != null)
            {
                foreach (Texture texture in textures)
                {
                    Texture2D texture2D = texture as Texture2D;
                    if (texture2D == null)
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
                    packed.Add(texture2D);
                }
            }

            if (packed.Count > 0)
            {
                Texture2D atlasTexture = new Texture2D(1, 1);
                Rect[] rects = atlasTexture.PackTextures(packed.ToArray(), 0);
                for (int i = 0; i < sprites.Count; i++)
                {
                    sprites[i].x = Mathf.RoundToInt(rects[i].x * atlasTexture.width);
                    sprites[i].y = atlasTexture.height - Mathf.RoundToInt(rects[i].yMax * atlasTexture.height);
                    sprites[i].width = Mathf.RoundToInt(rects[i].width * atlasTexture.width);
                    sprites[i].height = Mathf.RoundToInt(rects[i].height * atlasTexture.height);
                }

                Material material = new Material(Shader.Find("Unlit/Transparent Colored"));
                material.mainTexture = atlasTexture;
                atlas.spriteMaterial = material;
            }

            atlas.spriteList = sprites;
            return atlas;
        }
    }
}
