/*
 * On wake, places this object at a local y chosen by screen shape: with the stored startTrader
 * flag set it fades the overlay sprite out over 2 seconds while easing into place, otherwise it
 * clears the overlay and snaps there.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class moveTavern : MonoBehaviour
{
	public tk2dSlicedSprite fadeIn;

	void Awake ()
	{
		StartCoroutine (CoMove ());
	}
	
	IEnumerator CoMove ()
	{ 
		// A ratio at most 1.5, e.g. 960 by 640 giving 1.5, targets y 280; taller screens such as
		// 1920 by 1080 giving 1.78 target 120.
		float screenRatio = (float)Screen.height / (float)Screen.width;

		if (screenRatio <= 1.5f) {
			if (ObscuredPrefs.GetBool ("startTrader")) {
				yield return new WaitForSeconds (0.2f);
				// Only alpha tweens to 0; the sprite's current red, green and blue stay.
				HOTween.To(fadeIn, 2f, new TweenParms().Prop("color", new Color(fadeIn.color.r, fadeIn.color.g, fadeIn.color.b, 0)));
				iTween.MoveTo (gameObject, iTween.Hash ("y", 280, "islocal", true, "easetype", iTween.EaseType.easeInOutSine, "time", 2f));
			} else {
				// The snap path zeroes every channel, not just alpha.
				fadeIn.color = new Color32(0,0,0,0);
				transform.localPosition = new Vector3 (0, 280, 0);
			}
		} else {
			if (ObscuredPrefs.GetBool ("startTrader")) {
				yield return new WaitForSeconds (0.2f);
				HOTween.To(fadeIn, 2f, new TweenParms().Prop("color", new Color(fadeIn.color.r, fadeIn.color.g, fadeIn.color.b, 0)));
				iTween.MoveTo (gameObject, iTween.Hash ("y", 120, "islocal", true, "easetype", iTween.EaseType.easeInOutSine, "time", 2f));
			} else {
				fadeIn.color = new Color32(0,0,0,0);
				transform.localPosition = new Vector3 (0, 120, 0);
			}
		}
	}
}
