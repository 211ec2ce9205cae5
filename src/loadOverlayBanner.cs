using UnityEngine;

public class loadOverlayBanner : MonoBehaviour
{
	/// <summary>
	/// Drops the banner from local y 0 to -2482 with a bounce over 1 s.
	/// </summary>
	public static void displayLoadOverlayBanner()
	{
		GameObject loadOverlayObject =  Instantiate( Resources.Load( "loadOverlayBanner" ) ) as GameObject;
		
		loadOverlayObject.transform.parent = GameObject.Find( "ScalerMain" ).transform;
		loadOverlayObject.transform.localScale = new Vector3( 1, 1, 1 );
		int x = 0;
		int y = -2482;
		loadOverlayObject.transform.localPosition = new Vector3( 0, x, 5 );
		GameObject.Find( "Sound").GetComponent<audioController>().PlaySound( "menuAppear" );
		iTween.MoveTo( loadOverlayObject, iTween.Hash( "y", y, "islocal", true, "easeType", "easeOutBounce", "time", 1f) );
	}
	
	public static void hideLoadOverlayBanner()
	{
		// Finds the banner by its clone name, so only one banner should exist at a time.
		GameObject loadOverlayObject = GameObject.Find( "loadOverlayBanner(Clone)" );
		int x = 100;
		int y = -2482;
		loadOverlayObject.transform.localPosition = new Vector3( 0, y, -1 );
		// Moves from -2482 back up to y 100 over 0.5 s; removeOverlay destroys it once that time
		// is up.
		iTween.MoveTo( loadOverlayObject, iTween.Hash( "y", x, "islocal", true, "easeType", iTween.EaseType.easeOutQuad, "time", 0.5f) );
		loadOverlayObject.GetComponent< removeOverlay >().RemoveOverlay();
	}
}
