/*
 * Destroys the GameObject it is attached to whenever OnHide is called on it.
 */
using UnityEngine;

namespace Melvator.Farm
{
	internal class FruitTreePos : MonoBehaviour {
		public FruitTreePos()
		{
		}

		public void OnHide()
		{
				Destroy(gameObject);

		}
	}
}
