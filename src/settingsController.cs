/*
 * Drives a settings panel. Awake disables the colliders of every object tagged "button" and fills
 * each label from the stored ObscuredPrefs flags. It then routes each tk2dUIItem click, by method
 * name, to a method here and slides the panel in. The toggle methods flip a stored flag, update
 * the label and save immediately. Close and Statistic slide the panel up, restore btnSettings
 * under "UI" and then destroy the panel. The username submenu disables the colliders tagged
 * "settingsButton" while it is open and re-enables them when it leaves.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;

public class settingsController : MonoBehaviour {

	/// <summary>
	/// Button references assigned in the inspector; each needs a "text" child holding a
	/// tk2dTextMesh and, except topText, a tk2dUIItem.
	/// </summary>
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
	/// Created only by CoUsernameMenu; UpdateInputText, SaveUserName and CoRemoveUsernameMenu
	/// dereference it, so they rely on that menu having been opened first.
	/// </summary>
	private GameObject usernameMenu;
	/// <summary>
	/// Latest text typed into the username field, refreshed on each change and again on save.
	/// </summary>
	private string usernameInput;
	/// <summary>
	/// Stored name captured when the username menu opens, used as the fallback in SaveUserName.
	/// </summary>
	private string oldUsername;
	// Use this for initialization
	void Awake () {
		// Colliders on every "button"-tagged object are disabled while the panel is up; CoClose
		// turns them back on.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		foreach(GameObject button in buttons){
			button.GetComponent<BoxCollider>().enabled = false;
		}
		// Gives the panel a fixed name, whatever name it was created with.
		name = "settingsMenu";
		
		topText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.toptext");
		topText.GetComponent<tk2dTextMesh>().Commit();
		
		btnTutorial.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.tutorial");
		btnTutorial.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		
		// Labels mirror the stored flags, so an unset "sound" or "music" key, which reads as
		// false, shows the "off" text.
		string txtSound = string.Empty;
		string txtMusic = string.Empty;
		if(ObscuredPrefs.GetBool("sound")){
			txtSound = LanguageManager.GetText("settings.soundon");
		}
		else{
			txtSound = LanguageManager.GetText("settings.soundoff");
		}
		
		if(ObscuredPrefs.GetBool("music")){
			txtMusic = LanguageManager.GetText("settings.musicon");
		}
		else{
			txtMusic = LanguageManager.GetText("settings.musicoff");
		}
		
		btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = txtSound;
		btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		
		btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = txtMusic;
		btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		
		btnMoreGames.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.moregames");
		btnMoreGames.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		
		btnDeleteSave.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.deletesave");
		btnDeleteSave.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		
		btnStatistic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.statistic");
		btnStatistic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		
		// Only the label is set from "energySave" here; Application.targetFrameRate is changed
		// only in ToggleEnergy.
		if(ObscuredPrefs.GetBool("energySave")){
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.energy.on");
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		}
		else{
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.energy.off");
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		}
		
		// tk2dUIItem invokes the method by its string name on this object, which reaches private
		// methods; renaming any target method below breaks its button without a compile error.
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
		// The username button appears only when a name is stored. Otherwise it is hidden and
		// btnEnergy moves to local x 0.
		if(!string.IsNullOrEmpty(ObscuredPrefs.GetString("username"))){
			btnUsername.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.username");
			btnUsername.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
			btnUsername.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
			btnUsername.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "ChangeUsername";
		}
		else{
			btnUsername.SetActive(false);
			btnEnergy.transform.localPosition = new Vector3(0, btnEnergy.transform.localPosition.y, btnEnergy.transform.localPosition.z);
		}
		
		// Labels and wiring are finished before the slide-in starts.
		StartCoroutine(CoDisplay());
	}
	
	/// <summary>
	/// Label, flag and frame rate change together: enabling energy save caps the rate at 30,
	/// disabling it restores 60.
	/// </summary>
	private void ToggleEnergy(){
		if(ObscuredPrefs.GetBool("energySave")){
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.energy.off");
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
			ObscuredPrefs.SetBool("energySave", false);
			ObscuredPrefs.Save();
			Application.targetFrameRate = 60;
		}
		else{
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.energy.on");
			btnEnergy.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
			ObscuredPrefs.SetBool("energySave", true);
			ObscuredPrefs.Save();
			Application.targetFrameRate = 30;
		}
	}
	
	/// <summary>
	/// Only the stored flag and the label change here; no audio is started or stopped in this
	/// method.
	/// </summary>
	private void ToggleSound(){
		if(ObscuredPrefs.GetBool("sound")){
			btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.soundoff");
			btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
			ObscuredPrefs.SetBool("sound", false);
			ObscuredPrefs.Save();
		}
		else{
			btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.soundon");
			btnSound.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
			ObscuredPrefs.SetBool("sound", true);
			ObscuredPrefs.Save();
		}
	}
	
	/// <summary>
	/// Turning music off fades out three scene objects found by name; turning it on fades in only
	/// "TaverneAtmo". The flag is saved before the lookups, so if one of those objects is absent,
	/// the null lookup throws after the new value is already stored.
	/// </summary>
	private void ToggleMusic(){
		if(ObscuredPrefs.GetBool("music")){
			btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.musicoff");
			btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
			ObscuredPrefs.SetBool("music", false);
			ObscuredPrefs.Save();
			GameObject.Find("Intro").GetComponent<sharedAudio>().FadeOut();
			GameObject.Find("TaverneAtmo").GetComponent<sharedAudio>().FadeOut();
			GameObject.Find("MusicGame").GetComponent<sharedAudio>().FadeOut();
		}
		else{
			btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("settings.musicon");
			btnMusic.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
			ObscuredPrefs.SetBool("music", true);
			ObscuredPrefs.Save();
			GameObject.Find("TaverneAtmo").GetComponent<sharedAudio>().FadeIn();
		}
	}
	
	/// <summary>
	/// Public entry point, also the click target of btnClose.
	/// </summary>
	public void Close(){
		StartCoroutine(CoClose());
	}
	
	/// <summary>
	/// The "button" colliders are re-enabled at once, while the panel is still sliding away.
	/// </summary>
	private IEnumerator CoClose(){
		iTween.MoveTo(gameObject, iTween.Hash("y", 1845, "islocal", true, "easeType", "easeOutQuad", "time", 0.4f));
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		foreach(GameObject button in buttons){
			button.GetComponent<BoxCollider>().enabled = true;
		}
		// The 0.4 s wait matches the tween time, so btnSettings is restored and the panel
		// destroyed only after the slide ends.
		yield return new WaitForSeconds(0.4f);
		GameObject btnSettings = GameObject.Find("btnSettings");
		btnSettings.GetComponent<BoxCollider>().enabled = true;
		btnSettings.transform.parent = GameObject.Find("UI").transform;
		// btnSettings goes back under "UI" at the fixed local position (-512, 9), keeping its own
		// z.
		btnSettings.transform.localPosition = new Vector3(-512, 9, btnSettings.transform.localPosition.z);
		btnSettings.GetComponent<batController>().Idle();
		Destroy(gameObject);
	}
	
	private void Statistic(){
		StartCoroutine(CoStatistic());
	}
	
	/// <summary>
	/// Same slide-out as CoClose, but neither the "button" colliders nor the btnSettings collider
	/// are re-enabled here.
	/// </summary>
	private IEnumerator CoStatistic(){
		iTween.MoveTo(gameObject, iTween.Hash("y", 1845, "islocal", true, "easeType", "easeOutQuad", "time", 0.4f));
		yield return new WaitForSeconds(0.4f);
		GameObject btnSettings = GameObject.Find("btnSettings");
		btnSettings.transform.parent = GameObject.Find("UI").transform;
		btnSettings.transform.localPosition = new Vector3(-512, 9, btnSettings.transform.localPosition.z);
		btnSettings.GetComponent<batController>().Idle();
		// The statistics menu is loaded from Resources, placed under "UI" at y 1854 and renamed to
		// drop the clone suffix.
		GameObject statisticsMenu = Instantiate(Resources.Load("statisticMenu")) as GameObject;
		statisticsMenu.transform.parent = GameObject.Find("UI").transform;
		statisticsMenu.transform.localScale = new Vector3(1, 1, 1);
		statisticsMenu.transform.localPosition = new Vector3(0, 1854, 0);
		statisticsMenu.name = "statisticMenu";
		Destroy(gameObject);
	}
	
	private void ChangeUsername(){
		StartCoroutine(CoUsernameMenu());
	}
	
	/// <summary>
	/// Disables every "settingsButton" collider while the submenu is open; CoRemoveUsernameMenu
	/// re-enables them.
	/// </summary>
	private IEnumerator CoUsernameMenu(){
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("settingsButton");
		foreach(GameObject button in buttons){
			button.GetComponent<BoxCollider>().enabled = false;
		}
		usernameMenu = Instantiate(Resources.Load("usernameMenu")) as GameObject;
		usernameMenu.transform.parent = GameObject.Find("Scaler").transform;
		usernameMenu.transform.localScale = new Vector3(1, 1, 1);
		usernameMenu.transform.localPosition = new Vector3(0, 1900, 1);
		usernameMenu.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("daily.username");
		usernameMenu.transform.FindChild("text").GetComponent<tk2dTextMesh>().Commit();
		// Text changes go to UpdateInputText and the submenu's button click goes to SaveUserName,
		// both on this object.
		usernameMenu.transform.FindChild("TextInput").GetComponent<tk2dUITextInput>().SendMessageTarget = gameObject;
		usernameMenu.transform.FindChild("TextInput").GetComponent<tk2dUITextInput>().SendMessageOnTextChangeMethodName = "UpdateInputText";
		usernameMenu.transform.FindChild("button").gameObject.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		usernameMenu.transform.FindChild("button").gameObject.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "SaveUserName";
		oldUsername = ObscuredPrefs.GetString("username");
		// The current name is shown in the first object found named "pretext".
		GameObject.Find("pretext").GetComponent<tk2dTextMesh>().text = oldUsername;
		GameObject.Find("pretext").GetComponent<tk2dTextMesh>().Commit();
		print(GameObject.Find("pretext").GetComponent<tk2dTextMesh>().text);

		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");
		// The menu bounces in from y 1900 to y -960 over one second; the puffs start 0.4 s into
		// it.
		iTween.MoveTo(usernameMenu, iTween.Hash("x", 0,"y",-960, "isLocal", true, "easeType", iTween.EaseType.easeOutBounce, "time",1f));
		yield return new WaitForSeconds(0.4f);
		// Two puffs, 0.4 s apart. The first lands at x -300 plus a random offset, the second at x
		// 300 plus one; the integer Random.Range gives offsets from -200 to 199, so the first
		// falls in -500..-101 and the second in 100..499.
		for(int i = 0; i < 2; i++){
			GameObject smokePuff = Instantiate(Resources.Load("smokePuffFx")) as GameObject;
			smokePuff.transform.parent = GameObject.Find("UI").transform;
			float x = -300;
			if(i == 1){
				x = 300;
			}
			smokePuff.transform.localPosition = new Vector3(x + Random.Range(-200, 200), -1136, 1);
			smokePuff.transform.localScale = new Vector3(1, 1, 1);
			smokePuff.GetComponent<SortingLayerExposed>().order = 95;
			smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
			yield return new WaitForSeconds(0.4f);
		}
	}
	
	/// <summary>
	/// Caches the field on each change; SaveUserName reads the field again, so this value is not
	/// what gets saved.
	/// </summary>
	private void UpdateInputText(){
		usernameInput = usernameMenu.transform.FindChild("TextInput").GetComponent<tk2dUITextInput>().Text;
	}
	
	private void SaveUserName(){
		usernameInput = usernameMenu.transform.FindChild("TextInput").gameObject.GetComponent<tk2dUITextInput>().Text;
		// If nothing alphanumeric survives, the entry is dropped for the old name; for example
		// "!!!" leaves an empty string and reverts.
		if(string.IsNullOrEmpty(Regex.Replace(usernameInput, "[^0-9a-zA-Z]+", string.Empty))){
			usernameInput = oldUsername;
		}
		// With no old name and no usable entry, nothing is saved and the menu stays open.
		if(!string.IsNullOrEmpty(usernameInput)){
			print(usernameInput);
			// Strips whitespace and then anything not an ASCII letter or digit, so " Ab c_1!"
			// becomes "Abc1". An entry without a letter or digit kept the old name above.
			string cleanName = Regex.Replace(usernameInput, "\\s+", string.Empty);
			cleanName = Regex.Replace(cleanName, "[^0-9a-zA-Z]+", string.Empty);
			print(cleanName);
			ObscuredPrefs.SetString("username", cleanName);
			ObscuredPrefs.Save();
			StartCoroutine(CoRemoveUsernameMenu());
		}
	}
	
	/// <summary>
	/// The menu slides back up to y 1900 over 0.7 s and is destroyed after 0.8 s, once the tween is
	/// done.
	/// </summary>
	private IEnumerator CoRemoveUsernameMenu(){
		iTween.MoveTo(usernameMenu, iTween.Hash("y", 1900,"x",0, "isLocal", true, "easeType", iTween.EaseType.easeInBack, "time",0.7f));
		yield return new WaitForSeconds(0.8f);
		Destroy(usernameMenu);
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("settingsButton");
		foreach(GameObject button in buttons){
			button.GetComponent<BoxCollider>().enabled = true;
		}
	}
	
	/// <summary>
	/// The tutorial mode is stored before the scene load begins.
	/// </summary>
	private void StartTutorial(){
		ObscuredPrefs.SetString("gameMode", "tutorial");
		ObscuredPrefs.Save();
		StartCoroutine(CoLoadSceneGame("GameScene"));
	}
	
	/// <summary>
	/// Opens a fixed web address through the platform's default handler.
	/// </summary>
	private void MoreGames(){
		Application.OpenURL("http://www.games.example/games/");
	}
	
	/// <summary>
	/// Clears only the saved-game flags for the "normal" and "constructed" modes and zeroes both
	/// streak values. Username, sound, music and energy settings are kept, and the panel stays
	/// open.
	/// </summary>
	private void DeleteSave(){
		ObscuredPrefs.SetBool("gameStateSavednormal", false);
		ObscuredPrefs.SetBool("gameStateSavedconstructed", false);
		ObscuredPrefs.SetInt("streakScore", 0);
		ObscuredPrefs.SetInt("streak", 0);
		ObscuredPrefs.Save();
	}
	
	/// <summary>
	/// Stores the scene name under "levelToLoad", then hands it to mainController.LoadLevel. The
	/// work runs in the first step of the coroutine; the final yield only ends it.
	/// </summary>
	private IEnumerator CoLoadSceneGame(string scene){
		ObscuredPrefs.SetString("levelToLoad", scene);
		ObscuredPrefs.Save();
		GameObject.Find("MainController").GetComponent<mainController>().LoadLevel(scene);
		yield return null;
	}
	
	/// <summary>
	/// The panel bounces from its start position down to local y 0 over one second.
	/// </summary>
	private IEnumerator CoDisplay(){
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");
		iTween.MoveTo(gameObject, iTween.Hash("y", 0, "islocal", true, "easeType", "easeOutBounce", "time", 1f));
		
		yield return new WaitForSeconds(0.4f);
		
		for(int i = 0; i < 2; i++){
			GameObject smokePuff = Instantiate(Resources.Load("smokePuffFx")) as GameObject;
			smokePuff.transform.parent = GameObject.Find("UI").transform;
			float x = -300;
			if(i == 1){
				x = 300;
			}
			smokePuff.transform.localPosition = new Vector3(x + Random.Range(-200, 200), -1800, 1);
			smokePuff.transform.localScale = new Vector3(1, 1, 1);
			// Puff sorting follows the panel's own sorting order plus 14, unlike the fixed 95 used
			// in CoUsernameMenu.
			smokePuff.GetComponent<SortingLayerExposed>().order = gameObject.GetComponent<tk2dSlicedSprite>().SortingOrder + 14;
			smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
			yield return new WaitForSeconds(0.4f);
		}
	}
}
