/*
 * Loops forever from Start: a 0.5 second punch of 20 degrees on z, negative for rolls 1 to 49 of 1
 * to 100, then a reset to -25 degrees and an idle of 2, 3 or 4 seconds.
 */
using UnityEngine;
using System.Collections;

public class shakeKey : MonoBehaviour 
{
	void Start() 
	{
		StartCoroutine(CoShake());
	}

	IEnumerator CoShake()
	{
		while(true)
		{
			float dir = 20.0f;
			if(Random.Range(1,101) < 50)
			{
				dir = -20.0f;
			}
			iTween.PunchRotation(gameObject, iTween.Hash("z", dir, "time", 0.5f));
			
			yield return new WaitForSeconds(0.6f);
			
			gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0,0,-25));
			
			yield return new WaitForSeconds(Random.Range(2,5));
		}
	}
}
