/*
 * Holds the icon, name and count labels and completion marker references of one board quest
 * product entry.
 */
using UnityEngine;
using Melvator;
using Melvator.UI.Medium;
using Melvator.UI.small;
using Melvator.Effect;

namespace Melvator.UI.Slot
{
	public class BoardQuestProduct : MonoBehaviour
	{
		public UISprite icon;
		public UILabel labelName;
		public UILabel labelCount;
		
		public GameObject IconComplete;
	}
}
