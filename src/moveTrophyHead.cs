using UnityEngine;
using System.Collections;

public class moveTrophyHead : MonoBehaviour
{
	/// <summary>
	/// Loops for the object's whole life, bobbing 30 units down then up with the same random
	/// duration of 2.8 to 3.8 s.
	/// </summary>
	IEnumerator Start()
	{
		while( true )
		{
			//animate top head to sit lower down
			float time = Random.Range( 2.8f, 3.8f );
			// The target is taken from the current y, so a move that ends early shifts the resting
			// height.
			iTween.MoveTo( gameObject, iTween.Hash( "y", gameObject.transform.localPosition.y - 30f, "islocal", true, "easeType", iTween.EaseType.easeInOutSine, "time", time ) );
			
			yield return new WaitForSeconds( time );
			
			//animate top head to sit higher up
			iTween.MoveTo( gameObject, iTween.Hash( "y", gameObject.transform.localPosition.y + 30f, "islocal", true, "easeType", iTween.EaseType.easeInOutSine, "time", time ) );
			
			yield return new WaitForSeconds( time );
		}
	}
}
