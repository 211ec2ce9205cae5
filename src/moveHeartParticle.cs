/*
 * Sways its object left and right over time seconds while pulsing its scale up to 1.2 and back.
 * time must be set before StartMove, as heartParticleController does.
 */
using UnityEngine;
using System.Collections;

public class moveHeartParticle : MonoBehaviour {

	#region VARIABLES

	public float time;

	#endregion

	#region MOVE

	public void StartMove()
	{
		StartCoroutine(CoMove());
	}

	IEnumerator CoMove()
	{
		int direction = 1;
		// Range(1, 101) yields 1 to 100, so 49 draws in 100 sway left first.
		if (Random.Range(1, 101) < 50)
		{
			direction = -1;
		}

		StartCoroutine(CoScale());

		int swayDistance = Random.Range(50, 100);

		// Each step reads the current x, so with start x0 and distance d the path runs x0+d, x0,
		// x0-d, x0, each step taking a quarter of time.
		iTween.MoveTo(gameObject, iTween.Hash("x", gameObject.transform.localPosition.x + swayDistance * direction, "islocal", true, "easeType", iTween.EaseType.easeInOutQuad, "time", time / 4.0f));
		yield return new WaitForSeconds(time / 4.0f);

		iTween.MoveTo(gameObject, iTween.Hash("x", gameObject.transform.localPosition.x - swayDistance * direction, "islocal", true, "easeType", iTween.EaseType.easeInOutQuad, "time", time / 4.0f));
		yield return new WaitForSeconds(time / 4.0f);

		iTween.MoveTo(gameObject, iTween.Hash("x", gameObject.transform.localPosition.x - swayDistance * direction, "islocal", true, "easeType", iTween.EaseType.easeInOutQuad, "time", time / 4.0f));
		yield return new WaitForSeconds(time / 4.0f);

		iTween.MoveTo(gameObject, iTween.Hash("x", gameObject.transform.localPosition.x + swayDistance * direction, "islocal", true, "easeType", iTween.EaseType.easeInOutQuad, "time", time / 4.0f));
	}

	IEnumerator CoScale()
	{
		// The pulse uses two halves of time, so it ends together with the sway.
		iTween.ScaleTo(gameObject, iTween.Hash("x", 1.2f, "y", 1.2f, "z", 1.2f, "islocal", true, "easeType", iTween.EaseType.easeInOutQuad, "time", time / 2.0f));
		yield return new WaitForSeconds(time / 2.0f);
		iTween.ScaleTo(gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "z", 1.0f, "islocal", true, "easeType", iTween.EaseType.easeInOutQuad, "time", time / 2.0f));
	}

	#endregion
}
