using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Melvator.Struct;

namespace Melvator.Util
{
    /// <summary>
    /// Images that come by URL (banners, profile pictures) kept in a cache folder; a cached file is fetched
    /// again only when its ETag changed (the ETag of each cached file is kept in PlayerPrefs under its name).
    /// </summary>
    public static class CacheHelper
    {
        private const int MaxRetryCount = 3;

        private static readonly Dictionary<string, string> urlByName = new Dictionary<string, string>();

        private static string CachePath
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "Cache");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        /// <summary>
        /// Downloads a file that the login named, unless this ETag of it is cached already; retried a few times.
        /// </summary>
        public static IEnumerator LoadTextureAtStart(MonoBehaviour owner, FileCacheInfo file, Action<int> onLoaded, Action<string> onError)
        {
            urlByName[file.Name] = file.Url;
            if (PlayerPrefs.GetString(file.Name, string.Empty) == file.ETag && File.Exists(Path.Combine(CachePath, file.Name)))
            {
                yield break;
            }

            while (true)
            {
                var www = new WWW(file.Url);
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    File.WriteAllBytes(Path.Combine(CachePath, file.Name), www.bytes);
                    PlayerPrefs.SetString(file.Name, file.ETag);
                    onLoaded(file.Size);
                    yield break;
                }

                if (++StaticObjects.Instance.CacheHelperRetryCount >= MaxRetryCount)
                {
                    onError(www.error);
                    yield break;
                }
            }
        }

        /// <summary>
        /// The image of a cached file by its name, or of a URL (downloaded and cached the first time).
        /// </summary>
        public static IEnumerator LoadTexture(string nameOrUrl, Action<Texture2D> callback)
        {
            bool isUrl = nameOrUrl.StartsWith("http:") || nameOrUrl.StartsWith("https:");
            string fileName = isUrl ? ResourceHelper.GetMd5Hash(nameOrUrl) : nameOrUrl;
            string filePath = Path.Combine(CachePath, fileName);

            if (!File.Exists(filePath))
            {
                string url = nameOrUrl;
                if (!isUrl && !urlByName.TryGetValue(nameOrUrl, out url))
                {
                    yield break;
                }
                var www = new WWW(url);
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    Log.Logger.Instance.LogErrorFormat("CacheHelper", "LoadTexture {0} {1}", nameOrUrl, www.error);
                    yield break;
                }
                File.WriteAllBytes(filePath, www.bytes);
            }

            var texture = new Texture2D(2, 2);
            if (texture.LoadImage(File.ReadAllBytes(filePath)))
            {
                callback(texture);
            }
        }
    }
}
