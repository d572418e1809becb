/*
 * Tints every material under an object through its "_Color" property. LoadShaders fills a shared
 * cache of shaders keyed by shader name, once. FindRenderers, run from Start, swaps each
 * material's shader for its cached match and records the renderers. Set and Tween then color those
 * renderers. FindRenderers reads the cache directly, so LoadShaders must have run first.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Collections;
using Holoville.HOTween;

namespace Melvator.Farm
{
    public class ColorObject : MonoBehaviour
    {
        public static Color NotLandableColor = new Color(1f, 0.4f, 0.4f);
        public static Color PressColor = new Color(0.86f, 0.86f, 0.86f);

        public string selectedShader;
		private Renderer[] renderers;
		/// <summary>
		/// HOTween animates this field by the name "tweenColor", and Tween copies it to the
		/// materials each frame.
		/// </summary>
		public Color tweenColor = Color.white;

		/// <summary>
		/// Returns at once when the cache exists, so only the first call loads. The two name arrays
		/// pair by index, and shaders that fail to load are skipped.
		/// </summary>
		public static void LoadShaders()
		{
			if(null != Melvator.Util.StaticObjects.Instance.ShaderCache)
				return;

			Melvator.Util.StaticObjects.Instance.ShaderCache = new Dictionary<string, Shader>();

			var shaders = new string[] {"texture.shader", "transparent.shader", "cutout.shader",
                "FloorShader.shader"};
            var MachShaders = new string[] {"Melvator/Texture", "Melvator/Transparent",
                "Melvator/Transparent Cutout", "Melvator/FloorShader" };

			string shaderName;
			string matchShaderName;
			for(int i=0; i<shaders.Length; ++i)
			{
				shaderName = shaders[i];
				matchShaderName = MachShaders[i];

				Shader shader =
						Assets.Load<Shader>(string.Format("common/shader/{0}", shaderName));

				if(null == shader)
					continue;

				Melvator.Util.StaticObjects.Instance.ShaderCache.Add(matchShaderName, shader);
			}

		}

		public virtual void Set(Color color)
		{
			// Does nothing until FindRenderers has run.
			if(null == renderers)
			{
				return;
			}

			foreach (var renderer in renderers)
			{
                if (null == renderer)
                {
                    continue;
                }
				foreach(var material in renderer.materials)
				{
					material.SetColor("_Color", color);
				}
			}
		}

		public virtual IEnumerator Tween(Color color)
		{
			return Tween(color, 0.6f, true);
		}

		public virtual IEnumerator Tween(Color color, float duration)
		{
			return Tween(color, duration, true);
		}

		/// <summary>
		/// With rollback, two tweens of half the duration run back to back: toward the color, then
		/// back to white after a half-duration delay. With 0.6, each takes 0.3. The loop applies
		/// the current tweenColor each frame until the summed deltaTime reaches the duration.
		/// </summary>
		public IEnumerator Tween(Color color, float duration, bool rollback)
		{
			if(rollback)
			{
				var halfDuration = duration * 0.5f;
				HOTween.To(this, halfDuration, "tweenColor", color, false, EaseType.Linear, 0f);
				HOTween.To(this, halfDuration, "tweenColor", Color.white, false, EaseType.Linear, halfDuration);
			}
			else
			{
				HOTween.To(this, duration, "tweenColor", color, false, EaseType.Linear, 0f);
			}

			var dt = 0f;
			while(dt < duration)
			{
				dt += Time.deltaTime;
				
				Set(tweenColor);
				
				yield return null;
			}
		}

		void Start()
		{
			FindRenderers();
		}

		public void FindRenderers()
		{
			var buffer = GetComponentsInChildren<Renderer>(true);
			var bufferList = new List<Renderer>();

			foreach (var renderer in buffer)
			{
				foreach(var material in renderer.materials)
				{
                    //Particle System ? ( don't find shader and don't change )
                    if (material.shader.name.Contains("Particles"))
                        continue;

                    // With no selected shader, "Unlit" is replaced by "Melvator", so
                    // "Unlit/Texture" becomes the cache key "Melvator/Texture".
                    var shader = string.IsNullOrEmpty(selectedShader)
                        ? material.shader.name.Replace("Unlit", "Melvator")
                        : selectedShader;

                    //Mesh default shader is not exist shaders in resources shaders. (don't find shader and don't change)
                    if (!Melvator.Util.StaticObjects.Instance.ShaderCache.ContainsKey(shader))
					    continue;
				
                    //Old shader change to match shader
					material.shader = Melvator.Util.StaticObjects.Instance.ShaderCache[shader];
					material.SetColor("_Color", Color.white);
				}

				// Every renderer is kept, even one whose materials were all skipped, so Set tints
				// all of them.
				bufferList.Add(renderer);
			}

			this.renderers = bufferList.ToArray();
		}
    }
}
