/*
 * Makes a card bob without end: each Move call starts a loop that tweens the card 10 local units
 * down, then back up, taking 1.8 s each way.
 */
using UnityEngine;
using System.Collections;

public class moveFloatingCard : MonoBehaviour {
	
	public void Move(){
			StartCoroutine(CoMove());
	}

	IEnumerator CoMove(){
		while(true){
			float time = 1.8f;
			// Each target is read from the current position.
			iTween.MoveTo(gameObject, iTween.Hash("y",(gameObject.transform.localPosition.y-10), "islocal",true,"easeType", iTween.EaseType.easeInOutSine,  "time", time));
			yield return new WaitForSeconds(time);
			iTween.MoveTo(gameObject, iTween.Hash("y",(gameObject.transform.localPosition.y+10),"islocal",true,"easeType", iTween.EaseType.easeInOutSine, "time", time));
			yield return new WaitForSeconds(time);
		}
	}
}
