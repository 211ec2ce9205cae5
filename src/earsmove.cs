/*
 * Rocks this object's local z rotation between 1.5 and -1.5 degrees, two seconds each way, for as
 * long as the object lives.
 */
using UnityEngine;
using System.Collections;

public class earsmove : MonoBehaviour {
	// Use this for initialization
	void Start () {
		StartCoroutine(CoMove());
	}

	IEnumerator CoMove() {
		while (true) {
			// Each wait equals the tween time, so one swing finishes before the next begins.
			float time = 2f;
			iTween.RotateTo(this.gameObject, iTween.Hash("z", 1.5f,  "islocal",  true, "easeType", iTween.EaseType.easeInOutSine, "time", time));
			yield return new WaitForSeconds(time);
			iTween.RotateTo(this.gameObject, iTween.Hash("z", -1.5f, "islocal",  true, "easeType", iTween.EaseType.easeInOutSine, "time", time));     	
			yield return new WaitForSeconds(time);
		}
	}
}
