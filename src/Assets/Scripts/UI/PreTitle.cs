/*
 * Loads the Farm scene as soon as this object starts.
 */
using UnityEngine;
using Melvator.Action;
using Melvator.Sound;

namespace Melvator.UI
{
	public class PreTitle : MonoBehaviour
	{
		void Start()
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene("Farm");
		}

	}
}
