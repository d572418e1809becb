using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Melvator
{
    /// <summary>
    /// An asset bundle that the asset config (FirstSync's Assets) names: where it is, its version and size,
    /// the asset paths it holds, and whether it is downloaded at the start or when first needed.
    /// </summary>
    public class AssetItem
    {
        public string name;
        public string url;
        public int version;
        public int size;
        public bool lazy;
        public bool preventDownload;
        public List<string> assets = new List<string>();

        [JsonIgnore]
        public AssetBundle bundle;

        /// <summary>
        /// This version of the bundle was downloaded before.
        /// </summary>
        [JsonIgnore]
        public bool isCached
        {
            get
            {
                return PlayerPrefs.GetInt("AssetVersion." + this.name, -1) == this.version;
            }
        }
    }
}
