/*
 * Shows a short localised or plain text popup under the UI root that drifts upward and is
 * destroyed three seconds after creation. Every Create overload ends in Create(string,
 * GameObject). That overload loads the prefab into the shared StaticObjects cache on first use,
 * clones it, sets the label and swaps the font. When a source object is given, it also places the
 * popup on that object and scales it up from a tenth of full size.
 */
using System.Linq;

using UnityEngine;
using Holoville.HOTween;

using Melvator.Farm;
using Melvator.UnityUtils;
using Melvator.Util;
using Melvator.Types;
using Melvator.Helper;

namespace Melvator.UI.Screen
{
    public class FloatingMessage : MonoBehaviour
    {
        public UILabel label;

        public string text
        {
            get { return label.text; }
            set { label.text = value; }
        }

		public static void Create( Melvator.Types.ResultType result )
		{
			// The enum member's name becomes the key suffix, so each ResultType value needs a
			// matching "ResultType.<name>" text entry.
			Create( L.Get( string.Format( "ResultType.{0}", result.ToString() ), true ) );
		}

		public static void Create( Melvator.Types.ResultType result, GameObject from )
		{
			Create( L.Get( string.Format( "ResultType.{0}", result.ToString() ), true ), from );
		}

        public static void Create( string text )
        {
            Create( text, null );
        }

        public static void Create( string text, GameObject from )
        {
            string path = "UI/Prefab/UI/FloatingMessage.prefab";

            // The template is loaded into the shared cache only on the first call; later calls
            // reuse the cached object.
            if ( !StaticObjects.Instance.UnloadPrefabs.ContainsKey( path ) )
            {
                Preload.LoadAndInstantiate( path, false );
            }

            GameObject parent = StaticObjects.Instance.UnloadPrefabs[ path ];
            if ( null == parent )
            {
                return;
            }

            UIRoot root = StaticObjects.UIRoot;
            if ( null == root )
            {
                return;
            }

            GameObject go = (GameObject)GameObject.Instantiate( parent );
            go.SetActive( true );
            go.transform.parent = root.transform;
            go.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
            UIHelper.ChangeFont( go );

            FloatingMessage message = go.GetComponent<FloatingMessage>();
            message.text = text;
           
            if ( null != from )
            {
                Vector3 position = from.transform.position;
                // Objects outside the game UI layer have world positions, so their position is
                // converted to a UI point; UI-layer objects are used as they are.
                if ( from.layer != Define.GameUILayer )
                {
                    position = MainCamera.Instance.WorldToUIPoint( position );
                }
                
                // Starts at a tenth of full size so the tween below can pop it up to full size in
                // 0.2 seconds.
                go.transform.localScale = new Vector3( 0.1f, 0.1f, 0.1f );
                go.transform.position = position;
                HOTween.To( go.transform, 0.2f, "localScale", new Vector3( 1.0f, 1.0f, 1.0f ), false, EaseType.EaseOutCirc, 0.0f );
            }

            // The lifetime is three seconds in every case, whether or not the popup is anchored to
            // an object.
            GameObject.Destroy( go, 3.0f );
        }

        void Update()
        {
            // Moves up a fixed 0.005 units each frame, so the drift speed depends on the frame
            // rate.
            transform.Translate( 0.0f, 0.005f, 0.0f );
        }
    }
}
