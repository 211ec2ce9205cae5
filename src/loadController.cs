using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using CodeStage.AntiCheat.ObscuredTypes;

public class loadController : MonoBehaviour
{
	void Start()
	{
		StartCoroutine( CoLoad() );
	}
	
	IEnumerator CoLoad()
	{	
		// Picks one of 13 tips, keys loadtext0 to loadtext12, since Random.Range with ints
		// excludes the upper bound.
		GameObject.Find( "loadText" ).GetComponent< tk2dTextMesh >().text = LanguageManager.GetText( "loadtext" + Random.Range( 0, 13 ) );
		GameObject.Find( "loadText" ).GetComponent< tk2dTextMesh >().Commit();	
		tk2dSprite sprite = GameObject.Find( "loadAnim" ).GetComponent< tk2dSprite >();
		tk2dTextMesh text = GameObject.Find( "loadText" ).GetComponent( typeof (tk2dTextMesh) ) as tk2dTextMesh;
		// Both tweens keep the current RGB and raise only alpha to 1, so the fade runs over the
		// same 0.2 s waited on below.
		HOTween.To( sprite, 0.2f, new TweenParms().Prop( "color", new Color( sprite.color.r, sprite.color.g, sprite.color.b, 1f)).Ease( EaseType.EaseOutQuad ) ); //fade in
		HOTween.To( text, 0.2f, new TweenParms().Prop( "color", new Color( text.color.r, text.color.g, text.color.b, 1f)).Ease( EaseType.EaseOutQuad ) ); //fade in
				
		yield return new WaitForSeconds( 0.2f );
		
		GameObject.Find( "loadAnim" ).GetComponent< tk2dSpriteAnimator >().Play();
		
		//wait until animation is complete
		yield return new WaitForSeconds( 1.3f );

		// Caches are cleared and memory collected before the next level loads, so the old scene's
		// assets are not still held while it loads.
		pumpkin.swf.MovieClipPlayer.clearContextCache(); //clear cache for loaded movieclip symbols
		Resources.UnloadUnusedAssets(); //cleanup unused assets from resources
		yield return new WaitForSeconds(0.1f);
		for (int i = 0; i < 10; i++) //call gc 10x beacuse its more reliable than calling it once
			System.GC.Collect();
		yield return new WaitForSeconds(0.1f);
		
		
		// The level name is read from ObscuredPrefs, so whatever opens this screen must store
		// "levelToLoad" there first.
		Application.LoadLevel( ObscuredPrefs.GetString( "levelToLoad" ) );
	}
}
