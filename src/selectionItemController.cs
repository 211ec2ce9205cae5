/*
 * Fills one row of a custom dungeon list from its public fields and starts that dungeon when its
 * play button is pressed. Setup must run after the fields are set. Play opens the unlock menu if
 * the saved unlock flag reads false. Otherwise it stores the dungeon in ObscuredPrefs and loads
 * ConstructedScene, or first shows an overlay and a username menu if a username or ID is missing.
 * SaveUserName then starts RequestID, which fetches an ID when none is saved, or fades the overlay
 * away on a network error.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;

public class selectionItemController : MonoBehaviour {

	public GameObject nameText;
	public GameObject creatorText;
	public GameObject cardText;
	public GameObject rateText;
	public GameObject playedText;
	public GameObject playButton;
	public GameObject dungeonIDText;
	/// <summary>
	/// ID, cards, name and player are what Play copies into ObscuredPrefs for the loaded scene.
	/// </summary>
	public string ID;
    public string name;
    public string creator;
    public string cards;
	public int player;
	public int totalcards;
	public int rating;
	public int plays;
	/// <summary>
	/// Set by LoadOverlay and read by HideOverlay, so HideOverlay only works after LoadOverlay has
	/// run.
	/// </summary>
	public GameObject overlay;
	/// <summary>
	/// Built by LoadUsernameMenu; UpdateInputText and SaveUserName read its TextInput child, so
	/// they need it to exist first.
	/// </summary>
	GameObject usernameMenu;
	string usernameInput;
	
	public void Setup () {
	
		// Underscores become spaces, so "Deep_Cave" shows as "Deep Cave", and Play later stores
		// the converted name.
		name	 = name.Replace('_', ' ');
		creator	 = creator.Replace('_', ' ');
		
		nameText.GetComponent<tk2dTextMesh>().text     =  name;
		nameText.GetComponent<tk2dTextMesh>().Commit();
		
		creatorText.GetComponent<tk2dTextMesh>().text  =  creator;
		creatorText.GetComponent<tk2dTextMesh>().Commit();
		
		// Commit applies the changed text to the mesh; each text field here is set and then
		// committed.
		cardText.GetComponent<tk2dTextMesh>().text     =  totalcards.ToString();
		cardText.GetComponent<tk2dTextMesh>().Commit();
		
		rateText.GetComponent<tk2dTextMesh>().text     =  rating.ToString();
		rateText.GetComponent<tk2dTextMesh>().Commit();
		
		playedText.GetComponent<tk2dTextMesh>().text   =  plays.ToString();
		playedText.GetComponent<tk2dTextMesh>().Commit();
		
		dungeonIDText.GetComponent<tk2dTextMesh>().text   =  ID;
		dungeonIDText.GetComponent<tk2dTextMesh>().Commit();

	    // The button reports clicks by message to this object, reaching the private Play method by
	    // name.
	    playButton.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
	    playButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Play";
		
		playButton.transform.FindChild("TextMesh0").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("selection.play");
		playButton.transform.FindChild("TextMesh0").gameObject.GetComponent<tk2dTextMesh>().Commit();

	}
	
	/// <summary>
	/// Disabling every tagged button's collider blocks clicks behind the menu; the unlock menu's
	/// CoClose enables them again.
	/// </summary>
	IEnumerator CoOpenUnlockMenu ( string type ) {
		
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		
		foreach (GameObject button in buttons) {
			button.GetComponent<BoxCollider>().enabled = false;
		}
		
		
		GameObject androidUnlockMenu = Instantiate( Resources.Load("androidUnlockMenu") ) as GameObject;
		
		androidUnlockMenu.transform.parent = GameObject.Find("Scaler").transform;
		
		androidUnlockMenu.transform.localScale    =  new Vector3(1.0f, 1.0f, 1.0f);
		
		
		// Starts the menu at y 1900, above the view; its Setup then tweens it down into place.
		androidUnlockMenu.transform.localPosition =  new Vector3(0.0f , 1900 , 1.0f);
		
		androidUnlockMenu.GetComponent<androidUnlockMenuController>().type = type;
		androidUnlockMenu.GetComponent<androidUnlockMenuController>().Setup();
		
		

		
		yield return null;
	}
	
	void Play () {
		
		
		// The true default is overwritten at once, so the saved androidIsUnlocked flag alone
		// decides the branch.
		bool unlocked = true;
		
		unlocked = ObscuredPrefs.GetBool("androidIsUnlocked");
		
		if (!unlocked ) {
			
			StartCoroutine( CoOpenUnlockMenu( "dungeonbuilder" ));
		} else {
			// These keys carry the chosen dungeon into ConstructedScene, and Save writes them
			// before any scene change starts.
			ObscuredPrefs.SetString("gameMode", "custom");
			ObscuredPrefs.SetString("dungeonID", ID);
			ObscuredPrefs.SetString("dungeonCards", cards);
			ObscuredPrefs.SetString("dungeonName", name);
			ObscuredPrefs.SetString("dungeonPlayer", player.ToString() );
			ObscuredPrefs.Save();
			
			
			// Skipping straight to the level needs both a saved username and a saved ID; missing
			// either opens the username menu.
			if (!string.IsNullOrEmpty(ObscuredPrefs.GetString("username")) && !string.IsNullOrEmpty(ObscuredPrefs.GetString("ID"))) {
				GameObject.Find("MusicTrader").GetComponent<sharedAudio>().FadeOut();
		    	StartCoroutine(CoLoadLevel( "ConstructedScene" ));
			} else {
				StartCoroutine(LoadUsernameMenu());
			}
		}
	}
	
	/// <summary>
	/// Creates a black overlay under the camera's upper-center anchor at sorting order 89 and fades
	/// its alpha from 0 to 0.5 over 0.3 seconds.
	/// </summary>
	void LoadOverlay () {
		overlay = Instantiate( Resources.Load("Overlay") ) as GameObject;
		
		overlay.transform.parent = GameObject.Find("BuilderSelectionScene").transform.FindChild("tk2dCamera").transform.FindChild("Anchor (UpperCenter)").transform;
		
		overlay.transform.localPosition =  new Vector3(0.0f , 0.0f, -2);
		
		tk2dSlicedSprite overlayComp = overlay.GetComponent<tk2dSlicedSprite>();
		
		overlayComp.SortingOrder = 89;
		
		overlayComp.color = new Color32(0 , 0, 0, 0);
		
		float alpha = 0.5f;
			
		Holoville.HOTween.HOTween.To(overlayComp , 0.3f , new Holoville.HOTween.TweenParms().
			Prop("color", new Color(overlayComp.color.r , overlayComp.color.g , overlayComp.color.b , alpha)));
	}
	
	IEnumerator LoadUsernameMenu ( ) {
		
		LoadOverlay();
		
		usernameMenu = Instantiate( Resources.Load("usernameMenu") ) as GameObject;
		
		usernameMenu.transform.parent = GameObject.Find("Scaler").transform;
		
		usernameMenu.transform.localScale    =  new Vector3(1.0f, 1.0f, 1.0f);
		
		
		usernameMenu.transform.localPosition =  new Vector3(0.0f , 1900 , 1.0f);
		
		usernameMenu.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("selection.username");
		usernameMenu.transform.FindChild("text").GetComponent<tk2dTextMesh>().Commit();
		
		// The input reports each text change to UpdateInputText, and the button sends its click to
		// SaveUserName.
		usernameMenu.transform.FindChild("TextInput").GetComponent<tk2dUITextInput>().SendMessageTarget = gameObject;
        usernameMenu.transform.FindChild("TextInput").GetComponent<tk2dUITextInput>().SendMessageOnTextChangeMethodName = "UpdateInputText";
		
		usernameMenu.transform.FindChild("button").gameObject.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
    	usernameMenu.transform.FindChild("button").gameObject.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "SaveUserName";
		
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound( "menuAppear" );
		
		// Target y -960 equals the unlock menu's -(1920/2) on screens with a height-to-width ratio
		// of 1.5 or less.
		iTween.MoveTo( usernameMenu,  iTween.Hash("x", 0, "y", -960, "isLocal", true, "easeType", iTween.EaseType.easeOutBounce, "time", 1.0f) );
		
		yield return new WaitForSeconds(0.4f);
		
		// Two puffs appear 0.4 seconds apart, near x -300 then x 300, each shifted by a random
		// integer in [-200, 200), at y -1136.
		for ( int i = 0; i < 2; i ++ ) {
			GameObject smokePuff = Instantiate( Resources.Load("smokePuffFx")) as GameObject;
		
			smokePuff.transform.parent = GameObject.Find("UI").transform;
			float x = -300.0f;
			if ( i == 1) x = 300.0f;
			smokePuff.transform.localPosition  = new Vector3( x + Random.Range(-200, 200), -960 - 176.0f, 1.0f );
			smokePuff.transform.localScale  = new Vector3( 1.0f, 1.0f, 1.0f );
			
			// Order 95 puts the puffs above the overlay's 89; UpdateOrder is needed because Awake
			// already applied the prefab's order when it was instantiated.
			smokePuff.GetComponent<SortingLayerExposed>().order = 95;
			smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
			yield return new WaitForSeconds(0.4f);
		}
		
		yield return null;
	}
	
	void UpdateInputText() {
		
		// SaveUserName reads the input's text again itself, so this cached copy is not the value
		// that gets saved.
		usernameInput = usernameMenu.transform.FindChild("TextInput").GetComponent<tk2dUITextInput>().Text;
	}
	
	/// <summary>
	/// An input without a letter or digit is ignored and the menu stays open. Whitespace and then
	/// any non-alphanumeric characters are stripped, so "Ann Lee!" becomes "AnnLee".
	/// </summary>
	void SaveUserName() {
		
		usernameInput = usernameMenu.transform.FindChild("TextInput").gameObject.GetComponent<tk2dUITextInput>().Text;
		// The test runs on the raw input, so "  !" strips to empty and is ignored, while " a!"
		// passes and saves "a".
		if (!string.IsNullOrEmpty(System.Text.RegularExpressions.Regex.Replace(usernameInput, @"[^0-9a-zA-Z]+", string.Empty))) {
			
			string newUserNameString = System.Text.RegularExpressions.Regex.Replace(usernameInput, @"\s+", string.Empty);
	        newUserNameString = System.Text.RegularExpressions.Regex.Replace(newUserNameString, @"[^0-9a-zA-Z]+", string.Empty);
			
			ObscuredPrefs.SetString("username", newUserNameString);
	        ObscuredPrefs.Save();
			
			// Only a name that passes slides the menu back up to y 1900; the overlay stays until
			// the scene loads or HideOverlay runs.
			iTween.MoveTo( usernameMenu,  iTween.Hash("y", 1900, "x", 0, "isLocal", true, "easeType", iTween.EaseType.easeInBack, "time", 0.7f) );

	        StartCoroutine(RequestID());
			
			
		}
	}	


	IEnumerator RequestID()
    {
        // A player who already has an ID ("hasID") keeps it, so the scores stay under it.
        if (!ObscuredPrefs.GetBool("hasID")) {
			
	        string url = "http://api.example/daily/getID.php";
	        WWW www = new WWW(url);
	        yield return www;
	        if (www.error == null) {
	            // All whitespace is removed from the reply, so "123\n" is stored as "123".
	            string newIdString = System.Text.RegularExpressions.Regex.Replace(www.text, @"\s+", string.Empty);
	            ObscuredPrefs.SetString("ID", newIdString);
	            ObscuredPrefs.SetBool("hasID", true);
	            ObscuredPrefs.Save();
				
				GameObject.Find("MusicTrader").GetComponent<sharedAudio>().FadeOut();
		    	StartCoroutine(CoLoadLevel( "ConstructedScene" ));
				
	        } else {
	            // Nothing is saved on an error, so the next press of Play finds no ID and opens
	            // the username menu again, retrying the request.
	            StartCoroutine(HideOverlay());
	        }
		} else {
			GameObject.Find("MusicTrader").GetComponent<sharedAudio>().FadeOut();
			StartCoroutine(CoLoadLevel( "ConstructedScene" ));
		}
    }
	
	/// <summary>
	/// Re-enables the tagged buttons and fades the overlay to alpha 0 over 0.3 seconds, destroying
	/// it after 0.5 seconds so the fade has finished.
	/// </summary>
	IEnumerator HideOverlay ( ) {
		
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		foreach (GameObject button in buttons) {
			button.GetComponent<BoxCollider>().enabled = true;
		}
		
		tk2dSlicedSprite overlayComp = overlay.GetComponent<tk2dSlicedSprite>();
		
		Holoville.HOTween.HOTween.To(overlayComp , 0.3f , new Holoville.HOTween.TweenParms().
			Prop("color", new Color(overlayComp.color.r , overlayComp.color.g , overlayComp.color.b , 0)));
			
		
		yield return new WaitForSeconds(0.5f);
		Destroy(overlay);
			
	}
	
    IEnumerator CoLoadLevel ( string level ) {
		// The level name is written and saved before the load call, so it is already stored when
		// the scene change begins.
		ObscuredPrefs.SetString("levelToLoad", level);
		ObscuredPrefs.Save();
		GameObject.Find("MainController").GetComponent<mainController>().LoadLevel( level );
		
		yield return null;
	}
}
