/*
 * On start, grows this object linearly to twice its local scale over one second.
 */
using UnityEngine;

public class deathSkullScaler : MonoBehaviour {

	// Use this for initialization
	void Start () {
		iTween.ScaleTo(this.gameObject, iTween.Hash("x", 2f, "y", 2f, "islocal",  true, "easeType", iTween.EaseType.linear, "time", 1f));
	}
}
