/*
 * Switches a bat's MovieClip between idle and active frames and remembers an original local Y.
 * Start caches the clip, so Active and Idle need Start to have run first.
 */
using UnityEngine;
using pumpkin.display;

public class batController : MonoBehaviour {

	MovieClip batAnimation;
	
	public float _orgY;
	
	// Use this for initialization
	void Start () {
		// Zero counts as unset, so a preset value is kept and a real Y of 0 is read again.
		if(_orgY == 0) {
			_orgY = gameObject.transform.localPosition.y;
		}
		batAnimation = GetComponent<MovieClipBehaviour>().movieClip;

		if(GameObject.Find("GameScene")) {
			MovieClip batIdle = batAnimation.getChildByName<MovieClip>("batIdle");

			MovieClip batIdleIcon = batIdle.getChildByName<MovieClip>("icon");
			batIdleIcon.gotoAndStop("pause");
		}

	}
	
	public void Active() {
		batAnimation.gotoAndStop("active");
		MovieClip batActive = batAnimation.getChildByName<MovieClip>("batActive");
		batActive.gotoAndPlay(1);
		
		if(GameObject.Find("GameScene")) {
			MovieClip batActiveIcon = batActive.getChildByName<MovieClip>("icon");
			batActiveIcon.gotoAndStop("pause");
		}
	}
	
	public void Idle() {
		batAnimation.gotoAndStop("idle");
	}
	
	public void SetOrgY() {
		_orgY = gameObject.transform.localPosition.y;
	}
}
