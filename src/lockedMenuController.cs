/*
 * Shows a locked-feature popup. Setup fills descText from the language key "unlockMenu." plus type
 * and routes the close button's click to Close. It then plays a sound, bounces the panel to
 * mid-screen and spawns two smoke puffs. Close slides the panel up, re-enables colliders on every
 * object tagged button and destroys it. type and both GameObject fields must be set before Setup.
 */
using UnityEngine;
using System.Collections;

public class lockedMenuController : MonoBehaviour
{
	public GameObject closeButton;
	public GameObject descText;
	public string type;
	
	public void Setup()
	{
		StartCoroutine( CoDisplay() );
	}
	
	IEnumerator CoDisplay()
	{	
		descText.GetComponent< tk2dTextMesh >().text = LanguageManager.GetText( "unlockMenu." + type );
		descText.GetComponent< tk2dTextMesh >().Commit();
		
		//unlock buttons press messages
		closeButton.GetComponent< tk2dUIItem >().sendMessageTarget = gameObject;
		closeButton.GetComponent< tk2dUIItem >().SendMessageOnClickMethodName = "Close";
		
		GameObject.Find( "Sound" ).GetComponent<audioController>().PlaySound( "menuAppear" );

		// The panel's target depth depends on aspect ratio. A 640x1136 portrait screen gives a
		// ratio of 1.775, keeping 2272, so yPos is -1136. A 768x1024 screen gives 1.333, picking
		// 1920, so yPos is -960.
		float ratio = ( float )Screen.height / ( float )Screen.width;
		float maxHeight = 2272;
		if( ratio <= 1.5f )
			maxHeight = 1920;

		float yPos = -( maxHeight / 2f );
		iTween.MoveTo( this.gameObject, iTween.Hash( "x", 0, "y", yPos, "isLocal", true, "easeType", iTween.EaseType.easeOutBounce, "time", 1f) );

		yield return new WaitForSeconds( 0.4f );
		
		for(int i = 0; i < 2; i++)
		{	
			GameObject smokePuff = Instantiate( Resources.Load( "smokePuffFx" ) ) as GameObject;
			smokePuff.transform.parent = GameObject.Find( "UI" ).transform;
			float x = -300;
			if( i == 1 )
				x = 300;
			smokePuff.transform.localPosition = new Vector3( x + Random.Range( -200, 200 ), yPos, 1 );
			smokePuff.transform.localScale = new Vector3( 1,1,1 );
			
			smokePuff.GetComponent< SortingLayerExposed >().order = 95;
			smokePuff.GetComponent< SortingLayerExposed >().UpdateOrder();
			
			yield return new WaitForSeconds( 0.4f );
		}
	}

	public void Close()
  	{
		StartCoroutine( CoClose() );
	}
	
	IEnumerator CoClose()
	{		
		iTween.MoveTo( this.gameObject, iTween.Hash( "y", 1900, "x", 0, "isLocal", true, "easeType", iTween.EaseType.easeInBack, "time", 0.7f ) );
		
		yield return new WaitForSeconds( 0.75f );
		
		GameObject[] buttons = GameObject.FindGameObjectsWithTag( "button" );
		foreach( GameObject button in buttons )
		{
			button.GetComponent<BoxCollider>().enabled = true;
		}
		
		Destroy( this.gameObject );
	}
}
