/*
 * Waits enableDelay seconds after Start, then activates every direct child of this object.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public class EnableDelay : MonoBehaviour 
{
	public float enableDelay = 0.0f ;

	// Use this for initialization
	private IEnumerator Start () 
	{
		yield return new WaitForSeconds(enableDelay) ;

		foreach ( Transform go in transform )
            go.gameObject.SetActive(true);
	}
}
