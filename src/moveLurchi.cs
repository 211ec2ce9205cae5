/*
 * On wake, eases this object's local y to -1043 over 1.5 seconds if the stored startTrader flag is
 * set, otherwise snaps it there at once.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class moveLurchi : MonoBehaviour
{
	
	void Awake ()
	{
		StartCoroutine (CoMove ());
	}
	
	IEnumerator CoMove ()
	{
		if (ObscuredPrefs.GetBool ("startTrader")) {
			yield return new WaitForSeconds (0.2f);
			iTween.MoveTo (gameObject, iTween.Hash ("y", -1043, "islocal", true, "easetype", iTween.EaseType.easeInOutSine, "time", 1.5f));
		} else {
			transform.localPosition = new Vector3(transform.localPosition.x, -1043, transform.localPosition.z);
		}
	}
}
