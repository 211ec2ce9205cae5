/*
 * Drives the result panel shown after a run in a shared dungeon. StartResult fills in the dungeon
 * name, the dungeon ID, the five special-card icons and the win or lose text. It then wires the
 * four buttons to this object's Close, Like, Retry and Tweet handlers by method name, and starts
 * the drop-in animation and a like check. After the panel lands, a win first asks the server for
 * the player's stored score and uploads the new one only when it is new or higher, while a loss
 * goes straight to fetching the dungeon's highscore table. Dungeon ID, player ID and username come
 * from ObscuredPrefs, and every server call is a WWW request awaited inside a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using CodeStage.AntiCheat.ObscuredTypes;
using MiniJSON;

public class customResultController : MonoBehaviour {

	public GameObject topText;
	public GameObject resultText;
	public GameObject idText;
	public GameObject errorText;

	public GameObject btnRetry;
	public GameObject btnTweet;
	public GameObject btnClose;
	public GameObject btnLike;

	public GameObject scrollUI;
	public GameObject[] cardIcons;

	/// <summary>
	/// Compared against the literal "win" everywhere; any other value is treated as a loss.
	/// </summary>
	public string result;
	/// <summary>
	/// Gold total for the run; shown on a win and sent as the uploaded score.
	/// </summary>
	public int finalScore;
	/// <summary>
	/// Indexes into specialCardTypes.cardTypes; StartResult reads the first five entries, so it
	/// must hold at least five.
	/// </summary>
	public int[] specialCardsUsed;

	/// <summary>
	/// Looked up in StartResult, so Retry, Tweet and CoDisplay need StartResult to have run first.
	/// </summary>
	gameController GC;
	GameObject overlay;

	/// <summary>
	/// Must be called after result, finalScore and specialCardsUsed are set, since it reads all
	/// three right away. The panel starts at local y 660 so that CoDisplay can drop it to -1320.
	/// </summary>
	public void StartResult() {
		transform.localPosition = new Vector3(0,660,0);
		GC = GameObject.Find("GameController").GetComponent<gameController>();

		name = "customResultMenu";

		for(int i=0; i<5; i++) {
			cardIcons[i].GetComponent<tk2dSprite>().SetSprite(specialCardTypes.cardTypes[specialCardsUsed[i]]);
		}

		topText.GetComponent<tk2dTextMesh>().text = ObscuredPrefs.GetString("dungeonName");
		topText.GetComponent<tk2dTextMesh>().Commit();

		idText.GetComponent<tk2dTextMesh>().text = ObscuredPrefs.GetString("dungeonID");
		idText.GetComponent<tk2dTextMesh>().Commit();
 
		// The win text appends the gold, so a finalScore of 120 shows the win label followed by ":
		// $120".
		if(result=="win") {
			resultText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("playtest.win")+": $"+finalScore;
			resultText.GetComponent<tk2dTextMesh>().Commit();
		}
		else {
			resultText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("playtest.lose");
			resultText.GetComponent<tk2dTextMesh>().Commit();	
		}

		// errorText starts as a loading message; CoDisplayHighscore later hides it or replaces it,
		// and a failed upload overwrites it.
		errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("custom.load");
		errorText.GetComponent<tk2dTextMesh>().Commit();

		// tk2dUIItem calls the named method on sendMessageTarget when tapped, so these strings
		// must match the handler method names below exactly.
		btnClose.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnClose.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Close";

		btnLike.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnLike.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Like";

		btnRetry.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnRetry.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Retry";

		btnTweet.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnTweet.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Tweet";
		btnTweet.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("result.share");
		btnTweet.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();

		// Both coroutines run side by side; the like check does not wait for the panel animation.
		StartCoroutine(CoDisplay());
		StartCoroutine(CoCheckLike());
	}
	void Tweet() {
		StartCoroutine(CoTweet());
	}
	/// <summary>
	/// Requests a share image built from the current gold, dungeon ID and result, then opens the
	/// Android share sheet with a win or death message. When the request reports an error, nothing
	/// is shared.
	/// </summary>
	IEnumerator CoTweet() {
		int gold = GC.gold;
		string imageString = "?gold=";
		imageString += GC.gold.ToString();
		imageString += "&dungeonID="+ObscuredPrefs.GetString("dungeonID");
		imageString += "&result="+result;
		string url = "http://www.studio.example/CardCrawlTwitterImageMerchant/index.php"+imageString;
		WWW www = new WWW(url);
		yield return www;

		if(string.IsNullOrEmpty(www.error)) {
			int imgHeight = www.texture.height;
			int imgWidth = www.texture.width;
			string msg = string.Empty;
			string platform = "iOS";
			if(ObscuredPrefs.GetBool("isAmazon")) {
				platform = "Amazon";
			} else {
				platform = "Android";
			}

			if(result=="win") {
				msg = "I survived and collected "+gold+" gold in a Merchant Deck ("+ObscuredPrefs.GetString("dungeonID")+") for @CardCrawl";
			}
			else {
				msg = "I died and collected "+gold+" gold in a Merchant Deck ("+ObscuredPrefs.GetString("dungeonID")+") for @CardCrawl";
			}

			// When the server returns an 8 by 8 texture, the share carries only the text; a
			// texture of any other size is attached.
			if(imgHeight==8 && imgWidth==8) {
				AndroidSocialGate.StartShareIntent("Card Crawl", msg, string.Empty);
			}
			else {
				AndroidSocialGate.StartShareIntent("Card Crawl", msg, www.texture, string.Empty);
			}
		}
		yield return null;
	}
    /// <summary>
    /// Unsubscribes itself first, so each subscription handles a single post result. Both outcomes
    /// remove the overlay, and only a success logs the tweet event. Nothing happens when no
    /// GameScene object exists.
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
	/// Creates the dimming overlay only when none exists, so repeated calls don't stack overlays.
	/// It starts fully transparent and fades to half alpha over 0.2 seconds.
	/// </summary>
	void EnableLoadOverlay() {
		if(!overlay) {
			overlay = Instantiate(Resources.Load("loadOverlay")) as GameObject;
			overlay.transform.parent = GameObject.Find("tk2dCamera/Anchor (UpperCenter)").transform;
			overlay.transform.localPosition = new Vector3(0,0,-2);
			tk2dSlicedSprite overlayComp = overlay.GetComponent<tk2dSlicedSprite>();
			overlayComp.SortingOrder = 99;
			overlayComp.color = new Color32(0,0,0,0);
        	HOTween.To(overlayComp, 0.2f, new TweenParms().Prop("color", new Color(overlayComp.color.b,overlayComp.color.g,overlayComp.color.b,0.5f)));
		}
	}
	void DisableLoadOverlay() {
		StartCoroutine(CoDisableLoadOverlay());
	}
	/// <summary>
	/// Fades the overlay to transparent over the same 0.2 seconds as the fade-in and destroys it
	/// after that wait; does nothing when no overlay exists.
	/// </summary>
	IEnumerator CoDisableLoadOverlay() {
		if(overlay) {
			tk2dSlicedSprite overlayComp = overlay.GetComponent<tk2dSlicedSprite>();
			HOTween.To(overlayComp, 0.2f, new TweenParms().Prop("color", new Color(overlayComp.color.b,overlayComp.color.g,overlayComp.color.b,0f)));
			yield return new WaitForSeconds(0.2f);
			Destroy(overlay);
		}
	} 
	/// <summary>
	/// Keeps the like button disabled while it asks the server whether this player already liked
	/// the dungeon. Any reply other than "empty" counts as already liked: the button stays disabled
	/// and its icon is darkened. An error or an "empty" reply re-enables the button.
	/// </summary>
	IEnumerator CoCheckLike() {
		btnLike.GetComponent<BoxCollider>().enabled = false;
		string url = "http://www.studio.example/CardCrawl/dungeons/checkLike.php?dungeonID="+ObscuredPrefs.GetString("dungeonID")+"&playerID="+ObscuredPrefs.GetString("ID");

		WWW www = new WWW(url);
		yield return www;
		print("check liked");
		print(www.text);
		if(www.error == null && www.text!="empty") {
			btnLike.GetComponent<BoxCollider>().enabled = false;
			btnLike.transform.FindChild("icon").gameObject.GetComponent<tk2dSprite>().color = new Color32(73,61,49,255);
		} else {
			btnLike.GetComponent<BoxCollider>().enabled = true;
		}

	}
	void Like() {
		StartCoroutine(CoLike());
	}
	/// <summary>
	/// Disables the button for the length of the request so it can't be tapped twice. On success it
	/// stays disabled and is darkened the same way as an existing like, while an error or an
	/// "error" reply re-enables it for another try.
	/// </summary>
	IEnumerator CoLike() {
		btnLike.GetComponent<BoxCollider>().enabled = false;
		string url = "http://www.studio.example/CardCrawl/dungeons/like.php?dungeonID="+ObscuredPrefs.GetString("dungeonID")+"&playerID="+ObscuredPrefs.GetString("ID");

		WWW www = new WWW(url);
		yield return www;
		if(www.error == null && www.text!="error") {
			btnLike.GetComponent<BoxCollider>().enabled = false;
			btnLike.transform.FindChild("icon").gameObject.GetComponent<tk2dSprite>().color = new Color32(73,61,49,255);
		} else {
			btnLike.GetComponent<BoxCollider>().enabled = true;
		}
		
	}
	/// <summary>
	/// Sets the startTrader flag before loading the builder selection scene. When music is on, the
	/// tavern ambience fades in and the game music fades out.
	/// </summary>
	public void Close() {
		if(ObscuredPrefs.GetBool("music")) {
			GameObject.Find("TaverneAtmo").GetComponent<sharedAudio>().FadeIn();
			GameObject.Find("MusicGame").GetComponent<sharedAudio>().FadeTo(0.0f);
		}
		ObscuredPrefs.SetBool("startTrader",true);
		StartCoroutine(CoLoadSceneGame("BuilderSelectionScene"));
	}
	void Retry() {
		StartCoroutine(CoRetry());
	}
	/// <summary>
	/// Blocks taps, then slides the panel up out of view over 0.5 seconds. The 0.55-second wait
	/// lets the move finish before the game restarts and the panel is destroyed.
	/// </summary>
	IEnumerator CoRetry() {
		GC.canTap = false;
		
		// A won run with the Raner dealer raises the undead before the restart.
		if(result=="win" && GC.activeDealer==(int)Dealers.Raner) {
			GC.keeper.RaiseUndead();
			GameObject.Find("Sound").GetComponent<audioController>().PlaySound("undeadRaise");
		}

		iTween.MoveTo(gameObject,iTween.Hash("y",600,"islocal",true,"easeType",iTween.EaseType.easeInCubic,"time",0.5f));
		yield return new WaitForSeconds(0.55f);
		GC.RestartGame();
		Destroy(gameObject);
	} 
	/// <summary>
	/// Saves the target scene under levelToLoad and persists it before handing off to
	/// mainController.LoadLevel.
	/// </summary>
	IEnumerator CoLoadSceneGame(string scene) {
		ObscuredPrefs.SetString("levelToLoad",scene);
		ObscuredPrefs.Save();
		GameObject.Find("MainController").GetComponent<mainController>().LoadLevel(scene);
		yield return null;
	}
	/// <summary>
	/// Drops the panel with a bounce, then spawns two smoke puffs 0.4 seconds apart. One lands
	/// around x -300 and the other around x 300, each shifted by up to 200 either way, and both are
	/// placed 14 above the current highest sort layer. Scores load only after both puffs.
	/// </summary>
	IEnumerator CoDisplay() {
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");
		iTween.MoveTo(gameObject,iTween.Hash("y",-1320,"islocal",true,"easeType","easeOutBounce","time",1.0f));
		yield return new WaitForSeconds(0.4f);
		for (int i=0; i<2; i++) {
			GameObject smokePuff = Instantiate(Resources.Load("smokePuffFx")) as GameObject;
			smokePuff.transform.parent = GameObject.Find("Scaler").transform;
			float x = -300;
			if(i==1) {
				x = 300;
			}
			smokePuff.transform.localPosition = new Vector3(x+Random.Range(-200,200),-1900,1);
			smokePuff.transform.localScale = new Vector3(1,1,1);
			smokePuff.GetComponent<SortingLayerExposed>().order = GC.GetNextHighestSortLayer()+14;
			smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();

			yield return new WaitForSeconds(0.4f);
		}

		if(result=="win") {
			StartCoroutine(CoLoadScores());
		}
		else {
			StartCoroutine(CoDisplayHighscore());
		}
	}
	/// <summary>
	/// An "empty" or empty reply means no score is stored, so a new one is uploaded. Otherwise the
	/// stored score is parsed and an update runs only when finalScore beats it: stored 300 and
	/// final 450 updates, while stored 450 and final 300 only shows the table.
	/// </summary>
	IEnumerator CoLoadScores() {
		string url = "http://www.studio.example/CardCrawl/dungeons/getPlayerScoreForDungeon.php?dungeonID="+ObscuredPrefs.GetString("dungeonID")+"&playerID="+ObscuredPrefs.GetString("ID");
		WWW www = new WWW(url);
		yield return www;
		if(www.text=="empty" || string.IsNullOrEmpty(www.text)) {
			StartCoroutine(CoUploadScore("new"));
		}
		else {
			int currentScore = int.Parse(www.text);
			if(currentScore<finalScore) {
				StartCoroutine(CoUploadScore("update"));
			} else {
				StartCoroutine(CoDisplayHighscore());
			}
		}

		yield return null;
	}
	/// <summary>
	/// Builds a '#'-separated record of dungeon ID, player ID, username, score, card list and type
	/// ("new" or "update"), encrypts it with crypt.EncryptRJ256 and sends it as the info value. On
	/// success the highscore table is shown; otherwise errorText reports the failure and no table
	/// is loaded.
	/// </summary>
	IEnumerator CoUploadScore(string type) {
		string cards = string.Empty;
		// Puts a comma after every index except the fifth, so cards {3,0,7,1,2} give "3,0,7,1,2".
		for(int i=0; i<specialCardsUsed.Length; i++) {
			cards += specialCardsUsed[i].ToString();
			if(i!=4) {
				cards += ",";
			}
		}
		string infoString = ObscuredPrefs.GetString("dungeonID")+"#"+ObscuredPrefs.GetString("ID")+"#"+ObscuredPrefs.GetString("username")+"#"+finalScore+"#"+cards+"#"+type;
		string cryptString = crypt.EncryptRJ256(infoString);

		string url = "http://www.studio.example/CardCrawl/dungeons/uploadScoreForDungeon.php?info="+cryptString;

		WWW www = new WWW(url);
		yield return www;
		if(www.error == null && www.text!="error") {
			StartCoroutine(CoDisplayHighscore());
		}
		else {
			errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("custom.fail");
			errorText.GetComponent<tk2dTextMesh>().Commit();
		}
	}
	/// <summary>
	/// Expects a JSON object whose "highscore" array holds entries, each with a "score" array of
	/// records whose playerName, score and cards fields are all strings. A missing "highscore" key
	/// leaves the list empty, which shows the no-scores text.
	/// </summary>
	IEnumerator CoDisplayHighscore() {
		string url = "http://www.studio.example/CardCrawl/dungeons/getHighscoreForDungeon.php?dungeonID="+ObscuredPrefs.GetString("dungeonID");
		WWW www = new WWW(url);
		yield return www;
		var dict = Json.Deserialize(www.text) as Dictionary<string,object>;
		if(www.text!="error" && dict != null) {
			errorText.SetActive(false);
			List<object> scoreList = new List<object>();
			object allData;
			if(dict.TryGetValue("highscore", out allData)) {
				scoreList = (List<object>)allData;
			}
			// Items stack downward from y 0 in steps of 225 and are ranked in the order the server
			// sends them, counting across all entries; the third record sits at y -450 with rank
			// 3.
			int x = 0;
			int y = 0;
			int rank = 1;
			if(scoreList.Count>0) {
				foreach(object highscoreEntry in scoreList) {
					var highscoreData = (Dictionary<string, object>)highscoreEntry;
					foreach(object scoreEntry in (List<object>)highscoreData["score"]) {
						var scoreData = (Dictionary<string, object>)scoreEntry;
						string playerName = (string)scoreData["playerName"];
						int score = int.Parse((string)scoreData["score"]);
						string cards = (string)scoreData["cards"];

						GameObject customScoreItem = Instantiate(Resources.Load("customScoreItem")) as GameObject;
						customScoreItem.transform.parent = scrollUI.transform.FindChild("Content").transform;
						customScoreItem.transform.localPosition = new Vector3(x,y,2);
						customScoreItemController itemData = customScoreItem.GetComponent<customScoreItemController>();
						itemData.playerName = playerName;
						itemData.score = score;
						itemData.cards = cards;
						itemData.rank = rank;
						
						itemData.Setup();

						rank++;
						y -= 225;
					}
				}
				// Recomputes the scroll length after every item is added, so the whole list can be
				// scrolled.
				scrollUI.GetComponent<tk2dUIScrollableArea>().CalculateContentLength(20);
			} else {
				errorText.SetActive(true);
				errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("custom.noscores");
				errorText.GetComponent<tk2dTextMesh>().Commit();
			}
		} else {
			// Reached when the reply is "error" or does not parse to a JSON object.
			errorText.SetActive(true);
			errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("custom.fail");
			errorText.GetComponent<tk2dTextMesh>().Commit();
		}
	}
}
