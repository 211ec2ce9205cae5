/*
 * Runs the settings menu. On Awake it blocks every collider tagged "button", fills each button
 * label from LanguageManager according to the stored ObscuredPrefs flags, sends each button's
 * click by method name to this object, and slides the menu in. Toggle handlers flip one pref,
 * relabel their button and save at once. Close and Statistic slide the menu out, return
 * btnSettings to the UI and destroy the menu. ChangeUsername opens a dialog whose field and button
 * report back to UpdateInputText and SaveUserName, which depend on usernameMenu being set by then.
 */
using UnityEngine;
using System.Collections;

public class settingsControllerAmazon : MonoBehaviour 
{
	public GameObject btnSound;
	public GameObject btnMusic;
	public GameObject btnTutorial;
	public GameObject btnClose;
	public GameObject btnMoreGames;
	public GameObject btnDeleteSave;
	public GameObject btnStatistic;
	public GameObject btnUsername;
	public GameObject btnEnergy;
	public GameObject topText;
	/// <summary>
	/// Dialog instance created by CoUsernameMenu; it is null before that, and after
	/// CoRemoveUsernameMenu it still refers to the destroyed object.
	/// </summary>
	private GameObject usernameMenu;
	/// <summary>
	/// Text copied from the dialog field; SaveUserName reads the field again itself, so it does not
	/// depend on UpdateInputText having run.
	/// </summary>
	private string usernameInput;
	/// <summary>
	/// Stored name captured when the dialog opens; SaveUserName falls back to it when the entry has
	/// no ASCII letter or digit.
	/// </summary>
	private string oldUsername;
	
	void Awake()
	{
		// Turning off the collider of every active object tagged "button" stops clicks reaching
		// the screen behind the menu; CoClose turns them back on, and each such object must carry
		// a BoxCollider or this throws.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		
		foreach(GameObject button in buttons)
		{
			button.GetComponent<BoxCollider>().enabled = false;
		}
	
		name = "settingsMenu";
		
		topText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.toptext");
		topText.GetComponent<tk2dTextMesh>().Commit();		
		
		btnTutorial.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.tutorial");
		btnTutorial.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();		
		
		string soundText = string.Empty;
		string musicText = string.Empty;
		
		// Each label reflects the stored flag, so a true "sound" shows "settings.soundon"; the
		// toggle handlers rewrite the same labels when the flags flip.
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("sound"))
		{
			soundText = LanguageManager.GetText("settings.soundon");
		}
		else
		{
			soundText = LanguageManager.GetText("settings.soundoff");
		}
		
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("music"))
		{
			musicText = LanguageManager.GetText("settings.musicon");
		}
		else
		{
			musicText = LanguageManager.GetText("settings.musicoff");
		}
		
		btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = soundText;
		btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		
		btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = musicText;
		btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		
		btnMoreGames.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.moregames");
		btnMoreGames.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		
		btnDeleteSave.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.deletesave");
		btnDeleteSave.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();	
		
		btnStatistic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.statistic");
		btnStatistic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("energySave"))
		{
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.energy.on");
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		}
		else
		{
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.energy.off");
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		}
		
		// tk2dUIItem calls the named method on the target by its string name, so each string must
		// match a method in this class exactly, or that button stops working.
		btnSound.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnSound.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "ToggleSound";
		
		btnMusic.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnMusic.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "ToggleMusic";
		
		btnClose.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnClose.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Close";
		
		btnTutorial.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnTutorial.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "StartTutorial";
		
		btnMoreGames.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnMoreGames.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "MoreGames";
		
		btnDeleteSave.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnDeleteSave.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "DeleteSave";
		
		btnStatistic.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnStatistic.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Statistic";
		
		btnEnergy.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnEnergy.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "ToggleEnergy";
		
		// The username button is offered only when a name is already stored; otherwise it is
		// hidden and the delete-save button moves to x = 0, keeping its y and z.
		if(!string.IsNullOrEmpty(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("username")))
		{
			btnUsername.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.username");
			btnUsername.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
			
			btnUsername.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
			btnUsername.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "ChangeUsername";
		}
		else
		{
			//disable username-button
			btnUsername.SetActive(false);
			btnDeleteSave.transform.localPosition = new Vector3(0,btnDeleteSave.transform.localPosition.y, btnDeleteSave.transform.localPosition.z);
		}
		
		StartCoroutine(CoDisplay());
	}
	
	/// <summary>
	/// Besides the label and the saved pref, the frame-rate target changes at once: 30 when
	/// energySave turns on, 60 when it turns off.
	/// </summary>
	void ToggleEnergy()
	{
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("energySave"))
		{
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.energy.off");
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("energySave", false);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
			Application.targetFrameRate = 60;
		}
		else
		{
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.energy.on");
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("energySave", true);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
			Application.targetFrameRate = 30;
		}
	}
	
	/// <summary>
	/// Unlike ToggleMusic, this changes only the label and the stored flag and does not touch any
	/// playing audio.
	/// </summary>
	void ToggleSound()
	{
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("sound"))
		{
			btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.soundoff");
			btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("sound", false);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
			
		}
		else
		{
			btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.soundon");
			btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("sound", true);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
		}
	}

	void ToggleMusic()
	{
		// Turning music off fades out three named sharedAudio objects, while turning it on fades
		// in only TaverneAtmo; GameObject.Find returns null for a missing name, so each object
		// must be active or the toggle throws after the pref is already saved.
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("music"))
		{
			btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.musicoff");
			btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("music", false);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
			
			GameObject.Find("Intro").GetComponent<sharedAudio>().FadeOut();
			GameObject.Find("TaverneAtmo").GetComponent<sharedAudio>().FadeOut();
			GameObject.Find("MusicGame").GetComponent<sharedAudio>().FadeOut();
		}
		else
		{
			btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.musicon");
			btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("music", true);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
			
			GameObject.Find("TaverneAtmo").GetComponent<sharedAudio>().FadeIn();
		}
	}

	public void Close()
	{
		StartCoroutine(CoClose());	
	}
	
	/// <summary>
	/// The slide to y = 1845 and the 0.4 second wait have the same length, so btnSettings is
	/// restored only once the tween ends, while the blocked "button" colliders are re-enabled right
	/// away.
	/// </summary>
	IEnumerator CoClose()
	{
		iTween.MoveTo(gameObject, iTween.Hash("y", 1845, "islocal", true, "easeType", "easeOutQuad", "time", 0.4f));
		
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		
		foreach(GameObject button in buttons)
		{
			button.GetComponent<BoxCollider>().enabled = true;
		}
		
		yield return new WaitForSeconds(0.4f);	
		
		// btnSettings gets its own collider back and is reparented under UI at (-512, 9), keeping
		// its z; a missing "btnSettings" or "UI" object makes this throw before the menu is
		// destroyed.
		GameObject btnSettings = GameObject.Find("btnSettings");
		btnSettings.GetComponent<BoxCollider>().enabled = true;
		btnSettings.transform.parent = GameObject.Find("UI").transform;
		btnSettings.transform.localPosition = new Vector3(-512, 9, btnSettings.transform.localPosition.z);
		btnSettings.GetComponent<batController>().Idle();
		
		Destroy(gameObject);
	}
	
	void Statistic()
	{
		StartCoroutine(CoStatistic());
	}
	
	/// <summary>
	/// Same exit slide as CoClose, after which the statistic menu is instantiated under UI and this
	/// menu is destroyed.
	/// </summary>
	IEnumerator CoStatistic()
	{
		iTween.MoveTo(gameObject, iTween.Hash("y", 1845, "islocal", true, "easeType", "easeOutQuad", "time", 0.4f));
		
		yield return new WaitForSeconds(0.4f);	
		
		GameObject btnSettings = GameObject.Find("btnSettings");
		btnSettings.transform.parent = GameObject.Find("UI").transform;
		btnSettings.transform.localPosition = new Vector3(-512, 9, btnSettings.transform.localPosition.z);
		btnSettings.GetComponent<batController>().Idle();
		
		GameObject statisticsMenu = Instantiate(Resources.Load("statisticMenu")) as GameObject;
		statisticsMenu.transform.parent = GameObject.Find("UI").transform;
		statisticsMenu.transform.localScale = new Vector3(1,1,1);
		statisticsMenu.transform.localPosition = new Vector3(0,1854,0);		
		// Without this the instance would carry Unity's clone name, "statisticMenu(Clone)", so
		// lookups by the plain name would miss it.
		statisticsMenu.name = "statisticMenu";
		
		Destroy(gameObject);
	}
	
	void ChangeUsername()
	{
		StartCoroutine(CoUsernameMenu());
	}
	
	IEnumerator CoUsernameMenu()
	{
		// Settings buttons tagged "settingsButton" stay unclickable while the dialog is open,
		// until CoRemoveUsernameMenu restores them.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("settingsButton");
		
		foreach(GameObject button in buttons)
		{
			button.GetComponent<BoxCollider>().enabled = false;
		}
	
		usernameMenu = Instantiate(Resources.Load("usernameMenu"))as GameObject;
		usernameMenu.transform.parent = GameObject.Find("Scaler").transform;
		usernameMenu.transform.localScale = new Vector3(1,1,1);
		usernameMenu.transform.localPosition = new Vector3(0,1900,1);
		usernameMenu.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("daily.username");
		usernameMenu.transform.FindChild("text").GetComponent<tk2dTextMesh>().Commit();
		// Typing calls UpdateInputText and the dialog button calls SaveUserName, both on this
		// object by method name.
		usernameMenu.transform.FindChild("TextInput").GetComponent<tk2dUITextInput>().SendMessageTarget = gameObject;
		usernameMenu.transform.FindChild("TextInput").GetComponent<tk2dUITextInput>().SendMessageOnTextChangeMethodName = "UpdateInputText";
		usernameMenu.transform.FindChild("button").gameObject.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		usernameMenu.transform.FindChild("button").gameObject.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "SaveUserName";
		
		// The stored name is shown in the object named "pretext", found across the whole scene
		// rather than inside the dialog.
		oldUsername = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("username");
		GameObject.Find("pretext").GetComponent<tk2dTextMesh>().text = oldUsername;
		GameObject.Find("pretext").GetComponent<tk2dTextMesh>().Commit();
		print (GameObject.Find("pretext").GetComponent<tk2dTextMesh>().text);
		
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");
		// The dialog drops from its start at y = 1900 to y = -960 over one second with a bounce.
		iTween.MoveTo(usernameMenu, iTween.Hash("x", 0, "y", -960, "isLocal", true, "easeType", iTween.EaseType.easeOutBounce, "time", 1.0f));
		
		yield return new WaitForSeconds(0.4f);
			
		// Two smoke puffs appear 0.4 seconds apart; the integer Random.Range excludes its upper
		// bound, so the first lands at x -500 to -101 and the second at 100 to 499, both at y =
		// -1136 with sorting order 95.
		for(int i = 0; i < 2; i++)
		{
			GameObject smokePuff = Instantiate(Resources.Load("smokePuffFx")) as GameObject;
			smokePuff.transform.parent = GameObject.Find("UI").transform;
			float x = -300;
			if(i == 1)	x = 300;
			
			smokePuff.transform.localPosition = new Vector3(x + Random.Range(-200,200), -1136, 1);
			smokePuff.transform.localScale = new Vector3(1,1,1);
			smokePuff.GetComponent<SortingLayerExposed>().order = 95;
			smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
			yield return new WaitForSeconds(0.4f);
		}
	}
	
	void UpdateInputText()
	{
		usernameInput = usernameMenu.transform.FindChild("TextInput").GetComponent<tk2dUITextInput>().Text;
	}
	
	void SaveUserName()
	{
		usernameInput = usernameMenu.transform.FindChild("TextInput").gameObject.GetComponent<tk2dUITextInput>().Text;
		
		// An entry without a letter or digit keeps the old name. If the old name is empty too,
		// nothing is saved and the dialog stays open.
		if(string.IsNullOrEmpty(System.Text.RegularExpressions.Regex.Replace(usernameInput, @"[^0-9a-zA-Z]+", "")))
		{
			usernameInput = oldUsername;
		}
		
		// A fallback name is cleaned and saved again, so a blank entry with old name "Bob" stores
		// "Bob" and closes the dialog.
		if(!string.IsNullOrEmpty(usernameInput))
		{
			print (usernameInput);
			
			// Whitespace is stripped and then every non-ASCII-alphanumeric character is removed.
			// For example, "Tom Äx-1" becomes "Tomx1".
			string cleanName = System.Text.RegularExpressions.Regex.Replace(usernameInput, @"\s+", "");
			cleanName = System.Text.RegularExpressions.Regex.Replace(cleanName, @"[^0-9a-zA-Z]+", "");
			
			print (cleanName);
			
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("username", cleanName);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
			
			StartCoroutine(CoRemoveUsernameMenu());			
		}
	}
	
	IEnumerator CoRemoveUsernameMenu()
	{
		// The dialog slides back to y = 1900 over 0.7 seconds, and the 0.8 second wait lets the
		// tween finish before it is destroyed; the settings buttons are unblocked only after that.
		iTween.MoveTo(usernameMenu, iTween.Hash("y", 1900, "x", 0, "isLocal", true, "easeType", iTween.EaseType.easeInBack, "time", 0.7f));
		
		yield return new WaitForSeconds(0.8f);
		
		Destroy(usernameMenu);
		
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("settingsButton");
		
		foreach(GameObject button in buttons)
		{
			button.GetComponent<BoxCollider>().enabled = true;
		}
	}

	void StartTutorial()
	{
		// gameMode is written and saved before the scene load is requested.
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("gameMode", "tutorial");
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
		
		StartCoroutine(CoLoadSceneGame("GameScene"));
	}
			
	void MoreGames()
	{
		Application.OpenURL("http://www.gamestudio.example/games/");
	}
	
	void DeleteSave()
	{
		// Clears both gameStateSaved flags and zeroes streak and streakScore in one save; the menu
		// stays open and no label changes.
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("gameStateSavednormal", false);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("gameStateSavedconstructed", false);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("streakScore", 0);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("streak", 0);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
	}
	
	/// <summary>
	/// Stores the scene name as levelToLoad, then hands the load to mainController on the
	/// MainController object; it yields once and ends, so nothing here waits for the load.
	/// </summary>
	IEnumerator CoLoadSceneGame(string scene)
	{
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("levelToLoad", scene);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
		
		GameObject.Find("MainController").GetComponent<mainController>().LoadLevel(scene);
		yield return null;
	}
	
	IEnumerator CoDisplay()
	{
		// Slides the menu from wherever it was placed to local y = 0 over one second with a
		// bounce, then adds two smoke puffs as in CoUsernameMenu but at y = -1800.
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");
		iTween.MoveTo(gameObject, iTween.Hash("y", 0, "islocal", true, "easeType", "easeOutBounce", "time", 1.0f));
			
		yield return new WaitForSeconds(0.4f);
			
		for(int i = 0; i < 2; i++)
		{
			GameObject smokePuff = Instantiate(Resources.Load("smokePuffFx")) as GameObject;
			smokePuff.transform.parent = GameObject.Find("UI").transform;
			float x = -300;
			if(i == 1)	x = 300;
			
			smokePuff.transform.localPosition = new Vector3(x + Random.Range(-200,200), -1800, 1);
			smokePuff.transform.localScale = new Vector3(1,1,1);
			// Puff order follows the menu's own tk2dSlicedSprite sorting order plus 14, so order
			// 10 gives 24; this object must carry a tk2dSlicedSprite.
			smokePuff.GetComponent<SortingLayerExposed>().order = GetComponent<tk2dSlicedSprite>().SortingOrder + 14;
			smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
			yield return new WaitForSeconds(0.4f);
		}
	}
}
