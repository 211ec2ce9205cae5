/*
 * Destroys its game object timeToRemove seconds after Awake, by waiting in a coroutine started
 * there.
 */
using UnityEngine;
using System.Collections;

public class removeAfterTime : MonoBehaviour {

	public float timeToRemove;

	// Use this for initialization
	void Awake () {
		StartCoroutine(CoRemove());
	}
	
	private IEnumerator CoRemove(){
		yield return new WaitForSeconds(timeToRemove);
		Destroy(gameObject);
	}
}
