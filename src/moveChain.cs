/*
 * Swings this object's local z rotation between rotation and its negative forever, each eased turn
 * lasting speed seconds.
 */
using UnityEngine;
using System.Collections;

public class moveChain : MonoBehaviour
{
	public float speed;
	public float rotation;
	
	// Use this for initialization
	void Start ()
	{
		StartCoroutine (CoMove ());
	}

	IEnumerator CoMove ()
	{
		while (true)
		{
			iTween.RotateTo (gameObject, iTween.Hash("z", rotation, "islocal", true, "easeType",iTween.EaseType.easeInOutSine, "time", speed));
			// Waiting the tween's own duration lets each turn finish before the opposite one
			// starts.
			yield return new WaitForSeconds(speed);
			iTween.RotateTo (gameObject, iTween.Hash("z", rotation*-1, "islocal", true, "easeType",iTween.EaseType.easeInOutSine, "time", speed));
			yield return new WaitForSeconds(speed);
		}
	}
}
