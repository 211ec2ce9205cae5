/*
 * Spawns the loadOverlay prefab under the upper-center anchor and fades its black sliced sprite.
 * displayLoadOverlay fades a new copy from transparent to opaque over 0.2 seconds. hideLoadOverlay
 * spawns a separate opaque copy, fades it out, then hands it to removeOverlay to be destroyed.
 */
using UnityEngine;
using Holoville.HOTween;

public class loadOverlay : MonoBehaviour
{
	public static void displayLoadOverlay()
	{
		//instantiate the new loadOverlay object
		GameObject loadOverlayObject = Instantiate( Resources.Load( "loadOverlay" ) ) as GameObject;
		loadOverlayObject.transform.parent = GameObject.Find( "Anchor (UpperCenter)" ).transform;
		loadOverlayObject.transform.localPosition = new Vector3( 0, 0, -2 );
		tk2dSlicedSprite sprite = loadOverlayObject.GetComponent<tk2dSlicedSprite>();
		// Sorting order 99 and local z of -2 put the overlay in front of sprites with lower order.
		sprite.SortingOrder = 99;
		sprite.color = new Color32( 0, 0, 0, 0 );
		HOTween.To( sprite, 0.2f, new TweenParms().Prop( "color", new Color( sprite.color.b, sprite.color.g, sprite.color.b, 1f)));
	}
	
	public static void hideLoadOverlay()
	{
		//instantiate the new loadOverlay object
		GameObject loadOverlayObject = Instantiate( Resources.Load( "loadOverlay" ) ) as GameObject;
		loadOverlayObject.transform.parent = GameObject.Find( "Anchor (UpperCenter)" ).transform;
		loadOverlayObject.transform.localPosition = new Vector3( 0, 0, -2 );
		tk2dSlicedSprite sprite = loadOverlayObject.GetComponent<tk2dSlicedSprite>();	
		sprite.SortingOrder = 99;
		sprite.color = new Color32( 0, 0, 0, 255 );
		HOTween.To( sprite, 0.2f, new TweenParms().Prop( "color", new Color( sprite.color.b, sprite.color.g, sprite.color.b, 0f)));
		// The 0.2-second fade ends well before removeOverlay's 0.5-second delay destroys the
		// object.
		loadOverlayObject.GetComponent< removeOverlay >().RemoveOverlay();
	}
}
