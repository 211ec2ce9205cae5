/*
 * Drives a settings panel that slides in from above when created and is destroyed when it closes.
 * Awake fills the button labels from the saved flags and binds each tk2dUIItem click to a method
 * of this component by name. Each toggle flips one ObscuredPrefs flag, saves it, and rewrites its
 * own label. While the panel is open, the colliders of "button"-tagged objects stay disabled.
 * Close or Statistic hands btnSettings back to the UI; only Close turns those colliders back on,
 * and for Statistic the statistic menu's own close does it. The username sub-menu uses the same
 * scheme with the "settingsButton" tag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Text.RegularExpressions;

public class settingsControllerAndroid : MonoBehaviour 
{
	public GameObject btnSound;
	public GameObject btnMusic;
	public GameObject btnTutorial;
	public GameObject btnClose;
	public GameObject btnDeleteSave;
	public GameObject btnStatistic;
	public GameObject btnUsername;
	public GameObject btnEnergy;
	public GameObject topText;

	private GameObject usernameMenu;
	private string usernameInput;
	private string oldUsername;
	
	void Awake () 
	{
		// Blocks clicks on the UI behind the panel; CoClose here or statisticController.CoClose
		// turns these colliders back on.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		foreach(GameObject button in buttons)
		{
			button.GetComponent<BoxCollider>().enabled = false;
		}

		// backButtonController finds the panel by this name to close it on Escape.
		gameObject.name = "settingsMenu";

		topText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.toptext");
		topText.GetComponent<tk2dTextMesh>().Commit();

		btnTutorial.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.tutorial");
		btnTutorial.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();

		string soundText = string.Empty;
		string musicText = string.Empty;
		if(ObscuredPrefs.GetBool("sound"))
		{
			soundText = LanguageManager.GetText("settings.soundon");
		}
		else
		{
			soundText = LanguageManager.GetText("settings.soundoff");
		}
		if(ObscuredPrefs.GetBool("music"))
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

		btnDeleteSave.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.deletesave");
		btnDeleteSave.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();

		btnStatistic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.statistic");
		btnStatistic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();

		if(ObscuredPrefs.GetBool("energySave"))
		{
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.energy.on");
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		}
		else
		{
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.energy.off");
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		}

		// Clicks reach their handlers by method name through SendMessage, so renaming ToggleSound
		// or any other bound method silently unbinds its button.
		btnSound.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnSound.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "ToggleSound";

		btnMusic.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnMusic.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "ToggleMusic";

		btnClose.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnClose.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Close";

		btnTutorial.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnTutorial.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "StartTutorial";

		btnDeleteSave.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnDeleteSave.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "DeleteSave";

		btnStatistic.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnStatistic.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Statistic";

		btnEnergy.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnEnergy.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "ToggleEnergy";

		// The username button is shown only when a name is already stored. Otherwise it is hidden
		// and the energy button moves to x 0, keeping its y and z.
		if(!string.IsNullOrEmpty(ObscuredPrefs.GetString("username")))
		{
			btnUsername.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.username");
			btnUsername.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();

			btnUsername.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
			btnUsername.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "ChangeUsername";
		}
		else
		{
				btnUsername.SetActive(false);
				btnEnergy.transform.localPosition = new Vector3(0, btnEnergy.transform.localPosition.y, btnEnergy.transform.localPosition.z);
		}

		StartCoroutine(CoDisplay());
	}

	/// <summary>
	/// The label shows the state after the flip. Energy saving caps the frame rate at 30; turning
	/// it off sets 60. Awake only reads this flag for the label and sets no frame rate.
	/// </summary>
	void ToggleEnergy()
	{
		if(ObscuredPrefs.GetBool("energySave"))
		{
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.energy.off");
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();

			ObscuredPrefs.SetBool("energySave", false);
			ObscuredPrefs.Save();

			Application.targetFrameRate = 60;
		}
		else
		{
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.energy.on");
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
			
			ObscuredPrefs.SetBool("energySave", true);
			ObscuredPrefs.Save();

			Application.targetFrameRate = 30;
		}
	}


	void ToggleSound()
	{
		if(ObscuredPrefs.GetBool("sound"))
		{
			btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.soundoff");
			btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();

			ObscuredPrefs.SetBool("sound", false);
			ObscuredPrefs.Save();
		}
		else
		{
			btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.soundon");
			btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
			
			ObscuredPrefs.SetBool("sound", true);
			ObscuredPrefs.Save();
		}
	}
	
	/// <summary>
	/// Turning music off fades out three named audio objects, but turning it on fades in only
	/// TaverneAtmo. All three objects must exist in the scene, or GameObject.Find returns null and
	/// the call throws.
	/// </summary>
	void ToggleMusic()
	{
		if(ObscuredPrefs.GetBool("music"))
		{
			btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.musicoff");
			btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();

			ObscuredPrefs.SetBool("music", false);
			ObscuredPrefs.Save();
			GameObject.Find("Intro").GetComponent<sharedAudio>().FadeOut();
			GameObject.Find("TaverneAtmo").GetComponent<sharedAudio>().FadeOut();
			GameObject.Find("MusicGame").GetComponent<sharedAudio>().FadeOut();
		}
		else
		{
			btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.musicon");
			btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
			
			ObscuredPrefs.SetBool("music", true);
			ObscuredPrefs.Save();

			GameObject.Find("TaverneAtmo").GetComponent<sharedAudio>().FadeIn();
		}
	}
	
	public void Close()
	{
		StartCoroutine(CoClose());
	}
	/// <summary>
	/// Re-enables the "button" colliders at once, before the 0.4 s slide to y 1845 finishes. It
	/// then waits the same 0.4 s before reparenting btnSettings under UI at (-512, 9), enabling its
	/// collider, setting it idle and destroying the panel.
	/// </summary>
	IEnumerator CoClose()
	{
		iTween.MoveTo(gameObject, iTween.Hash("y", 1845,
		                                      "islocal", true,
		                                      "easeType", "easeOutQuad",
		                                      "time", .4f));

		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		foreach(GameObject button in buttons)
		{
			button.GetComponent<BoxCollider>().enabled = true;
		}
		
		yield return new WaitForSeconds(.4f);
		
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
	/// Unlike CoClose, this leaves the "button" colliders and btnSettings' collider as they are.
	/// The statistic menu's CoClose enables them when that menu closes.
	/// </summary>
	IEnumerator CoStatistic()
	{
		iTween.MoveTo(gameObject, iTween.Hash("y", 1845,
		                                      "islocal", true,
		                                      "easeType", "easeOutQuad",
		                                      "time", .4f));
		
		yield return new WaitForSeconds(.4f);
		
		GameObject btnSettings = GameObject.Find("btnSettings");
		btnSettings.transform.parent = GameObject.Find("UI").transform;
		btnSettings.transform.localPosition = new Vector3(-512, 9, btnSettings.transform.localPosition.z);
		btnSettings.GetComponent<batController>().Idle();

		GameObject statisticsMenu = (GameObject)Instantiate(Resources.Load("statisticMenu"));
		statisticsMenu.transform.parent = GameObject.Find("UI").transform;
		statisticsMenu.transform.localScale = new Vector3(1,1,1);
		// The new menu starts at local y 1854, and its own CoDisplay slides it down to 0.
		statisticsMenu.transform.localPosition = new Vector3(0, 1854, 0);
		statisticsMenu.name = "statisticMenu";

		Destroy(gameObject);
	}
	void ChangeUsername()
	{
		StartCoroutine(CoUsernameMenu());
	}
	/// <summary>
	/// Disables "settingsButton"-tagged colliders rather than "button" ones, so only the settings
	/// panel's own buttons are blocked while the username menu is up.
	/// </summary>
	IEnumerator CoUsernameMenu()
	{
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("settingsButton");
		foreach(GameObject button in buttons)
		{
			button.GetComponent<BoxCollider>().enabled = false;
		}

		usernameMenu = (GameObject)Instantiate(Resources.Load("usernameMenu"));
		usernameMenu.transform.parent = GameObject.Find("Scaler").transform;
		usernameMenu.transform.localScale = new Vector3(1,1,1);
		usernameMenu.transform.localPosition = new Vector3(0, 1900, 1);
		
		usernameMenu.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("daily.username");
		usernameMenu.transform.FindChild("text").GetComponent<tk2dTextMesh>().Commit();

		usernameMenu.transform.FindChild("TextInput").GetComponent<tk2dUITextInput>().SendMessageTarget = gameObject;
		usernameMenu.transform.FindChild("TextInput").GetComponent<tk2dUITextInput>().SendMessageOnTextChangeMethodName = "UpdateInputText";

		usernameMenu.transform.FindChild("button").gameObject.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		usernameMenu.transform.FindChild("button").gameObject.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "SaveUserName";

		// Kept so SaveUserName can fall back to it when the input holds no usable character.
		oldUsername = ObscuredPrefs.GetString("username");
		GameObject.Find("pretext").GetComponent<tk2dTextMesh>().text = oldUsername;
		GameObject.Find("pretext").GetComponent<tk2dTextMesh>().Commit();
		print(GameObject.Find("pretext").GetComponent<tk2dTextMesh>().text);


		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");
		// The menu takes 1 s to drop to y -960, while the first smoke puff appears after 0.4 s.
		iTween.MoveTo(usernameMenu, iTween.Hash("x", 0, "y", -960, "isLocal", true, "easeType", iTween.EaseType.easeOutBounce, "time", 1f));
		
		yield return new WaitForSeconds(.4f);
		
		for(int i = 0; i < 2; i++)
		{
			GameObject smokePuff = (GameObject)Instantiate(Resources.Load("smokePuffFx"));
			smokePuff.transform.parent = GameObject.Find("UI").transform;
			float x = -300f;
			if(i == 1)
			{
				x = 300;
			}
			// Random.Range with int arguments excludes the upper bound, so each puff lands within
			// -200 to 199 of x -300 or x 300.
			smokePuff.transform.localPosition = new Vector3(x + UnityEngine.Random.Range(-200,200), -1136, 1);
			smokePuff.transform.localScale = new Vector3(1,1,1);
			smokePuff.GetComponent<SortingLayerExposed>().order = 95;
			smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
			yield return new WaitForSeconds(.4f);
		}
	}
	
	/// <summary>
	/// Caches the text on every change; SaveUserName reads the field again anyway, so the saved
	/// value does not depend on this callback.
	/// </summary>
	void UpdateInputText()
	{
		usernameInput = usernameMenu.transform.FindChild("TextInput").GetComponent<tk2dUITextInput>().Text;
	}
	/// <summary>
	/// Input without a letter or digit keeps the old name. Whitespace and every non-alphanumeric
	/// character are removed, so "Bo b!" is saved as "Bob".
	/// </summary>
	void SaveUserName()
	{
		usernameInput = usernameMenu.transform.FindChild("TextInput").gameObject.GetComponent<tk2dUITextInput>().Text;

		// The character class is ASCII only, so a name made only of accented or non-Latin letters
		// counts as empty and reverts to the old name. "José" is kept, but saved as "Jos".
		if(string.IsNullOrEmpty(Regex.Replace(usernameInput, @"[^0-9a-zA-Z]+", string.Empty)))
		{
			usernameInput = oldUsername;
		}
		// oldUsername is non-empty in practice, because the username button is bound only when a
		// name is stored. So this branch normally runs and the menu closes.
		if(!string.IsNullOrEmpty(usernameInput))
		{
			print(usernameInput);
			string cleanName = Regex.Replace(usernameInput, @"\s+", string.Empty);
			cleanName = Regex.Replace(cleanName, @"[^0-9a-zA-Z]+", string.Empty);
			print(cleanName);
			
			ObscuredPrefs.SetString("username", cleanName);
			ObscuredPrefs.Save();
			StartCoroutine(CoRemoveUsernameMenu());
		}
	}
	/// <summary>
	/// Waits 0.8 s, longer than the 0.7 s slide out, before destroying the menu and re-enabling the
	/// settings buttons.
	/// </summary>
	IEnumerator CoRemoveUsernameMenu()
	{
		iTween.MoveTo(usernameMenu, iTween.Hash("y", 1900, "x", 0, "isLocal", true, "easeType", iTween.EaseType.easeInBack, "time", .7f));
		yield return new WaitForSeconds(.8f);
		
		Destroy(usernameMenu);
		
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("settingsButton");
		foreach(GameObject button in buttons)
		{
			button.GetComponent<BoxCollider>().enabled = true;
		}
	}

	/// <summary>
	/// Loads GameScene in tutorial mode through this class's own CoLoadSceneGame. That version
	/// neither disables the "button" colliders nor sets "startAnimation", unlike
	/// backButtonController's.
	/// </summary>
	void StartTutorial()
	{
		ObscuredPrefs.SetString("gameMode", "tutorial");
		ObscuredPrefs.Save();
		StartCoroutine(CoLoadSceneGame("GameScene"));
	}

	void MoreGames()
	{
		Application.OpenURL("http://www.gamestudio.example/games/");
	}

	/// <summary>
	/// Clears the saved-game flags for the normal and constructed modes and zeroes the streak
	/// values. Statistics and username are left alone, and the panel stays open with no feedback.
	/// </summary>
	void DeleteSave()
	{
		ObscuredPrefs.SetBool("gameStateSavednormal", false);
		ObscuredPrefs.SetBool("gameStateSavedconstructed", false);

		ObscuredPrefs.SetInt("streakScore", 0);
		ObscuredPrefs.SetInt("streak", 0);

		ObscuredPrefs.Save();
	}


	IEnumerator CoLoadSceneGame(string scene)
	{
		ObscuredPrefs.SetString("levelToLoad", scene);
		ObscuredPrefs.Save();
		
		GameObject.Find("MainController").GetComponent<mainController>().LoadLevel(scene);

		yield return null;
	}

	IEnumerator CoDisplay()
	{
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");
		
		iTween.MoveTo(gameObject, iTween.Hash("y", 0,									
		                                      "islocal", true,
		                                      "easeType", "easeOutBounce",
		                                      "time", 1f));

		yield return new WaitForSeconds(.4f);

		for(int i = 0; i < 2; i++)
		{
			GameObject smokePuff = (GameObject)Instantiate(Resources.Load("smokePuffFx"));
			smokePuff.transform.parent = GameObject.Find("UI").transform;
			float x = -300f;
			if(i == 1)
			{
				x = 300;
			}
			smokePuff.transform.localPosition = new Vector3(x + UnityEngine.Random.Range(-200,200), -1800, 1);
			smokePuff.transform.localScale = new Vector3(1,1,1);
			// Puffs are drawn 14 sorting orders above the panel's sliced sprite, so the panel must
			// carry a tk2dSlicedSprite.
			smokePuff.GetComponent<SortingLayerExposed>().order = gameObject.GetComponent<tk2dSlicedSprite>().SortingOrder + 14;
			smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
			yield return new WaitForSeconds(.4f);
		}
	}
}
