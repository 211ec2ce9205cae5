/*
 * Makes a sprite flicker. Over 0.2 seconds it shrinks to 0.99 scale while fading to 0.9 alpha. It
 * then returns to full scale and alpha and pauses a random 0.2 to 0.3 seconds before repeating.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
public class fackelShineMove : MonoBehaviour {

	tk2dSprite fackel;

	// Use this for initialization
	void Start () {
		fackel = this.gameObject.GetComponent<tk2dSprite>();
		StartCoroutine(CoShimmer());
	}

	IEnumerator CoShimmer() {
		while (true) {
			float time = 0.2f;
			iTween.ScaleTo(this.gameObject, iTween.Hash("x", 0.99f, "y", 0.99f, "islocal",  true, "easeType", iTween.EaseType.linear, "time", time));
			// RGB is copied from the current color, so only alpha changes.
			HOTween.To(fackel, time, new TweenParms().Prop("color", new Color(fackel.color.r, fackel.color.g, fackel.color.b, 0.9f)));

			yield return new WaitForSeconds(time);

			HOTween.To(fackel, time, new TweenParms().Prop("color", new Color(fackel.color.r, fackel.color.g, fackel.color.b, 1f)));
			iTween.ScaleTo(this.gameObject, iTween.Hash("x", 1f, "y", 1f, "islocal",  true, "easeType", iTween.EaseType.linear, "time", time));
			yield return new WaitForSeconds(Random.Range(0.2f, 0.3f));
		}

	}
}
