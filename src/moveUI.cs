/*
 * Moves this object to local y -1940 when height over width is at most 1.5, otherwise leaves it.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class moveUI : MonoBehaviour
{
	void Awake ()
	{
		float screenRatio = (float)Screen.height / (float)Screen.width;

		if (screenRatio <= 1.5f) {
			this.transform.localPosition = new Vector3(0, -1940, 0);
		}
	}
}
