/*
 * Decides whether the player may start today's daily deck, then fetches, decrypts and stores that
 * deck and loads the game scene. CheckForDailyDungeon dims the screen and starts CoCheckDailyDeck,
 * which tests connectivity, reads a server time and compares its date with the stored
 * fixedDailyTime. From there it opens a username prompt, downloads the deck, or shows an error
 * menu. The username path runs SaveUserName, then RequestID, then LoadDailySet. All coroutines
 * share progress through ObscuredPrefs keys such as fixedDailyTime, hasDoneDailyDeck, username and
 * ID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.Text.RegularExpressions;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System;

using Holoville.HOTween;
using CodeStage.AntiCheat.ObscuredTypes;

public class dailyDungeonController : MonoBehaviour {
	/// <summary>
	/// Key and IV are handed to DecryptRJ256 as ASCII bytes; with 256-bit key and block sizes each
	/// must encode to exactly 32 bytes.
	/// </summary>
	const string sKy = "YOUR_32_BYTE_DECRYPTION_KEY_HERE";
	const string sIV = "YOUR_32_BYTE_DECRYPTION_IV_HERE_"; //Any 32 bytes string
	/// <summary>
	/// Date of the last recorded daily check, stored in prefs via ToString and read back with
	/// Convert.ToDateTime.
	/// </summary>
	private DateTime fixedDailyTime;
	/// <summary>
	/// Time reported by the time endpoint on the current check; also used to count down to the end
	/// of that day.
	/// </summary>
	private DateTime serverTime;
	private GameObject usernameMenu;
	
	private GameObject dailyErrorMenu;
	/// <summary>
	/// Kept current by UpdateInputText on each edit and read again in SaveUserName.
	/// </summary>
	private string usernameInput;
	private GameObject overlay;
	
	private static Dictionary<string, int> bbs;
	
	
	/// <summary>
	/// The overlay must be created before the check starts, because the failure paths of the check
	/// call HideOverlay, which fades and destroys that same overlay.
	/// </summary>
	public void CheckForDailyDungeon()
	{
		LoadOverlay();
		
		StartCoroutine(CoCheckDailyDeck ());
	}

	private IEnumerator CoCheckDailyDeck()
	{
		bool InternetConnectivity = false;
		// When the device reports no network at all, the probe request is skipped and the daily
		// flag is reset so a later attempt can run.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			InternetConnectivity = false;
			Debug.Log ("no network");
			
			StartCoroutine(HideOverlay());
			ObscuredPrefs.SetBool("hasDoneDailyDeck",false);
			ObscuredPrefs.Save();
		}
		else
		{
			// A probe request: any error text marks the device as offline, even if some network is
			// reachable.
			WWW www = new WWW("http://www.google.com");
			
			yield return www;
			
			try
			{
				if (!String.IsNullOrEmpty(www.error))
				{
					InternetConnectivity = false;
					
				}
				else
				{
					InternetConnectivity = true;
				}
			}
			catch
			{
				InternetConnectivity = false;
			}
		}
		
		if (InternetConnectivity) {
			
			// The endpoint is read as a timestamp in ddMMyyyyHHmmss form, parsed below.
			string url = "http://www.melnorix.example/time";
			WWW timeRequest = new WWW (url);

			yield return timeRequest;
			
			if (timeRequest.error == null) {
				bool error = true;
				if (timeRequest.text.Length != 0)
				{
					string firstChar = timeRequest.text[0].ToString();
					// The response counts as a time only if its first character is a digit;
					// anything else falls into the "no server time" branch.
					if(firstChar == "0" || firstChar == "1" || firstChar == "2" || firstChar == "3" || firstChar == "4" || firstChar == "5" || firstChar == "6" || firstChar == "7" || firstChar == "8" || firstChar == "9")
					{
						error = false;
					}
				}
				// Also requires the StartScene object to exist, so a result that arrives after
				// leaving that scene is ignored.
				if (!error && timeRequest.error == null  && timeRequest.text.Length != 0 && GameObject.Find("StartScene")) {
					fixedDailyTime = new DateTime();
					serverTime = new DateTime();
					
					serverTime = DateTime.ParseExact(timeRequest.text, "ddMMyyyyHHmmss", null);
					
					// An empty stored value marks the first play, handled in the final else
					// branch.
					if(ObscuredPrefs.GetString("fixedDailyTime") != string.Empty)
					{
						fixedDailyTime = Convert.ToDateTime(ObscuredPrefs.GetString("fixedDailyTime"));
					}
					
					if (ObscuredPrefs.GetString ("fixedDailyTime") != string.Empty) {
						
						// Only calendar dates are compared, so a new deck becomes available as
						// soon as the server date changes, regardless of the hour. If neither a
						// username nor an ID is stored, the prompt is shown first. Otherwise
						// hasDoneDailyDeck is cleared for the new day.
						if (fixedDailyTime.Date != serverTime.Date) {
							
							if (String.IsNullOrEmpty (ObscuredPrefs.GetString ("username")) && String.IsNullOrEmpty (ObscuredPrefs.GetString ("ID"))) {
								ObscuredPrefs.SetString ("fixedDailyTime", serverTime.ToString ());
								StartCoroutine (LoadUsernameMenu ());
								
							} else {
								ObscuredPrefs.SetBool ("hasDoneDailyDeck", false);
								ObscuredPrefs.SetString ("fixedDailyTime", serverTime.ToString ());
								ObscuredPrefs.Save ();
								StartCoroutine (LoadDailySet ());
							}
						} else {
							// Same day: if the deck was not yet played, continue as on a new day;
							// if it was, show the countdown until the day ends.
							if (!ObscuredPrefs.GetBool ("hasDoneDailyDeck")) {
								if (String.IsNullOrEmpty (ObscuredPrefs.GetString ("username")) && String.IsNullOrEmpty (ObscuredPrefs.GetString ("ID"))) {
									
									StartCoroutine (LoadUsernameMenu ());
									
								} else {
									StartCoroutine (LoadDailySet ());
								}
							} else {
								print ("daily deck done");
								StartCoroutine (HideOverlay ());
								StartCoroutine (CoDisplayDailyErrorMenu ("dailyError", serverTime));
							}
						}
					} else {
						// First play: record the server time as the daily date before deciding
						// between the username prompt and the deck.
						Debug.Log("first play");
						ObscuredPrefs.SetString ("fixedDailyTime", serverTime.ToString ());
						ObscuredPrefs.Save ();
						if (String.IsNullOrEmpty (ObscuredPrefs.GetString ("username")) && String.IsNullOrEmpty (ObscuredPrefs.GetString ("ID"))) {
							
							StartCoroutine (LoadUsernameMenu ());
							
						} else {
							StartCoroutine (LoadDailySet ());
						}
					}
				} else {
					// Reached when the response was empty or did not start with a digit, or when
					// StartScene is missing.
					Debug.Log ("no server time");
					
					StartCoroutine(HideOverlay());
					StartCoroutine (CoDisplayDailyErrorMenu ("inetError", new DateTime()));
					ObscuredPrefs.SetBool("hasDoneDailyDeck",false);
					ObscuredPrefs.Save();
					
				}
				
			} else {
				Debug.Log ("no server time");
				
				StartCoroutine(HideOverlay());
				StartCoroutine(CoDisplayDailyErrorMenu ("inetError", new DateTime()));
				ObscuredPrefs.SetBool("hasDoneDailyDeck",false);
				ObscuredPrefs.Save();
			}
		} else
		{
			// Unlike the other error branches, this one leaves hasDoneDailyDeck unchanged.
			Debug.Log ("no internet");
			
			
			StartCoroutine(HideOverlay());
			StartCoroutine(CoDisplayDailyErrorMenu ("inetError", new DateTime()));
			ObscuredPrefs.Save();
		}

	}

	/// <summary>
	/// Downloads the deck for the stored day, decrypts it and strips its whitespace. If
	/// androidIsUnlocked is set, the deck is saved, the mode is set to daily, the day is marked
	/// done and GameScene is loaded. Otherwise the deck goes to the ads menu, and hasDoneDailyDeck
	/// is not set here.
	/// </summary>
	private IEnumerator LoadDailySet()
	{
		// Reads the stored date rather than serverTime so the method works when reached from
		// RequestID. It relies on the checker having stored fixedDailyTime first.
		DateTime date = Convert.ToDateTime(ObscuredPrefs.GetString("fixedDailyTime"));
	
		string url = "http://melnorix.example/CardCrawl/Daily/getNewDailyDeck.php?year=" + date.Year + "&month=" + date.Month + "&day=" + date.Day;
		WWW deck = new WWW (url);
		yield return deck;
		if (deck.error != null) {
			print ("daily deck error - server not responding");
			StartCoroutine (HideOverlay ());
			ObscuredPrefs.SetBool ("hasDoneDailyDeck", false);
			ObscuredPrefs.Save ();
			
		} else {
			
			// The initial true is always overwritten by the stored flag.
			bool isUnlocked = true;
			isUnlocked = ObscuredPrefs.GetBool("androidIsUnlocked");
			
			string deckCrypt = deck.text;
			
			string deckString = DecryptRJ256(sKy, sIV, deckCrypt);
			
			// Removes all whitespace, including line breaks, from the decrypted text before it is
			// stored or passed on.
			deckString = Regex.Replace(deckString, @"\s+", string.Empty);
			
			if(isUnlocked)
			{
								
				ObscuredPrefs.SetString ("dailyDeck", deckString);
				ObscuredPrefs.SetString("gameMode","daily");
				// Marking the day done before loading means a later check on the same date takes
				// the dailyError branch.
				ObscuredPrefs.SetBool ("hasDoneDailyDeck", true);
				ObscuredPrefs.Save ();
				
				StartCoroutine (CoLoadSceneGame ("GameScene"));
			}else
			{
				StartCoroutine(CoOpenDailyAdsMenu(deckString));
			}
		}
	}

	/// <summary>
	/// Disables every collider tagged button so the menu behind cannot be clicked.
	/// CoCloseDailyError re-enables them.
	/// </summary>
	private IEnumerator CoDisplayDailyErrorMenu(string errorType, DateTime time)
	{
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		
		foreach(GameObject button in buttons)
		{
			button.GetComponent<BoxCollider>().enabled = false;
		}
		
		
		dailyErrorMenu = Instantiate (Resources.Load ("dailyErrorMenu")) as GameObject;
		dailyErrorMenu.transform.parent = GameObject.Find ("Scaler").transform;
		dailyErrorMenu.transform.localScale = new Vector3 (1f, 1f, 1f);
		// The menu starts above the visible area at y 1900 and bounces down to y -960.
		dailyErrorMenu.transform.localPosition = new Vector3 (0f, 1900f, 1f);
		dailyErrorMenu.name = "dailyErrorMenu";
		
		switch(errorType)
		{
		case "inetError":
			dailyErrorMenu.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("start.ineterror");
			dailyErrorMenu.transform.Find("timeText").gameObject.SetActive(false);
			// For connection errors the countdown text is hidden and the message is moved to y 0
			// to sit centred.
			dailyErrorMenu.transform.FindChild("text").transform.localPosition = new Vector3(dailyErrorMenu.transform.FindChild("text").transform.localPosition.x,0f,dailyErrorMenu.transform.FindChild("text").transform.localPosition.z);
			break;
		case "dailyError":
			dailyErrorMenu.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("start.dailyerror");
			TimeSpan timeLeft;
			timeLeft = new TimeSpan();
			
			// Counts to 23:59:59 of the given day. For example, at 14:30:05 timeLeft is 9h 29m
			// 54s. Only Hours, Minutes and Seconds are shown, which is enough because the span
			// stays under a day.
			DateTime end = new DateTime(time.Year,time.Month,time.Day, 23,59,59);
			
			timeLeft = end - time;
			
			dailyErrorMenu.transform.Find("timeText").gameObject.GetComponent<tk2dTextMesh>().text = timeLeft.Hours + "h " + timeLeft.Minutes + "m " + timeLeft.Seconds + "s";
			dailyErrorMenu.transform.Find("timeText").gameObject.GetComponent<tk2dTextMesh>().Commit();
			break;
		}
		
		// tk2dTextMesh needs Commit to rebuild its mesh after the text changes; in the dailyError
		// case the countdown text is committed above.
		dailyErrorMenu.transform.FindChild("text").GetComponent<tk2dTextMesh>().Commit();
		
		// Clicking the menu button sends CloseDailyError to this object, so that method must stay
		// public and keep its name.
		dailyErrorMenu.transform.FindChild("button").gameObject.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		dailyErrorMenu.transform.FindChild("button").gameObject.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "CloseDailyError";
		

		
		GameObject.Find ("Sound").GetComponent<audioController>().PlaySound("menuAppear");
		
		iTween.MoveTo (dailyErrorMenu, iTween.Hash ("x", 0, "y", -960, "isLocal", true, "easeType", iTween.EaseType.easeOutBounce, "time", 1f));
		// Waiting 0.4 s lets the smoke appear as the bouncing menu reaches the bottom.
		yield return new WaitForSeconds(0.4f);
		
		// Two puffs, centred near x -300 and x 300, each shifted by an integer Range of -200 to
		// 199, so the left puff lands between -500 and -101.
		for(int i = 0; i < 2; i++)
		{
			GameObject smokePuff = Instantiate (Resources.Load("smokePuffFx")) as GameObject;
			smokePuff.transform.parent = GameObject.Find ("UI").transform;
			float x = -300;
			if(i == 1)
			{
				x = 300;
			}
			smokePuff.transform.localPosition = new Vector3(x+UnityEngine.Random.Range (-200,200), -1136, 1);
			smokePuff.transform.localScale = new Vector3(1,1,1);
			// Sorting order 95 draws the smoke above the overlay, which LoadOverlay sets to 89.
			smokePuff.GetComponent<SortingLayerExposed>().order = 95;
			smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
			yield return new WaitForSeconds(0.4f);
		}
		
		yield return null;
	}
	
	private void ShowHighscore()
	{
		StartCoroutine(CoShowHighscore());
	}
	
	/// <summary>
	/// Slides the error menu up out of view, destroys it once the 0.5 s move has ended, then opens
	/// the highscore menu.
	/// </summary>
	private IEnumerator CoShowHighscore()
	{
		iTween.MoveTo (dailyErrorMenu, iTween.Hash ("y", 1900, "x", 0, "isLocal", true, "time", .5f));
		
		yield return new WaitForSeconds(0.6f);
		
		Destroy(dailyErrorMenu);
		
		StartCoroutine(CoLoadHighscore());
		
		yield break;
	}
	
	private IEnumerator CoLoadHighscore()
	{
		// The highscore menu is parented under the Tavern object rather than Scaler, and
		// StartResult starts its display.
		GameObject highscoreMenu = Instantiate(Resources.Load("dailyHighscoreMenu")) as GameObject;
		highscoreMenu.transform.parent = GameObject.Find("Tavern").transform;
		highscoreMenu.transform.localScale = new Vector3(1,1,1);
		highscoreMenu.GetComponent<dailyHighscoreController>().StartResult();
		
		yield return null;
	}
	
	/// <summary>
	/// Public because it is called by name through the menu button's SendMessage.
	/// </summary>
	public void CloseDailyError()
	{
		StartCoroutine(CoCloseDailyError());
	}
	
	private IEnumerator CoCloseDailyError()
	{
		iTween.MoveTo (dailyErrorMenu, iTween.Hash ("y", 1500, "x", 0, "isLocal", true, "easeType", iTween.EaseType.easeInBack, "time", .7f));
		
		// The 0.8 s wait is longer than the 0.7 s tween, so the menu is destroyed only after it
		// has left the screen.
		yield return new WaitForSeconds(0.8f);
		
		Destroy(dailyErrorMenu);
		
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		
		foreach(GameObject button in buttons)
		{
			button.GetComponent<BoxCollider>().enabled = true;
		}
		
		// Frees resources that are no longer referenced now that the menu is destroyed.
		Resources.UnloadUnusedAssets();
		
		yield break;
	}
	
	/// <summary>
	/// Builds the username prompt above the view and wires its text field to UpdateInputText and
	/// its button to SaveUserName. It then drops the prompt in with the same bounce and smoke as
	/// the error menu.
	/// </summary>
	private IEnumerator LoadUsernameMenu()
	{
		usernameMenu = Instantiate(Resources.Load("usernameMenu")) as GameObject;
		usernameMenu.transform.parent = GameObject.Find("Scaler").transform;
		usernameMenu.transform.localScale = new Vector3(1,1,1);
		usernameMenu.transform.localPosition = new Vector3(0,1900,1);
		usernameMenu.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("daily.username");
		usernameMenu.transform.FindChild("text").GetComponent<tk2dTextMesh>().Commit();
		usernameMenu.transform.FindChild("TextInput").GetComponent<tk2dUITextInput>().SendMessageTarget = gameObject;
		usernameMenu.transform.FindChild("TextInput").GetComponent<tk2dUITextInput>().SendMessageOnTextChangeMethodName = "UpdateInputText";
	
		usernameMenu.transform.FindChild("button").gameObject.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		usernameMenu.transform.FindChild("button").gameObject.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "SaveUserName";
		
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");
		
		iTween.MoveTo (usernameMenu, iTween.Hash ("x", 0, "y", -960, "isLocal", true, "easeType", iTween.EaseType.easeOutBounce, "time", 1f));
		yield return new WaitForSeconds(0.4f);
		
		for(int i = 0; i < 2; i++)
		{
			GameObject smokePuff = Instantiate (Resources.Load("smokePuffFx")) as GameObject;
			smokePuff.transform.parent = GameObject.Find ("UI").transform;
			float x = -300;
			if(i == 1)
			{
				x = 300;
			}
			smokePuff.transform.localPosition = new Vector3(x+UnityEngine.Random.Range(-200,200), -1136, 1);
			smokePuff.transform.localScale = new Vector3(1,1,1);
			smokePuff.GetComponent<SortingLayerExposed>().order = 95;
			smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
			yield return new WaitForSeconds(0.4f);
		}
		
		
		yield return null;
	}
	
	private void UpdateInputText()
	{
		usernameInput = usernameMenu.transform.FindChild("TextInput").GetComponent<tk2dUITextInput>().Text;
	}
	
	private void SaveUserName()
	{
		usernameInput = usernameMenu.transform.FindChild("TextInput").gameObject.GetComponent<tk2dUITextInput>().Text;
		
		// Accepts input only if it contains at least one ASCII letter or digit. For example, "a
		// b_1" is stored as "ab1", while "!!" is ignored and the prompt stays open.
		if(!String.IsNullOrEmpty(Regex.Replace(usernameInput, @"[^0-9a-zA-Z]+", string.Empty)))
		{
			print (usernameInput);
			// Removing whitespace first and then every non-alphanumeric character leaves only
			// ASCII letters and digits.
			string usernameWithoutWhiteSpaces = Regex.Replace(usernameInput, @"\s+", string.Empty);
			usernameWithoutWhiteSpaces = Regex.Replace(usernameWithoutWhiteSpaces, @"[^0-9a-zA-Z]+", string.Empty);
			print (usernameWithoutWhiteSpaces);
			ObscuredPrefs.SetString("username",usernameWithoutWhiteSpaces);
			ObscuredPrefs.Save();
			
			// The prompt is moved out of view but is not destroyed here.
			iTween.MoveTo (usernameMenu, iTween.Hash ("y", 1900, "x", 0, "isLocal", true, "easeType", iTween.EaseType.easeInBack, "time", .7f));
			
			StartCoroutine(RequestID());
		}
		
		
		
	}
	
	/// <summary>
	/// Requests an ID only when hasID is false. On success it stores the ID, sets hasID and
	/// continues to LoadDailySet. On failure it hides the overlay and clears hasDoneDailyDeck.
	/// </summary>
	private IEnumerator RequestID()
	{
		if (!ObscuredPrefs.GetBool ("hasID")) {
			string url = "http://melnorix.example/Matchagon/Daily/getID.php";

			WWW www = new WWW (url);
			yield return www;
			
			if (www.error == null) {
				// Whitespace such as a trailing newline in the response is stripped before the ID
				// is stored.
				string newIdString = Regex.Replace (www.text, @"\s+", string.Empty);
				ObscuredPrefs.SetString ("ID", newIdString);
				ObscuredPrefs.SetBool ("hasID", true);
				ObscuredPrefs.Save ();
				print ("New ID: " + ObscuredPrefs.GetString ("ID"));
				
				StartCoroutine (LoadDailySet ());
			} else {

				StartCoroutine(HideOverlay());
				ObscuredPrefs.SetBool("hasDoneDailyDeck",false);
				ObscuredPrefs.Save();
				
			}
		}
		
		yield break;
		
	}
	
	/// <summary>
	/// Places the ads menu above the view at y 1900 and passes the decrypted deck to its
	/// controller.
	/// </summary>
	private IEnumerator CoOpenDailyAdsMenu(string deckString)
	{
		
		GameObject dailyAdsMenu = Instantiate(Resources.Load("dailyAdsMenu")) as GameObject;
		dailyAdsMenu.transform.parent = GameObject.Find("Scaler").transform;
		dailyAdsMenu.transform.localScale = new Vector3(1,1,1);
		dailyAdsMenu.transform.localPosition = new Vector3(0,1900,1);
		
		dailyAdsMenu.GetComponent<dailyAdsMenuController>().deckString = deckString;
		yield return null;
	}
	
	/// <summary>
	/// Disables tagged buttons so nothing can be clicked during the load. It then stores the target
	/// scene under levelToLoad and hands the load to mainController.LoadLevel.
	/// </summary>
	private IEnumerator CoLoadSceneGame(string scene)
	{
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		
		foreach(GameObject button in buttons)
		{
			button.GetComponent<BoxCollider>().enabled = false;
		}

		ObscuredPrefs.SetString("levelToLoad",scene);
		ObscuredPrefs.Save();
		
		GameObject.Find ("MainController").GetComponent<mainController> ().LoadLevel (scene);
		
		yield return null;
	}
	
	


	
	private void LoadOverlay()
	{
		// The overlay is attached under the StartScene camera's upper-center anchor. At z -2 and
		// sorting order 89 it sits above the start screen and below the menus and smoke.
		overlay = (GameObject)Instantiate(Resources.Load ("Overlay"));
		overlay.transform.parent = GameObject.Find ("StartScene").transform.FindChild ("tk2dCamera").transform.FindChild ("Anchor (UpperCenter)").transform;
		overlay.transform.localPosition = new Vector3 (0, 0, -2);
		tk2dSlicedSprite overlayComp = overlay.GetComponent<tk2dSlicedSprite> ();
		overlayComp.SortingOrder = 89;
		overlayComp.color = new Color32(0,0,0,0);
		
		// Fades the overlay from fully transparent black to half alpha over 0.3 s.
		HOTween.To(overlayComp, 0.3f, new TweenParms().Prop("color", new Color(overlayComp.color.r,overlayComp.color.g,overlayComp.color.b,0.5f)));
	}
	
	/// <summary>
	/// Re-enables the tagged buttons, fades the overlay to transparent over 0.3 s and destroys it
	/// after 0.5 s. Because it uses the single overlay field, it should run once for each
	/// LoadOverlay.
	/// </summary>
	public IEnumerator HideOverlay()
	{
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		
		foreach(GameObject button in buttons)
		{
			button.GetComponent<BoxCollider>().enabled = true;
		}
		
		tk2dSlicedSprite overlayComp = overlay.GetComponent<tk2dSlicedSprite> ();
		
		
		HOTween.To (overlayComp, 0.3f, new TweenParms ().Prop ("color", new Color (overlayComp.color.r, overlayComp.color.g, overlayComp.color.b, 0)));
		
		yield return new WaitForSeconds (0.5f);
		
		Destroy(overlay);
	}
	
	
	/* RIJNDAEL DECRYPTER*/
	
	string DecryptRJ256(string prm_key, string prm_iv, string prm_text_to_decrypt) {
		  // Decodes base64 text and decrypts it with Rijndael in CBC mode using 256-bit blocks,
		  // then returns the bytes read as an ASCII string.
		  string sEncrypted = prm_text_to_decrypt;
		  
		  // A 256-bit block size is Rijndael-specific; it is not AES, which fixes the block at 128
		  // bits. The IV must therefore also be 32 bytes.
		  RijndaelManaged RijndaelCipher = new RijndaelManaged {
		    Padding = PaddingMode.Zeros,
		    Mode = CipherMode.CBC,
		    KeySize = 256,
		    BlockSize = 256
		  };
		
		 
		  byte[] key = System.Text.Encoding.ASCII.GetBytes (prm_key);
		  byte[] IV = System.Text.Encoding.ASCII.GetBytes (prm_iv);
		
		  ICryptoTransform decryptor = RijndaelCipher.CreateDecryptor (key, IV);

		  byte[] sEncryptedBytes = Convert.FromBase64String (sEncrypted);
		  // The output buffer is as long as the ciphertext, which is enough because CBC decryption
		  // never yields more bytes than it reads.
		  byte[] fromEncrypt = new byte[sEncryptedBytes.Length];
			
		  MemoryStream msEncrypt = new MemoryStream(sEncryptedBytes);
		  CryptoStream csDecrypt = new CryptoStream(msEncrypt,
				decryptor,
				CryptoStreamMode.Read);
		
		  csDecrypt.Read (fromEncrypt, 0, fromEncrypt.Length);
		
		  // The whole buffer is converted, so its full length becomes the returned string.
		  return Encoding.ASCII.GetString (fromEncrypt);

	}
}
