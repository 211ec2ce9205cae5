/*
 * Replays this object's particle system forever at random gaps of 4 to 10 seconds.
 */
using System;
using UnityEngine;
using System.Collections;

public class playSparkle : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		StartCoroutine (CoPlay ());
	}

	IEnumerator CoPlay ()
	{
		while (true) {
			yield return new WaitForSeconds (UnityEngine.Random.Range (4f, 10f));
			// Clearing first drops leftover particles so each burst starts fresh.
			gameObject.GetComponent<ParticleSystem>().Clear();
			gameObject.GetComponent<ParticleSystem>().Play ();
		}
	}
}
