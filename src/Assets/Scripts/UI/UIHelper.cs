/*
 * Static NGUI helpers that load atlases, localised text and the locale font into the shared
 * StaticObjects instance, and that set icons from them. Each icon setter first tries SetSprite
 * against an atlas. TrySetIconWithTexture falls back to loading a PNG into a child UITexture sized
 * by SetTexture, and caches each loaded texture in LoadedTextures by path. Sprite and texture
 * exclude each other: setting one clears the other. Init must have stored the atlases before the
 * icon setters can find sprites in them.
 */
using System.Text;
using UnityEngine;
using Melvator.Util;
using Melvator.Data;
using Melvator.Types;
using System.Collections;
using Melvator.UnityUtils;
using System;

namespace Melvator.UI
{
    public static class UIHelper
    {
        public static void Init()
        {
            // Returns at once when the shared flag already marks this as done.
            if (StaticObjects.Instance.UIHelperInit == true)
            {
                return;
            }

            // Each atlas is optional; if its prefab fails to load, that field is left as it was.
            GameObject itemAtlas = Assets.Load<GameObject>("Atlas/Item.prefab");

            if (itemAtlas != null)
            {
                StaticObjects.Instance.ItemAtlas = itemAtlas.GetComponent<UIAtlas>();
            }

            GameObject facilityAtlas = Assets.Load<GameObject>("Atlas/Facility0.prefab");

            if (facilityAtlas != null)
            {
                StaticObjects.Instance.FacilityAtlas = facilityAtlas.GetComponent<UIAtlas>();
            }

            GameObject uiAtlas = Assets.Load<GameObject>("Atlas/UI.prefab");

            // UIManager.IsLoaded is only set when the UI atlas loads.
            if (uiAtlas != null)
            {
                UIManager.IsLoaded = true;
                StaticObjects.Instance.UIAtlas = uiAtlas.GetComponent<UIAtlas>();
            }
        }

        public static void InitDeco(UIAtlas atlas)
        {
            // The decoration atlas is supplied by the caller rather than loaded here.
            StaticObjects.Instance.DecoAtlas = atlas;
        }

        public static void InitLocalScript()
        {
            string locale = GameSettings.Locale;

		    // Init text comes from Resources, while the other script files are read through
		    // ResourceHelper, all for the current locale.
		    TextAsset text = Resources.Load<TextAsset>("Text/Init");
            L.InitGameScript(locale, Encoding.UTF8.GetString(text.bytes));


            L.InitTipScript(locale, ResourceHelper.LoadText("Tip.qlt"));

            L.InitGameScript(locale, ResourceHelper.LoadText("Common.qlt"));
            L.InitGameScript(locale, ResourceHelper.LoadText("Achievement_Title.qlt"));
            L.InitGameScript(locale, ResourceHelper.LoadText("AchievementDaily_Title.qlt"));
            L.InitGameScript(locale, ResourceHelper.LoadText("Mission_Type.qlt"));
            L.InitGameScript(locale, ResourceHelper.LoadText("Quest.qlt"));
            L.InitGameScript(locale, ResourceHelper.LoadText("Item.qlt"));
            L.InitGameScript(locale, ResourceHelper.LoadText("Facility.qlt"));
            L.InitGameScript(locale, ResourceHelper.LoadText("FacilityDesc.qlt"));
            L.InitGameScript(locale, ResourceHelper.LoadText("Tutorial.qlt"));
            L.InitGameScript(locale, ResourceHelper.LoadText("Story.qlt"));
            L.InitGameScript(locale, ResourceHelper.LoadText("BoardQuestNameFront.qlt"));
            L.InitGameScript(locale, ResourceHelper.LoadText("BoardQuestNameEnd.qlt"));            
            L.InitGameScript(locale, ResourceHelper.LoadText("NPC.qlt"));
            L.InitGameScript(locale, ResourceHelper.LoadText("Event.qlt"));
            L.InitGameScript(locale, ResourceHelper.LoadText("Gacha.qlt"));
            L.InitGameScript(locale, ResourceHelper.LoadText("AimitTip.qlt"));
        }

        public static void InitFontAndBasicText(System.Action callback)
        {
            string locale = GameSettings.Locale;

            // The font loads in a coroutine, so this method returns before the font is ready; the
            // callback runs only when LoadFont finishes, while the basic text below loads at once.
            CoroutineManager.Instance.StartCoroutine(LoadFont(locale, callback));

		    TextAsset text = Resources.Load<TextAsset>("Text/Init");
            L.InitGameScript(locale, Encoding.UTF8.GetString(text.bytes));
        }

        public static IEnumerator LoadFont(string locale, System.Action callback = null)
        {
            Font font = null;
            // Waits for Assets.LoadFont, which hands back the font through the lambda.
            yield return Assets.LoadFont(locale, (Font loadFont) => font = loadFont);

            if (font != null)
            {
                if (StaticObjects.Instance.CurrentFont != null)
                {
                    // A font with the same name as the current one is kept as it is, and the
                    // callback runs without any change.
                    if (font.name == StaticObjects.Instance.CurrentFont.name)
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                        yield break;
                    }
                    else
                    {
                        // The old font is unloaded, and one frame passes before the new one is
                        // stored.
                        Resources.UnloadAsset(StaticObjects.Instance.CurrentFont);
                        yield return null;
                    }
                }
                StaticObjects.Instance.CurrentFont = font;
            }

            // The callback also runs when no font loaded, in which case the current font is left
            // unchanged.
            if (callback != null)
            {
                callback();
            }
        }

        public static void SetIcon(UISprite sprite, string spriteName, float scale = 1f, bool folowOriginSize = false)
        {
            // The success flag from SetSprite is dropped.
            SetSprite(StaticObjects.Instance.UIAtlas, sprite, spriteName, scale, folowOriginSize);
        }

        public static bool SetItemIcon(UISprite sprite, string dataId, float scale = 1f, bool folowOriginSize = false)
        {
            // A mapped item shows the icon of the id it maps to.
            if (ConstData.Instance.ItemMapping.ContainsKey(dataId))
            {
                dataId = ConstData.Instance.ItemMapping[dataId].IdMapped;
            }

            return SetSprite(StaticObjects.Instance.ItemAtlas, sprite, dataId, scale, folowOriginSize);
        }

        public static bool SetCurrencyIcon(UISprite sprite, CurrencyType type, float scale)
        {
            // The sprite name is the Id of the first currency entry with the given type; false
            // when there is none.
            CurrencyData data = ConstData.Instance.Currency.Find(x => x.Type == type);

            if (data == null)
            {
                return false;
            }

            return SetSprite(StaticObjects.Instance.UIAtlas, sprite, data.Id, scale);
        }

        public static bool SetFacilityIcon(UISprite sprite, string dataId, float scale = 1f)
        {
            string path = string.Format("Facility.{0}", dataId);
            // Tries the sprite "Facility.<id>" in the facility atlas, then falls back to a
            // texture.
            return TrySetIconWithTexture(StaticObjects.Instance.FacilityAtlas, sprite, path, scale, false);
        }

        public static bool SetFacilityIcon(UISprite sprite, string dataId, int level, float scale)
        {
            string path = string.Format("Facility.{0}_{1}", dataId, level);

            // With a null atlas SetSprite always fails, so levelled icons always go through the
            // texture path.
            return TrySetIconWithTexture(null, sprite, path, scale);
        }

        public static bool SetDecoIcon(UISprite sprite, string dataId, float scale = 1f, bool followSpriteSize = false, bool IgnoreBoxColliderSize = false)
        {
            string path = string.Format("Facility.{0}", dataId);
            return TrySetIconWithTexture(StaticObjects.Instance.DecoAtlas, sprite, path, scale, followSpriteSize, IgnoreBoxColliderSize);
        }

        public static bool SetDecoIcon(UISprite sprite, string dataId, int prefabIdx, float scale, bool followSpriteSize = false, bool IgnoreBoxColliderSize = false)
        {
            string path = string.Format("Facility.{0}_{1}", dataId, prefabIdx);
            return TrySetIconWithTexture(StaticObjects.Instance.DecoAtlas, sprite, path, scale, followSpriteSize, IgnoreBoxColliderSize);
        }

        /// <summary>
        /// The result is true on every path.
        /// </summary>
        private static bool TrySetIconWithTexture(UIAtlas atlas, UISprite sprite, string path, float scale, bool followSpriteSize = false, bool IgnoreBoxColliderSize = false)
        {
            GameObject parentGameObject = sprite.gameObject;
            if (SetSprite(atlas, sprite, path, scale, followSpriteSize) == false)
            {
                // texture
                if (StaticObjects.Instance.LoadedTextures.ContainsKey(path))
                {
                    SetTexture(parentGameObject, StaticObjects.Instance.LoadedTextures[path], scale, followSpriteSize, IgnoreBoxColliderSize);
                }
                else
                {
                    // Ids starting with 9 are looked up under deco_icon/. For example,
                    // "Facility.9001" tries "deco_icon/Facility.9001.png" and then
                    // "deco_icon/9001.png", while "Facility.120_2" tries "Facility.120_2.png" and
                    // then "120_2.png".
                    string prefix = path.Replace("Facility.", string.Empty).Trim().StartsWith("9") ? "deco_icon/" : string.Empty;
                    Texture texture = Assets.Load<Texture>(string.Format("{0}{1}.png", prefix, path));
                    if (texture == null)
                    {
                        texture = Assets.Load<Texture>(string.Format("{0}{1}.png", prefix, path.Replace("Facility.", string.Empty)));
                    }

                    // Only successful loads are cached; if both loads fail, the sprite is left as
                    // it was.
                    if (texture != null)
                    {
                        StaticObjects.Instance.LoadedTextures[path] = texture;
                        SetTexture(parentGameObject, texture, scale, followSpriteSize, IgnoreBoxColliderSize);
                    }
                }
            }
            else
            {
                // A sprite was found, so any texture left by an earlier fallback is cleared.
                UITexture childTexture = parentGameObject.GetComponentInChildren<UITexture>();

                if (childTexture != null)
                {
                    childTexture.mainTexture = null;
                }
            }

            return true;
        }

        private static void SetTexture(GameObject obj, Texture texture, float scale, bool followSpriteSize, bool IgnoreBoxColliderSize=false)
        {
            if (null == obj)
            {
                return;
            }

            // The sprite's depth and pivot are kept, then its atlas and name are cleared so only
            // the texture shows.
            UISprite sprite = obj.GetComponent<UISprite>();
            int depth = sprite.depth;
            UIWidget.Pivot pivot = sprite.pivot;
            sprite.atlas = null;
            sprite.spriteName = null;

            UITexture texturePrefab;

            // The first child UITexture is reused, including an inactive one; one is added only if
            // none exists.
            UITexture[] textures = obj.GetComponentsInChildren<UITexture>(true);
            if (textures == null || textures.Length <= 0)
            {
                texturePrefab = NGUITools.AddChild<UITexture>(obj);
            }
            else
            {
                texturePrefab = textures[0];
            }

            int maxLength = Mathf.Max(texture.height, texture.width);
            // baseRate scales the longest side to 108. For example, a 216x144 texture gets 0.5, so
            // at scale 1 its width becomes 108 and its height follows the aspect ratio to 72.
            float baseRate = 108.0f / maxLength;

            texturePrefab.mainTexture = texture;
            // 1. make prefect pixel with original texture size
            texturePrefab.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            texturePrefab.MakePixelPerfect();

            // 2. follow aspect rato
            texturePrefab.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;

            // From here only the width is set, and BasedOnWidth derives the height from it.
            if (followSpriteSize)
            {
                texturePrefab.width = sprite.width;
            }
            else
            {
                texturePrefab.width = (int)(texturePrefab.width * baseRate * scale);
            }

            texturePrefab.autoResizeBoxCollider = !IgnoreBoxColliderSize;
            // Drawn one depth above the sprite, with the same pivot and centred on it, so it takes
            // the sprite's place.
            texturePrefab.depth = depth + 1;
            texturePrefab.pivot = pivot;
            texturePrefab.transform.localPosition = Vector3.zero;

            // The collider is made to match the texture unless the caller asked to ignore collider
            // size.
            BoxCollider box = obj.GetComponent<BoxCollider>();
            if (box != null && !IgnoreBoxColliderSize)
            {
                box.size = new Vector3(texturePrefab.width, texturePrefab.height, 0);
            }
        }

        public static bool SetSprite(UIAtlas atlas, UISprite sprite, string spriteName, float scale, bool followOriginalSize = false)
        {
            // Returns false and leaves the widget untouched when the atlas, the widget or the
            // named sprite is missing.
            if (atlas == null || sprite == null || atlas.GetSprite(spriteName) == null)
            {
                return false;
            }

            // The width is saved before MakePixelPerfect so followOriginalSize can restore it.
            int orignalWidth = sprite.width;
            sprite.atlas = atlas;
            sprite.spriteName = spriteName;
            sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            sprite.MakePixelPerfect();
            float scaleFactor = 1.0f;
            // Sprites from an atlas whose name contains "Deco" are scaled to fit 108, as in
            // SetTexture. For example, a 54x27 sprite gets a factor of 2 and ends up 108x54 at
            // scale 1.
            if (atlas.name.Contains("Deco"))
            {
                int maxLength = Mathf.Max(sprite.height, sprite.width);
                scaleFactor = 108.0f / maxLength;
            }
            sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
            if (!followOriginalSize)
            {
                sprite.width = (int)(sprite.width * scale * scaleFactor);
            }
            else
            {
                sprite.width = orignalWidth;
            }

            // Clears any texture an earlier fallback left on a child, so the sprite is not
            // covered.
            UITexture texture = sprite.gameObject.GetComponentInChildren<UITexture>();

            if (texture != null)
            {
                texture.mainTexture = null;
            }

            return true;
        }

        /// <summary>
        /// Lays out a list whose slots were just made, and scrolls it back to its start, each on the next frame.
        /// </summary>
        public static IEnumerator RepositionList(UIGrid grid, UIScrollView scrollView)
        {
            yield return null;
            grid.Reposition();

            // The scroll view is reset only after the grid has been laid out, so its bounds take
            // in the new positions.
            yield return null;
            scrollView.ResetPosition();
        }

        public static void ChangeFont(GameObject ui)
        {
            if (ui == null)
            {
                return;
            }

            if (null == StaticObjects.Instance.CurrentFont)
            {
                return;
            }

            // Inactive labels are included; nothing changes when the object is null or no font has
            // been loaded yet.
            UILabel[] labels = ui.GetComponentsInChildren<UILabel>(true);
            foreach (var label in labels)
            {
                if (label == null)
                {
                    continue;
                }

                if (StaticObjects.Instance.CurrentFont != null)
                {
                    label.trueTypeFont = StaticObjects.Instance.CurrentFont;
                }
            }
        }
    }
}
