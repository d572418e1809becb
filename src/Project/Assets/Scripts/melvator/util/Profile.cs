/*
 * Shows a remote or key-mapped image on a GameObject that carries an NGUI UISprite. CacheHelper
 * loads a Texture2D in a coroutine, and the result goes into a child UITexture whose size, depth
 * and pivot are copied from the sprite. SetProfile first restores the sprite and clears any old
 * texture, then loads only http or https URLs. SetImageByMapping loads by key without resetting
 * and runs an optional callback afterwards. UpdateTexture and Reset destroy the texture already
 * assigned before replacing or clearing it, so each object holds at most one loaded texture.
 */
namespace Melvator.Util {
  using System;
  using UnityEngine;

  public static class Profile
  {
    public static void SetProfile(MonoBehaviour coroutineHandler, GameObject profile, string url)
    {
      SetProfile(coroutineHandler, profile, url, string.Empty, true);
    }

    /// <summary>
    /// friendUid and isProvideUserInfo are not read in this body.
    /// </summary>
    public static void SetProfile(MonoBehaviour coroutineHandler, GameObject profile, string url, string friendUid, bool isProvideUserInfo = true)
    {
      // Reset runs before the URL checks, so an empty or non-http URL still hides any old picture
      // and leaves only the sprite showing.
      Reset(profile);

      if (string.IsNullOrEmpty(url)) {
        return;
      }

      if (url.StartsWith("http:") || url.StartsWith("https:")) {
        Load(coroutineHandler, profile, url);
      }
    }

    private static void Load(MonoBehaviour coroutineHandler, GameObject profile, string url)
    {
      // StartCoroutine cannot run on an inactive object, so the load is skipped and the object
      // stays in its reset state.
      if (!coroutineHandler.gameObject.activeSelf) {
        return;
      }

      coroutineHandler.StartCoroutine(
        CacheHelper.LoadTexture(url, value => UpdateTexture(profile, value, true)));
    }

    public static void SetImageByMapping(MonoBehaviour coroutineHandler, GameObject obj, string key, EventDelegate callback = null)
    {
      if (string.IsNullOrEmpty(key) || !coroutineHandler.gameObject.activeSelf) {
        return;
      }

      coroutineHandler.StartCoroutine(
        CacheHelper.LoadTexture(key, value => {
          UpdateTexture(obj, value, false);

          if (callback != null) {
            callback.Execute();
          }
        }));
    }

    private static void UpdateTexture(GameObject obj, Texture2D texture2D, bool roundingShader)
    {
      // A failed load passes null here, and the current display is left untouched.
      if (texture2D == null) {
        return;
      }

      // change sprite to texture
      {
        // sprite is used without a null check, so obj must carry a UISprite.
        UISprite sprite = obj.GetComponent<UISprite>();
        int spriteWidth = sprite.width;
        int spriteHeight = sprite.height;
        int spriteDepth = sprite.depth;
        UIWidget.Pivot pivot = sprite.pivot;
        UITexture texture = obj.GetComponentInChildren<UITexture>();
        if (texture == null) {
          texture = NGUITools.AddChild<UITexture>(obj);
        }
        if (roundingShader) {
          texture.material = StaticObjects.Instance.MaskMaterial;
          texture.width = spriteWidth - 2;
          texture.height = spriteHeight - 2;
        }
        if (texture.mainTexture != null) {
          // 텍스쳐 삭제.
          GameObject.DestroyImmediate(texture.mainTexture);
        }
        texture.mainTexture = texture2D;
        texture.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        // MakePixelPerfect resizes the widget to the texture's pixel size, so the sprite's width
        // and height are reapplied right after it.
        texture.MakePixelPerfect();
        texture.width = spriteWidth;
        texture.height = spriteHeight;
        texture.autoResizeBoxCollider = true;
        // One depth above the sprite, so the texture draws over the sprite, which stays enabled
        // underneath.
        texture.depth = spriteDepth + 1;
        texture.pivot = pivot;
        texture.enabled = true;
        BoxCollider iconCollider = obj.GetComponent<BoxCollider>();
        if (iconCollider != null) {
          // The z size is 0, so the collider covers only the texture's width and height.
          iconCollider.size = new Vector3(texture.width, texture.height, 0f);
        }
      }
    }

    private static void Reset(GameObject obj)
    {
      {
        // sprite
        UISprite sprite = obj.GetComponent<UISprite>();
        if (sprite != null) {
          sprite.enabled = true;
        }
      }
      {
        // texture
        UITexture tex = obj.GetComponentInChildren<UITexture>();
        if (tex != null) {
          // Disabling the texture lets the sprite beneath show, and the old texture is destroyed
          // so repeated loads do not accumulate textures.
          tex.enabled = false;
          if (tex.mainTexture != null) {
            // 텍스쳐 삭제.
            GameObject.DestroyImmediate(tex.mainTexture);
          }
          tex.mainTexture = null;
        }
      }
    }
  }
}
