/*
 * Shows a popup with arbitrary text. Set message, then call Setup, which writes it into
 * messageText, routes the close button's click to Close and starts CoShow. CoShow plays a sound,
 * bounces the panel into place and spawns two smoke puffs. Close slides the panel off the top,
 * re-enables colliders on every object tagged button, then destroys the panel.
 */
using UnityEngine;
using System.Collections;

public class messageMenuController : MonoBehaviour
{
	public GameObject messageText;
	public GameObject closeButton;
	
	public string message;
	
	public void Setup()
	{
		messageText.GetComponent< tk2dTextMesh >().text = message;
		messageText.GetComponent< tk2dTextMesh >().Commit();
		
		//unlock buttons press messages
		closeButton.GetComponent< tk2dUIItem >().sendMessageTarget = gameObject;
		closeButton.GetComponent< tk2dUIItem >().SendMessageOnClickMethodName = "Close";

		StartCoroutine( CoShow() );
	}
	
	/// <summary>
	/// Private, yet reachable because the close button's tk2dUIItem invokes it by name via
	/// SendMessage.
	/// </summary>
	void Close()
  	{
		StartCoroutine( CoClose() );
	}

	IEnumerator CoClose()
	{		
		iTween.MoveTo( this.gameObject, iTween.Hash( "y", 1900, "x", 0, "isLocal", true, "easeType", iTween.EaseType.easeInBack, "time", 0.7f ) );
		
		// Waiting 0.75 s outlasts the 0.7 s exit tween, so the panel is off screen before
		// destruction.
		yield return new WaitForSeconds( 0.75f );
		
		GameObject[] buttons = GameObject.FindGameObjectsWithTag( "button" );
		foreach( GameObject button in buttons )
		{
			button.GetComponent<BoxCollider>().enabled = true;
		}
		
		Destroy( this.gameObject );
	}

	IEnumerator CoShow()
	{
		GameObject.Find( "Sound" ).GetComponent<audioController>().PlaySound( "menuAppear" );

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
			// Puff 0 lands near x -300 and puff 1 near 300, each shifted by a random integer from
			// -200 to 199.
			smokePuff.transform.localPosition = new Vector3( x + Random.Range( -200, 200 ), yPos, 1 );
			smokePuff.transform.localScale = new Vector3( 1,1,1 );
			
			smokePuff.GetComponent< SortingLayerExposed >().order = 95;
			smokePuff.GetComponent< SortingLayerExposed >().UpdateOrder();
			
			yield return new WaitForSeconds( 0.4f );
		}
	}
}
