/*
 * Switches a facility's renderers between shared batched materials of type Original, Color or
 * Translucence through BatchObjectManager, and tints them through their shared material. Init
 * stores one key per batchable renderer in renderer order, and the switching methods walk the
 * renderers in that same order and take keys one by one, so ChildRenderer and MaterialKeys must
 * stay aligned. materaltype remembers the current type so that repeated requests for it do
 * nothing. Tween animates tweenColor with HOTween, applies it through Set each frame, and then
 * asks the facility to go back to its normal color.
 */
using System.Collections;
using System.Collections.Generic;
using Melvator.Types;
using Melvator.Data;
using Melvator.Model;
using Melvator.Util;
using Melvator.Log;
using Melvator.UnityUtils;
using Holoville.HOTween;
using UnityEngine;

namespace Melvator.Farm
{
	public class BatchedColorObject : ColorObject
	{
		/// <summary>
		/// Both are copied from the facility data in Init and decide the key format in GetKey.
		/// </summary>
		private Types.FacilityType Facilitytype { get;set;}
		private DecoType DecoType {get;set;}
		public List<string> MaterialKeys = new List<string>();

		public Renderer[] ChildRenderer;

		/// <summary>
		/// Starts as None so that the first call to SetRenderersOriginalMaterial always applies.
		/// </summary>
		private MaterialType materaltype = MaterialType.None;

		private Facility Facility ; 
		public void Init( FacilityData data, Facility facility  )
		{
			if( data == null ) return;

			Facilitytype = data.Type;
			DecoType = data.DecoType;
			Facility = facility ; 
			// An array assigned beforehand is kept; otherwise inactive children are included too.
			if( null == ChildRenderer )
				ChildRenderer = GetComponentsInChildren<Renderer>(true);
			
			for( int i = 0 ; i < ChildRenderer.Length ; ++ i )
			{
				if( true == IsBatchRenderer(ChildRenderer[i]) )
					MaterialKeys.Add(GetKey(ChildRenderer[i]));
			}
			SetRenderersOriginalMaterial();
		}

		public bool SetRenderersOriginalMaterial()
		{
			var success = true;
			
			if( materaltype == MaterialType.Original )
				return success;
				
			if( null == ChildRenderer )
			{
				Melvator.Log.Logger.Instance.LogError("BatchedColorObject", "SetRenderersOriginalMaterial null == ChildRenderer");
				return false;
			}
			// Reuse state of the facility is passed on to the manager with each swap.
			var isReuseObject = null != Facility && Facility.isReuseObject == true ; 
			
			var count = 0;
			var keyIndex = 0;
			for( int i = 0 ; i < ChildRenderer.Length ; ++ i )
			{
				if( false == IsBatchRenderer(ChildRenderer[i] ))
					continue;
				// Running out of keys ends the swap with false, without recording the new type.
				if( MaterialKeys.Count <= keyIndex )
					return false;
				var key = MaterialKeys[keyIndex++];
					
				// An empty key skips its renderer but still uses up its index, keeping later keys
				// aligned.
				if( string.IsNullOrEmpty(key) )
					continue;
				BatchedObjectOption option = ChildRenderer[i].gameObject.GetComponent<BatchedObjectOption>();
				if( false == BatchObjectManager.Instance.SetSharedMaterial(key, ChildRenderer[i],Facilitytype, MaterialType.Original ,isReuseObject, option ))
					continue;
					
				count++;
			}
			
			// Only swaps the manager accepted are counted; a mismatch is just logged and the type
			// is still recorded.
			if( count != MaterialKeys.Count )
			{
				Debug.LogWarning(string.Format("[Different Key Count] DataId{0}", null != Facility ? Facility.DataId : null));
			}
			materaltype = MaterialType.Original;
			
			return success;
		}
		
		private bool SetRenderersColorlMaterial( MaterialType type)
		{
			var success = true;
			if( materaltype == type)
				return success;
				
			if( null == ChildRenderer )
				return false;
				
			int count = 0 ; 
			var keyIndex = 0;
			var isReuseObject = null != Facility && Facility.isReuseObject == true ; 
			for( int i = 0 ; i < ChildRenderer.Length ; ++ i )
			{
				if( false == IsBatchRenderer(ChildRenderer[i] ))
					continue;
					
				if( MaterialKeys.Count <= keyIndex )
					return false;
				var key = MaterialKeys[keyIndex++];
					
				if( string.IsNullOrEmpty(key) )
					continue;
				
				
				// Here the count rises before the swap, so failed swaps count too.
				count ++;
				BatchedObjectOption option = ChildRenderer[i].gameObject.GetComponent<BatchedObjectOption>();
				if( false == BatchObjectManager.Instance.SetSharedMaterial(key, ChildRenderer[i],Facilitytype, type , isReuseObject , option))
					continue;
			}
			if( count != MaterialKeys.Count )
			{
				Debug.LogWarning(string.Format("[Different Key Count] DataId{0}",Facility.DataId));
			}
			materaltype = type;
			return success;
		}


		/// <summary>
		/// Switches to Color materials first, then sets _Color on every renderer's shared material,
		/// which in Unity affects every object using that material.
		/// </summary>
		public override void Set(Color color)
		{
			if( materaltype != MaterialType.Color)
				SetRenderersColorlMaterial(MaterialType.Color);
				
			
			if( null == ChildRenderer)
				return;
				
			for( int i = 0 ; i < ChildRenderer.Length ; ++ i )
			{
				if( null == ChildRenderer[i] || null == ChildRenderer[i].sharedMaterial)
					continue;
				
				ChildRenderer[i].sharedMaterial.SetColor("_Color",color);
			}
		}

		public void SetTranslucence(Color color)
		{
			// Same as Set, but with Translucence materials.
			if( materaltype != MaterialType.Translucence)
				SetRenderersColorlMaterial(MaterialType.Translucence);
				
			
			if( null == ChildRenderer)
				return;
				
			for( int i = 0 ; i < ChildRenderer.Length ; ++ i )
			{
				if( null == ChildRenderer[i] || null == ChildRenderer[i].sharedMaterial)
					continue;
				
				ChildRenderer[i].sharedMaterial.SetColor("_Color",color);
			}
		}

		public override IEnumerator Tween(Color color)
		{
			if( null == ChildRenderer)
				yield break;

			// Tints to the target color over 0.2 s, then back to white over 0.6 s after a 0.2 s
			// delay; the loop below runs for about 1 s so both tweens finish.
			HOTween.To(this , 0.2f, "tweenColor", color, false, EaseType.Linear, 0f);
			HOTween.To(this , 0.6f, "tweenColor", Color.white, false, EaseType.Linear, 0.2f);

			float dt = 0.0f;
			while( dt < 1.0f )
			{
				dt += Time.deltaTime;

				Set(tweenColor);

				yield return null;
			}

			if( null != this.Facility )
				this.Facility.ChangeNormalColor() ; 
		}

		/// <summary>
		/// Batchable means a shared material with a main texture and no TextureLoop on the
		/// renderer.
		/// </summary>
		public bool IsBatchRenderer(Renderer renderer)
		{
			if( null == renderer || null == renderer.sharedMaterial || null == renderer.sharedMaterial.mainTexture 
				|| null != renderer.GetComponent<TextureLoop>() )
			{
				return false;
			}
			return true;
		}

		private string GetKey( Renderer renderer  )
		{
			if( null == renderer )
				return null ;

			// These types share one key per texture and shader across all such objects; every
			// other facility's key also includes its object name and renderer name.
			if( Facilitytype == Melvator.Types.FacilityType.FruitBush 
			|| Facilitytype == Melvator.Types.FacilityType.FruitTree 
			|| Facilitytype == Melvator.Types.FacilityType.Obstacle 
			|| (Facilitytype == Melvator.Types.FacilityType.Deco && DecoType == Melvator.Types.DecoType.Fence ))
				return string.Format("{0}{1}",renderer.sharedMaterial.mainTexture.name , renderer.sharedMaterial.shader.name);

			return string.Format("{0}{1}{2}", gameObject.name ,renderer.sharedMaterial.mainTexture.name , renderer.name);
		}
	}
}
