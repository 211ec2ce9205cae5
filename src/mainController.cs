/*
 * Handles scene loading. On start it writes default save data the first time and additively loads
 * StartScene, and LoadLevel replaces the current scene with another behind a loading overlay. The
 * loader camera is switched on for each load and off afterwards, and canLoad blocks overlapping
 * loads. The swap destroys the object tagged scene, clears caches and collects garbage before it
 * loads the new scene additively.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using CodeStage.AntiCheat.ObscuredTypes;


public class mainController : MonoBehaviour {
	public GameObject loadObj;
	public GameObject camera;
	
	
	
	private bool canLoad = true;
	
	
	private void Awake(){
		// First start: the five start cards, the first dealer and avatar, sound, music and the intro.
		if(ObscuredPrefs.GetString("specialCardUnlocked") == string.Empty){
			// Needs at least five card types, because Enumerable.Repeat throws on a negative
			// count. For example, 8 types give "1,1,1,1,1,0,0,0".
			ObscuredPrefs.SetString("specialCardUnlocked", "1,1,1,1,1" + string.Concat(System.Linq.Enumerable.Repeat(",0", specialCardTypes.cardTypes.Count - 5)));
			ObscuredPrefs.SetString("unlockedDealers", "1,0,0");
			ObscuredPrefs.SetString("unlockedAvatars", "1,0,0,0");
			ObscuredPrefs.SetBool("sound", true);
			ObscuredPrefs.SetBool("music", true);
			ObscuredPrefs.SetBool("startAnimation", true);
			ObscuredPrefs.Save();
		}
		StartCoroutine(CoLoadFirstTime());
	}
	
	
	private IEnumerator CoLoadFirstTime(){
		AsyncOperation levelLoader = Application.LoadLevelAdditiveAsync("StartScene");
		
		while (!levelLoader.isDone)
		{
			yield return null;
		}
		
		// The loader camera is hidden only once StartScene has fully loaded.
		camera.SetActive(false);
	}
	
	
	
	public void LoadLevel(string levelName){
		camera.SetActive(true);
		// Requests made while a load is running are dropped, but the camera is still switched on.
		if(canLoad){
			canLoad = false;
			StartCoroutine(CoLoadLevel(levelName));
		}
	}
	
	
	private IEnumerator CoLoadLevel(string levelName){
		loadOverlayBanner.displayLoadOverlayBanner();
		
		yield return new WaitForSeconds(0.8f);
		
		
		tk2dSprite sprite = GameObject.Find("loadAnim").GetComponent<tk2dSprite>();
		tk2dTextMesh text = GameObject.Find("loadText").GetComponent<tk2dTextMesh>();
		
		// Random.Range with ints excludes the upper bound, so the keys used are loadtext0 to
		// loadtext12.
		GameObject.Find("loadText").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("loadtext"+Random.Range(0, 13));
		GameObject.Find("loadText").GetComponent<tk2dTextMesh>().Commit();
		
		HOTween.To(sprite, 0.2f, new TweenParms().
			Prop("color", new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f)).
			Ease(EaseType.EaseOutQuad));
			
		HOTween.To(text, 0.2f, new TweenParms().
			Prop("color", new Color(text.color.r, text.color.g, text.color.b, 1f)).
			Ease(EaseType.EaseOutQuad));
			
		yield return new WaitForSeconds(0.2f);
		
		GameObject.Find("loadAnim").GetComponent<tk2dSpriteAnimator>().Play();
		
		// Only the first object tagged scene is destroyed, so each loaded scene must keep a single
		// tagged root for the swap to remove it.
		Destroy(GameObject.FindGameObjectWithTag("scene"));
		
		pumpkin.swf.MovieClipPlayer.clearContextCache();
		
		Resources.UnloadUnusedAssets();
		
		
		yield return new WaitForSeconds(0.1f);
		
		int totalCollects = 0;
		while(totalCollects < 10){
			System.GC.Collect();
			totalCollects++;
		}
		

		
		yield return new WaitForSeconds(0.1f);
		
		AsyncOperation levelLoader = Application.LoadLevelAdditiveAsync(levelName);
		while (!levelLoader.isDone)
		{
			yield return null;
		}
		
		GameObject.Find("tk2dCameraMain").GetComponent<cameraResize>().ScaleCamera();
		
		// The overlay sprite and text are looked up again after the load and then faded out.
		sprite = GameObject.Find("loadAnim").GetComponent<tk2dSprite>();
		text = GameObject.Find("loadText").GetComponent<tk2dTextMesh>();
		
		HOTween.To(sprite, 0.2f, new TweenParms().
			Prop("color", new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f)).
			Ease(EaseType.EaseOutQuad));
			
		HOTween.To(text, 0.2f, new TweenParms().
			Prop("color", new Color(text.color.r, text.color.g, text.color.b, 0f)).
			Ease(EaseType.EaseOutQuad));
			
		yield return new WaitForSeconds(0.2f);
		
		loadOverlayBanner.hideLoadOverlayBanner();

		canLoad = true;
		
		yield return new WaitForSeconds(0.6f);
		// The camera is hidden only if no new load started during the wait; a new load leaves
		// canLoad false and keeps the camera on.
		if(canLoad) camera.SetActive(false);
	}
}
