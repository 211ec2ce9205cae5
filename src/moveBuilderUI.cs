/*
 * Moves this object down 80 units when height over width exceeds 1.5, e.g. 1920 by 1080.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class moveBuilderUI : MonoBehaviour
{
	void Awake ()
	{
		float screenRatio = (float)Screen.height / (float)Screen.width;

		if (screenRatio <= 1.5f) {
		} else {
			this.transform.localPosition = new Vector3(0, -80f, 0);
		}

	}
}
