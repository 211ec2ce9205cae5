/*
 * Displays and hides the loadOverlayBanner prefab. display parents a new copy under ScalerMain,
 * plays menuAppear and bounces it from local y 0 down to -2482 over one second. hide finds that
 * copy by its default instantiated name, snaps it back to -2482, slides it up to y 100 and lets
 * removeOverlay destroy it.
 */
using UnityEngine;

public class loadOverlayBanner : MonoBehaviour
{
	public static void displayLoadOverlayBanner()
	{
		GameObject banner =  Instantiate( Resources.Load( "loadOverlayBanner" ) ) as GameObject;
		
		banner.transform.parent = GameObject.Find( "ScalerMain" ).transform;
		banner.transform.localScale = new Vector3( 1, 1, 1 );
		int startY = 0;
		int targetY = -2482;
		banner.transform.localPosition = new Vector3( 0, startY, 5 );
		GameObject.Find( "Sound").GetComponent<audioController>().PlaySound( "menuAppear" );
		iTween.MoveTo( banner, iTween.Hash( "y", targetY, "islocal", true, "easeType", "easeOutBounce", "time", 1f) );
	}
	
	public static void hideLoadOverlayBanner()
	{
		GameObject banner = GameObject.Find( "loadOverlayBanner(Clone)" );
		int targetY = 100;
		int startY = -2482;
		banner.transform.localPosition = new Vector3( 0, startY, -1 );
		iTween.MoveTo( banner, iTween.Hash( "y", targetY, "islocal", true, "easeType", iTween.EaseType.easeOutQuad, "time", 0.5f) );
		banner.GetComponent< removeOverlay >().RemoveOverlay();
	}
}
