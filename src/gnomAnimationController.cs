/*
 * Switches a MovieClip gnome between its idle and dance clips. The first dance starts 13.6 s after
 * Start; after a 7 s pause, a new dance starts every 8 to 14 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using pumpkin.display;

public class gnomAnimationController : MonoBehaviour {

	private MovieClip gnom;

	// Use this for initialization
	void Start () 
	{
		gnom = gameObject.GetComponent<MovieClipBehaviour>().movieClip;
		StartCoroutine(CoCheckIfDance());
	}

	IEnumerator CoCheckIfDance()
	{
		yield return new WaitForSeconds(13.6f);
		StartCoroutine(CoDance());

		yield return new WaitForSeconds(7.0f);

		while (true)
		{
			yield return new WaitForSeconds(Random.Range(8, 15));
			StartCoroutine(CoDance());
		}
	}

	IEnumerator CoDance()
	{
		gnom.gotoAndStop("gnom_dance");
		MovieClip currentMovieClip = gnom.getChildByName<MovieClip>("gnom_dance");
		currentMovieClip.gotoAndPlay(1);

		// A dance lasts 1.6, 3.2 or 4.8 s, because the int Range excludes 4. That is shorter than
		// any gap between starts (at least 8 s), so dances never overlap.
		yield return new WaitForSeconds(1.6f * Random.Range(1, 4));

		gnom.gotoAndStop("gnom_idle");
		currentMovieClip = gnom.getChildByName<MovieClip>("gnom_idle");
		currentMovieClip.gotoAndPlay(1);
	}
}
