/*
 * Jumps the shop box MovieClip to a labelled frame and replays the matching child clip from frame
 * 1. "eat" also returns to "idle" after a random 0.5 to 2 s. shopBox is fetched in Start, so Start
 * must run before PlayAnimation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;

public class shopBoxAnimationController : MonoBehaviour {

	MovieClip shopBox;
	public bool resetSchaum;

	void Start(){
		shopBox = gameObject.GetComponent<MovieClipBehaviour>().movieClip;
	}

	public void PlayAnimation (string anim) {

		shopBox.gotoAndStop (anim);

		MovieClip child = null;

		switch (anim) {

		case "idle":
			child = shopBox.getChildByName<pumpkin.display.MovieClip>("BOX_IDLE");
			break;
		case "eat":
			child = shopBox.getChildByName<pumpkin.display.MovieClip>("BOX_EAT");
			StartCoroutine(CoEat());
			break;

		}

		child.gotoAndPlay (1);
	}

	IEnumerator CoEat () {
		yield return new WaitForSeconds(Random.Range(0.5f, 2));
		PlayAnimation ("idle");
	}
	
}
