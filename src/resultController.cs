/*
 * Builds and runs the end-of-run result screen: a book panel drops in, shows the run's gold,
 * streak progress and the saved top-ten list for the current game mode, and offers retry, back and
 * share buttons. StartResult must be called first because it caches the game controller (GC) that
 * every later step reads. It then calls DisplayScore, which updates the prefs-based records (high
 * scores, streak, totals, rate counter) and starts the CoDisplay animation coroutine. Win results
 * are packed into long integers for the Amazon or Google Play leaderboards. Each completion
 * handler unsubscribes itself and marks the matching synched flag in ObscuredPrefs on success.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Holoville.HOTween;

public class resultController : MonoBehaviour {
	
	/// <summary>
	/// Book sprite parts and buttons are assigned in the scene. bookTop0 to bookTop3 are shown one
	/// after another by CoDisplay after bookTop is destroyed.
	/// </summary>
	public GameObject bookTop;
	public GameObject bookTop0;
	public GameObject bookTop1;
	public GameObject bookTop2;
	public GameObject bookTop3;
	public GameObject bookBottomLeft;
	public GameObject bookBottomTop;
	public GameObject bookBottomBottom;
	public GameObject bookBottomRight;
	public GameObject bookBottomBg;
	public GameObject btnQuit;
	public GameObject btnRetry;
	public GameObject btnTweet;
	public GameObject unlockKeyIcon;
	public GameObject score;
	public GameObject scrollbg;
	public GameObject totalGoldText;

	/// <summary>
	/// A shadow created from Resources in StartResult, faded in and scaled by CoDisplay, then
	/// destroyed once the book lands.
	/// </summary>
	private GameObject bookShadow;
	/// <summary>
	/// The loading overlay, present only between EnableLoadOverlay and the end of CoDisoverlay
	/// fade; checked for existence so only one is ever created.
	/// </summary>
	private GameObject overlay;
	/// <summary>
	/// The cached game controller; it is null until StartResult runs.
	/// </summary>
	private gameController GC;

	/// <summary>
	/// The packed win score from DisplayScore (result digit, three gold digits, then the card ids),
	/// submitted to the normal or constructed leaderboard.
	/// </summary>
	private long newHighscore;
	/// <summary>
	/// The packed streak score: the streak gold, followed by the streak count zero-padded to six
	/// digits.
	/// </summary>
	private long newStreakHighscore;
	/// <summary>
	/// Google Play leaderboard ids, used only when the isAmazon pref is false.
	/// </summary>
	private string leaderboardIDNormal = "YOUR_NORMAL_LEADERBOARD_ID";
	private string leaderboardIDConstructed = "YOUR_CONSTRUCTED_LEADERBOARD_ID";
	private string leaderboardIDStreak = "YOUR_STREAK_LEADERBOARD_ID";
	/// <summary>
	/// Amazon leaderboard ids, used only when the isAmazon pref is true.
	/// </summary>
	private string amazonLeaderboardNormal = "goldNormalMode";
	private string amazonLeaderboardConstructed = "goldConstructedMode";
	private string amazonLeaderboardStreak = "goldStreakMode";

	/// <summary>
	/// The run outcome, set by the caller before StartResult. Only the exact string "win" counts as
	/// a win; any other value takes the loss branches.
	/// </summary>
	public string result;
	
	/// <summary>
	/// Caches GC, blocks board taps, localises and wires the three buttons by SendMessage method
	/// name, and stacks sprite sorting orders above the current highest layer. It then creates the
	/// shadow and fills the score through DisplayScore.
	/// </summary>
	public void StartResult() {
		GC = GameObject.Find("GameController").GetComponent<gameController>();
		GC.canTap = false;
		GA.API.Design.NewEvent("gameflow:end");
		// Renamed so other code can find this panel by name.
		gameObject.name = "resultMenu";

		btnRetry.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("result.retry");
		btnRetry.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		
		btnQuit.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("result.back");
		btnQuit.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		
		btnTweet.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("result.share");
		btnTweet.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		
		// tk2dUIItem calls these method names on this object by SendMessage, so renaming Retry,
		// Quit or Tweet breaks the buttons without a compile error.
		btnRetry.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnRetry.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Retry";
		btnQuit.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnQuit.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Quit";
		btnTweet.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnTweet.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Tweet";

		// Sorting orders are relative to this base. Frames and backgrounds sit at +1, content and
		// buttons at +2, button text at +3, and bookTop at +15 so it covers everything while it
		// falls.
		int nextLayer = GC.GetNextHighestSortLayer();

		bookTop.GetComponent<tk2dSprite>().SortingOrder = nextLayer+15;
		bookBottomTop.GetComponent<tk2dSprite>().SortingOrder = nextLayer+1;
		bookBottomBottom.GetComponent<tk2dSprite>().SortingOrder = nextLayer+1;
		bookBottomLeft.GetComponent<tk2dSprite>().SortingOrder = nextLayer+1;
		bookBottomRight.GetComponent<tk2dSprite>().SortingOrder = nextLayer+1;
		bookBottomBg.GetComponent<tk2dSlicedSprite>().SortingOrder = nextLayer+1;

		score.GetComponent<tk2dTextMesh>().SortingOrder = nextLayer+2;
		btnRetry.GetComponent<tk2dSprite>().SortingOrder = nextLayer+2;
		btnRetry.transform.FindChild("text").GetComponent<tk2dTextMesh>().SortingOrder = nextLayer+3;
		btnQuit.GetComponent<tk2dSprite>().SortingOrder = nextLayer+2;
		btnQuit.transform.FindChild("text").GetComponent<tk2dTextMesh>().SortingOrder = nextLayer+3;
		btnQuit.transform.FindChild("shadow").GetComponent<tk2dSprite>().SortingOrder = nextLayer+1;
		btnTweet.GetComponent<tk2dSprite>().SortingOrder = nextLayer+2;
		btnTweet.transform.FindChild("text").GetComponent<tk2dTextMesh>().SortingOrder = nextLayer+3;
		scrollbg.GetComponent<tk2dSlicedSprite>().SortingOrder = nextLayer+2;
		
		// These later book frames stay hidden until CoDisplay reveals them in turn.
		bookTop1.SetActive(false);
		bookTop2.SetActive(false);
		bookTop3.SetActive(false);
		
		bookShadow = Instantiate(Resources.Load("bookShadow")) as GameObject;
		bookShadow.transform.parent = GameObject.Find("Layout").transform;
		bookShadow.transform.localScale = new Vector3(1, 1, 1);
		bookShadow.transform.localPosition = new Vector3(5, -1443, -1);
		// The shadow starts fully transparent and at 0.3 scale. CoDisplay fades it to full alpha
		// and grows it to scale 1 as the book drops.
		bookShadow.GetComponent<tk2dSprite>().color = new Color32(1, 1, 1, 0);
		bookShadow.GetComponent<tk2dSprite>().SortingOrder = 15;
		bookShadow.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);

		DisplayScore();
	}
	
	/// <summary>
	/// Button target for the share button; the work runs as a coroutine because it waits on a web
	/// request.
	/// </summary>
	void Tweet() {
		StartCoroutine(CoTweet());
	}
	
	/// <summary>
	/// Requests a share image built from the gold, the five special card ids and the result, then
	/// opens the Android share intent. If the download reports an error, nothing is shared.
	/// </summary>
	IEnumerator CoTweet() {
		// Read before the yield so the message uses the gold value from when sharing began.
		int gold = GC.gold;
		
		string imageString = "?score=";
		imageString += GC.gold.ToString();
		// Indexes 0 to 4 are read directly, so specialCardsList must hold at least five entries or
		// this throws.
		imageString += "&card0="+GC.specialCardsList[0]+"&card1="+GC.specialCardsList[1]+"&card2="+GC.specialCardsList[2]+"&card3="+GC.specialCardsList[3]+"&card4="+GC.specialCardsList[4];
		imageString += "&result=" + result;
		
		String url = "http://www.game-studio.example/CardCrawlTwitterImage/index.php" + imageString;
        
		WWW www = new WWW(url);
        yield return www;

        if (String.IsNullOrEmpty(www.error) ) {
			int imgHeight = www.texture.height;
			int imgWidth = www.texture.width;
			string msg = String.Empty;
			string platform = "iOS";
			if(ObscuredPrefs.GetBool("isAmazon")) platform = "Amazon";
			else platform = "Android";
			
			if(result == "win") msg = "I survived and collected "+gold+" gold in @ExampleGame for "+platform+"! www.game-site.example";
			else msg = "I died and collected "+gold+" gold in @ExampleGame for "+platform+"! www.game-site.example";
			
			// A returned texture of 8 by 8 pixels is taken as no usable image, and only the text
			// is shared.
			if (imgHeight == 8 && imgWidth == 8) {
				AndroidSocialGate.StartShareIntent("Card Crawl", msg, String.Empty);
			} else {
				AndroidSocialGate.StartShareIntent("Card Crawl", msg, www.texture, String.Empty);
			}
        }
		yield return null;
	}
	
	/// <summary>
	/// Handler for the iOS Twitter post result. It unsubscribes itself, then removes the loading
	/// overlay either way; the analytics event is logged only on success and only while GameScene
	/// still exists.
	/// </summary>
	void OnTwitterPostResult(ISN_Result result) {
        IOSSocialManager.OnTwitterPostResult -= OnTwitterPostResult;
        print("Event Twitter complete: " + result.IsSucceeded);
        if(GameObject.Find("GameScene")) {
        	if(result.IsFailed) {
        		DisableLoadOverlay();			
        	} else {
        		GA.API.Design.NewEvent("gamesocial:tweet");
				DisableLoadOverlay();
        	}
        }
	}
	
	/// <summary>
	/// Creates the semi-transparent loading overlay under the upper-centre camera anchor at sorting
	/// order 99. It fades alpha from 0 to 0.5 over 0.2 seconds and does nothing if an overlay
	/// already exists.
	/// </summary>
	void EnableLoadOverlay() {
		if(!overlay) {
			overlay = Instantiate(Resources.Load("loadOverlay")) as GameObject;
			overlay.transform.parent = GameObject.Find("tk2dCamera/Anchor (UpperCenter)").transform;
			overlay.transform.localPosition = new Vector3(0, 0, -2);
			tk2dSlicedSprite overlayComp = overlay.GetComponent<tk2dSlicedSprite>();
			overlayComp.SortingOrder = 99;
			overlayComp.color = new Color32(0, 0, 0, 0);
			HOTween.To(overlayComp, 0.2f, new TweenParms().Prop("color", new Color(overlayComp.color.b, overlayComp.color.g, overlayComp.color.b, 0.5f)));
		}
	}
	
	void DisableLoadOverlay() {
		StartCoroutine(CoDisableLoadOverlay());
	}
	
	/// <summary>
	/// Fades the overlay to zero alpha over 0.2 seconds, then destroys it after the fade has
	/// finished.
	/// </summary>
	IEnumerator CoDisableLoadOverlay() {
		if(overlay) {
			tk2dSlicedSprite overlayComp = overlay.GetComponent<tk2dSlicedSprite>();
			HOTween.To(overlayComp, 0.2f, new TweenParms().Prop("color", new Color(overlayComp.color.b, overlayComp.color.g, overlayComp.color.b, 0)));
			yield return new WaitForSeconds(0.2f);
			Destroy(overlay);
		}
	}
	
	/// <summary>
	/// Submits newStreakHighscore. On Amazon it submits at once if the service is ready, otherwise
	/// it starts Init and submits from HandleServiceReadyEventStreak. On Google Play it submits
	/// only while connected; otherwise nothing is sent, and the synched flag set to false in
	/// DisplayScore stays false.
	/// </summary>
	void ReportStreakHighscoreToGameCenter() {
		print ("report streak highscore");
		if(ObscuredPrefs.GetBool("isAmazon")) {
			if(AGSClient.IsServiceReady()) {
				// The completion handler is attached before submitting and removes itself when
				// called, so each report triggers exactly one callback run.
				AGSLeaderboardsClient.SubmitScoreCompleted += OnStreakScoreSubmitedAmazon;
				AGSLeaderboardsClient.SubmitScore(amazonLeaderboardStreak, newStreakHighscore);
			} else {
				AGSClient.ServiceReadyEvent += HandleServiceReadyEventStreak;
				AGSClient.Init();			
			}
		} else {
			if(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) { 
				GooglePlayManager.ActionScoreSubmited += OnStreakScoreSubmitedAndroid;
				GooglePlayManager.instance.SubmitScoreById(leaderboardIDStreak, newStreakHighscore);
			}
		}
	}

	/// <summary>
	/// Same flow as the streak report, but the leaderboard is chosen by the gameMode pref. Only
	/// "normal" and "constructed" map to a leaderboard.
	/// </summary>
	void ReportHighscoreToGameCenter() {
		print ("report highscore");
		if(!ObscuredPrefs.GetBool("isAmazon")) {
			if(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) { 
				GooglePlayManager.ActionScoreSubmited += OnScoreSubmitedAndroid;
				if(ObscuredPrefs.GetString("gameMode") == "normal") {
					GooglePlayManager.instance.SubmitScoreById(leaderboardIDNormal, newHighscore);
				} else if(ObscuredPrefs.GetString("gameMode") == "constructed"){
					GooglePlayManager.instance.SubmitScoreById(leaderboardIDConstructed, newHighscore);
				}
			}
		} else {
			if(AGSClient.IsServiceReady()) {
				AGSLeaderboardsClient.SubmitScoreCompleted += OnScoreSubmitedAmazon;
				if(ObscuredPrefs.GetString("gameMode") == "normal") {
					AGSLeaderboardsClient.SubmitScore(amazonLeaderboardNormal, newHighscore);
				} else if(ObscuredPrefs.GetString("gameMode") == "constructed") {
					AGSLeaderboardsClient.SubmitScore(amazonLeaderboardConstructed, newHighscore);
				}
			} else {
				AGSClient.ServiceReadyEvent += HandleServiceReadyEvent;
				AGSClient.Init();			
			}
		}
	}

	/// <summary>
	/// Runs once the Amazon service becomes ready after Init. It unsubscribes itself so a later
	/// ready event does not resubmit, records that the player has authenticated, and submits
	/// newHighscore to the mode's leaderboard.
	/// </summary>
	void HandleServiceReadyEvent()
	{
		AGSClient.ServiceReadyEvent -= HandleServiceReadyEvent;
		print("AutoLogin");
		ObscuredPrefs.SetBool("playerAuthBefore", true);
		ObscuredPrefs.Save();
		AGSLeaderboardsClient.SubmitScoreCompleted += OnScoreSubmitedAmazon;
		if(ObscuredPrefs.GetString("gameMode") == "normal") {
			AGSLeaderboardsClient.SubmitScore(amazonLeaderboardNormal, newHighscore);
		} else if(ObscuredPrefs.GetString("gameMode") == "constructed") {
			AGSLeaderboardsClient.SubmitScore(amazonLeaderboardConstructed, newHighscore);
		}
	}
	
	/// <summary>
	/// Streak version of HandleServiceReadyEvent; it submits newStreakHighscore to the streak
	/// leaderboard.
	/// </summary>
	void HandleServiceReadyEventStreak()
	{
		AGSClient.ServiceReadyEvent -= HandleServiceReadyEventStreak;
		ObscuredPrefs.SetBool("playerAuthBefore", true);
		ObscuredPrefs.Save();
		AGSLeaderboardsClient.SubmitScoreCompleted += OnStreakScoreSubmitedAmazon;
		AGSLeaderboardsClient.SubmitScore(amazonLeaderboardStreak, newStreakHighscore);
	}

    /// <summary>
    /// On a successful Amazon submission, marks the current mode's last high score as synched. The
    /// key includes the gameMode pref, so it must match the key DisplayScore cleared.
    /// </summary>
    void OnScoreSubmitedAmazon(AGSSubmitScoreResponse result) {
		AGSLeaderboardsClient.SubmitScoreCompleted -= OnScoreSubmitedAmazon;
		if (!result.IsError())
		{
			ObscuredPrefs.SetBool("amazonScoreSubmitted", true);
			ObscuredPrefs.SetBool("amazonLastHighscoreSynched"+ObscuredPrefs.GetString("gameMode"), true);
			ObscuredPrefs.Save();
		}
    }

    void OnStreakScoreSubmitedAmazon(AGSSubmitScoreResponse result) {
		AGSLeaderboardsClient.SubmitScoreCompleted -= OnStreakScoreSubmitedAmazon;
		if (!result.IsError())
		{
			ObscuredPrefs.SetBool("amazonLastStreakHighscoreSynched", true);
			ObscuredPrefs.Save();
		}
	}
	/// <summary>
	/// Google Play counterpart of OnScoreSubmitedAmazon. A failed submission leaves the synched
	/// flag false.
	/// </summary>
	void OnScoreSubmitedAndroid(GP_LeaderboardResult result) {
		GooglePlayManager.ActionScoreSubmited -= OnScoreSubmitedAndroid;

		if(result.isSuccess) {
			ObscuredPrefs.SetBool("androidScoreSubmitted", true);
			ObscuredPrefs.SetBool("lastHighscoreSynchedAndroid"+ObscuredPrefs.GetString("gameMode"), true);
			ObscuredPrefs.Save();
		} else {
			
		}
	}

	void OnStreakScoreSubmitedAndroid(GP_LeaderboardResult result) {
		GooglePlayManager.ActionScoreSubmited -= OnStreakScoreSubmitedAndroid;

		if(result.isSuccess) {
			Debug.Log("Streak Score Submited");
			ObscuredPrefs.SetBool("androidLastStreakHighscoreSynched", true);
			ObscuredPrefs.Save();
		} else {
			
		}
	}

	/// <summary>
	/// Game Center streak submission result; marks the streak high score as synched on success.
	/// </summary>
	void OnStreakScoreSubmitted (ISN_Result result) {
		GameCenterManager.OnScoreSubmitted -= OnStreakScoreSubmitted;
		if(result.IsSucceeded) {
			Debug.Log("Score Submited");
			ObscuredPrefs.SetBool("lastStreakHighscoreSynched", true);
			ObscuredPrefs.Save();
		} else {
			
		}
	}

	/// <summary>
	/// After a successful Game Center sign-in, records the authentication and reports
	/// newStreakHighscore to the streak board. It subscribes the result handler first.
	/// </summary>
	void OnStreakAuthFinished (ISN_Result res) {
		GameCenterManager.OnAuthFinished -= OnStreakAuthFinished;

		if(res.IsSucceeded) {
			ObscuredPrefs.SetBool("playerAuthBefore", true);
			ObscuredPrefs.Save();
			GameCenterManager.OnScoreSubmitted += OnStreakScoreSubmitted;
			
			GameCenterManager.ReportScore(newStreakHighscore, "goldStreakMode");

		} else {
			
		}
	}

	/// <summary>
	/// Game Center submission result for the mode high score; sets the per-mode synched flag on
	/// success.
	/// </summary>
	void OnScoreSubmitted (ISN_Result result) {
		GameCenterManager.OnScoreSubmitted -= OnScoreSubmitted;
		if(result.IsSucceeded) {
			Debug.Log("Score Submited");
			ObscuredPrefs.SetBool("gamecenterScoreSubmitted", true);
			ObscuredPrefs.SetBool("lastHighscoreSynched"+ObscuredPrefs.GetString("gameMode"), true);
			ObscuredPrefs.Save();
		} else {
			
		}
	}

	/// <summary>
	/// After a successful Game Center sign-in, reports newHighscore to the board that matches the
	/// gameMode pref.
	/// </summary>
	void OnAuthFinished (ISN_Result res) {
		GameCenterManager.OnAuthFinished -= OnAuthFinished;
		if(res.IsSucceeded) {
			ObscuredPrefs.SetBool("playerAuthBefore", true);
			ObscuredPrefs.Save();
			GameCenterManager.OnScoreSubmitted += OnScoreSubmitted;
			
			if(ObscuredPrefs.GetString("gameMode") == "normal") {
				GameCenterManager.ReportScore(newHighscore, "goldNormalMode");
			} else if(ObscuredPrefs.GetString("gameMode") == "constructed") {
				GameCenterManager.ReportScore(newHighscore, "goldConstructedMode");
			}
		} else {
		}
	}

	/// <summary>
	/// Computes and shows this run's result text, updates the streak, the high-score list and the
	/// totals, fills the top-ten list, reports new scores, and finally starts the drop animation.
	/// It relies on GC being set by StartResult.
	/// </summary>
	public void DisplayScore() {
		int gold = GC.gold;
		int totalCards = GC.deck.Count;
		int bonus = 0;
		
		// Disables every card's collider and pulls the card to z = -1, so cards on the board can
		// no longer be tapped behind the panel.
		GameObject[] cards = GameObject.FindGameObjectsWithTag("card");
		
		foreach(GameObject card in cards) {
			card.GetComponent<BoxCollider>().enabled = false;
			card.transform.localPosition = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y, -1);
		}
		
		string scoreString = String.Empty;
		
		if(result == "win") {
			GA.API.Design.NewEvent("gameresult:win");
			scoreString += LanguageManager.GetText("result.win");
			scoreString += gold + " ";
			scoreString += LanguageManager.GetText("game.gold");
			// Gold above 54 earns a bonus of twice the excess. For example, 60 gold gives (60 -
			// 54) * 2 = 12 bonus, which is added to totalGold later on a win only.
			if(gold > 54) {
				scoreString += " / ";
				bonus = (gold-54)*2;
				scoreString += LanguageManager.GetText("result.bonus")+": "+bonus+" "+LanguageManager.GetText("game.gold");
			}
		} else {
			GA.API.Design.NewEvent("gameresult:loose");
			// On a loss the text shows the number of cards still in the deck rather than gold.
			scoreString = LanguageManager.GetText("result.lose") +" "+(totalCards);
		}

		// Streak tracking applies only in normal mode and only when every entry in the
		// comma-separated specialCardUnlocked pref differs from "0"; otherwise a hint to unlock
		// the streak is appended.
		if(ObscuredPrefs.GetString("gameMode") == "normal") {
			List<string> specialCardsUnlocked = ObscuredPrefs.GetString("specialCardUnlocked").Split(',').ToList();
			bool allCardsUnlocked = true;
			
			foreach(string unlocked in specialCardsUnlocked) {
				if(unlocked == "0") allCardsUnlocked = false;
			}
				
			if(allCardsUnlocked) {
				if(result == "win") {
					// A win adds the run's gold to the running streak score, extends the streak by
					// one and raises longestStreak if it is now exceeded.
					ObscuredPrefs.SetInt("streakScore", ObscuredPrefs.GetInt("streakScore")+gold);
					ObscuredPrefs.SetInt("streak", ObscuredPrefs.GetInt("streak")+1);
					if(ObscuredPrefs.GetInt("longestStreak") < ObscuredPrefs.GetInt("streak")) ObscuredPrefs.SetInt("longestStreak", ObscuredPrefs.GetInt("streak"));
					ObscuredPrefs.Save();
					GC.UpdateStreakUI();

					// The quest is marked done the first time the streak score reaches 500, so its
					// box appears only once.
					if(ObscuredPrefs.GetInt("streakScore") >= 500 && !ObscuredPrefs.GetBool("avatarQuestBottomDone2")) {
						ObscuredPrefs.SetBool("avatarQuestBottomDone2", true);
						ObscuredPrefs.Save();
						GC.DisplayQuestBox(false, false, 2);
					}

					scoreString += LanguageManager.GetText("result.streak")+ObscuredPrefs.GetInt("streakScore")+" in "+ObscuredPrefs.GetInt("streak")+" ";
					if(ObscuredPrefs.GetInt("streak") > 1) scoreString += LanguageManager.GetText("result.games");
					else scoreString += LanguageManager.GetText("result.game");
					
					string streakScoreString = String.Empty;
					streakScoreString += ObscuredPrefs.GetInt("streakScore").ToString();
					// The streak count is padded to six digits after the score. For example, score
					// 640 with streak 3 gives "640" + "000003" = 640000003, so the leaderboard
					// orders by streak gold first and streak length second.
					if(ObscuredPrefs.GetInt("streak") < 10) streakScoreString += "00000"+ObscuredPrefs.GetInt("streak");
					else if(ObscuredPrefs.GetInt("streak") < 100) streakScoreString += "0000"+ObscuredPrefs.GetInt("streak");
					else if(ObscuredPrefs.GetInt("streak") < 1000) streakScoreString += "000"+ObscuredPrefs.GetInt("streak");
					else if(ObscuredPrefs.GetInt("streak") < 10000) streakScoreString += "00"+ObscuredPrefs.GetInt("streak");
					else if(ObscuredPrefs.GetInt("streak") < 100000) streakScoreString += "0"+ObscuredPrefs.GetInt("streak");
					else streakScoreString += ObscuredPrefs.GetInt("streak");

					// The packed value is stored unsynched before submission. The completion
					// handlers set the flag back to true only on success.
					if(ObscuredPrefs.GetBool("isAmazon")) {
						ObscuredPrefs.SetString("amazonLastStreakHighscore", streakScoreString);
						ObscuredPrefs.SetBool("amazonLastStreakHighscoreSynched", false);
					} else {
						ObscuredPrefs.SetString("androidLastStreakHighscore", streakScoreString);
						ObscuredPrefs.SetBool("androidLastStreakHighscoreSynched", false);
					}
					ObscuredPrefs.Save();
					newStreakHighscore = long.Parse(streakScoreString);

					ReportStreakHighscoreToGameCenter();
				} else {
					// A loss ends the streak. The text and the best-streak check use
					// streakScoreTemp and streakTemp from prefs. A zero streakScoreTemp adds no
					// streak text.
					if(ObscuredPrefs.GetInt("streakScoreTemp") == 0) {
					} else {
						scoreString += LanguageManager.GetText("result.streak")+ObscuredPrefs.GetInt("streakScoreTemp")+" in "+ObscuredPrefs.GetInt("streakTemp")+" ";
						if(ObscuredPrefs.GetInt("streakTemp") > 1) scoreString += LanguageManager.GetText("result.games");
						else scoreString += LanguageManager.GetText("result.game");
					}
					
					// A popup appears only when the ended streak beats the stored streakHighscore.
					// The popup coroutine waits three seconds, while the new best is saved
					// immediately.
					if(ObscuredPrefs.GetInt("streakHighscore") < ObscuredPrefs.GetInt("streakScoreTemp")) {
						StartCoroutine(CoDisplayGamecenterPopUp(ObscuredPrefs.GetInt("streakScoreTemp"), ObscuredPrefs.GetInt("streakTemp"), true));
						ObscuredPrefs.SetInt("streakHighscore", ObscuredPrefs.GetInt("streakScoreTemp"));
					}
					// All four streak counters are reset together, so the next win starts a fresh
					// streak.
					ObscuredPrefs.SetInt("streakScore", 0);
					ObscuredPrefs.SetInt("streak", 0);
					ObscuredPrefs.SetInt("streakScoreTemp", 0);
					ObscuredPrefs.SetInt("streakTemp", 0);
					
					ObscuredPrefs.Save();
				}
			} else {
				scoreString += LanguageManager.GetText("result.unlockstreak");
			}
		}
		score.GetComponent<tk2dTextMesh>().text = scoreString;
		score.GetComponent<tk2dTextMesh>().Commit();
		
		GameObject playerItem = GameObject.Find("playerItem");
		int nextLayer = GC.GetNextHighestSortLayer();
		// The player's row shows sprite "H" for a win and "M" for a loss. The same first-digit
		// rule is used for saved rows further down.
		if(result == "win") playerItem.transform.FindChild("icon").GetComponent<tk2dSprite>().SetSprite("H");		
		else playerItem.transform.FindChild("icon").GetComponent<tk2dSprite>().SetSprite("M");

		playerItem.transform.FindChild("icon").GetComponent<tk2dSprite>().SortingOrder = nextLayer+2;
		playerItem.transform.FindChild("scoreText").GetComponent<tk2dTextMesh>().text = "$"+gold.ToString();
		playerItem.transform.FindChild("scoreText").GetComponent<tk2dTextMesh>().Commit();
		playerItem.transform.FindChild("scoreText").GetComponent<tk2dTextMesh>().SortingOrder = nextLayer+2;
		GameObject card1 = playerItem.transform.FindChild("cardIcon0").gameObject;
		GameObject card2 = playerItem.transform.FindChild("cardIcon1").gameObject;
		GameObject card3 = playerItem.transform.FindChild("cardIcon2").gameObject;
		GameObject card4 = playerItem.transform.FindChild("cardIcon3").gameObject;
		GameObject card5 = playerItem.transform.FindChild("cardIcon4").gameObject;

		// Special card ids index specialCardTypes.cardTypes directly to pick each icon sprite.
		card1.GetComponent<tk2dSprite>().SetSprite(specialCardTypes.cardTypes[GC.specialCardsList[0]]);
		card1.GetComponent<tk2dSprite>().SortingOrder = nextLayer+3;
		card2.GetComponent<tk2dSprite>().SetSprite(specialCardTypes.cardTypes[GC.specialCardsList[1]]);
		card2.GetComponent<tk2dSprite>().SortingOrder = nextLayer+3;
		card3.GetComponent<tk2dSprite>().SetSprite(specialCardTypes.cardTypes[GC.specialCardsList[2]]);
		card3.GetComponent<tk2dSprite>().SortingOrder = nextLayer+3;
		card4.GetComponent<tk2dSprite>().SetSprite(specialCardTypes.cardTypes[GC.specialCardsList[3]]);
		card4.GetComponent<tk2dSprite>().SortingOrder = nextLayer+3;
		card5.GetComponent<tk2dSprite>().SetSprite(specialCardTypes.cardTypes[GC.specialCardsList[4]]);
		card5.GetComponent<tk2dSprite>().SortingOrder = nextLayer+3;

		// Builds this run's packed score: a leading 2 for a win or 1 for a loss, then gold padded
		// to three digits. The leading digit makes every win outrank every loss once the list is
		// sorted.
		List<long> savedHighscores = new List<long>();
		string myScoreString = String.Empty;
		if(result == "win") myScoreString += "2"; else myScoreString += "1";
		if(gold < 10) myScoreString += "00"+gold;
		else if(gold < 100) myScoreString += "0"+gold;
		else myScoreString += gold.ToString();

		// Card ids are appended with two digits each on Amazon and three digits each elsewhere.
		// For example, a win with 37 gold and cards 3, 12, 0, 45, 7 gives 2037003012000045007 off
		// Amazon, or 20370312004507 on Amazon.
		if(ObscuredPrefs.GetBool("isAmazon")) {
			for(int i=0;i<GC.specialCardsList.Count;i++) {
				if(GC.specialCardsList[i] < 10) myScoreString += "0"+GC.specialCardsList[i];
				else if(GC.specialCardsList[i] < 100) myScoreString += GC.specialCardsList[i];
			}
		} else {
			for(int i=0;i<GC.specialCardsList.Count;i++) {
				if(GC.specialCardsList[i] < 10) myScoreString += "00"+GC.specialCardsList[i];
				else if(GC.specialCardsList[i] < 100) myScoreString += "0"+GC.specialCardsList[i];
			}
		}

		// Saved scores are stored per game mode as a comma-separated list of packed longs. When
		// the list exists, each entry is drawn as a row; when it is empty, no rows are drawn.
		if(!String.IsNullOrEmpty(ObscuredPrefs.GetString("highscore"+ObscuredPrefs.GetString("gameMode")))) {
			string[] splitData = ObscuredPrefs.GetString("highscore"+ObscuredPrefs.GetString("gameMode")).Split(',');
			for(var i=0;i<splitData.Length;i++) {
				 savedHighscores.Add(long.Parse(splitData[i]));
			}

			// Rows start at (56, -80) in the scroll content and step 146 units down per entry.
			int nextPositionX = 56;
			int nextPositionY = -80;

			for(int i=0;i<savedHighscores.Count;i++) {
				GameObject item = Instantiate(Resources.Load("resultItem")) as GameObject;
				item.transform.parent = GameObject.Find("Content").transform;
				item.transform.localPosition = new Vector3(nextPositionX, nextPositionY, 1);
				item.transform.localScale = new Vector3(1, 1, 1);

				// Decodes a packed score by position, mirroring how it was packed. The first digit
				// gives the result, digits 1 to 3 the gold, and the card ids start at index 4 with
				// the platform's id width. For example, 2037003012000045007 yields gold 37 and
				// cards 3, 12, 0, 45 and 7.
				string resultDigit = savedHighscores[i].ToString();
				resultDigit = resultDigit[0].ToString();
				if(int.Parse(resultDigit) == 1) {
					item.transform.FindChild("icon").GetComponent<tk2dSprite>().SetSprite("M");
				} else {
					item.transform.FindChild("icon").GetComponent<tk2dSprite>().SetSprite("H");
				}
				item.transform.FindChild("icon").GetComponent<tk2dSprite>().SortingOrder = nextLayer+2;

				string goldDigits = savedHighscores[i].ToString();
				goldDigits = goldDigits.Substring(1, 3);
				int goldScore = int.Parse(goldDigits);
				item.transform.FindChild("scoreText").GetComponent<tk2dTextMesh>().text = "$"+goldScore.ToString();
				item.transform.FindChild("scoreText").GetComponent<tk2dTextMesh>().Commit();
				item.transform.FindChild("scoreText").GetComponent<tk2dTextMesh>().SortingOrder = nextLayer+2;
				string packedScore = savedHighscores[i].ToString();

				card1 = item.transform.FindChild("cardIcon0").gameObject;
				card2 = item.transform.FindChild("cardIcon1").gameObject;
				card3 = item.transform.FindChild("cardIcon2").gameObject;
				card4 = item.transform.FindChild("cardIcon3").gameObject;
				card5 = item.transform.FindChild("cardIcon4").gameObject;

				int cardId1 = 0;
				int cardId2 = 0;
				int cardId3 = 0;
				int cardId4 = 0;
				int cardId5 = 0;

				if(ObscuredPrefs.GetBool("isAmazon")) {
					cardId1 = int.Parse(packedScore.Substring(4, 2));
					cardId2 = int.Parse(packedScore.Substring(6, 2));
					cardId3 = int.Parse(packedScore.Substring(8, 2));
					cardId4 = int.Parse(packedScore.Substring(10, 2));
					cardId5 = int.Parse(packedScore.Substring(12, 2));
				} else {
					cardId1 = int.Parse(packedScore.Substring(4, 3));
					cardId2 = int.Parse(packedScore.Substring(7, 3));
					cardId3 = int.Parse(packedScore.Substring(10, 3));
					cardId4 = int.Parse(packedScore.Substring(13, 3));
					cardId5 = int.Parse(packedScore.Substring(16, 3));
				}
				
				card1.GetComponent<tk2dSprite>().SetSprite(specialCardTypes.cardTypes[cardId1]);
				card1.GetComponent<tk2dSprite>().SortingOrder = nextLayer+3;
				card2.GetComponent<tk2dSprite>().SetSprite(specialCardTypes.cardTypes[cardId2]);
				card2.GetComponent<tk2dSprite>().SortingOrder = nextLayer+3;
				card3.GetComponent<tk2dSprite>().SetSprite(specialCardTypes.cardTypes[cardId3]);
				card3.GetComponent<tk2dSprite>().SortingOrder = nextLayer+3;
				card4.GetComponent<tk2dSprite>().SetSprite(specialCardTypes.cardTypes[cardId4]);
				card4.GetComponent<tk2dSprite>().SortingOrder = nextLayer+3;
				card5.GetComponent<tk2dSprite>().SetSprite(specialCardTypes.cardTypes[cardId5]);
				card5.GetComponent<tk2dSprite>().SortingOrder = nextLayer+3;

				// Only rows before the last one get a divider raised above the content layer.
				if(i != (savedHighscores.Count-1)) item.transform.FindChild("divider").GetComponent<tk2dSprite>().SortingOrder = nextLayer+3;

				nextPositionY -= 146;
			}	
			// Content length is recalculated after all rows have been added, so scrolling covers
			// the new rows.
			GameObject.Find("ScrollableArea_Vertical").GetComponent<tk2dUIScrollableArea>().CalculateContentLength(10f);

		} else {

		}
		
		// High-score reporting happens only on wins. Every win is stored and submitted; the popup
		// appears only when the packed score beats savedHighscores[0], which is the best entry
		// because the list is saved in descending order. A first-ever entry always shows the
		// popup.
		if(result == "win") {
			if(savedHighscores.Count > 0) {
				if(long.Parse(myScoreString) > savedHighscores[0]) StartCoroutine(CoDisplayGamecenterPopUp(gold, 0, false));

				if(ObscuredPrefs.GetBool("isAmazon")) {
					ObscuredPrefs.SetString("amazonLastHighscore"+ObscuredPrefs.GetString("gameMode"), myScoreString);
					ObscuredPrefs.SetBool("amazonLastHighscoreSynched"+ObscuredPrefs.GetString("gameMode"), false);
				} else {
					ObscuredPrefs.SetString("lastHighscoreAndroid"+ObscuredPrefs.GetString("gameMode"), myScoreString);
					ObscuredPrefs.SetBool("lastHighscoreSynchedAndroid"+ObscuredPrefs.GetString("gameMode"), false);
				}
				ObscuredPrefs.Save();
				newHighscore = long.Parse(myScoreString);
				ReportHighscoreToGameCenter();
			} else {
				StartCoroutine(CoDisplayGamecenterPopUp(gold, 0, false));

				if(ObscuredPrefs.GetBool("isAmazon")) {
					ObscuredPrefs.SetString("amazonLastHighscore"+ObscuredPrefs.GetString("gameMode"), myScoreString);
					ObscuredPrefs.SetBool("amazonLastHighscoreSynched"+ObscuredPrefs.GetString("gameMode"), false);
				} else {
					ObscuredPrefs.SetString("lastHighscoreAndroid"+ObscuredPrefs.GetString("gameMode"), myScoreString);
					ObscuredPrefs.SetBool("lastHighscoreSynchedAndroid"+ObscuredPrefs.GetString("gameMode"), false);
				}
				ObscuredPrefs.Save();
				newHighscore = long.Parse(myScoreString);
				ReportHighscoreToGameCenter();
			}
		}
		
		// The new score is inserted and the list is sorted in descending order. An 11th entry is
		// dropped, so the saved list keeps the top ten. Losses are inserted too.
		savedHighscores.Add(long.Parse(myScoreString));
		savedHighscores.Sort();
		savedHighscores.Reverse();
		
		if(savedHighscores.Count == 11) {
			savedHighscores.RemoveAt(savedHighscores.Count-1);
		}
		
		string savedHighscoreString = "";
		
		// Joins the list back into the comma-separated form that the parser above expects, with no
		// trailing comma.
		for(int i=0;i<savedHighscores.Count;i++) {
			if(i < savedHighscores.Count-1) {
				savedHighscoreString += savedHighscores[i].ToString();
				savedHighscoreString += ",";
			} else {
				savedHighscoreString += savedHighscores[i].ToString();
			}
		}
		
		ObscuredPrefs.SetString("highscore"+ObscuredPrefs.GetString("gameMode"), savedHighscoreString);
		ObscuredPrefs.Save();
		

		// Only wins increase the win counter and the lifetime gold; that gold includes the bonus.
		if(result == "win") {
			ObscuredPrefs.SetInt("totalWins", ObscuredPrefs.GetInt("totalWins")+1);
			ObscuredPrefs.SetInt("totalGold", ObscuredPrefs.GetInt("totalGold")+gold+bonus);
			ObscuredPrefs.Save();
		}

		// When Layout sits at y = 0, the total-gold label is moved to y = 1180.
		if(GameObject.Find("Layout").transform.localPosition.y == 0) {
			totalGoldText.transform.localPosition = new Vector3(totalGoldText.transform.localPosition.x, 1180, totalGoldText.transform.localPosition.z);
		}
		totalGoldText.GetComponent<tk2dTextMesh>().text = "^1$^0^2"+ObscuredPrefs.GetInt("totalGold").ToString()+"^0";
		totalGoldText.GetComponent<tk2dTextMesh>().Commit();

		// The key icon is hidden unless a card unlock is currently available; otherwise it is
		// raised above the panel content.
		if(!checkCardUnlockAvailable.CheckIfCardUnlockAvailable()) unlockKeyIcon.SetActive(false);
		else unlockKeyIcon.GetComponent<tk2dSprite>().SortingOrder = nextLayer+5;

		StartCoroutine(CoDisplay(result));

	}

	/// <summary>
	/// After a three-second delay, shows the popup with the score. For streaks it also passes the
	/// streak count and the streak flag. Win callers pass 0 for streak and false for isStreak.
	/// </summary>
	IEnumerator CoDisplayGamecenterPopUp(int gold, int streak, bool isStreak) {
		yield return new WaitForSeconds(3f);

		GameObject gamecenterPopup = Instantiate(Resources.Load("gamecenterPopup")) as GameObject;
		gamecenterPopup.transform.parent = GameObject.Find("Scaler").transform;
		gamecenterPopup.transform.localScale = new Vector3(1f, 1f, 1f);
		gamecenterPopup.transform.localPosition = new Vector3(0, 125, 1);
		gamecenterPopup.GetComponent<gamecenterPopupController>().score = gold;
		if(isStreak) {
			gamecenterPopup.GetComponent<gamecenterPopupController>().isStreak = isStreak;
			gamecenterPopup.GetComponent<gamecenterPopupController>().score = gold;
			gamecenterPopup.GetComponent<gamecenterPopupController>().streak = streak;
		}
		gamecenterPopup.GetComponent<gamecenterPopupController>().Display();
	}
	
	/// <summary>
	/// Comparison for KeyValuePair&lt;int, int&gt; by value; negating CompareTo gives descending
	/// order.
	/// </summary>
	int Compare(KeyValuePair<int, int> a, KeyValuePair<int, int> b)
    {
        return -1 * a.Value.CompareTo(b.Value);
    }
	
	/// <summary>
	/// Button target for retry; the teardown runs as a coroutine so the slide-out can finish first.
	/// </summary>
	void Retry() {
		StartCoroutine(CoRetry());
	}
	
	/// <summary>
	/// Blocks taps, applies the Raner dealer's undead effect after a win, then nudges the panel to
	/// x = 72 and slides it off to x = -1500. It destroys the panel before asking GC to restart, so
	/// a new result screen cannot overlap this one.
	/// </summary>
	IEnumerator CoRetry() {
		GC.canTap = false;
		if(result == "win" && GC.activeDealer == (int)Dealers.Raner) {
			GC.keeper.RaiseUndead();
			GameObject.Find("Sound").GetComponent<audioController>().PlaySound("undeadRaise");
		}
		Destroy(totalGoldText);
		iTween.MoveTo(gameObject, iTween.Hash("x", 72, "islocal", true, "easeType", iTween.EaseType.easeOutQuad, "time", 0.5f));
		yield return new WaitForSeconds(0.5f);
		iTween.MoveTo(gameObject, iTween.Hash("x", -1500, "islocal", true, "easeType", iTween.EaseType.easeOutQuad, "time", 0.5f));
		yield return new WaitForSeconds(0.55f);
		Destroy(gameObject);
		GC.RestartGame();
	}
	
	/// <summary>
	/// Button target for back. It clears the start animation flag, crossfades from game music to
	/// tavern ambience if music is on, and loads StartScene.
	/// </summary>
	public void Quit() {
		ObscuredPrefs.SetBool("startAnimation", false);
		if(ObscuredPrefs.GetBool("music")) {
			GameObject.Find("TaverneAtmo").GetComponent<sharedAudio>().FadeIn();
			GameObject.Find("MusicGame").GetComponent<sharedAudio>().FadeTo(0.2f);
		}
		StartCoroutine(CoLoadSceneGame("StartScene"));
	}

	/// <summary>
	/// Stores the target scene in the levelToLoad pref before handing the load to mainController.
	/// </summary>
	IEnumerator CoLoadSceneGame(string scene) {
		ObscuredPrefs.SetString("levelToLoad", scene);
		ObscuredPrefs.Save();
		GameObject.Find("MainController").GetComponent<mainController>().LoadLevel(scene);
		yield return null;
	}
	
	/// <summary>
	/// Plays the entrance: the buttons are hidden, the book drops to y = -1283 over 0.7 seconds
	/// while the shadow grows and darkens, and the screen shakes with smoke. The top frames are
	/// then swapped every 0.1 seconds at the original layer, the back button slides in, and share
	/// and retry pop in one after another.
	/// </summary>
	IEnumerator CoDisplay(string result) {
		btnTweet.SetActive(false);
		btnRetry.SetActive(false);
		yield return new WaitForSeconds(0.2f);
		GameObject.Find("GameController").GetComponent<audioController>().PlaySound("gameBook");
		iTween.MoveTo(gameObject, iTween.Hash("y", -1283, "islocal", true, "easeType", iTween.EaseType.easeInQuart, "time", 0.7f));
		
		tk2dSprite sprite = bookShadow.GetComponent<tk2dSprite>();
		HOTween.To(sprite, 1.5f, new TweenParms().Prop("color", new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f)));
		iTween.ScaleTo(bookShadow, iTween.Hash("x", 1f, "y", 1f, "islocal", true, "easeType", iTween.EaseType.easeInQuart, "time", 0.6f));
		yield return new WaitForSeconds(0.7f);
		Destroy(bookShadow);

		GC.ShakeScreen(15f, 0.5f);
		// Random.Range with int bounds excludes the upper value, so this makes 4 or 5 puffs; the
		// second call makes 1 to 3.
		StartCoroutine(CoCreateSmoke(UnityEngine.Random.Range(4,6), bookTop.GetComponent<tk2dSprite>().SortingOrder));

		yield return new WaitForSeconds(0.6f);
		// The layer is read before bookTop is destroyed so each following frame can take the same
		// sorting order.
		int layer = bookTop.GetComponent<tk2dSprite>().SortingOrder;
		Destroy(bookTop);

		bookTop0.SetActive(true);
		bookTop0.GetComponent<tk2dSprite>().SortingOrder = layer;
		yield return new WaitForSeconds(0.1f);
		Destroy(bookTop0);

		bookTop1.SetActive(true);
		bookTop1.GetComponent<tk2dSprite>().SortingOrder = layer;
		yield return new WaitForSeconds(0.1f);
		Destroy(bookTop1);

		bookTop2.SetActive(true);
		bookTop2.GetComponent<tk2dSprite>().SortingOrder = layer;
		yield return new WaitForSeconds(0.1f);
		Destroy(bookTop2);

		bookTop3.SetActive(true);
		bookTop3.GetComponent<tk2dSprite>().SortingOrder = layer;
		yield return new WaitForSeconds(0.1f);
		GC.ShakeScreen(8f, 0.2f);
		StartCoroutine(CoCreateSmoke(UnityEngine.Random.Range(1,4), bookTop3.GetComponent<tk2dSprite>().SortingOrder));

		iTween.MoveTo(btnQuit, iTween.Hash("y", 607, "islocal", true, "easeType", iTween.EaseType.easeInQuart, "time", 1f));
		
		// Runs the rating check once per shown result, while the buttons are still animating in.
		CheckAppRated();
		
		yield return new WaitForSeconds(1f);

		GC.ShakeScreen(1f, 0.1f);
		iTween.PunchScale(btnQuit, iTween.Hash("x", -0.2f, "y", -0.2f, "z", -0.2f, "easeType", iTween.EaseType.easeInQuad, "time", 1f));

		btnTweet.SetActive(true);
		btnTweet.transform.localScale = new Vector3(0, 0, 0);
		iTween.ScaleTo(btnTweet, iTween.Hash("x", 1f, "y", 1f, "z", 1f, "easeType", iTween.EaseType.easeOutBounce, "time", 0.5f));
		yield return new WaitForSeconds(0.5f);

		btnRetry.SetActive(true);
		btnRetry.transform.localScale = new Vector3(0, 0, 0);
		iTween.ScaleTo(btnRetry, iTween.Hash("x", 1f, "y", 1f, "z", 1f, "easeType", iTween.EaseType.easeOutBounce, "time", 0.5f));
	}

	/// <summary>
	/// Counts shown results. Once at least 30 have been shown and the player has neither rated nor
	/// declined, a rate dialog opens with a store link for the current platform.
	/// </summary>
	void CheckAppRated() {
		ObscuredPrefs.SetInt("rateCounter", ObscuredPrefs.GetInt("rateCounter")+1);
		ObscuredPrefs.Save();
		if(!ObscuredPrefs.GetBool("hasRated") && ObscuredPrefs.GetInt("rateCounter") >= 30) {
			string rateUrl = "market://details?id=com.example.cardcrawl";
			if(ObscuredPrefs.GetBool("isAmazon")) {
				rateUrl = "http://www.amazon.com/gp/mas/dl/android/com.example.cardcrawl";
			}
			AndroidRateUsPopUp popup = AndroidRateUsPopUp.Create(LanguageManager.GetText("game.rate.title"), LanguageManager.GetText("game.rate.message"), rateUrl, LanguageManager.GetText("game.rate.rate"), LanguageManager.GetText("game.rate.remind"), LanguageManager.GetText("game.rate.decline"));
		    popup.ActionComplete += onRatePopUpCloseAndroid;	
		}
	}

	/// <summary>
	/// Rated or declined stops future prompts through hasRated. Remind resets the counter to 0, so
	/// the prompt comes back after 30 more results.
	/// </summary>
	private void onRatePopUpCloseAndroid(AndroidDialogResult result) {
		switch (result) {
			case AndroidDialogResult.RATED:
				GA.API.Design.NewEvent("rate:rate");
				ObscuredPrefs.SetBool("hasRated", true);
				ObscuredPrefs.Save();
				break;
			case AndroidDialogResult.REMIND:
				GA.API.Design.NewEvent("rate:remind");
				ObscuredPrefs.SetInt("rateCounter", 0);
				ObscuredPrefs.Save();
				break;
			case AndroidDialogResult.DECLINED:
				GA.API.Design.NewEvent("rate:decline");
				ObscuredPrefs.SetBool("hasRated", true);
				ObscuredPrefs.Save();
				break;
		}
	}
	
	/// <summary>
	/// iOS counterpart of onRatePopUpCloseAndroid. On rate it also opens the review page, and in
	/// each case it dismisses the native alert.
	/// </summary>
	private void onRatePopUpClose(IOSDialogResult result) {
		switch (result) {
			case IOSDialogResult.RATED:
				GA.API.Design.NewEvent("rate:rate");
				ObscuredPrefs.SetBool("hasRated", true);
				ObscuredPrefs.Save();
				Application.OpenURL("http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=APP_STORE_ID&pageNumber=0&sortOrdering=2&type=Purple+Software&mt=8");
				IOSNativePopUpManager.dismissCurrentAlert();
				break;
			case IOSDialogResult.REMIND:
				GA.API.Design.NewEvent("rate:remind");
				ObscuredPrefs.SetInt("rateCounter", 0);
				ObscuredPrefs.Save();
				IOSNativePopUpManager.dismissCurrentAlert();
				break;
			case IOSDialogResult.DECLINED:
				GA.API.Design.NewEvent("rate:decline");
				ObscuredPrefs.SetBool("hasRated", true);
				ObscuredPrefs.Save();
				IOSNativePopUpManager.dismissCurrentAlert();
				break;
		}
	}
	
	/// <summary>
	/// Spawns one smoke puff every 0.1 seconds at y = -1900. The first and any third or later puffs
	/// are centred at x = -300 and the second at x = 300, each shifted by a random offset from -200
	/// to 199. Each puff's sorting order is 10 above the given layer, so the smoke covers the book.
	/// </summary>
	IEnumerator CoCreateSmoke(int amount, int layer) {
		for(int i=0;i<amount;i++) {
			GameObject smokePuff = Instantiate(Resources.Load("smokePuffFx")) as GameObject;
			smokePuff.transform.parent = GameObject.Find("Scaler").transform;
			float x = -300;
			if(i == 1) x = 300;
			smokePuff.transform.localPosition = new Vector3(x+UnityEngine.Random.Range(-200, 200), -1900, -5);
			smokePuff.transform.localScale = new Vector3(1, 1, 1);
			smokePuff.GetComponent<SortingLayerExposed>().order = layer+10;
			smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
			yield return new WaitForSeconds(0.1f);
		}
	}
}
