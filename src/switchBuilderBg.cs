/*
 * On screens under 1280 pixels high, swaps this sprite to bg and doubles its scale.
 */
using UnityEngine;

public class switchBuilderBg : MonoBehaviour
{
	void Awake ()
	{
		if (Screen.height < 1280) {
			tk2dSprite sprite = gameObject.GetComponent<tk2dSprite> ();
			sprite.SetSprite ("bg");
			sprite.scale = new Vector3 (2, 2, 0);
		}
	}
}
