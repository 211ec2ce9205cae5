/*
 * Shows the end-of-run panel for a daily dungeon run and drives everything that follows from it.
 * StartResult must be called after result, finalScore and specialCardsUsed are set. It fills in
 * the labels, wires the buttons, pays out gold on a win, and starts two coroutines: one slides the
 * panel in, the other submits the score and then loads the day's leaderboard. Every date shown or
 * sent comes from the "fixedDailyTime" pref. The quit and share buttons call back into QuitGame
 * and Tweet by method name.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using MiniJSON;
using System.Collections.Generic;
using System;

public class dailyResultController : MonoBehaviour
{
	/// <summary>
	/// Compared against the literal "win" everywhere; any other value is treated as a loss.
	/// </summary>
	public string result;
	public int finalScore;
	/// <summary>
	/// Sprite names for the five card icons; StartResult reads indices 0 to 4, so it needs at least
	/// five entries here and in cardIcons.
	/// </summary>
	public string[] specialCardsUsed;
	public GameObject content;
	public GameObject topText;
	public GameObject stateText;
	public GameObject errorText;
	public GameObject button;
	public GameObject buttonTweet;
	public GameObject userScoreItem;
	public GameObject userScore;
	public GameObject userName;
	public GameObject userRank;
	public GameObject[] cardIcons;

	/// <summary>
	/// Only one load overlay exists at a time: it is created only when this is unset and destroyed
	/// after fading out.
	/// </summary>
	private GameObject overlay;
	private gameController GC;

	public void StartResult() {
		
		// Starts the panel above the view; CoDisplay later tweens it down to local y -1320.
		transform.localPosition=new Vector3(0,660,0);
		GC=GameObject.Find("GameController").GetComponent<gameController>();
		name="dailyResultMenu";
		DateTime d=new DateTime();
		// Convert.ToDateTime throws on a string it cannot parse, which would stop StartResult
		// before anything else is set up.
		d=Convert.ToDateTime(ObscuredPrefs.GetString("fixedDailyTime"));
		
		topText.GetComponent<tk2dTextMesh>().text=LanguageManager.GetText("result.topText")+" - "+d.ToString("dd/MM/yyyy");
		topText.GetComponent<tk2dTextMesh>().Commit();

		for(int i=0;i<5;i++) {
			cardIcons[i].GetComponent<tk2dSprite>().SetSprite(specialCardsUsed[i]);
		}
		
		button.transform.FindChild("text").GetComponent<tk2dTextMesh>().text=LanguageManager.GetText("pause.quit");
		button.transform.FindChild("text").GetComponent<tk2dTextMesh>().Commit();
		
		// tk2dUIItem invokes the handler by name on this object, so renaming QuitGame or Tweet
		// silently breaks these buttons.
		button.GetComponent<tk2dUIItem>().sendMessageTarget=gameObject;
		button.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName="QuitGame";
		
		buttonTweet.GetComponent<tk2dUIItem>().sendMessageTarget=gameObject;
		buttonTweet.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName="Tweet";
		
		buttonTweet.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text=LanguageManager.GetText("result.share");
		buttonTweet.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		
		// On a loss the share button is hidden and the quit button is moved to x 0, keeping its y
		// and z.
		if(result!="win") {
			buttonTweet.SetActive(false);
			button.transform.localPosition=new Vector3(0,button.transform.localPosition.y,button.transform.localPosition.z);
		}
		
		if(result!="win") {
			stateText.GetComponent<tk2dTextMesh>().text=LanguageManager.GetText("result.dailyLose")+GC.deck.Count;
			stateText.GetComponent<tk2dTextMesh>().Commit();
		}
		
		// Both coroutines run side by side; the score upload does not wait for the slide-in
		// animation.
		StartCoroutine(CoCheckHighscore());
		StartCoroutine(CoDisplay());
		
		if(result=="win") {
			GA.API.Design.NewEvent("daily:win");
		} else {
			GA.API.Design.NewEvent("daily:lose");
		}
		
		//Gold earned
		if(result=="win") {
			
			int extraGold=0;
			// Each point above 54 pays double on top of the score. For example, a finalScore of 60
			// gives extraGold (60-54)*2 = 12, so 72 gold is added. A score of 54 or less adds just
			// the score.
			if(finalScore>54) {
				extraGold=finalScore-54;
				extraGold*=2;
			}
			ObscuredPrefs.SetInt("totalGold",ObscuredPrefs.GetInt("totalGold")+finalScore+extraGold);
			ObscuredPrefs.SetInt("totalWins",ObscuredPrefs.GetInt("totalWins")+1);
			ObscuredPrefs.Save();
		}
	}

	void Tweet() {
		StartCoroutine(CoTweet());
	}
	
	IEnumerator CoTweet() {
		// Builds the query "?score=N&date=dd.MM.yy" for the share image request. The message text
		// below uses the ddMMyy form of the same date.
		string imageString="?score=";
		imageString+=finalScore.ToString();
		DateTime fixedDailyTime=new DateTime();
		fixedDailyTime=Convert.ToDateTime(ObscuredPrefs.GetString("fixedDailyTime"));
		imageString+="&date="+fixedDailyTime.ToString("dd.MM.yy");
		string url = "http://www.game-server.example/CardCrawlTwitterImageDaily/index.php"+imageString;
		WWW www = new WWW(url);
		yield return www;
		// If the request fails, nothing is shared and no message is shown.
		if (string.IsNullOrEmpty(www.error)) {
			int imgHeight=www.texture.height;
			int imgWidth=www.texture.width;
			string  msg = "I survived todays Daily Dungeon and collected "+finalScore+" gold in @CardCrawl! #CCDaily" + fixedDailyTime.ToString("ddMMyy") + " www.card-game.example";
			// An 8 by 8 texture makes the share go out without an image; any other size attaches
			// the downloaded texture.
			if(imgHeight==8 && imgWidth==8) {
				AndroidSocialGate.StartShareIntent("Card Crawl", msg, string.Empty);
			} else {
				AndroidSocialGate.StartShareIntent("Card Crawl" , msg, www.texture, string.Empty);
			}
		}
		yield return null;
	}
	
	void OnTwitterPostResult(ISN_Result result) {
		// Unsubscribes first, so each subscription handles exactly one post result.
		IOSSocialManager.OnTwitterPostResult -= OnTwitterPostResult;
		// Acts only while a "GameScene" object exists. Both outcomes remove the overlay; only
		// success records an event.
		if(GameObject.Find("GameScene")) {
			if(result.IsFailed) {
				DisableLoadOverlay();
			} else {
				GA.API.Design.NewEvent("gamesocial:tweet");
				DisableLoadOverlay();
			}
		}
	}
	
	void EnableLoadOverlay() {
		// Parents the overlay to the upper-center camera anchor at z -2 with sorting order 99. It
		// starts fully transparent and fades to half alpha over 0.2 s.
		if(!overlay) {
			overlay = Instantiate(Resources.Load("loadOverlay")) as GameObject;
			overlay.transform.parent=GameObject.Find("tk2dCamera/Anchor (UpperCenter)").transform;
			overlay.transform.localPosition=new Vector3(0,0,-2);
			tk2dSlicedSprite overlaySprite=overlay.GetComponent<tk2dSlicedSprite>();
			overlaySprite.SortingOrder=99;
			overlaySprite.color=new Color32(0,0,0,0);
			Holoville.HOTween.HOTween.To(overlaySprite, 0.2f, new Holoville.HOTween.TweenParms().Prop("color", new Color(overlaySprite.color.b,overlaySprite.color.g,overlaySprite.color.b,0.5f)));
		}
	}
	
	void DisableLoadOverlay() {
		StartCoroutine(CoDisableLoadOverlay());
	}
	
	/// <summary>
	/// Waits out the 0.2 s fade before destroying the overlay; with no overlay it does nothing.
	/// </summary>
	IEnumerator CoDisableLoadOverlay() {
		if(overlay) {
			tk2dSlicedSprite overlaySprite=overlay.GetComponent<tk2dSlicedSprite>();
			Holoville.HOTween.HOTween.To(overlaySprite,0.2f, new Holoville.HOTween.TweenParms().Prop("color",new Color(overlaySprite.color.b,overlaySprite.color.g,overlaySprite.color.b,0f)));
			yield return new WaitForSeconds(0.2f);
			Destroy(overlay);
		}
	}

	public void QuitGame() {
		// Clears startAnimation and saves levelToLoad before the scene change. When music is
		// enabled, the tavern ambience fades in and the game music fades down.
		ObscuredPrefs.SetBool("startAnimation",false);
		if(ObscuredPrefs.GetBool("music")) {
			GameObject.Find("TaverneAtmo").GetComponent<sharedAudio>().FadeIn();
			GameObject.Find ("MusicGame").GetComponent<sharedAudio>().FadeTo(0.2f);
		}		
		StartCoroutine(CoLoadSceneGame("StartScene"));
	}
	
	IEnumerator CoLoadSceneGame(string scene) {
		ObscuredPrefs.SetString("levelToLoad",scene);
		ObscuredPrefs.Save();
		GameObject.Find("MainController").GetComponent<mainController>().LoadLevel(scene);
		yield return null;
	}

	IEnumerator CoDisplay() {
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");
		// The bounce tween lasts 1 s; the first smoke puff appears 0.4 s into it.
		iTween.MoveTo(gameObject,iTween.Hash("y",-1320,"islocal",true,"easeType","easeOutBounce","time",1.0f));
		yield return new WaitForSeconds(0.4f);
		int i=0;
		// Spawns two puffs 0.4 s apart: one left of center (base x -300), one right (base x 300).
		// Each gets a random integer offset from -200 to 199, so the left puff lands between x
		// -500 and -101.
		while(i<2) {
			GameObject smokePuff=Instantiate(Resources.Load("smokePuffFx")) as GameObject;
			smokePuff.transform.parent=GameObject.Find("Scaler").transform;
			float x=-300f;
			if(i==1) {
				x=300f;
			}
			smokePuff.transform.localPosition=new Vector3(x+UnityEngine.Random.Range(-200,200),-1900f,1f);
			smokePuff.transform.localScale=new Vector3(1f,1f,1f);
			// Sorted 14 above GC.GetNextHighestSortLayer() so the puffs draw over the panel.
			smokePuff.GetComponent<SortingLayerExposed>().order=GC.GetNextHighestSortLayer()+14;
			smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
			yield return new WaitForSeconds(0.4f);
			i++;
		}

	}

	IEnumerator CoCheckHighscore() {
		
		//Start webservice check
		bool InternetConnectivity=false;
		// Beyond the reachability flag, a real request must succeed before the score is sent;
		// otherwise the load-failure text is shown and no leaderboard is fetched.
		if(Application.internetReachability==NetworkReachability.NotReachable) {
			InternetConnectivity=false;
		} else {
			WWW www = new WWW("http://www.google.com/");
			yield return www;
			try {
				if(!string.IsNullOrEmpty(www.error)) {
					InternetConnectivity=false;
				} else {
					InternetConnectivity=true;
				}
			} catch {
				InternetConnectivity=false;
			}
		}

		
		if(InternetConnectivity) {
			
			DateTime d=new DateTime();
			d=Convert.ToDateTime(ObscuredPrefs.GetString("fixedDailyTime"));
			string url=String.Empty;
			// The username is escaped because it is user text. The date is sent as year-month-day
			// without zero padding.
			url="http://game-server.example/CardCrawl/Daily/insertDailyDeckHighscore.php?id="+ObscuredPrefs.GetString("ID")+"&username="+Uri.EscapeDataString(ObscuredPrefs.GetString("username"))+"&score="+finalScore+"&date="+d.Year+"-"+d.Month+"-"+d.Day+"&result="+result;
			// Stores the score locally before the upload; the upload's response is never read.
			ObscuredPrefs.SetInt("dailyHighscore",finalScore);
			ObscuredPrefs.Save();
			WWW www = new WWW(url);
			yield return www;
			// After returning from webservice, load all scores
			StartCoroutine(CoLoadHighscore());
			
		} else {
			print ("no internet");
			errorText.GetComponent<tk2dTextMesh>().text=LanguageManager.GetText("trophy.loadfail");
			errorText.GetComponent<tk2dTextMesh>().Commit();
		}
	}

	
	IEnumerator CoLoadHighscore() {
		
		DateTime d=new DateTime();
		d=Convert.ToDateTime(ObscuredPrefs.GetString("fixedDailyTime"));
		string url=string.Empty;
		url="http://game-server.example/CardCrawl/Daily/getDailyDeckHighscore.php?year="+d.Year+"&month="+d.Month+"&day="+d.Day;
		WWW www = new WWW(url);
		yield return www;
		bool highscoresEmpty=false;
		if (www.error == null) {
			List<object> scoreEntries = new List<object>();
			Dictionary<string, object> dict = Json.Deserialize(www.text) as Dictionary<string, object>;
			object allData;
			// A reply without a "highscores" key leaves the list empty and shows the error text.
			if (dict.TryGetValue("highscores", out allData))
			{
				scoreEntries = (List<object>)allData;
			}
			if(scoreEntries.Count>0) {
				errorText.GetComponent<tk2dTextMesh>().text=string.Empty;
				errorText.GetComponent<tk2dTextMesh>().Commit();
				int xPos=84;
				int yPos=0;
				int rank=1;
				bool anyEntryVisible=false;
				GameObject lastDivider=null;
				// Only winning entries become rows, ranked 1, 2, 3 in list order and placed at y
				// 0, -130, -260. Because rank is incremented before the parity test, rows 1, 3, 5
				// hide their background, which alternates the row shading.
				foreach(object item in scoreEntries) {
					Dictionary<string, object> entry = (Dictionary<string, object>) item;
					if((string)entry["result"]=="win") {
						GameObject listItem= Instantiate(Resources.Load("dailyResultListItem")) as GameObject;
						listItem.transform.parent=content.transform;
						listItem.transform.localScale=new Vector3(1f,1f,1f);
						listItem.transform.localPosition=new Vector3(xPos,yPos,0f);
						listItem.transform.FindChild("userRank").GetComponent<tk2dTextMesh>().text=rank.ToString();
						listItem.transform.FindChild("userRank").GetComponent<tk2dTextMesh>().Commit();
						listItem.transform.FindChild("userScore").GetComponent<tk2dTextMesh>().text=(string)entry["score"];
						listItem.transform.FindChild("userScore").GetComponent<tk2dTextMesh>().Commit();
						listItem.transform.FindChild("userName").GetComponent<tk2dTextMesh>().text=(string)entry["username"];
						listItem.transform.FindChild("userName").GetComponent<tk2dTextMesh>().Commit();
						lastDivider=listItem.transform.FindChild("divider").gameObject;
						yPos-=130;
						rank++;
						anyEntryVisible=true;
						if(rank%2==0) {
							listItem.transform.FindChild("rowBg").gameObject.SetActive(false);
						}
					}
				}
				// Removes the divider under the last visible row only.
				if(lastDivider) {
					Destroy(lastDivider);
				}
				
				// The scroll length is recalculated only when at least one row was added.
				if(rank>1) {
					GameObject.Find("ScrollableArea_Vertical").GetComponent<tk2dUIScrollableArea>().CalculateContentLength();
				}
				// If the list held entries but none were wins, the no-score message is shown
				// instead.
				if(!anyEntryVisible) {
					errorText.GetComponent<tk2dTextMesh>().text=LanguageManager.GetText("trophy.daily.noscore");
					errorText.GetComponent<tk2dTextMesh>().Commit();
				}
				
				
			} else {
				errorText.GetComponent<tk2dTextMesh>().text=LanguageManager.GetText("trophy.daily.error");
				errorText.GetComponent<tk2dTextMesh>().Commit();
				highscoresEmpty=true;
			}
			
			// Also load the current users score
			if(!highscoresEmpty && result=="win") {
				url="http://game-server.example/CardCrawl/Daily/getDailyDeckUserScore.php?id="+ObscuredPrefs.GetString("ID")+"&year="+d.Year+"&month="+d.Month+"&day="+d.Day;
				www = new WWW(url);
				yield return www;
				if (www.error == null) {
					
					
					dict = Json.Deserialize(www.text) as Dictionary<string, object>;
					scoreEntries = new List<object>();
					if (dict.TryGetValue("playerScore", out allData))
					{
						scoreEntries = (List<object>)allData;
					}
					
					foreach(object item in scoreEntries) {
						Dictionary<string, object> entry = (Dictionary<string, object>) item;
						// stateText is cleared for every returned entry, even ones skipped because
						// they are not wins.
						stateText.GetComponent<tk2dTextMesh>().text=string.Empty;
						stateText.GetComponent<tk2dTextMesh>().Commit();
						if((string)entry["result"]!="win") {
							continue;
						}
						// userScoreItem is shown only for a winning entry; the server supplies the
						// rank as a string.
						userScoreItem.SetActive(true);
						userRank.GetComponent<tk2dTextMesh>().text=(string)entry["rank"];
						userRank.GetComponent<tk2dTextMesh>().Commit();
						userScore.GetComponent<tk2dTextMesh>().text=(string)entry["score"];
						userScore.GetComponent<tk2dTextMesh>().Commit();
						userName.GetComponent<tk2dTextMesh>().text=(string)entry["username"];
						userName.GetComponent<tk2dTextMesh>().Commit();
					}
				}
				
			}
			
		} else {
			print ("No scores");
			errorText.GetComponent<tk2dTextMesh>().text=LanguageManager.GetText("trophy.daily.error");
			errorText.GetComponent<tk2dTextMesh>().Commit();
		}
	}

}
