/*
 * Fades the object's tk2dSprite in from transparent over 0.2 seconds. It then rotates the object
 * by half a turn every 0.5 seconds, forever. DontDestroyOnLoad keeps the object, and the coroutine
 * running on it, alive across scene loads.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class rotateSword : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(gameObject);
		StartCoroutine(CoRotate());
	}
	
	private IEnumerator CoRotate(){
		tk2dSprite sprite = gameObject.GetComponent<tk2dSprite>();
		
		// Alpha is forced to 0 first, so the tween always starts from fully transparent.
		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0);
		HOTween.To(sprite, 0.2f, new TweenParms().Prop("color", new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1 )).Ease(EaseType.EaseOutQuad));
		
		// Each 0.4 s rotation finishes before the next one starts 0.5 s later.
		while(true){
			iTween.RotateBy(gameObject, iTween.Hash("z", 0.5f, "islocal", true, "easeType", iTween.EaseType.easeOutBack, "time", 0.4f));
			yield return new WaitForSeconds(0.5f);
		}
	}
}
