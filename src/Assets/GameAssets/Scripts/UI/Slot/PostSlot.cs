/*
 * Holds the icon, detail label and separator line for one post row.
 */
using UnityEngine;

namespace Melvator.UI.Slot
{
	public class PostSlot : MonoBehaviour
	{
		public UISprite IconDeco;
		public UILabel LabelDetail;
		public GameObject Line;
	}
}
