using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Qlib;
using Melvator;
using Melvator.UI;
using Melvator.Struct;

public static class Assets
{
	#region PUBLIC_VARIABLE
	public static int DownloadedCount { get; set; }

	public static int CachedByUrlCount = 0;
	public static int CachedByAssetCount = 0;
	public static int NonCachedByQltCount = 0;
	public static int NonCachedByUrlCount = 0;
	public static int NonCachedByAssetCount = 0;

	public static int NeedDownloadCount
	{
		get { return NonCachedByQltCount + NonCachedByUrlCount + NonCachedByAssetCount; }
	}

	public static int TotalSizeNeedDownload = 0;

	public static Melvator.Response.MasterDataZipInfo MasterDataInfo = null;

	public static float DownloadedSizeQlt = 0f;
	public static float DownloadedSizeUrl = 0f;
	public static float DownloadedSizeAsset = 0f;

	public static bool NeedRestart = false;
	public static int RestartCount = 0;
	#endregion

	#region PUBLIC_FUNCTION

	/// <summary>
	/// アセットローダーの初期化
	/// </summary>
	/// <param name="URL">URL.</param>
	/// <param name="JSON">JSON.</param>
	public static void Init(string assetsUrl, string assetsInfoJson, Title monoTitle)
	{
		DownloadedCount = 0;
		CachedByUrlCount = 0;
		CachedByAssetCount = 0;
		NonCachedByQltCount = 0;
		NonCachedByUrlCount = 0;
		NonCachedByAssetCount = 0;
		MasterDataInfo = null;

		TotalSizeNeedDownload = 0;
		DownloadedSizeQlt = 0f;
		DownloadedSizeUrl = 0f;
		DownloadedSizeAsset = 0f;

		AssetLoader.Instance.Init(assetsUrl, assetsInfoJson, monoTitle);
	}

	/// <summary>
	/// URLを指定して非Lazy化したファイルのキャッシュチェック(ファイル数、サイズ)
	/// </summary>
	/// <returns>The load cache.</returns>
	/// <param name="file">File.</param>
	public static IEnumerator CheckAndLoadCache(List<FileCacheInfo> filesByUrl)
	{
		// ダイレクトでアクセスするURLのキャッシュ確認
		for (int i = 0; i < filesByUrl.Count; i++)
		{
			string prevETag = PlayerPrefs.GetString(filesByUrl[i].Name, string.Empty);
			if (prevETag.Equals(filesByUrl[i].ETag))
				CachedByUrlCount += 1;
			else
			{
				NonCachedByUrlCount += 1;
				TotalSizeNeedDownload += filesByUrl[i].Size;
			}
		}

		// アセットバンドルのキャッシュ確認
		var assetItems = AssetLoader.Instance.AssetItems;
		for (int i = 0; i < assetItems.Count; i++)
		{
			var item = assetItems[i].Value;
			if (item == null || item.bundle != null || item.preventDownload)
				continue;

			// プラットフォーム対応等でダウンロード済みならスキップする
			if (item.isCached)
				CachedByAssetCount += 1;
			else
			{
				NonCachedByAssetCount += 1;
				TotalSizeNeedDownload += item.size;
			}
		}

		yield return AssetLoader.Instance.StartCoroutine(AssetLoader.Instance.DownloadCached());
	}

	/// <summary>
	/// Lazy属性のないアセットの事前DL
	/// </summary>
	/// <returns>The serial.</returns>
	public static IEnumerator DownloadNonLazy(EventDelegate callback, EventDelegate restartCallback)
	{
		yield return AssetLoader.Instance.StartCoroutine(AssetLoader.Instance.DownloadNonLazy(callback, restartCallback));
	}

	/// <summary>
	/// 未使用Assetを解放
	/// JSONはリセットされる
	/// </summary>
	public static void UnloadAll()
	{
		AssetLoader.Instance.StartCoroutine(AssetLoader.Instance.UnloadAll());
	}

	/// <summary>
	/// 指定したAssetBudleの解放
	/// </summary>
	/// <param name="assetName">Asset name.</param>
	public static void UnloadByName(string assetName)
	{
		AssetLoader.Instance.UnloadByName(assetName);
	}

	/// <summary>
	/// Android対策
	/// </summary>
	public static void UnloadUnusedResources()
	{
		if (Application.isEditor) return;
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// アセットの単純読み込み
	/// </summary>
	/// <returns>The object.</returns>
	/// <param name="path">Path.</param>
	public static T Load<T>(string path) where T : UnityEngine.Object
	{
		return AssetLoader.Instance.Load<T>(path, true);
	}

	/// <summary>
	/// アセットの非同期読み込み
	/// </summary>
	/// <returns>The object async.</returns>
	/// <param name="path">Path.</param>
	/// <param name="action">Action.</param>
	public static void LoadAsync<T>(string path, Action<T> action) where T : UnityEngine.Object
	{
		AssetLoader.Instance.LoadAsync(path, action);
	}

	/// <summary>
	/// 指定したLocaleに対応するFontAssetを取得
	/// </summary>
	/// <returns>The asset async.</returns>
	/// <param name="path">Path.</param>
	/// <param name="action">Action.</param>
	public static IEnumerator LoadFont(string locale, Action<Font> callback)
	{
		yield return AssetLoader.Instance.LoadFont(locale, callback);
	}

	public static IEnumerator DownloadFont(string locale, Action<float> callback = null)
	{
		yield return AssetLoader.Instance.DownloadFont(locale, callback);
	}

	/// <summary>
	/// 実行時にプラットフォーム名を取得
	/// </summary>
	/// <returns>The platform name for asset bundles.</returns>
	public static string GetPlatformNameForAssetBundles()
	{
        return GetPlatformNameForAssetBundles(Application.platform);
	}

	public static string GetPlatformNameForAssetBundles(RuntimePlatform platform)
	{
		switch (platform)
		{
			case RuntimePlatform.Android:
				return "Android";
			case RuntimePlatform.IPhonePlayer:
				return "iOS";
			case RuntimePlatform.OSXWebPlayer:
			case RuntimePlatform.WindowsWebPlayer:
				return "WebPlayer";
			case RuntimePlatform.WindowsPlayer:
				return "Windows";
			case RuntimePlatform.OSXPlayer:
				return "OSX";
			default:
				return null;
		}
	}

	#endregion
}
