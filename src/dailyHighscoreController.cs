/*
 * Shows the daily-challenge leaderboard for the server's current date as a panel that slides in
 * over a dimmed overlay. StartResult positions the panel, fades in the overlay and starts a chain
 * of coroutines: a connectivity probe, a server-time fetch, the slide-in animation, a second
 * probe, and then two requests, one for the day's winning entries and one for the player's own
 * entry. The parsed serverTime is shared state that supplies the year, month and day to both score
 * requests, so it has to be set before CoLoadHighscore runs. A failed probe or time fetch shows an
 * error popup instead, and closing either the popup or the panel re-enables the tagged buttons and
 * destroys this object.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using MiniJSON;
using CodeStage.AntiCheat.ObscuredTypes;

public class dailyHighscoreController : MonoBehaviour {
    public string result; 
    public int finalScore; 
    public string[] specialCardsUsed;
    public GameObject content;
    public GameObject bottomMask;
    public GameObject topText;
    public GameObject timeText;
    public GameObject stateText;
    public GameObject errorText;
    public GameObject button;
    public GameObject userScoreItem;
    public GameObject userScore;
    public GameObject userName;
    public GameObject userRank;
    public GameObject[] cardIcons;

    private GameObject overlay;
    /// <summary>
    /// Holds the default DateTime until a time response parses successfully; only the success
    /// branch in CoGetSeverTime assigns it.
    /// </summary>
    private DateTime serverTime = new DateTime();
    private GameObject dailyErrorMenu;
    private gameController GC;

    private static Dictionary<string,int> bbt;

    /// <summary>
    /// Starts the panel at y 660, which is the same off-screen spot CoClose returns it to;
    /// CoDisplay later drops it to y -1320.
    /// </summary>
    public void StartResult(){
        gameObject.name = "dailyHighscoreMenu";
        gameObject.transform.localPosition = new Vector3(0f, 660f, -3f);
        LoadOverlay();
        StartCoroutine(CoGetSeverTime());
    }

    /// <summary>
    /// Fetches the server time only after a probe succeeds, where success means the device reports
    /// some reachability and the probe request comes back with an empty error.
    /// </summary>
    private IEnumerator CoGetSeverTime(){
        //check for internet connectivity       
        bool InternetConnectivity = false;
        // A NotReachable result skips the probe request entirely and goes straight to the error
        // popup.
        if(Application.internetReachability == NetworkReachability.NotReachable){
			InternetConnectivity = false;
		} else {
			WWW www = new WWW("http://www.google.com/");
			yield return www;
			// Any exception while reading the probe's error is treated the same as being offline.
			try{
				if(!string.IsNullOrEmpty(www.error)){
					InternetConnectivity = false;
				} else {
					InternetConnectivity = true;
				}
			} catch {
				InternetConnectivity = false;
			}
		}
        if (InternetConnectivity) {
            string url = "http://www.gamebackend.example/time";
            WWW timeRequest = new WWW(url);
            yield return timeRequest;
            print(timeRequest.text);

            if (timeRequest.error == null) {
                bool error = true;
                string firstChar = string.Empty;
                if (timeRequest.text.Length != 0) {
                    firstChar = timeRequest.text[0].ToString();
                }
                // Accepts the body only when its first character is a digit from 0 to 9. An empty
                // body leaves firstChar empty, and text such as a markup page starts with a
                // non-digit, so both reach default and keep error true.
                switch (firstChar) {
                    case "0":
                        error = false;
                        break;
                    case "1":
                        error = false;
                        break;
                    case "2":
                        error = false;
                        break;
                    case "3":
                        error = false;
                        break;
                    case "4":
                        error = false;
                        break;
                    case "5":
                        error = false;
                        break;
                    case "6":
                        error = false;
                        break;
                    case "7":
                        error = false;
                        break;
                    case "8":
                        error = false;
                        break;
                    case "9":
                        error = false;
                        break;
                    default:
                        error = true;
                        break;
                }
                
                // Success also requires an object named "TrophyScene" to exist. Without it, even a
                // valid time response takes the internet-error path.
                if (!error && timeRequest.error == null && timeRequest.text.Length!=0 &&  GameObject.Find("TrophyScene")){//If success
                    // The body must be exactly 14 digits in the order day, month, four-digit year,
                    // hour, minute, second. A body that starts with a digit but has another shape
                    // makes ParseExact throw here.
                    serverTime = DateTime.ParseExact(timeRequest.text, "ddMMyyyyHHmmss", null);  
                    topText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("result.topText");
                    topText.GetComponent<tk2dTextMesh>().Commit();
                    timeText.GetComponent<tk2dTextMesh>().text = serverTime.ToString("dd/MM/yyyy");
                    timeText.GetComponent<tk2dTextMesh>().Commit();
                    // Routes the panel button's click, by SendMessage, to Close on this object.
                    button.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
                    button.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Close"; 
                    // HideOverlay runs synchronously up to its first yield, so it re-enables the
                    // tagged buttons before the loop below disables them again. With this order
                    // the buttons end up disabled while the panel is open.
                    StartCoroutine(HideOverlay());
                    GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
                    foreach (GameObject buttonToDisable in buttons) {
                        buttonToDisable.GetComponent<BoxCollider>().enabled = false;
                    }
                    StartCoroutine(CoDisplay());
                } else {
                    StartCoroutine(CoStopHighscoreMenu("inetError"));
                }
            } else {
                StartCoroutine(CoStopHighscoreMenu("inetError"));
            }
        } else {
            StartCoroutine(CoStopHighscoreMenu("inetError"));
        }
    }

    /// <summary>
    /// Builds the error popup from the "dailyErrorMenu" resource and parents it under "Scaler" at y
    /// 1900, then bounces it down to y -1000 after first disabling the tagged buttons.
    /// </summary>
    private IEnumerator CoStopHighscoreMenu(string errorType){
        GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
        foreach (GameObject button in buttons) {
            button.GetComponent<BoxCollider>().enabled = false;
        }
        dailyErrorMenu = Instantiate(Resources.Load("dailyErrorMenu")) as GameObject;
        dailyErrorMenu.transform.parent = GameObject.Find("Scaler").transform;
        dailyErrorMenu.transform.localScale = new Vector3(1f, 1f, 1f);
        dailyErrorMenu.transform.localPosition = new Vector3(0f, 1900f, 1f);
        // An errorType that matches neither case keeps the prefab's own text. This class only ever
        // passes "inetError".
        switch (errorType) {
            case "inetError":
                dailyErrorMenu.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("start.ineterror");
                break;
            case "dailyError":
                dailyErrorMenu.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("start.dailyerror");
                break;
        }
        dailyErrorMenu.transform.FindChild("text").GetComponent<tk2dTextMesh>().Commit(); 
        dailyErrorMenu.transform.FindChild("button").gameObject.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
        dailyErrorMenu.transform.FindChild("button").gameObject.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "CloseDailyError";
        GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");
        iTween.MoveTo(dailyErrorMenu, iTween.Hash("x", 0, "y", -1000, "isLocal", true, "easeType", iTween.EaseType.easeOutBounce, "time", 1f));
        yield return new WaitForSeconds(0.4f);
        // Spawns two smoke puffs 0.4 s apart. Puff 0 is centred near x -300 and puff 1 near x 300,
        // each jittered by the int Random.Range(-200, 200), which gives -200 to 199; the first
        // puff therefore lands between x -500 and -101. Order 95 draws the puffs above the
        // overlay's order of 89.
        for (int i = 0; i < 2; i++) {
            GameObject smokePuff = Instantiate(Resources.Load("smokePuffFx")) as GameObject;
            smokePuff.transform.parent = GameObject.Find("UI").transform;
            float x = -300f;
            if (i == 1) {
                x = 300f;
            }
            smokePuff.transform.localPosition = new Vector3(x + UnityEngine.Random.Range(-200, 200), -1136f, 1f);
            smokePuff.transform.localScale = new Vector3(1f, 1f, 1f);
            smokePuff.GetComponent<SortingLayerExposed>().order = 95;
            smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
            yield return new WaitForSeconds(0.4f);
        }
    }

    /// <summary>
    /// Reached through SendMessage from the popup button, so the method name must keep matching the
    /// string "CloseDailyError".
    /// </summary>
    private void CloseDailyError(){
        StartCoroutine(CoCloseDailyError());
    }

    /// <summary>
    /// Waits 0.8 s, which outlasts the 0.7 s exit tween, before destroying the popup. It then
    /// destroys this controller too, so the leaderboard is never shown after an error.
    /// </summary>
    private IEnumerator CoCloseDailyError(){
        StartCoroutine(HideOverlay());
        iTween.MoveTo(dailyErrorMenu, iTween.Hash("y", 800, "x", 0, "isLocal", true, "easeType", iTween.EaseType.easeInBack, "time", 0.7f));
        yield return new WaitForSeconds(0.8f);
        Destroy(dailyErrorMenu);
        GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
        foreach (GameObject button in buttons) {
            button.GetComponent<BoxCollider>().enabled = true;
        }
        Resources.UnloadUnusedAssets();
        Destroy(gameObject);
    }

    /// <summary>
    /// Reached through the SendMessage name "Close" that CoGetSeverTime sets on the panel button.
    /// </summary>
    public void Close(){
        StartCoroutine(CoClose());
    }

    private IEnumerator CoClose(){
        // Removes the rows that CoLoadHighscore instantiated before the panel slides back out.
        foreach (Transform child in content.transform) {
            Destroy(child.gameObject);
        }
        bottomMask.SetActive(false);
        iTween.MoveTo(gameObject, iTween.Hash("y", 660, "islocal", true, "easeType", "easeOutQuad", "time", 0.4f));
        // The 0.6 s wait covers the 0.4 s exit tween before the buttons come back and the panel is
        // destroyed.
        yield return new WaitForSeconds(0.6f);
        GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
        foreach (GameObject buttonToEnable in buttons) {
            buttonToEnable.GetComponent<BoxCollider>().enabled = true;
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Score loading starts only after this roughly 1.2 s animation finishes (0.4 s plus two 0.4 s
    /// puff waits). The puffs take the panel sprite's sorting order plus one, so they draw over the
    /// panel.
    /// </summary>
    private IEnumerator CoDisplay(){
        GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");
        iTween.MoveTo(gameObject, iTween.Hash("y", -1320, "islocal", true, "easeType", "easeOutBounce", "time", 1f));
        yield return new WaitForSeconds(0.4f);
        for (int i = 0; i < 2; i++) {
            GameObject smokePuff = Instantiate(Resources.Load("smokePuffFx")) as GameObject;
            smokePuff.transform.parent = GameObject.Find("Scaler").transform;
            float x = -300f;
            if (i == 1) {
                x = 300f;
            }
            smokePuff.transform.localPosition = new Vector3(x + UnityEngine.Random.Range(-200, 200), -1900, 1);
            smokePuff.transform.localScale = new Vector3(1f, 1f, 1f);
            smokePuff.GetComponent<SortingLayerExposed>().order = gameObject.GetComponent<tk2dSprite>().SortingOrder + 1;
            smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
            yield return new WaitForSeconds(0.4f);
        }
        bottomMask.SetActive(true);
        StartCoroutine(CoCheckHighscore());
    }

    /// <summary>
    /// Repeats the same probe as CoGetSeverTime. If it fails, the panel stays open and only the
    /// load-fail text is shown.
    /// </summary>
    private IEnumerator CoCheckHighscore(){
        bool InternetConnectivity = false;
        if(Application.internetReachability == NetworkReachability.NotReachable){
			InternetConnectivity = false;
		} else {
			WWW www = new WWW("http://www.google.com/");
			yield return www;
			try{
				if(!string.IsNullOrEmpty(www.error)){
					InternetConnectivity = false;
				} else {
					InternetConnectivity = true;
				}
			} catch {
				InternetConnectivity = false;
			}
		}
        if (InternetConnectivity) {
            StartCoroutine(CoLoadHighscore());
        } else {
            print("no internet");
            errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("trophy.loadfail");
            errorText.GetComponent<tk2dTextMesh>().Commit();
        }
    }

    private IEnumerator CoLoadHighscore(){
        // The date parts are sent without zero padding, so a month of 3 is sent as "3".
        string url = "http://gamebackend.example/CardCrawl/Daily/getDailyDeckHighscore.php?year="+ serverTime.Year + "&month="+ serverTime.Month + "&day="+ serverTime.Day ;
        WWW www = new WWW(url);
        yield return www;
        bool highscoresEmpty=false;
        if (www.error == null) {
            Dictionary<string, object> dict = Json.Deserialize(www.text) as Dictionary<string, object>;
            // scoreEntries starts empty, so a response with no "highscores" key is handled as an
            // empty list.
            List<object> scoreEntries = new List<object>();
            
            object allData;
            if (dict.TryGetValue("highscores", out allData)) {
                scoreEntries= (List<object>)allData;
            }
            
            // An empty list sets highscoresEmpty, which skips the player lookup and leaves
            // errorText unchanged.
            if(scoreEntries.Count>0){
                errorText.GetComponent<tk2dTextMesh>().text = string.Empty;
                errorText.GetComponent<tk2dTextMesh>().Commit();
                // Rows sit at x 84 and step down 130 units each, so the first three land at y 0,
                // -130 and -260.
                int xPos = 84;
                int yPos = 0;
                int rank = 1;
                bool anyEntryVisible=false;
                GameObject lastDivider=null;
                foreach(object entry in scoreEntries){
                    Dictionary<string,object> entryData =(Dictionary<string, object>) entry;
                    // Only "win" entries get a row, and skipped entries use up no rank, so the
                    // displayed ranks stay consecutive among winners. Each winning entry needs
                    // string "score" and "username" values, because they are cast directly.
                    if((string)entryData["result"]=="win"){
                        GameObject listItem = Instantiate(Resources.Load("dailyResultListItem")) as GameObject;
                        listItem.transform.parent = content.transform;
                        listItem.transform.localScale = new Vector3(1f, 1f, 1f);
                        listItem.transform.localPosition = new Vector3(xPos, yPos, 0f);  
                        listItem.transform.FindChild("userRank").GetComponent<tk2dTextMesh>().text = rank.ToString(); 
                        listItem.transform.FindChild("userRank").GetComponent<tk2dTextMesh>().Commit();
                        listItem.transform.FindChild("userScore").GetComponent<tk2dTextMesh>().text = (string)entryData["score"];  
                        listItem.transform.FindChild("userScore").GetComponent<tk2dTextMesh>().Commit();
                        listItem.transform.FindChild("userName").GetComponent<tk2dTextMesh>().text = (string)entryData["username"];  
                        listItem.transform.FindChild("userName").GetComponent<tk2dTextMesh>().Commit();
                        lastDivider=listItem.transform.FindChild("divider").gameObject;
                        yPos -= 130;
                        rank++;
                        anyEntryVisible = true;
                        // rank has already been incremented at this point, so the row background
                        // is hidden on rows shown as rank 1, 3, 5 and so on, while rows 2 and 4
                        // keep theirs.
                        if (rank % 2 == 0) {
                            listItem.transform.FindChild("rowBg").gameObject.SetActive(false);
                        }
                    }
                }
                // Removes only the divider under the final row.
                if(lastDivider){
                    Destroy(lastDivider);
                }
                // rank is above 1 only when at least one row was added, and the scroll area then
                // recomputes its length to cover the new rows.
                if (rank > 1) {
                    GameObject.Find("daily_ScrollableArea_Vertical").GetComponent<tk2dUIScrollableArea>().CalculateContentLength();
                }
                // Entries came back but none were wins, so the no-score message is shown instead
                // of rows.
                if (!anyEntryVisible) {
                    errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("trophy.daily.noscore");
                    errorText.GetComponent<tk2dTextMesh>().Commit();
                }
            }else{
                highscoresEmpty = true;
            }
            if(!highscoresEmpty){
                // Looks up the player's entry using the "ID" stored in ObscuredPrefs and the same
                // server date.
                url = "http://gamebackend.example/CardCrawl/Daily/getDailyDeckUserScore.php?id="+ ObscuredPrefs.GetString("ID") + "&year="+ serverTime.Year + "&month="+ serverTime.Month + "&day="+ serverTime.Day ;
                www = new WWW(url);
                yield return www;
                if(www.error == null) {
                    dict = Json.Deserialize(www.text) as Dictionary<string, object>;
                    scoreEntries = new List<object>();
                    
                    // If the "playerScore" key is missing or its list is empty, the not-played
                    // message is shown.
                    if (dict.TryGetValue("playerScore", out allData)) {
                        scoreEntries= (List<object>)allData;
                    }
                    
                    if(scoreEntries.Count>0){
                        // Every entry clears stateText first, so when several entries arrive the
                        // last one decides what is shown. A non-win entry shows the died message,
                        // and a win reveals userScoreItem with the string-cast rank, score and
                        // username.
                        foreach(object entry in scoreEntries){
                            Dictionary<string,object> entryData =(Dictionary<string, object>) entry;
                            stateText.GetComponent<tk2dTextMesh>().text = string.Empty;
                            stateText.GetComponent<tk2dTextMesh>().Commit();
                            if((string)entryData["result"]!="win"){
                                stateText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("trophy.daily.died");
                                stateText.GetComponent<tk2dTextMesh>().Commit();
                            }else{
                                userScoreItem.SetActive(true);
                                userRank.GetComponent<tk2dTextMesh>().text=(string)entryData["rank"];  
                                userRank.GetComponent<tk2dTextMesh>().Commit();
                                userScore.GetComponent<tk2dTextMesh>().text=(string)entryData["score"];  
                                userScore.GetComponent<tk2dTextMesh>().Commit();
                                userName.GetComponent<tk2dTextMesh>().text=(string)entryData["username"];  
                                userName.GetComponent<tk2dTextMesh>().Commit();
                            }
                        }
                    }else{
                        stateText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("trophy.daily.notplayed");
                        stateText.GetComponent<tk2dTextMesh>().Commit();
                    }
                } else {
                    // If the player request fails, the leaderboard rows already built stay visible
                    // beside the load-fail message.
                    print("No scores");
                    errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("trophy.loadfail");
                    errorText.GetComponent<tk2dTextMesh>().Commit();
                }
            }
        } else {
            // Failure of the first leaderboard request lands here and shows the daily error text.
            print("No scores");
            errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("trophy.daily.error");
            errorText.GetComponent<tk2dTextMesh>().Commit();
        }
    }

    /// <summary>
    /// Places the overlay under "Anchor (UpperCenter)" at z -7 with sorting order 89. It starts
    /// fully transparent black and fades to half alpha over 0.3 s.
    /// </summary>
    private void LoadOverlay(){
        overlay = Instantiate(Resources.Load("Overlay")) as GameObject;
        overlay.transform.parent = GameObject.Find("Anchor (UpperCenter)").transform;
        overlay.transform.localPosition = new Vector3(0f, 0f, -7f);
        tk2dSlicedSprite  overlayComp = overlay.GetComponent<tk2dSlicedSprite>();
        overlayComp.SortingOrder = 89;
        overlayComp.color = new Color32(0, 0, 0, 0);
        HOTween.To(overlayComp, 0.3f, new TweenParms().Prop("color", new Color(overlayComp.color.r, overlayComp.color.g, overlayComp.color.b, 0.5f)));
    }

    /// <summary>
    /// Used by both the success path and CoCloseDailyError. It re-enables the tagged buttons, fades
    /// the overlay's alpha to 0 over 0.3 s, and waits 0.5 s so the fade finishes before the overlay
    /// is destroyed.
    /// </summary>
    private IEnumerator HideOverlay(){
        GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
        foreach (GameObject button in buttons) {
            button.GetComponent<BoxCollider>().enabled = true;
        } 
        tk2dSlicedSprite  overlayComp = overlay.GetComponent<tk2dSlicedSprite>();
        HOTween.To(overlayComp, 0.3f, new TweenParms().Prop("color", new Color(overlayComp.color.r, overlayComp.color.g, overlayComp.color.b, 0.0f)));
        yield return new WaitForSeconds(0.5f);
        Destroy(overlay);
    }
}
