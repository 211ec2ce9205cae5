/*
 * Shakes this object's position on x and y by shakeAmount for time seconds, repeating forever
 * after random waits.
 */
using System;
using UnityEngine;
using System.Collections;

public class shakeShell : MonoBehaviour
{
	public float shakeAmount;
	public float time;

	// Use this for initialization
	void Start ()
	{
		StartCoroutine (CoShakeShell ());
	}

	IEnumerator CoShakeShell ()
	{
		while (true) {

			// The float overload of Range includes both ends, so each pause lies between 10 and 20
			// seconds.
			yield return new WaitForSeconds (UnityEngine.Random.Range (10f, 20f));
			iTween.ShakePosition (gameObject, iTween.Hash ( "x", shakeAmount, "y", shakeAmount, "easetype", iTween.EaseType.easeOutCirc, "time", time));
		}
	}
}
