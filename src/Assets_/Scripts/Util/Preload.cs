/*
 * Fills the shared preload cache on StaticObjects before the session continues. Load creates a
 * test object under the "Bridge" key, preloads two effects, starts an asynchronous load of the
 * field facility prefab, and calls the UI preload. It then waits one frame and marks the cache as
 * loaded. The helpers store inactive instances under PreloadContainer in UnloadPrefabs, keyed by
 * resource name. Clear empties both caches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator.Context;
using Melvator.Util;

namespace Melvator.Util
{
	public class Preload : MonoBehaviour
	{
		public static IEnumerator Load(BaseSessionContext context)
		{
			AppendUnloadPrefabs("Bridge", Resources.Load<GameObject>("Test/Test"));

			// CropParticle
			Effect.Effect.Preload(
					"Effect/CropParticle",
					StaticObjects.Instance.PreloadContainer);
			// Effect / WateringMelvator
			Effect.Effect.Preload(
					"Effect/WateringMelvator",
					StaticObjects.Instance.PreloadContainer);

            // The asynchronous load is started but not awaited: IsLoaded is set one frame later,
            // regardless of whether its callback has run.
            LoadAndInstantiateAsync(
					   string.Format("facility/{0}.prefab", Define.FieldId), false);

			UI.UIManager.Instance.Preload();

		    yield return null;

			StaticObjects.Instance.IsLoaded = true;
		}

		/// <summary>
		/// Overwrites any existing entry under the key. A null prefab or a failed instantiate
		/// leaves the cache unchanged.
		/// </summary>
		private static void AppendUnloadPrefabs(string unloadPrefabsKey, GameObject prefab)
		{
			if (null == prefab)
				return;

			GameObject work = GameObject.Instantiate(prefab) as GameObject;
			if (null == work)
				return;
			work.SetActive(false);
			work.transform.parent = StaticObjects.Instance.PreloadContainer.transform;
		    StaticObjects.Instance.UnloadPrefabs[unloadPrefabsKey] = work;
		}

		/// <summary>
		/// Skips loading when the key is present with a non-null value. A key that maps to null is
		/// loaded again.
		/// </summary>
		public static void LoadAndInstantiate(string resourceName, bool hasObjName)
		{
			if (null == StaticObjects.Instance.PreloadContainer)
				return;

			// KeyがすでにあってNullでなければ終了
		    if (StaticObjects.Instance.UnloadPrefabs.ContainsKey(resourceName)
		        && StaticObjects.Instance.UnloadPrefabs[resourceName] != null)
			{
				return;
			}

			var res = Assets.Load<GameObject>(resourceName);
			if (null == res)
				return;

			GameObject work = GameObject.Instantiate(res) as GameObject;
			if (null == work)
				return;

			// Without this step the instance keeps Unity's "(Clone)" suffix. Passing true gives it
			// the plain prefab name.
			if (hasObjName) work.name = res.name;

			work.transform.parent = StaticObjects.Instance.PreloadContainer.transform;
			work.SetActive(false);
            StaticObjects.Instance.UnloadPrefabs[resourceName] = work;
		}

		/// <param name="hasObjName">giverx001などのObjIdがプレハブの名前かでtrue</param>
		public static void LoadAndInstantiateAsync(string resourceName, bool hasObjName)
		{
			// The cache check runs before the request is made. The instance is created and stored
			// only when the callback receives a non-null prefab.
			if (null == StaticObjects.Instance.PreloadContainer)
				return;

			if (StaticObjects.Instance.UnloadPrefabs.ContainsKey(resourceName)
		        && StaticObjects.Instance.UnloadPrefabs[resourceName] != null)
			{
				return;
			}

			Assets.LoadAsync<GameObject>(resourceName, delegate(GameObject res)
				{
				    if (null == res)
						return;

					GameObject work = GameObject.Instantiate(res) as GameObject;
					if (null == work)
						return;

					if (hasObjName) work.name = res.name;

					work.transform.parent = StaticObjects.Instance.PreloadContainer.transform;
					work.SetActive(false);
				    StaticObjects.Instance.UnloadPrefabs[resourceName] = work;
				});
		}

		/// <summary>
		/// Unlike the loaders, this skips on any existing key, even one that maps to null.
		/// </summary>
		public static void Save(GameObject res, string resourceName)
		{
		    if (StaticObjects.Instance.UnloadPrefabs.ContainsKey(resourceName))
            {
                return;
            }

			GameObject work = GameObject.Instantiate(res) as GameObject;
			if (null == work)
				return;
			work.transform.parent = StaticObjects.Instance.PreloadContainer.transform;
			work.SetActive(false);
            StaticObjects.Instance.UnloadPrefabs[resourceName] = work;		
        }

        /// <summary>
        /// Stores the result of Assets.Load without checking it.
        /// </summary>
        public static void LoadTexture(string textureName)
		{
			Texture texture = Assets.Load<Texture>(textureName);
			StaticObjects.Instance.LoadedTextures[textureName] = texture;
		}

		/// <summary>
		/// Only drops the dictionary entries. The inactive instances under PreloadContainer are not
		/// destroyed here.
		/// </summary>
		public static void Clear()
		{
			StaticObjects.Instance.UnloadPrefabs.Clear();
			StaticObjects.Instance.LoadedTextures.Clear();
		}
	}
}
