/*
 * Runs the in-game pause panel. Awake localises its labels and uses the stored game mode to decide
 * whether the streak note and the restart button are live. It then wires each button's tap to a
 * method on this object by message name, layers every piece above the current highest sort layer,
 * and starts CoDisplay to drop the panel in. The sound and music toggles flip an ObscuredPrefs
 * flag and relabel their button. Close and Restart slide the panel out, return the pause button to
 * the UI and destroy the panel, while Quit clears the run's saved state and hands off to a scene
 * load.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public class pauseController : MonoBehaviour {

	/// <summary>
	/// Awake dereferences every one of these without a null check, so all ten must be assigned
	/// before the panel spawns.
	/// </summary>
	public GameObject btnSound, btnMusic, btnQuit, btnRestart, btnClose, topText, divider1, divider2, skull, streakInfo;

	private gameController GC;

	void Awake () {
		GC = GameObject.Find("GameController").GetComponent<gameController>();
		// Taps on the board stay blocked for as long as the panel is open, and only CoClose sets
		// canTap back to true.
		GC.canTap = false;
		
		this.gameObject.name = "pauseMenu";

		//texts
		topText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("pause.topText");
		topText.GetComponent<tk2dTextMesh>().Commit ();
		btnQuit.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("pause.quit");
		btnQuit.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit ();

		if(ObscuredPrefs.GetString("gameMode") == "normal"){
			// The unlock flags are read as a comma-separated list, so "1,1,0" contains a "0" and
			// hides streakInfo. An empty string splits to one empty entry with no "0", which
			// counts as fully unlocked.
			var unlockFlags = ObscuredPrefs.GetString("specialCardUnlocked").Split (',').ToList ();
			var unlockCompleted = true;

			foreach(var card in unlockFlags){
				if(card == "0"){
					unlockCompleted = false;
				}
			}

			if(unlockCompleted){
				string sysLang = Application.systemLanguage.ToString();

				// The quit label is only moved when the streak note stays visible, and the
				// German-language branch moves only the note itself.
				btnQuit.transform.FindChild("text").localPosition = new Vector3(-47,15,0);
				if (sysLang == "German") {
					streakInfo.transform.localPosition = new Vector3(154,-1279,-3);
				}
			}else{
				streakInfo.SetActive(false);
			}
		}else{
			streakInfo.SetActive(false);
		}

		btnRestart.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("pause.restart");
		btnRestart.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit ();

		string soundText = string.Empty;
		string musicText = string.Empty;
		
		if(ObscuredPrefs.GetBool("sound")){
			soundText = LanguageManager.GetText("settings.soundon");
		}else{
			soundText = LanguageManager.GetText("settings.soundoff");
		}
		
		if(ObscuredPrefs.GetBool("music")){
			musicText = LanguageManager.GetText("settings.musicon");
		}else{
			musicText = LanguageManager.GetText("settings.musicoff");
		}

		btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = soundText;
		btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit ();
		btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = musicText;
		btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit ();


		//UI TAPS
		btnSound.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
		btnSound.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "ToggleSound";

		btnMusic.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
		btnMusic.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "ToggleMusic";

		btnClose.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
		btnClose.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Close";

		btnQuit.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
		btnQuit.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Quit";

		// In tutorial and daily modes the restart label is dimmed to 30% alpha and no click
		// message is wired, so tapping restart calls nothing here.
		if(ObscuredPrefs.GetString("gameMode") == "tutorial" || ObscuredPrefs.GetString("gameMode") == "daily"){
			tk2dTextMesh text = btnRestart.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>();
			text.color = new Color(text.color.r,text.color.g,text.color.b,0.3f);
		}else{
			btnRestart.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
			btnRestart.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Restart";
		}
		
		//SORTING
		var layer = GC.GetNextHighestSortLayer();

		// The base is clamped to at least 60. For example, if GetNextHighestSortLayer returns 42,
		// the panel gets 70, buttons and decorations get 72, button texts and streakInfo get 73,
		// and CoDisplay's smoke gets 74. Text always sits one above the sprite it labels.
		if(layer < 60){
			layer = 60;
		}
		
		this.gameObject.GetComponent<tk2dSlicedSprite>().SortingOrder = layer+10;

		btnClose.GetComponent<tk2dSprite>().SortingOrder = layer+12;

		btnSound.GetComponent<tk2dSlicedSprite>().SortingOrder = layer+12;
		btnSound.transform.FindChild("text").GetComponent<tk2dTextMesh>().SortingOrder = layer+13;

		btnMusic.GetComponent<tk2dSlicedSprite>().SortingOrder = layer+12;
		btnMusic.transform.FindChild("text").GetComponent<tk2dTextMesh>().SortingOrder = layer+13;

		btnQuit.GetComponent<tk2dSlicedSprite>().SortingOrder = layer+12;
		btnQuit.transform.FindChild("text").GetComponent<tk2dTextMesh>().SortingOrder = layer+13;

		btnRestart.GetComponent<tk2dSlicedSprite>().SortingOrder = layer+12;
		btnRestart.transform.FindChild("text").GetComponent<tk2dTextMesh>().SortingOrder = layer+13;

		topText.GetComponent<tk2dTextMesh>().SortingOrder = layer+12;
		divider1.GetComponent<tk2dSprite>().SortingOrder = layer+12;
		divider2.GetComponent<tk2dSprite>().SortingOrder = layer+12;
		skull.GetComponent<tk2dSprite>().SortingOrder = layer+12;
		streakInfo.GetComponent<tk2dTextMesh>().SortingOrder = layer+13;

		
		//ANIM DISPLAY
		StartCoroutine (CoDisplay ());
	}

	/// <summary>
	/// The label is set to the opposite of the state stored before the tap, and the new value is
	/// saved straight away, before the sound manager is told to toggle.
	/// </summary>
	void ToggleSound(){
		if(ObscuredPrefs.GetBool("sound")){	
			btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.soundoff");
			btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit ();
			ObscuredPrefs.SetBool ("sound", false);
			ObscuredPrefs.Save ();
		}else{
			btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.soundon");
			btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit ();
			ObscuredPrefs.SetBool ("sound", true);
			ObscuredPrefs.Save ();
		}
		
		GameObject.Find("SoundManager").GetComponent<SoundManagerController>().ToggleSound();
	}
	
	void ToggleMusic(){
		if(ObscuredPrefs.GetBool("music")){
			btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.musicoff");
			btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit ();
			ObscuredPrefs.SetBool ("music", false);
			ObscuredPrefs.Save ();
			// Music off fades the game track out and music on fades it back in, so the track is
			// never stopped outright from here.
			GameObject.Find ("MusicGame").GetComponent<sharedAudio>().FadeOut();
		}else{
			btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.musicon");
			btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit ();
			ObscuredPrefs.SetBool ("music", true);
			ObscuredPrefs.Save ();
			GameObject.Find ("MusicGame").GetComponent<sharedAudio> ().FadeIn ();
		}
	}

	void Restart () {
		// The key is built from the current mode, so in "normal" mode this clears
		// "gameStateSavednormal".
		ObscuredPrefs.SetBool ("gameStateSaved"+ObscuredPrefs.GetString("gameMode"), false);
		ObscuredPrefs.Save ();
		
		StartCoroutine (CoRestart());
	}

	IEnumerator CoRestart () {
		GC.canTap = false;
		
		ObscuredPrefs.SetBool ("gameStateSaved"+ObscuredPrefs.GetString("gameMode"), false);
		// Restarting ends the current streak, so both streak counters are reset before the
		// statistic update records the run as not won.
		ObscuredPrefs.SetInt ("streakScore", 0);
		ObscuredPrefs.SetInt ("streak", 0);
		ObscuredPrefs.Save ();
		
		statisticTracker.UpdateStatistic(ObscuredPrefs.GetString("gameMode"),false);
		
		// The slide-out takes 0.4 seconds, and the wait below matches it so the pause button is
		// only reparented once the panel is off screen.
		iTween.MoveTo(gameObject, iTween.Hash("y",1845, "islocal",true, "easeType", "easeOutQuad", "time",0.4f));
		yield return new WaitForSeconds (0.4f);
		
		GameObject btnPause = GameObject.Find("btnPause");

		btnPause.GetComponent<BoxCollider>().enabled = true;
		btnPause.transform.parent = GameObject.Find("UI").transform;
		btnPause.transform.localPosition = new Vector3(475,9,btnPause.transform.localPosition.z);
		btnPause.GetComponent<batController>().Idle ();
		// The collider stays disabled while the pause button tweens from (475,9) up to (475,310).
		btnPause.GetComponent<BoxCollider>().enabled = false;
		iTween.MoveTo(btnPause, iTween.Hash("x",475,"y",310, "islocal",true, "easeType", iTween.EaseType.easeInBack, "time",0.5f));
		
		GC.RestartGame();
		// GC.RestartGame runs before the panel destroys itself, because the panel object owns this
		// coroutine.
		Destroy (gameObject);
	}

	public void Close () {
		
		StartCoroutine(CoClose());
	}

	IEnumerator CoClose () {
		iTween.MoveTo(gameObject, iTween.Hash("y",1845, "islocal",true, "easeType", "easeOutQuad", "time",0.4f));
		yield return new WaitForSeconds (0.4f);
		
		// Tapping is re-enabled only after the slide-out finishes, so the board cannot be tapped
		// while the panel is still moving.
		GC.canTap = true;
		
		GameObject btnPause = GameObject.Find("btnPause");

		btnPause.GetComponent<BoxCollider>().enabled = true;
		btnPause.transform.parent = GameObject.Find("UI").transform;
		// Only x and y are reset and the existing z is kept, so the button's depth inside the UI
		// parent does not change.
		btnPause.transform.localPosition = new Vector3(475,9,btnPause.transform.localPosition.z);
		btnPause.GetComponent<batController>().Idle ();

		Destroy(gameObject);
	}

	void Quit () {
		GC.canTap = false;

		ObscuredPrefs.SetBool ("gameStateSaved"+ObscuredPrefs.GetString("gameMode"), false);
		ObscuredPrefs.SetInt ("streakScore", 0);
		ObscuredPrefs.SetInt ("streak", 0);
		ObscuredPrefs.Save ();

        statisticTracker.UpdateStatistic(ObscuredPrefs.GetString("gameMode"),false);
		
		// Quitting the tutorial also counts it as done; the key is used as spelled.
		if(ObscuredPrefs.GetString("gameMode") == "tutorial"){
			ObscuredPrefs.SetBool ("tutrialDone", true);
			ObscuredPrefs.Save ();
		}
		
		ObscuredPrefs.SetBool ("startAnimation", false);

		// With music enabled, the ambience track fades in and the game music drops to 0.2 instead
		// of stopping.
		if (ObscuredPrefs.GetBool ("music")) {
			GameObject.Find("TaverneAtmo").GetComponent<sharedAudio>().FadeIn();
			GameObject.Find("MusicGame").GetComponent<sharedAudio>().FadeTo(0.2f);
		}
		
		// Play-test runs return to the builder scene, and every other mode returns to the start
		// scene.
		if(ObscuredPrefs.GetString("gameMode") == "playtest"){
			StartCoroutine (CoLoadSceneGame("BuilderBuilderScene"));
		}else{
			StartCoroutine (CoLoadSceneGame("StartScene"));
		}
	}

	IEnumerator CoLoadSceneGame (string scene) {
		// The target scene is saved before LoadLevel is called, so the stored value is already set
		// when the load begins.
		ObscuredPrefs.SetString("levelToLoad", scene);
		ObscuredPrefs.Save ();
		
		GameObject.Find("MainController").GetComponent<mainController>().LoadLevel (scene);
		
		yield return null;
	}

	IEnumerator CoDisplay () {
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");

		// The drop-in takes 1 second, but the first smoke puff appears after 0.4 seconds, while
		// the panel is still bouncing.
		iTween.MoveTo(this.gameObject, iTween.Hash("y",0, "islocal", true, "easeType","easeOutBounce","time",1f));
		yield return new WaitForSeconds (0.4f);

		for (int i = 0; i < 2; i++) {
			GameObject smokePuff = GameObject.Instantiate (Resources.Load ("smokePuffFx")) as GameObject;
			smokePuff.transform.parent = GameObject.Find("Scaler").transform;
	
			float x = -300;
			
			if(i == 1){
				x = 300;
			}
	
			// Random.Range with int arguments returns -200 to 199, so puff 0 lands around x=-300
			// and puff 1 around x=300. For example, i=1 with a roll of 50 gives x=350 at y=-1900.
			smokePuff.transform.localPosition = new Vector3 (x+Random.Range (-200,200),-1900, 1);
			smokePuff.transform.localScale = new Vector3 (1, 1, 1);
	
			// The order is recomputed per puff with the same floor of 60, which puts the smoke at
			// layer+14, one above the panel's top text layer.
			smokePuff.GetComponent<SortingLayerExposed> ().order = Mathf.Max (GC.GetNextHighestSortLayer (), 60) + 14;
			smokePuff.GetComponent<SortingLayerExposed> ().UpdateOrder ();
			yield return new WaitForSeconds (0.4f);
		}
	}

}
