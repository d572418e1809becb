/*
 * Plays a falling-pollen overlay. The static Create loads the effect prefab, adds it under the
 * given object, and calls the instance Create. That method starts a coroutine which spawns copies
 * of the Pollen template for the given duration. Each copy gets a random sprite, start point, end
 * point, scale and tween timing, and is stored in a dictionary keyed by its spawn index.
 * OnFinished destroys single copies and removes them from the dictionary, while Close destroys all
 * remaining copies and the effect itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Melvator.Util
{
	public class PollenEffect : MonoBehaviour
	{
		// 花粉のプレハブへの参照
		public GameObject Pollen;
		private Dictionary<string, GameObject> pollens                = null;
		private bool isClosed                              = false;

		private float durationTime = 4.8f;

		/// <summary>
		/// エフェクトを作成する
		/// </summary>
		/// <returns>The pollen effect.</returns>
		/// <param name="gameObj">Parent.</param>
		public static PollenEffect Create(GameObject gameObj)
		{
			// Uses 4.8, the same value as the durationTime field's default.
			return Create(gameObj, 4.8f);
		}
		public static PollenEffect Create(GameObject gameObj, float duration)
		{
			// Returns null when the prefab cannot be loaded or the child cannot be added.
			GameObject effectPrefab = Assets.Load<GameObject>("UI/Prefab/UIEffect/PollenEffect.prefab");
			if(effectPrefab == null)
			{
				return null;
			}

			GameObject obj = NGUITools.AddChild(gameObj, effectPrefab);
			if(obj == null)
			{
				return null;
			}

			PollenEffect pollenAnimation = obj.GetComponent<PollenEffect>();
			pollenAnimation.Create(duration);

			return pollenAnimation;
		}

		/// <summary>
		/// エフェクトを閉じる
		/// </summary>
		public void Close()
		{
			// Setting isClosed stops the spawning loop at its next check, after the current wait.
			isClosed = true;
			foreach(var pollen in pollens)
			{
				if(pollen.Value != null)
				{
					GameObject.Destroy(pollen.Value);
				}
			}
			pollens.Clear();
			GameObject.Destroy(gameObject);
		}

		// ---------------------------------------------------------------------

		public void Create(float duration) 
		{
			// Must run before Close or OnFinished, because it creates the pollens dictionary they
			// use.
			durationTime = duration;
			pollens = new Dictionary<string, GameObject>();
			StartCoroutine (CreateCoroutine());
		}

		/// <summary>
		/// The bounds assume the origin is at the screen centre. They use integer halves of the
		/// screen size.
		/// </summary>
		private IEnumerator CreateCoroutine()
		{
			// 必要な設定値を用意
			var leftX = - (Screen.width / 2);
			var rightX = Screen.width / 2;
			var upY = Screen.height / 2;
			var downY = -(Screen.height / 2);

			// idx: 花粉が生成された順番が入る
			var idx = 0;

			float waitTime = 0.1f;
			float allTime = 0;

			// durationTime秒たつと終わる
			while (!isClosed && allTime <= durationTime) 
			{
				// The spawn interval widens to 0.2 only after 5 seconds of accumulated time. At
				// the default 4.8 duration this never happens, and about 49 copies spawn at 0.1
				// steps.
				if(allTime > 5.0f)
				{
					waitTime = 0.2f;
				}

				// 花粉を1つ生成
				var pollen = NGUITools.AddChild(gameObject, Pollen);
				pollen.SetActive(true);
				pollen.name = idx.ToString ();

				// スプライトを直接触るためここで取得
				var sprite     = pollen.GetComponent<UISprite>();
				var tweenRotation = pollen.GetComponent<TweenRotation>();
				var tweenScale = pollen.GetComponent<TweenScale>();
				var tweenPosition = pollen.GetComponent<TweenPosition>();

				// A copy missing any of these components is not registered. Neither idx nor
				// allTime advances, so the loop keeps trying every 0.05 seconds until a complete
				// copy is made or Close is called.
				if(sprite == null || tweenRotation == null || tweenScale == null || tweenPosition == null)
				{
					yield return new WaitForSeconds (0.05f);
					continue;
				}
				// 辞書に登録
				pollens.Add(idx.ToString(), pollen);

				// 花粉の設定
				var trans = pollen.transform;

				// スプライトのランダム設定
				sprite.spriteName = String.Format("pollen_{0:D2}", UnityEngine.Random.Range(1, 5));

				// Positionをランダム設定
				var startX = UnityEngine.Random.Range(leftX - 100f, rightX + 100f);
				var startY = upY + 100;
				trans.localPosition = new Vector2(startX, startY);

				// Position(終了)のランダム設定
				var endX = UnityEngine.Random.Range(leftX,rightX);
				var endY = downY - 100;
				tweenPosition.from = new Vector2(startX, startY);
				tweenPosition.to = new Vector2(endX, endY);
				tweenPosition.duration = UnityEngine.Random.Range(2, 3);

				// Scaleをランダム設定
				var scale = UnityEngine.Random.Range(1.0f, 1.9f);
				trans.localScale = new Vector2(scale, scale);
				tweenScale.from = new Vector2(scale, scale);
				if(UnityEngine.Random.Range(0, 1) == 0)
				{
					tweenScale.to = new Vector2(scale, -scale);
				}
				else
				{
					tweenScale.to = new Vector2(-scale, scale);
				}
				tweenScale.duration = UnityEngine.Random.Range(1.0f, 3.0f);

				// 大浮遊時間をランダム設定
				tweenRotation.duration = UnityEngine.Random.Range(1.0f, 5.0f);

				// tween開始
				tweenScale.PlayForward();
				tweenRotation.PlayForward();
				tweenPosition.PlayForward();

				// 再設定前になCP使われないように待機
				yield return new WaitForSeconds (waitTime);

				idx++;
				allTime += waitTime;
			}
		}

		/// <summary>
		/// OnFinishedイベント
		/// </summary>
		/// <param name="obj">Object.</param>
		public void OnFinished(GameObject obj)
		{
			// Removal uses the object's name, which was set to the same index string used as its
			// dictionary key.
			GameObject.Destroy (obj); 
			pollens.Remove (obj.name);
		}
	}
}
