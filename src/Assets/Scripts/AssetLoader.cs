using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LanneRo.Convert;
using UnityEngine;

namespace Melvator
{
    /// <summary>
    /// Downloads and caches the asset bundles of the asset config and loads assets from them;
    /// an asset that no downloaded bundle holds comes from Resources.
    /// </summary>
    public class AssetLoader : MonoBehaviour
    {
        private static AssetLoader instance;

        private string assetsUrl;

        public static AssetLoader Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("AssetLoader");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<AssetLoader>();
                }
                return instance;
            }
        }

        public List<KeyValuePair<string, AssetItem>> AssetItems { get; private set; } = new List<KeyValuePair<string, AssetItem>>();

        /// <summary>
        /// Bundles being downloaded now.
        /// </summary>
        public int LoadFromCacheOrDownloadCount { get; private set; }

        public void Init(string assetsUrl, string assetsInfoJson, MonoBehaviour owner)
        {
            this.UnloadAllSync(true);
            this.assetsUrl = assetsUrl;
            var items = string.IsNullOrEmpty(assetsInfoJson) ? null : JsonConverter.ToObject<Dictionary<string, AssetItem>>(assetsInfoJson);
            this.AssetItems = new List<KeyValuePair<string, AssetItem>>();
            if (items == null)
            {
                return;
            }
            foreach (var pair in items)
            {
                pair.Value.name = pair.Key;
                this.AssetItems.Add(pair);
            }
        }

        /// <summary>
        /// Loads the bundles that this device has already downloaded.
        /// </summary>
        public IEnumerator DownloadCached()
        {
            foreach (var pair in this.AssetItems)
            {
                if (pair.Value.bundle == null && !pair.Value.preventDownload && pair.Value.isCached)
                {
                    yield return this.Download(pair.Value, null);
                }
            }
        }

        /// <summary>
        /// Downloads the bundles needed at the start; a failed download asks for a restart.
        /// </summary>
        public IEnumerator DownloadNonLazy(EventDelegate callback, EventDelegate restartCallback)
        {
            foreach (var pair in this.AssetItems)
            {
                AssetItem item = pair.Value;
                if (item.lazy || item.preventDownload || item.bundle != null)
                {
                    continue;
                }

                bool success = false;
                yield return this.Download(item, result => success = result);
                if (!success)
                {
                    if (restartCallback != null)
                    {
                        restartCallback.Execute();
                    }
                    yield break;
                }

                Assets.DownloadedCount++;
                Assets.DownloadedSizeAsset += item.size;
                if (callback != null)
                {
                    callback.Execute();
                }
            }
        }

        /// <summary>
        /// Downloads the font bundle of the locale, if the config has one.
        /// </summary>
        public IEnumerator DownloadFont(string locale, Action<float> callback)
        {
            AssetItem item = this.FindItem(this.FontPath(locale));
            if (item != null && item.bundle == null)
            {
                yield return this.Download(item, null);
            }
            if (callback != null)
            {
                callback(1f);
            }
        }

        public IEnumerator LoadFont(string locale, Action<Font> callback)
        {
            yield return null;
            callback(this.Load<Font>(this.FontPath(locale), true));
        }

        public T Load<T>(string path, bool fromResources) where T : UnityEngine.Object
        {
            AssetItem item = this.FindItem(path);
            if (item != null && item.bundle != null)
            {
                T asset = item.bundle.LoadAsset(path, typeof(T)) as T;
                if (asset != null)
                {
                    return asset;
                }
            }
            return fromResources ? Resources.Load<T>(Path.ChangeExtension(path, null)) : null;
        }

        /// <summary>
        /// Loads an asset whose bundle may still have to be downloaded.
        /// </summary>
        public void LoadAsync<T>(string path, Action<T> action) where T : UnityEngine.Object
        {
            this.StartCoroutine(this.LoadAsyncCoroutine(path, action));
        }

        private IEnumerator LoadAsyncCoroutine<T>(string path, Action<T> action) where T : UnityEngine.Object
        {
            AssetItem item = this.FindItem(path);
            if (item != null && item.bundle == null && !item.preventDownload)
            {
                yield return this.Download(item, null);
            }
            action(this.Load<T>(path, true));
        }

        public IEnumerator UnloadAll()
        {
            this.UnloadAllSync(false);
            yield return null;
            Resources.UnloadUnusedAssets();
        }

        public void UnloadAllSync(bool unloadAllLoadedObjects)
        {
            foreach (var pair in this.AssetItems)
            {
                this.Unload(pair.Value);
            }
            if (unloadAllLoadedObjects)
            {
                Resources.UnloadUnusedAssets();
            }
        }

        public void UnloadByName(string assetName)
        {
            var found = this.AssetItems.Find(x => x.Key == assetName);
            if (found.Value != null)
            {
                this.Unload(found.Value);
            }
        }

        private void Unload(AssetItem item)
        {
            if (item.bundle != null)
            {
                Destroy(item.bundle);
                item.bundle = null;
            }
        }

        private IEnumerator Download(AssetItem item, Action<bool> result)
        {
            string url = string.IsNullOrEmpty(item.url) ? string.Format("{0}/{1}/{2}", this.assetsUrl, Assets.GetPlatformNameForAssetBundles(), item.name) : item.url;
            this.LoadFromCacheOrDownloadCount++;
            WWW www = WWW.LoadFromCacheOrDownload(url, item.version);
            yield return www;
            this.LoadFromCacheOrDownloadCount--;

            bool success = string.IsNullOrEmpty(www.error) && www.assetBundle != null;
            if (success)
            {
                item.bundle = www.assetBundle;
                PlayerPrefs.SetInt("AssetVersion." + item.name, item.version);
            }
            else
            {
                Melvator.Log.Logger.Instance.LogErrorFormat("AssetLoader", "{0} {1}", url, www.error);
            }
            if (result != null)
            {
                result(success);
            }
        }

        private AssetItem FindItem(string path)
        {
            var found = this.AssetItems.Find(x => x.Value != null && x.Value.assets != null && x.Value.assets.Contains(path));
            return found.Value;
        }

        private string FontPath(string locale)
        {
            return string.Format("Font/{0}", locale);
        }
    }
}
