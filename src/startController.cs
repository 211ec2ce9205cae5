/*
 * Drives the game's start scene. On load it makes sure the shared audio objects exist, points each
 * menu button's tap at a method on this object, and locks or unlocks modes from stored progress.
 * It then either plays a timed tavern camera-slide intro, which a tap can skip, or jumps straight
 * to the final layout. Every path ends by removing the overlay, freeing unused assets and starting
 * a connection check. When that check passes, it fetches announcements and chains leaderboard
 * submissions one score at a time through completion callbacks that share the scoreType field.
 * Most button handlers load another scene or open an overlay menu, first disabling the colliders
 * of every object tagged button.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

using Holoville.HOTween;

public class startController : MonoBehaviour {

	/// <summary>
	/// Holds the score being submitted, "normal" or "constructed", so the completion handler can
	/// build the matching synched key, e.g. "amazonLastHighscoreSynched" + "normal". Streak
	/// submissions do not set it, because they use fixed keys.
	/// </summary>
	private string scoreType = string.Empty;

	/// <summary>
	/// Each button's tk2dUIItem is pointed at this object in Awake, and its click method is named
	/// there by string, so renaming a handler below means changing that string too. Each Locked
	/// variant is shown in place of its button while the mode is not yet earned.
	/// </summary>
	public GameObject btnNormal;
	public GameObject btnConstructed;
	public GameObject btnConstructedLocked;
	public GameObject btnShop;
	public GameObject btnSettings;
	public GameObject btnTrophy;
	public GameObject btnPlay;
	public GameObject btnDaily;
	public GameObject btnDailyLocked;
	public GameObject btnQuests;
	public GameObject btnDungeonBuilder;
	public GameObject btnDungeonBuilderLocked;
	public GameObject tavern;
	public GameObject gameCamera;
	public GameObject foxShadow;
	public GameObject lizzardShadow;
	public GameObject chairs;
	public GameObject fadeIn;
	public GameObject unlockKeyIcon;
	public GameObject textScores;
	public GameObject textGold;
	public GameObject textGoldShadow;
	/// <summary>
	/// The intro scales this to 1 and moves it to the upper-center anchor. Menus created later are
	/// parented to an object found by the name Scaler.
	/// </summary>
	public GameObject Scaler;

	/// <summary>
	/// Awake starts this by name only when the intro runs, so CoSkipIntro can cancel it by the same
	/// name. After 65 seconds, and only if music is on, it fades the intro track out and the tavern
	/// ambience in.
	/// </summary>
	IEnumerator CoStopIntro()
	{
		yield return new WaitForSeconds (65.0f);
		if (ObscuredPrefs.GetBool ("music")) {
			GameObject.Find ("Intro").GetComponent<sharedAudio> ().FadeOut ();
			GameObject.Find ("TaverneAtmo").GetComponent<sharedAudio> ().FadeIn ();		
		}
	}

	/// <summary>
	/// Wires every button handler before any tap can arrive. The order of steps matters: LocalizeUI
	/// reads the same unlock state, and the tutorial check then hides buttons that were just
	/// configured.
	/// </summary>
	void Awake()
	{		
		// Each shared audio object is looked up by name and created from Resources only if it is
		// absent. It is then renamed so the "(Clone)" suffix that Instantiate adds is gone and
		// later Find calls by that name succeed.
		if (!GameObject.Find ("Intro")) 
		{
			GameObject Intro = Instantiate (Resources.Load ("Intro")) as GameObject;
			Intro.name = "Intro";
		}
		
		if (!GameObject.Find ("TaverneAtmo")) 
		{
			GameObject TaverneAtmo = Instantiate (Resources.Load ("TaverneAtmo")) as GameObject;
			TaverneAtmo.name = "TaverneAtmo";
		}
		
		if (!GameObject.Find ("MusicGame")) 
		{
			GameObject MusicGame = Instantiate (Resources.Load ("MusicGame")) as GameObject;
			MusicGame.name = "MusicGame";
		}
		
		if (!GameObject.Find ("MusicTrader")) 
		{
			GameObject MusicTrader = Instantiate (Resources.Load ("MusicTrader")) as GameObject;
			MusicTrader.name = "MusicTrader";
		}

		// With the intro enabled, the intro track plays if music is on and CoStopIntro schedules
		// the switch to ambience. Otherwise ambience fades in at once, without checking the music
		// setting.
		if (ObscuredPrefs.GetBool ("startAnimation"))
		{
			if (ObscuredPrefs.GetBool ("music")) {
				GameObject.Find ("Intro").GetComponent<sharedAudio> ().Play ();
			}
			StartCoroutine ("CoStopIntro");
		} else {
			GameObject.Find ("TaverneAtmo").GetComponent<sharedAudio> ().FadeIn ();
		}

		btnNormal.GetComponent<tk2dUIItem> ().sendMessageTarget = this.gameObject;
		btnNormal.GetComponent<tk2dUIItem> ().SendMessageOnClickMethodName = "StartNormal";

		// Constructed mode needs a count of at least 3 from GetAmountOfSpecialCardsUnlocked. Below
		// that, the locked button is shown and opens the locked menu instead.
		if (GetAmountOfSpecialCardsUnlocked () >= 3) 
		{
			btnConstructed.GetComponent<tk2dUIItem> ().sendMessageTarget = this.gameObject;
			btnConstructed.GetComponent<tk2dUIItem> ().SendMessageOnClickMethodName = "StartConstructed";
		} else {
			btnConstructed.SetActive(false);
			btnConstructedLocked.SetActive(true);

			btnConstructedLocked.GetComponent<tk2dUIItem> ().sendMessageTarget = this.gameObject;
			btnConstructedLocked.GetComponent<tk2dUIItem> ().SendMessageOnClickMethodName = "StartConstructedLocked";
		}

		btnShop.GetComponent<tk2dUIItem> ().sendMessageTarget = this.gameObject;
		btnShop.GetComponent<tk2dUIItem> ().SendMessageOnClickMethodName = "OpenShop";

		btnSettings.GetComponent<tk2dUIItem> ().sendMessageTarget = this.gameObject;
		btnSettings.GetComponent<tk2dUIItem> ().SendMessageOnClickMethodName = "OpenSettings";

		btnTrophy.GetComponent<tk2dUIItem> ().sendMessageTarget = this.gameObject;
		btnTrophy.GetComponent<tk2dUIItem> ().SendMessageOnClickMethodName = "OpenTrophy";

		// Daily opens at 10 total wins and the builder at 20. With 15 wins, for example, daily is
		// live while the builder still shows its locked button, labelled 15/20.
		if (ObscuredPrefs.GetInt ("totalWins") >= 10)
		{
			btnDaily.GetComponent<tk2dUIItem> ().sendMessageTarget = this.gameObject;
			btnDaily.GetComponent<tk2dUIItem> ().SendMessageOnClickMethodName = "OpenDaily";
		} else {
			btnDaily.SetActive(false);
			btnDailyLocked.SetActive(true);
			
			btnDailyLocked.GetComponent<tk2dUIItem> ().sendMessageTarget = this.gameObject;
			btnDailyLocked.GetComponent<tk2dUIItem> ().SendMessageOnClickMethodName = "OpenDailyLocked";
		}

		if (ObscuredPrefs.GetInt ("totalWins") >= 20)
		{
			btnDungeonBuilder.GetComponent<tk2dUIItem> ().sendMessageTarget = this.gameObject;
			btnDungeonBuilder.GetComponent<tk2dUIItem> ().SendMessageOnClickMethodName = "OpenDungeonBuilder";
		} else {
			btnDungeonBuilder.SetActive(false);
			btnDungeonBuilderLocked.SetActive(true);
			
			btnDungeonBuilderLocked.GetComponent<tk2dUIItem> ().sendMessageTarget = this.gameObject;
			btnDungeonBuilderLocked.GetComponent<tk2dUIItem> ().SendMessageOnClickMethodName = "OpenDungeonBuilderLocked";
		}

		btnQuests.GetComponent<tk2dUIItem> ().sendMessageTarget = this.gameObject;
		btnQuests.GetComponent<tk2dUIItem> ().SendMessageOnClickMethodName = "OpenQuests";

		// Runs before the tutorial branch deactivates buttons. This matters because
		// GameObject.Find returns only active objects, and LocalizeUI finds several labels by
		// name.
		LocalizeUI ();

		// Until the tutorial is done, every mode, shop, trophy, daily, quest and builder button is
		// hidden, leaving Play to start the tutorial. Once it is done, Play is hidden instead.
		// Settings stays visible in both cases.
		if (!ObscuredPrefs.GetBool ("tutrialDone")) 
		{
			btnNormal.SetActive(false);
			btnConstructed.SetActive(false);
			btnShop.SetActive(false);
			btnTrophy.SetActive(false);
			btnDaily.SetActive(false);
			btnDailyLocked.SetActive(false);
			btnConstructedLocked.SetActive(false);
			btnQuests.SetActive(false);
			btnDungeonBuilder.SetActive(false);
			btnDungeonBuilderLocked.SetActive(false);

			btnPlay.GetComponent<tk2dUIItem> ().sendMessageTarget = this.gameObject;
			btnPlay.GetComponent<tk2dUIItem> ().SendMessageOnClickMethodName = "StartTutorial";
		} else {
			btnPlay.SetActive(false);
		}

		// Gold shows as a dollar sign followed by the stored total, so 250 becomes "$250", on the
		// text and its shadow copy. Commit makes tk2d rebuild the mesh with the new text.
		textGold.GetComponent<tk2dTextMesh>().text = "$" + ObscuredPrefs.GetInt("totalGold").ToString();
		textGold.GetComponent<tk2dTextMesh>().Commit();
		textGoldShadow.GetComponent<tk2dTextMesh>().text = "$" + ObscuredPrefs.GetInt("totalGold").ToString();
		textGoldShadow.GetComponent<tk2dTextMesh>().Commit();

		// canSkipIntro is raised only when the slide actually runs, so taps do nothing on the
		// no-intro path.
		if(ObscuredPrefs.GetBool("startAnimation"))
		{
			StartCoroutine ("CoStartCameraSlide");
			canSkipIntro = true;
		} else
		{
			// Without the intro, the overlay objects are removed and the camera, Scaler, chairs,
			// wall and banner are placed directly at their final layout. The connection check then
			// starts at once rather than at the end of a slide.
			Destroy(GameObject.Find("ShadowScaler"));
			Destroy(GameObject.Find("cameraOverlay"));
			Destroy(fadeIn);
			StartCoroutine(CoUnload());
			
			gameCamera.transform.localPosition = new Vector3(0, 0, -10);
			Scaler.transform.localScale = new Vector3(1, 1, 1);
			Scaler.transform.position = new Vector3(0, GameObject.Find ("tk2dCameraMain/Anchor (UpperCenter)").transform.position.y, Scaler.transform.position.z);
			chairs.transform.localPosition = new Vector3(0, -1133, 1);
			GameObject.Find ("wall").transform.localPosition = new Vector3(0, 0, 1);
			GameObject.Find ("barellAndBanner").transform.localPosition = new Vector3(0, 0, 1);
			StartCoroutine(CheckConnectionToMasterServer());
		}

		// The key icon is hidden when checkCardUnlockAvailable reports that no card unlock is
		// available.
		if (!checkCardUnlockAvailable.CheckIfCardUnlockAvailable ()) {
			unlockKeyIcon.SetActive(false);
		}
	}

	/// <summary>
	/// Counts the entries equal to "1" in the comma-separated specialCardUnlocked string and
	/// subtracts 5. For example, "1,1,1,1,1,1,1,0" has seven ones and returns 2, which keeps
	/// constructed locked and shows "2/3". An empty string splits into one empty entry, so the
	/// result is -5.
	/// </summary>
	private int GetAmountOfSpecialCardsUnlocked()
	{
		string[] specialUnlocks = ObscuredPrefs.GetString("specialCardUnlocked").Split(new char[]{','});
		
		int amount = 0;
		
		foreach (string unlocks in specialUnlocks) {
			if(unlocks == "1")
			{
				amount++;
			}
		}

		return amount - 5;
	}

	/// <summary>
	/// Pings a fixed address and polls every 0.1 seconds for up to 5 seconds. On timeout the loop
	/// exits with isDone false and nothing further happens. A finished ping leads on only when its
	/// time value exceeds 2; Unity reports -1 there for a failed ping, which this rejects.
	/// </summary>
	IEnumerator CheckConnectionToMasterServer(){
		Ping pingMasterServer = new Ping("173.194.112.113");						
		float startTime = Time.time;
		
		while (!pingMasterServer.isDone)
		{				
			if (Time.time >= startTime + 5.0f)
			{					
				break;
			}				

			yield return new WaitForSeconds (0.1f);
		}
		
		if(pingMasterServer.isDone)
		{
			if (pingMasterServer.time > 2) 
			{
				// Announcements are fetched whether or not the player has signed in before. Score
				// syncing below needs playerAuthBefore.
				StartCoroutine(CoCheckMessage());
				
				//User Sign in
				
				if(ObscuredPrefs.GetBool("playerAuthBefore"))
				{
					// The isAmazon flag chooses AGSClient or Google Play. If the service is
					// already up, scores sync at once. Otherwise a small spinner is shown and the
					// result handlers are subscribed before Init or Connect is called, so a result
					// raised right away still reaches them.
					if(ObscuredPrefs.GetBool("isAmazon"))
					{
						if(AGSClient.IsServiceReady())
						{
							CheckHighscoreSynch();
						} else {
							UnityEngine.Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);								
							UnityEngine.Handheld.StartActivityIndicator();
							
							AGSClient.ServiceReadyEvent += HandleServiceReadyEvent;
							AGSClient.ServiceNotReadyEvent += HandleServiceNotReadyEvent;
							
							AGSClient.Init();
						}
					} else {
						if(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
						{														
							CheckHighscoreSynch();
						} else {
							UnityEngine.Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);								
							UnityEngine.Handheld.StartActivityIndicator();
							
							GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
							GooglePlayConnection.instance.Connect();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Expects a JSON object whose "message" list holds entries, each with a "data" list of
	/// announcements carrying "date" and "message" strings. A network error skips everything.
	/// </summary>
	IEnumerator CoCheckMessage()
	{
		string url = "http://www.studio.example/CardCrawl/message/index.php";
		WWW www = new WWW(url);
		yield return www;
		
		if (www.error == null)
		{
			var response = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;									
			
			List<object> dataList = new List<object>();
			object messageValue;
			
			if(response.TryGetValue("message", out messageValue))
			{
				dataList = (List<object>)messageValue;
			}
			
			// A missing "message" key leaves dataList empty, so nothing is shown.
			if(dataList.Count > 0)
			{
				foreach (object data in dataList) 
				{
					var messageEntry = (Dictionary<string, object>)data;
					
					foreach(object dataItem in (List<object>)messageEntry["data"])
					{					
						var announcement = (Dictionary<string, object>)dataItem;
						
						// An empty lastCheckedTime only stores the date, so a fresh install shows
						// nothing. A stored date that differs from the announcement's is replaced,
						// and the text is shown unless it is "empty". With several announcements,
						// each one is compared against the date the previous one left stored.
						if(ObscuredPrefs.GetString("lastCheckedTime") == string.Empty)
						{
							ObscuredPrefs.SetString("lastCheckedTime", (string)announcement["date"]);
							ObscuredPrefs.Save();
						} else if(ObscuredPrefs.GetString("lastCheckedTime") != (string)announcement["date"])
						{												
							ObscuredPrefs.SetString("lastCheckedTime", (string)announcement["date"]);
							ObscuredPrefs.Save();
							
							if((string)announcement["message"] != "empty")
							{
								StartCoroutine(CoDisplayMessage((string)announcement["message"]));
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Turns off the collider of every object tagged button so the scene behind the menu cannot be
	/// tapped. It then creates the message menu under Scaler at local y 1900 and hands it the text
	/// before Setup.
	/// </summary>
	IEnumerator CoDisplayMessage(string message)
	{
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		foreach (GameObject button in buttons) {
			button.GetComponent<BoxCollider>().enabled = false;
		}
		
		GameObject messageMenu = Instantiate(Resources.Load("messageMenu")) as GameObject;
		messageMenu.transform.parent = GameObject.Find("Scaler").transform;
		messageMenu.transform.localPosition = new Vector3(0, 1900, 1);
		
		messageMenu.GetComponent<messageMenuController>().message = message;
		messageMenu.GetComponent<messageMenuController>().Setup();			
		
		yield return null;
	}

	/// <summary>
	/// Unsubscribes both AGSClient events whichever one fires, so only one handler runs per Init
	/// attempt and a later Init starts clean. It then stops the spinner and syncs.
	/// </summary>
	void HandleServiceReadyEvent ()
	{
		AGSClient.ServiceReadyEvent -= HandleServiceReadyEvent;
		AGSClient.ServiceNotReadyEvent -= HandleServiceNotReadyEvent;
		
		print ("AutoLogin");
		UnityEngine.Handheld.StopActivityIndicator();

		CheckHighscoreSynch ();
	}

	/// <summary>
	/// The failure path unsubscribes the same pair and hides the spinner without syncing, so scores
	/// stay unsynched until the next attempt.
	/// </summary>
	void HandleServiceNotReadyEvent (string result)
	{
		AGSClient.ServiceNotReadyEvent -= HandleServiceNotReadyEvent;
		AGSClient.ServiceReadyEvent -= HandleServiceReadyEvent;
		
		print( "Fail" );
		UnityEngine.Handheld.StopActivityIndicator();
	}

	/// <summary>
	/// Unsubscribes first, hides the spinner, and syncs only on success. A failed connect leaves
	/// every synched flag as it was.
	/// </summary>
	void ActionConnectionResultReceived (GooglePlayConnectionResult result)
	{
		GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
		
		print ("AutoLogin: " + result.code);			
		UnityEngine.Handheld.StopActivityIndicator();
					
		if(result.IsSuccess)
		{						
			CheckHighscoreSynch ();
		}
	}

	/// <summary>
	/// Callers destroy the intro overlay objects just before starting this.
	/// Resources.UnloadUnusedAssets then runs 1.6 seconds later.
	/// </summary>
	IEnumerator CoUnload()
	{
		yield return new WaitForSeconds(1.6f);	
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// True from the moment the slide starts until either the first tap or about 7.05 seconds in,
	/// when CoStartCameraSlide clears it. After that, taps are ignored.
	/// </summary>
	private bool canSkipIntro = false;

	/// <summary>
	/// Only the first tap while the flag is set starts the skip. Clearing the flag first keeps
	/// further taps from starting it again.
	/// </summary>
	void OnTap(TapGesture gesture)
	{
		if (canSkipIntro) {
			canSkipIntro = false;			
			StartCoroutine ("CoSkipIntro");			
		}
	}

	/// <summary>
	/// Cancels the name-started coroutines, crossfades the music if it is on, and halts every
	/// running iTween on the animated objects. All intro sprites then fade to transparent over 1
	/// second while Scaler, camera, chairs, wall and banner move to the final layout in 2 to 2.3
	/// seconds. The overlay goes after 1 second and the connection check starts after 2.
	/// </summary>
	IEnumerator CoSkipIntro()
	{
		// StopCoroutine with a string only stops coroutines started with that same string, which
		// is why these two are started by name.
		StopCoroutine ("CoStartCameraSlide");
		StopCoroutine ("CoStopIntro");
			
		if (ObscuredPrefs.GetBool ("music")) {
			GameObject.Find ("Intro").GetComponent<sharedAudio> ().FadeOut ();
			GameObject.Find ("TaverneAtmo").GetComponent<sharedAudio> ().FadeIn ();		
		}

		iTween.Stop (tavern);
		iTween.Stop (chairs);
		iTween.Stop (gameCamera);	
		iTween.Stop (GameObject.Find ("wall"));
		iTween.Stop (GameObject.Find ("barellAndBanner"));
		iTween.Stop (GameObject.Find ("smoke1"));
		iTween.Stop (GameObject.Find ("smoke2"));
		iTween.Stop (GameObject.Find ("smoke3"));
		iTween.Stop (GameObject.Find ("smoke4"));
		iTween.Stop (GameObject.Find ("smoke4"));
		iTween.Stop (GameObject.Find ("balkenFake"));
		iTween.Stop (GameObject.Find ("rope"));
		iTween.Stop (lizzardShadow);
		iTween.Stop (foxShadow);

		// Each tween keeps the sprite's RGB and targets alpha 0, so only transparency changes.
		tk2dSprite[] sprites = {
			GameObject.Find ("smoke1").GetComponent<tk2dSprite> (), 
			GameObject.Find ("smoke2").GetComponent<tk2dSprite> (), 
			GameObject.Find ("smoke3").GetComponent<tk2dSprite> (), 
			GameObject.Find ("smoke4").GetComponent<tk2dSprite> (), 
			GameObject.Find ("rope").GetComponent<tk2dSprite> (),
			lizzardShadow.GetComponent<tk2dSprite>(),
			foxShadow.GetComponent<tk2dSprite>()
		};

		foreach (tk2dSprite sprite in sprites) {
			HOTween.To (sprite, 1, 
				new TweenParms ()
		    	.Prop ("color", new Color (sprite.color.r, sprite.color.g, sprite.color.b, 0))
				.Ease (EaseType.EaseOutQuad)
			);
		}

		tk2dSlicedSprite[] spritesSliced = {
			GameObject.Find ("balkenFake").GetComponent<tk2dSlicedSprite> (),
			GameObject.Find ("balkenChild").GetComponent<tk2dSlicedSprite> (),
			GameObject.Find ("cameraOverlay").GetComponent<tk2dSlicedSprite> ()
		};
		
		foreach (tk2dSlicedSprite sprite in spritesSliced) {
			HOTween.To (sprite, 1, 
				new TweenParms ()
			    	.Prop ("color", new Color (sprite.color.r, sprite.color.g, sprite.color.b, 0))
					.Ease (EaseType.EaseOutQuad)
			);
		}
		
		// Brings Scaler to scale 1 and to the world position of the upper-center anchor under
		// tk2dCamera, the same end point as the unskipped slide, in 2 seconds instead of up to 9.
		iTween.ScaleTo (Scaler, iTween.Hash ("x", 1, "y", 1, "islocal", true, "easeType", iTween.EaseType.easeInOutSine, "time", 2.0f));
		iTween.MoveTo (Scaler, iTween.Hash (
			"position", GameObject.Find ("tk2dCamera/Anchor (UpperCenter)").transform.position, 
			"islocal", false, 
			"easeType", iTween.EaseType.easeInOutSine,
			"time", 2.0f
		));
		iTween.MoveTo (gameCamera, iTween.Hash ("x", 0, "islocal", false, "easeType", iTween.EaseType.easeInOutSine, "time", 2.0f));
		iTween.MoveTo (chairs, iTween.Hash ("x", 0, "islocal", true, "easeType", iTween.EaseType.easeInOutSine, "time", 2.3f));
		iTween.MoveTo (GameObject.Find ("wall"), iTween.Hash ("x", 0, "islocal", true, "easeType", iTween.EaseType.easeInOutSine, "time", 2.2f));
		iTween.MoveTo (GameObject.Find ("barellAndBanner"), iTween.Hash ("x", 0, "islocal", true, "easeType", iTween.EaseType.easeInOutSine, "time", 2.2f));
		
		yield return new WaitForSeconds(1.0f);
		
		// DestroyImmediate removes the overlay objects at once, ahead of CoUnload's delayed asset
		// unload.
		DestroyImmediate (GameObject.Find ("ShadowScaler"));
		DestroyImmediate (GameObject.Find ("cameraOverlay"));
		StartCoroutine(CoUnload());
		
		yield return new WaitForSeconds(1.0f);	
		StartCoroutine(CheckConnectionToMasterServer());
		
		yield return null;
	}

	/// <summary>
	/// Timeline from Awake: the fade-in overlay clears over 1 second. At 0.05 s Scaler begins a 9 s
	/// scale to 1 while shadow and scenery tweens run for 4 to 9 s. At 5.05 s the smoke and camera
	/// overlay begin fading. At 7.05 s skipping stops and the camera, Scaler and scenery glide to
	/// the final layout over 3.5 to 3.8 s. At 8.05 s the overlay objects are destroyed, and at
	/// 10.85 s the connection check starts.
	/// </summary>
	IEnumerator CoStartCameraSlide()
	{
		tk2dSlicedSprite fadeSprite = fadeIn.GetComponent<tk2dSlicedSprite>();
		HOTween.To (fadeSprite, 1, 
			new TweenParms ()
			 .Prop ("color", new Color(fadeSprite.color.r, fadeSprite.color.g, fadeSprite.color.b, 0))
		);
		
		yield return new WaitForSeconds (0.05f);
		iTween.ScaleTo (Scaler, iTween.Hash ("x", 1, "y", 1, "islocal", true, "easeType", iTween.EaseType.easeInOutSine, "time", 9.0f));
		StartCoroutine("CoMoveLizzard");
		StartCoroutine ("CoMoveFox");
		// Offsets are added to each object's local position as read when the tween is created, so
		// the scene's own layout sets the start point. For example, smoke4 ends 1200 units right
		// of wherever it starts.
		iTween.MoveTo (GameObject.Find ("smoke4"), 
			iTween.Hash ("x", GameObject.Find ("smoke4").transform.localPosition.x + 1200, "islocal", 
			true, "easeType", iTween.EaseType.easeInOutSine, "time", 4.0f));
		iTween.MoveTo (GameObject.Find ("balkenFake"), 
		               iTween.Hash ("x", GameObject.Find ("balkenFake").transform.localPosition.x - 1200, "islocal", 
		             	true, "easeType", iTween.EaseType.easeInOutSine, "time", 6.0f));
		iTween.ScaleTo (GameObject.Find ("balkenFake"), iTween.Hash ("x", 2.5f, "y", 2.5f, "islocal", true, "easeType", iTween.EaseType.easeInOutSine, "time", 6.0f));
		iTween.MoveTo (GameObject.Find ("rope"), 
		               iTween.Hash ("x", GameObject.Find ("rope").transform.localPosition.x + 1200, "y", GameObject.Find ("rope").transform.localPosition.y + 400, "islocal", 
		             	true, "easeType", iTween.EaseType.easeInOutSine, "time", 7.0f));
		iTween.MoveTo (GameObject.Find ("smoke1"), 
		               iTween.Hash ("x", GameObject.Find ("smoke1").transform.localPosition.x + 800, "islocal", 
		             	true, "easeType", iTween.EaseType.easeInOutSine, "time", 8.0f));
		iTween.MoveTo (GameObject.Find ("smoke2"), 
		               iTween.Hash ("x", GameObject.Find ("smoke2").transform.localPosition.x + 1036, "islocal", 
		             	true, "easeType", iTween.EaseType.easeInOutSine, "time", 9.0f));
		iTween.MoveTo (GameObject.Find ("smoke3"), 
		               iTween.Hash ("x", GameObject.Find ("smoke3").transform.localPosition.x - 670, "islocal", 
		             	true, "easeType", iTween.EaseType.easeInOutSine, "time", 9.0f));

		yield return new WaitForSeconds (5.0f);
		
		tk2dSprite smokeSprite = GameObject.Find("smoke2").GetComponent<tk2dSprite> ();
		HOTween.To (smokeSprite, 2, 
			new TweenParms ()
			    .Prop ("color", new Color (smokeSprite.color.r, smokeSprite.color.g, smokeSprite.color.b, 0))
				.Ease (EaseType.EaseOutQuad)
		);
		smokeSprite = GameObject.Find("smoke3").GetComponent<tk2dSprite> ();
		HOTween.To (smokeSprite, 2, 
			new TweenParms ()
				.Prop ("color", new Color (smokeSprite.color.r, smokeSprite.color.g, smokeSprite.color.b, 0))
				.Ease (EaseType.EaseOutQuad)
		);
		tk2dSlicedSprite cameraOverlaySprite = GameObject.Find("cameraOverlay").GetComponent<tk2dSlicedSprite>();
		HOTween.To (cameraOverlaySprite, 3, 
			new TweenParms ()
				.Prop ("color", new Color(cameraOverlaySprite.color.r, cameraOverlaySprite.color.g, cameraOverlaySprite.color.b, 0))
				.Ease (EaseType.EaseOutQuad)
		);

		smokeSprite = GameObject.Find("smoke1").GetComponent<tk2dSprite> ();
		HOTween.To (smokeSprite, 2, 
			new TweenParms ()
			   	.Prop ("color", new Color(smokeSprite.color.r, smokeSprite.color.g, smokeSprite.color.b, 0))
				.Ease (EaseType.EaseOutQuad)
		);
	
		yield return new WaitForSeconds (2.0f);
		canSkipIntro = false;

		iTween.MoveTo (Scaler, iTween.Hash (
			"position", GameObject.Find ("tk2dCamera/Anchor (UpperCenter)").transform.position, 
			"islocal", false, 
			"easeType", iTween.EaseType.easeInOutSine,
			"time", 3.5f
		));		
		iTween.MoveTo (gameCamera, iTween.Hash ("x", 0, "islocal", false, "easeType", iTween.EaseType.easeInOutSine, "time", 3.5f));
		iTween.MoveTo (chairs, iTween.Hash ("x", 0, "islocal", true, "easeType", iTween.EaseType.easeInOutSine, "time", 3.8f));
		iTween.MoveTo (GameObject.Find ("wall"), iTween.Hash ("x", 0, "islocal", true, "easeType", iTween.EaseType.easeInOutSine, "time", 3.8f));
		iTween.MoveTo (GameObject.Find ("barellAndBanner"), iTween.Hash ("x", 0, "islocal", true, "easeType", iTween.EaseType.easeInOutSine, "time", 3.5f));

		yield return new WaitForSeconds (1.0f);
		DestroyImmediate (GameObject.Find ("ShadowScaler"));
		DestroyImmediate (GameObject.Find ("cameraOverlay"));
		StartCoroutine(CoUnload());

		yield return new WaitForSeconds (2.8f);
		StartCoroutine(CheckConnectionToMasterServer());
	}
	
	/// <summary>
	/// A destroyed Unity object tests false, so each step re-checks lizzardShadow after the wait.
	/// The lizard grows to 2.5 times its size and drifts 1200 right and 50 up over 8 s, and a 3 s
	/// fade starts after 3 s.
	/// </summary>
	IEnumerator CoMoveLizzard()
	{
		if (lizzardShadow) 
		{
			iTween.ScaleTo (lizzardShadow, iTween.Hash ("x", 2.5, "y", 2.5, "islocal", true, "easeType", iTween.EaseType.easeInOutSine, "time", 8.0f));				
			iTween.MoveTo (lizzardShadow, iTween.Hash ("x", lizzardShadow.transform.localPosition.x + 1200, 
				"y", lizzardShadow.transform.localPosition.y + 50, "islocal", true, "easeType", 
				iTween.EaseType.easeInOutSine, "time", 8.0f));
		}
			
		yield return new WaitForSeconds(3.0f);
		
		if (lizzardShadow) 
		{
			tk2dSprite lizzardSprite = lizzardShadow.GetComponent<tk2dSprite>();
			HOTween.To (lizzardSprite, 3, 
				new TweenParms ()
				    .Prop ("color", new Color(lizzardSprite.color.r, lizzardSprite.color.g, lizzardSprite.color.b, 0))
					.Ease (EaseType.EaseOutQuad)
			);
		}
	}
	
	/// <summary>
	/// The fox moves 310 right over 5 s. It then grows to 2 times its size while moving 1000 left
	/// and 100 down over 5 s, so from a start x of 0 it goes to 310 and then to -690. A 3 s fade
	/// begins 1.5 s into that second move, and each step re-checks that the object still exists.
	/// </summary>
	IEnumerator CoMoveFox()
	{
		if (foxShadow) 
		{		
			iTween.MoveTo (foxShadow, iTween.Hash ("x", foxShadow.transform.localPosition.x + 310, 
				"islocal", true, "easeType", 
				iTween.EaseType.easeInOutSine, "time", 5.0f));
		}
		yield return new WaitForSeconds(5.0f);
		if (foxShadow) 
		{

			iTween.ScaleTo (foxShadow, iTween.Hash ("x", 2, "y", 2, "islocal", 
			                                        true, "easeType", iTween.EaseType.easeInOutSine, "time", 5.0f));

			iTween.MoveTo (foxShadow, iTween.Hash ("x", foxShadow.transform.localPosition.x - 1000, 
		            "y", foxShadow.transform.localPosition.y - 100, "islocal", true, "easeType", 
		            iTween.EaseType.easeInOutSine, "time", 5.0f));
			
			yield return new WaitForSeconds(1.5f);
			
			if (foxShadow) 
			{
				tk2dSprite foxSprite = foxShadow.GetComponent<tk2dSprite>();
				HOTween.To (foxSprite, 3, 
				            new TweenParms ()
				            .Prop ("color", new Color(foxSprite.color.r, foxSprite.color.g, foxSprite.color.b, 0))
				            .Ease (EaseType.EaseOutQuad)
				            );
			}
		}
	}

	void OnAuthFinished(ISN_Result res)
	{																				
		GameCenterManager.OnAuthFinished -= OnAuthFinished;
		
		if(res.IsSucceeded)
		{
			CheckHighscoreSynch();
		}
	}

	/// <summary>
	/// Sends at most one score per call, normal first, then constructed, then the streak, so one
	/// submit at a time is in flight on the shared completion event. A successful callback marks
	/// the score as synched and calls this again, which moves the chain on to the next score.
	/// Stored scores are decimal strings; an empty one is skipped, and a non-numeric one makes
	/// long.Parse throw.
	/// </summary>
	void CheckHighscoreSynch()
	{				
		// Both branches follow the same normal, constructed, streak order, each with its own
		// stored keys and leaderboard ids.
		if(!ObscuredPrefs.GetBool ("isAmazon"))
		{	
			string normal = "YOUR_NORMAL_LEADERBOARD_ID";
			string constructed = "YOUR_CONSTRUCTED_LEADERBOARD_ID";
			string streak = "YOUR_STREAK_LEADERBOARD_ID";

			// A score is sent only when its synched flag is false and a stored value exists. Each
			// subscribe here is matched by an unsubscribe in its handler, so every submit has
			// exactly one handler attached.
			if(!ObscuredPrefs.GetBool ("lastHighscoreSynchedAndroidnormal") && !string.IsNullOrEmpty(ObscuredPrefs.GetString("lastHighscoreAndroidnormal")))
			{
				GooglePlayManager.ActionScoreSubmited += OnScoreSubmitedAndroid;			
				scoreType = "normal";
				
				// scoreType is set before this key is built, so the key read here and the synched
				// key written in OnScoreSubmitedAndroid end with the same suffix.
				long value = long.Parse (ObscuredPrefs.GetString("lastHighscoreAndroid" + scoreType));
				GooglePlayManager.instance.SubmitScoreById(normal, value);
			} else if(!ObscuredPrefs.GetBool ("lastHighscoreSynchedAndroidconstructed") && !string.IsNullOrEmpty(ObscuredPrefs.GetString("lastHighscoreAndroidconstructed")))
			{
				GooglePlayManager.ActionScoreSubmited += OnScoreSubmitedAndroid;			
				scoreType = "constructed";
				
				long value = long.Parse (ObscuredPrefs.GetString("lastHighscoreAndroid" + scoreType));
				GooglePlayManager.instance.SubmitScoreById(constructed, value);
			} else if(!ObscuredPrefs.GetBool ("androidLastStreakHighscoreSynched") && !string.IsNullOrEmpty(ObscuredPrefs.GetString("androidLastStreakHighscore")))
			{
				GooglePlayManager.ActionScoreSubmited += OnStreakScoreSubmitedAndroid;		
				
				long value = long.Parse (ObscuredPrefs.GetString("androidLastStreakHighscore"));
				GooglePlayManager.instance.SubmitScoreById(streak, value);
			}

		} else {
			string normal = "goldNormalMode";
			string constructed = "goldConstructedMode";
			string streak = "goldStreakMode";

			if(!ObscuredPrefs.GetBool ("amazonLastHighscoreSynchednormal") && !string.IsNullOrEmpty(ObscuredPrefs.GetString("amazonLastHighscorenormal")))
			{
				AGSLeaderboardsClient.SubmitScoreCompleted += OnScoreSubmitedAmazon; 
				scoreType = "normal";
				
				long value = long.Parse (ObscuredPrefs.GetString("amazonLastHighscore" + scoreType));
				AGSLeaderboardsClient.SubmitScore(normal, value, 0);
			} else if(!ObscuredPrefs.GetBool ("amazonLastHighscoreSynchedconstructed") && !string.IsNullOrEmpty(ObscuredPrefs.GetString("amazonLastHighscoreconstructed")))
			{
				AGSLeaderboardsClient.SubmitScoreCompleted += OnScoreSubmitedAmazon;		
				scoreType = "constructed";
				
				long value = long.Parse (ObscuredPrefs.GetString("amazonLastHighscore" + scoreType));
				AGSLeaderboardsClient.SubmitScore(constructed, value, 0);
			} else if(!ObscuredPrefs.GetBool ("amazonLastStreakHighscoreSynched") && !string.IsNullOrEmpty(ObscuredPrefs.GetString("amazonLastStreakHighscore")))
			{
				AGSLeaderboardsClient.SubmitScoreCompleted += OnScoreSubmitedAmazonStreak;		
				
				long value = long.Parse (ObscuredPrefs.GetString("amazonLastStreakHighscore"));
				AGSLeaderboardsClient.SubmitScore(streak, value, 0);
			}
		}
	}

	/// <summary>
	/// Unsubscribes first so the recursive CheckHighscoreSynch can subscribe afresh for the next
	/// score. Only success marks the score synched and continues the chain. An error stops the
	/// chain and leaves the flag false, so the same score is sent again the next time syncing runs.
	/// </summary>
	void OnScoreSubmitedAmazon(AGSSubmitScoreResponse result)
	{
		AGSLeaderboardsClient.SubmitScoreCompleted -= OnScoreSubmitedAmazon;
		
		if (!result.IsError())
		{
			ObscuredPrefs.SetBool ("amazonLastHighscoreSynched" + scoreType, true);
			ObscuredPrefs.Save ();

			CheckHighscoreSynch ();
		}
	}
	
	/// <summary>
	/// The streak comes last in the order, so when this is reached normal and constructed are
	/// already synched or empty. The recursive call normally finds nothing left to send.
	/// </summary>
	void OnScoreSubmitedAmazonStreak(AGSSubmitScoreResponse result)
	{
		AGSLeaderboardsClient.SubmitScoreCompleted -= OnScoreSubmitedAmazonStreak;
		
		if (!result.IsError())
		{
			ObscuredPrefs.SetBool ("amazonLastStreakHighscoreSynched", true);
			ObscuredPrefs.Save ();

			CheckHighscoreSynch ();
		}
	}

	/// <summary>
	/// Same success-only pattern as the Amazon handler, using the "lastHighscoreSynchedAndroid"
	/// prefix with the scoreType suffix.
	/// </summary>
	void OnScoreSubmitedAndroid(GP_LeaderboardResult result)
	{
		GooglePlayManager.ActionScoreSubmited -= OnScoreSubmitedAndroid;
		
		if(result.isSuccess)
		{
			Debug.Log ("Score Submited");
						
			ObscuredPrefs.SetBool ("lastHighscoreSynchedAndroid" + scoreType, true);
			ObscuredPrefs.Save ();

			CheckHighscoreSynch ();
		}
	}

	/// <summary>
	/// Marks the streak as synched but does not call CheckHighscoreSynch again. Because the streak
	/// is last, the chain ends here either way.
	/// </summary>
	void OnStreakScoreSubmitedAndroid(GP_LeaderboardResult result)
	{
		GooglePlayManager.ActionScoreSubmited -= OnStreakScoreSubmitedAndroid;
		
		if(result.isSuccess)
		{
			Debug.Log ("Score Submited");
						
			ObscuredPrefs.SetBool ("androidLastStreakHighscoreSynched", true);
			ObscuredPrefs.Save ();
		}
	}
	
	void OnStreakScoreSubmitted(ISN_Result result)
	{
		GameCenterManager.OnScoreSubmitted -= OnStreakScoreSubmitted;
		
		if(result.IsSucceeded)
		{
			Debug.Log ("Score Submited");
			
			ObscuredPrefs.SetBool ("lastStreakHighscoreSynched", true);
			ObscuredPrefs.Save ();
		}
	}

	void OnScoreSubmitted(ISN_Result result)
	{
		GameCenterManager.OnScoreSubmitted -= OnScoreSubmitted;
		
		if(result.IsSucceeded)
		{
			Debug.Log ("Score Submited");
			
			ObscuredPrefs.SetBool ("gamecenterScoreSubmitted", true);
			ObscuredPrefs.SetBool ("lastHighscoreSynched" + scoreType, true);
			ObscuredPrefs.Save ();

			CheckHighscoreSynch ();
		} else {
			Debug.Log ("Score Submit Failed");
		}
	}

	/// <summary>
	/// Sets each label and its child named shadow to the same string, committing each so tk2d
	/// rebuilds the mesh. The labels found by name (Normal, Collection, Trophy, Play, Quests) must
	/// be active when this runs. Locked buttons show progress instead of a label, such as "2/3" or
	/// "7/10". The unlocked builder button uses the trade text key.
	/// </summary>
	void LocalizeUI()
	{
		GameObject.Find ("Normal").GetComponent<tk2dTextMesh> ().text = LanguageManager.GetText ("startscene.button.normal");
		GameObject.Find ("Normal").GetComponent<tk2dTextMesh> ().Commit ();
		GameObject.Find ("Normal").transform.FindChild ("shadow").gameObject.GetComponent<tk2dTextMesh> ().text = LanguageManager.GetText ("startscene.button.normal");
		GameObject.Find ("Normal").transform.FindChild ("shadow").gameObject.GetComponent<tk2dTextMesh> ().Commit ();
		
		if (GetAmountOfSpecialCardsUnlocked () >= 3) 
		{
			btnConstructed.GetComponent<tk2dTextMesh> ().text = LanguageManager.GetText ("startscene.button.constructed");
			btnConstructed.GetComponent<tk2dTextMesh> ().Commit ();
			btnConstructed.transform.FindChild ("shadow").gameObject.GetComponent<tk2dTextMesh> ().text = LanguageManager.GetText ("startscene.button.constructed");
			btnConstructed.transform.FindChild ("shadow").gameObject.GetComponent<tk2dTextMesh> ().Commit ();
		} else {
			btnConstructedLocked.GetComponent<tk2dTextMesh> ().text = GetAmountOfSpecialCardsUnlocked() + "/3";
			btnConstructedLocked.GetComponent<tk2dTextMesh> ().Commit ();

			btnConstructedLocked.transform.FindChild ("shadow").gameObject.GetComponent<tk2dTextMesh> ().text = GetAmountOfSpecialCardsUnlocked() + "/3";
			btnConstructedLocked.transform.FindChild ("shadow").gameObject.GetComponent<tk2dTextMesh> ().Commit ();
		}
		
		GameObject.Find ("Collection").GetComponent<tk2dTextMesh> ().text = LanguageManager.GetText ("startscene.button.shop");
		GameObject.Find ("Collection").GetComponent<tk2dTextMesh> ().Commit ();
		GameObject.Find ("Collection").transform.FindChild ("shadow").gameObject.GetComponent<tk2dTextMesh> ().text = LanguageManager.GetText ("startscene.button.shop");
		GameObject.Find ("Collection").transform.FindChild ("shadow").gameObject.GetComponent<tk2dTextMesh> ().Commit ();
		
		GameObject.Find ("Trophy").GetComponent<tk2dTextMesh> ().text = LanguageManager.GetText ("startscene.button.trophy");
		GameObject.Find ("Trophy").GetComponent<tk2dTextMesh> ().Commit ();
		GameObject.Find ("Trophy").transform.FindChild ("shadow").gameObject.GetComponent<tk2dTextMesh> ().text = LanguageManager.GetText ("startscene.button.trophy");
		GameObject.Find ("Trophy").transform.FindChild ("shadow").gameObject.GetComponent<tk2dTextMesh> ().Commit ();
		
		GameObject.Find ("Play").GetComponent<tk2dTextMesh> ().text = LanguageManager.GetText ("startscene.button.play");
		GameObject.Find ("Play").GetComponent<tk2dTextMesh> ().Commit ();

		if (ObscuredPrefs.GetInt ("totalWins") < 10)
		{
			btnDailyLocked.GetComponent<tk2dTextMesh> ().text = ObscuredPrefs.GetInt ("totalWins") + "/10";
			btnDailyLocked.GetComponent<tk2dTextMesh> ().Commit ();

			btnDailyLocked.transform.FindChild ("shadow").gameObject.GetComponent<tk2dTextMesh> ().text = ObscuredPrefs.GetInt ("totalWins") + "/10";
			btnDailyLocked.transform.FindChild ("shadow").gameObject.GetComponent<tk2dTextMesh> ().Commit ();
		}

		if (ObscuredPrefs.GetInt ("totalWins") < 20) {
			btnDungeonBuilderLocked.GetComponent<tk2dTextMesh> ().text = ObscuredPrefs.GetInt ("totalWins") + "/20";
			btnDungeonBuilderLocked.GetComponent<tk2dTextMesh> ().Commit ();

			btnDungeonBuilderLocked.transform.FindChild ("shadow").gameObject.GetComponent<tk2dTextMesh> ().text = ObscuredPrefs.GetInt ("totalWins") + "/20";
			btnDungeonBuilderLocked.transform.FindChild ("shadow").gameObject.GetComponent<tk2dTextMesh> ().Commit ();
		} else {
			btnDungeonBuilder.GetComponent<tk2dTextMesh> ().text = LanguageManager.GetText ("startscene.button.trade");
			btnDungeonBuilder.GetComponent<tk2dTextMesh> ().Commit ();

			btnDungeonBuilder.transform.FindChild ("shadow").gameObject.GetComponent<tk2dTextMesh> ().text = LanguageManager.GetText ("startscene.button.trade");
			btnDungeonBuilder.transform.FindChild ("shadow").gameObject.GetComponent<tk2dTextMesh> ().Commit ();
		}

		GameObject.Find ("Quests").GetComponent<tk2dTextMesh> ().text = LanguageManager.GetText ("startscene.button.quests");
		GameObject.Find ("Quests").GetComponent<tk2dTextMesh> ().Commit ();
		GameObject.Find ("Quests").transform.FindChild ("shadow").gameObject.GetComponent<tk2dTextMesh> ().text = LanguageManager.GetText ("startscene.button.quests");
		GameObject.Find ("Quests").transform.FindChild ("shadow").gameObject.GetComponent<tk2dTextMesh> ().Commit ();
	}

	/// <summary>
	/// Picks the Amazon or Android settings prefab, creates it under UI at local y 1854, and
	/// renames it settingsMenu. The settings button is moved into the menu at (-512, -1845) with
	/// its collider off, so it travels with the menu, and batController.Active is called on it.
	/// </summary>
	void OpenSettings()
	{
		string prefab = string.Empty;
		if(ObscuredPrefs.GetBool ("isAmazon"))
		{
			prefab = "settingsMenuAmazon";
		} else {
			prefab = "settingsMenuAndroid";
		}

		if (!GameObject.Find (prefab)) 
		{
			GameObject settingsMenu = Instantiate(Resources.Load(prefab)) as GameObject;	
			settingsMenu.transform.parent = GameObject.Find ("UI").transform;
			settingsMenu.transform.localScale = new Vector3(1, 1, 1);
			settingsMenu.transform.localPosition = new Vector3(0, 1854, 0);
			settingsMenu.name = "settingsMenu";

			btnSettings.GetComponent<BoxCollider>().enabled = false;
			btnSettings.transform.parent = settingsMenu.transform;
			btnSettings.transform.localPosition = new Vector3(-512, -1845, btnSettings.transform.localPosition.z);
			btnSettings.GetComponent<batController> ().Active();
		}
	}
	
	/// <summary>
	/// The mode is saved under gameMode before the load, so the loaded scene can read it.
	/// </summary>
	void StartNormal()
	{
		ObscuredPrefs.SetString ("gameMode", "normal");
		ObscuredPrefs.Save ();
	
		StartCoroutine (CoLoadSceneGame("GameScene"));
	}	

	void StartTutorial()
	{
		ObscuredPrefs.SetString ("gameMode", "tutorial");
		ObscuredPrefs.Save ();

		StartCoroutine (CoLoadSceneGame("GameScene"));
	}

	/// <summary>
	/// With androidIsUnlocked set, a saved constructed game (key "gameStateSavedconstructed")
	/// resumes in GameScene; without a saved game, ConstructedScene opens. Without the flag,
	/// ConstructedScene always opens.
	/// </summary>
	void StartConstructed()
	{		
		bool unlocked = true;
		unlocked = ObscuredPrefs.GetBool ("androidIsUnlocked");				
		
		ObscuredPrefs.SetString ("gameMode", "constructed");
		ObscuredPrefs.Save ();
	
		if(unlocked)
		{
			if(ObscuredPrefs.GetBool ("gameStateSaved" + ObscuredPrefs.GetString ("gameMode")))
			{
				StartCoroutine (CoLoadSceneGame("GameScene"));
			} else {
				StartCoroutine (CoLoadSceneGame("ConstructedScene"));
			}
		} else {
			StartCoroutine (CoLoadSceneGame("ConstructedScene"));
		}
	}
	
	void OpenShop()
	{	
		StartCoroutine (CoLoadSceneGame("ShopScene"));
	}
	
	void OpenTrophy()
	{
		StartCoroutine (CoLoadSceneGame("TrophyScene"));
	}

	void OpenQuests()
	{		
		StartCoroutine (CoLoadSceneGame("QuestScene"));
	}
	
	/// <summary>
	/// Sets startTrader and fades out the ambience and game music before handing off to the builder
	/// selection scene.
	/// </summary>
	void OpenDungeonBuilder()
	{		
		ObscuredPrefs.SetBool ("startTrader", true);
	
		GameObject.Find ("TaverneAtmo").GetComponent<sharedAudio>().FadeOut();
		GameObject.Find ("MusicGame").GetComponent<sharedAudio>().FadeOut();
		StartCoroutine (CoLoadSceneGame("BuilderSelectionScene"));
	}

	/// <summary>
	/// Asks the dailyDungeonController on this object to check for a daily dungeon, then disables
	/// every button collider.
	/// </summary>
	void OpenDaily()
	{	
		gameObject.GetComponent<dailyDungeonController> ().CheckForDailyDungeon ();
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		foreach (GameObject button in buttons) {
			button.GetComponent<BoxCollider>().enabled = false;
		}
	}

	IEnumerator CoOpenUnlockMenu(string type)
	{
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		foreach (GameObject button in buttons) {
			button.GetComponent<BoxCollider>().enabled = false;
		}
	
		var unlockMenu = Resources.Load ("androidUnlockMenu");
	
		GameObject androidUnlockMenu = Instantiate(unlockMenu) as GameObject;
		androidUnlockMenu.transform.parent = GameObject.Find ("Scaler").transform;
		androidUnlockMenu.transform.localScale = new Vector3(1, 1, 1);
		androidUnlockMenu.transform.localPosition = new Vector3(0, 1900, 1);
	
		androidUnlockMenu.GetComponent<androidUnlockMenuController>().type = type;
		androidUnlockMenu.GetComponent<androidUnlockMenuController>().Setup();			
	
		yield return null;
	}

	/// <summary>
	/// Disables every button collider first so a second tap cannot start another load. It then
	/// stores the target in levelToLoad and passes the scene name to LoadLevel on the
	/// MainController. The single yield only makes this a coroutine, since all the work happens on
	/// its first step.
	/// </summary>
	IEnumerator CoLoadSceneGame(string scene)
	{
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		foreach (GameObject button in buttons) {
			button.GetComponent<BoxCollider>().enabled = false;
		}
		
		ObscuredPrefs.SetString ("levelToLoad", scene);
		ObscuredPrefs.Save ();
		
		GameObject.Find ("MainController").GetComponent<mainController> ().LoadLevel (scene);
		
		yield return null;			
	}

	/// <summary>
	/// The three locked handlers differ only in the type string passed to the locked menu:
	/// "constructed", "daily" or "builder".
	/// </summary>
	void StartConstructedLocked()
	{
		OpenLockedMenu ("constructed");		
	}

	void OpenDailyLocked()
	{
		OpenLockedMenu ("daily");			
	}

	void OpenDungeonBuilderLocked()
	{
		OpenLockedMenu ("builder");		
	}

	/// <summary>
	/// Blocks the buttons behind the menu, creates lockedMenu under Scaler at local y 1900, and
	/// sets its type before Setup so Setup can use it.
	/// </summary>
	void OpenLockedMenu(string type)
	{
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		foreach (GameObject button in buttons) {
			button.GetComponent<BoxCollider>().enabled = false;
		}

		GameObject lockedMenu = Instantiate(Resources.Load ("lockedMenu")) as GameObject;
		lockedMenu.transform.parent = GameObject.Find ("Scaler").transform;
		lockedMenu.transform.localScale = new Vector3(1, 1, 1);
		lockedMenu.transform.localPosition = new Vector3(0, 1900, 1);

		lockedMenu.GetComponent<lockedMenuController>().type = type;
		lockedMenu.GetComponent<lockedMenuController>().Setup();
	}
}
