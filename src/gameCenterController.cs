/*
 * Runs a leaderboard screen with six swipeable panels: normal, streak and constructed scores, each
 * for friends and then global. Awake builds the panels, wires the buttons, shows a loading overlay
 * and starts CoStartLoad. CoStartLoad waits for a ping, then either requests the first board
 * through the AGS or GooglePlay path (chosen by the "isAmazon" pref) or shows an error text. Each
 * board request goes through CoShowHighscores, which subscribes a one-shot result handler. That
 * handler checks the packed score digits, lays out rows 290 units apart, removes the overlay,
 * plays the opening roll once and re-enables swiping. OnDrag and CoMoveList share the canDrag,
 * canRelease, dragDirection and interactionPhaseActive flags, so a new swipe is blocked until the
 * previous snap or load has finished.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Holoville.HOTween;
using System.Collections;
using System.Linq;
using UnityEngine;

public class gameCenterController : MonoBehaviour
{
    /// <summary>
    /// Scene references set in the inspector. Awake wires clicks on these buttons to methods of
    /// this object by name through tk2dUIItem. Renaming Close, GameCenter or ShowHighscore
    /// therefore stops the buttons from reaching them.
    /// </summary>
    public GameObject closeButton;
    public GameObject gcButton;
    public GameObject dailyButton;
    /// <summary>
    /// Container of the six trophyGlass panels. Swiping moves it along local x, and CoMoveList
    /// tweens it to moveListXPos[activeItem].
    /// </summary>
    public GameObject moveList;
    /// <summary>
    /// A drag only starts moving the panels if the gesture's selected object is this area. After
    /// that, draggedOnArea keeps the gesture active even if the finger leaves the area.
    /// </summary>
    public GameObject dragArea;
    /// <summary>
    /// Status text. Failure and empty branches fill it from LanguageManager, and every successful
    /// load clears it.
    /// </summary>
    public GameObject errorText;
    public GameObject scrollList;
    /// <summary>
    /// Destroyed by CoStart after it plays. listOpen makes sure CoStart is started at most once.
    /// </summary>
    public GameObject rollAnimation;

    /// <summary>
    /// Set as the only camera of the ScreenRaycaster at the end of Awake, so gesture hit tests,
    /// such as the dragArea selection, use this camera.
    /// </summary>
    public Camera cam;

    /// <summary>
    /// At most one overlay exists at a time. EnableLoadOverlay does nothing while this is set, and
    /// CoDisableLoadOverlay destroys it after its fade.
    /// </summary>
    GameObject overlay;
    /// <summary>
    /// Set to true right after the first CoStart is started. Every result branch checks it, because
    /// CoStart destroys rollAnimation and must not run twice.
    /// </summary>
    private bool listOpen = false;
    /// <summary>
    /// Target local x for each panel, filled in Awake as 0, -540, -1080, -1620, -2160 and -2700. It
    /// is indexed by activeItem.
    /// </summary>
    private int[] moveListXPos = new int[6];
    /// <summary>
    /// Index 0 to 5 of the current panel. It selects the tween target, the "trophyGlassN(Clone)"
    /// name to highlight, and the board to load in CoMoveList.
    /// </summary>
    private int activeItem = 0;
    /// <summary>
    /// canRelease makes the Ended phase handle a swipe only once. canDrag starts false, so swipes
    /// are ignored until the first result handler (or a snap back) sets both flags to true again.
    /// </summary>
    private bool canRelease = true;
    private bool canDrag = false;
    /// <summary>
    /// Stays true from the moment a gesture selects dragArea until that gesture's Ended phase.
    /// </summary>
    private bool draggedOnArea = false;
    /// <summary>
    /// Set when a drag arrives while CoMoveList is running. It blocks OnDrag's main branch until a
    /// gesture ends with no move in progress.
    /// </summary>
    private bool needToResetdrag = false;
    /// <summary>
    /// The swipe direction is sampled once per gesture, on its first Updated phase, and reset when
    /// a release is handled.
    /// </summary>
    private bool dragDirectionSet = false;
    /// <summary>
    /// Holds "empty", "left", "right", "up" or "down". Once a gesture is set to horizontal it
    /// cannot become vertical, and the other way round. It is reset to "empty" wherever swiping is
    /// re-enabled.
    /// </summary>
    private string dragDirection = "empty";
    /// <summary>
    /// highscoreType is "normalMode", "streakMode" or "constructedMode", and highscoreReach is
    /// "global" or "friends". The Show methods set them. CoShowHighscores and the result handlers
    /// read them when results arrive, so both hold the most recent request.
    /// </summary>
    private string highscoreType = string.Empty;
    private string highscoreReach = string.Empty;
    /// <summary>
    /// True while CoMoveList runs. OnDrag uses it to decide whether an interrupted drag must be
    /// reset.
    /// </summary>
    private bool interactionPhaseActive = false;
    /// <summary>
    /// mouseStartX is the screen x at the Started phase. It is compared with the end x to measure
    /// the swipe length.
    /// </summary>
    private float lastMousePosX, lastMousePosY, mouseStartX;
    private float keyOrgX, keyOrgY;
    private Vector2 dir;
    private FingerGestures.SwipeDirection swipeDir;
    private bool firstLoad = true;
    
    private GK_CollectionType friends;
    /// <summary>
    /// Read by OnScoresListLoaded to fetch scores from the stored board, and passed on to each row
    /// it creates.
    /// </summary>
    private GK_CollectionType selectedType;
    private GK_CollectionType global = GK_CollectionType.GLOBAL;

    private GPCollectionType globalAndroid;
    /// <summary>
    /// Set by CoShowHighscores together with selectedLeaderBoardAndroid. The GooglePlay result
    /// carries only success or failure, so ActionScoreRequestReceived reads these back to find the
    /// board and collection it asked for.
    /// </summary>
    private GPCollectionType selectedTypeAndroid;
    private GPCollectionType friendsAndroid = GPCollectionType.FRIENDS;

    /// <summary>
    /// Board IDs for the GooglePlay path. CoShowHighscores picks one by highscoreType and stores it
    /// in selectedLeaderBoardAndroid.
    /// </summary>
    private string leaderboardIDNormal = "YOUR_NORMAL_LEADERBOARD_ID";
    private string leaderboardIDConstructed = "YOUR_CONSTRUCTED_LEADERBOARD_ID";
    private string leaderboardIDStreak = "YOUR_STREAK_LEADERBOARD_ID";
    private string selectedLeaderBoard = string.Empty;
    private string selectedLeaderBoardAndroid = string.Empty;

    /// <summary>
    /// Board names for the AGS path. CoShowHighscores picks one the same way and stores it in
    /// selectedLeaderBoardAmazon for the rows.
    /// </summary>
    private string amazonLeaderboardNormal = "goldNormalMode";
    private string amazonLeaderboardConstructed = "goldConstructedMode";
    private string amazonLeaderboardStreak = "goldStreakMode";
    private string selectedLeaderBoardAmazon = string.Empty;

    private void Awake()
    {
        // Sets each tk2dUIItem to send a message to this object on click, so the named private
        // methods run without public entry points.
        closeButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Close";
        closeButton.GetComponent<tk2dUIItem>().sendMessageTarget = base.gameObject;

        gcButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "GameCenter";
        gcButton.GetComponent<tk2dUIItem>().sendMessageTarget = base.gameObject;

        // The daily highscore button is wired only when a username is stored. Otherwise it is
        // hidden.
        if (!string.IsNullOrEmpty(ObscuredPrefs.GetString("username")))
        {
            dailyButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "ShowHighscore";
            dailyButton.GetComponent<tk2dUIItem>().sendMessageTarget = base.gameObject;
        }
        else
        {
            dailyButton.SetActive(false);
        }

        // On non-Amazon builds, the achievements button is hidden unless GooglePlay is already
        // connected. On Amazon builds it stays, and GameCenter opens the AGS overlay.
        if (!ObscuredPrefs.GetBool("isAmazon"))
        {
            if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
            {
                gcButton.SetActive(false);
            }
        }

        // Panel i sits at local x 540*i inside moveList. Moving moveList to -540*i places that
        // panel at moveList's parent origin; for example, i=2 gives -1080 + 1080 = 0.
        for (int i = 0; i < moveListXPos.Length; i++)
        {
            moveListXPos[i] = i * -540;
        }

        // Running x for panel placement. It goes up by 540 per panel, matching moveListXPos.
        int x = 0;
        // Label order matches the activeItem cases in CoMoveList: 0 to 2 are friends boards
        // (normal, streak, constructed), 3 to 5 are global boards.
        string[] texts = new string[] { 
            LanguageManager.GetText("trophy.normalfriends"), 
            LanguageManager.GetText("trophy.streakfriends"), 
            LanguageManager.GetText("trophy.constructedfriends"), 
            LanguageManager.GetText("trophy.normalglobal"), 
            LanguageManager.GetText("trophy.streakglobal"), 
            LanguageManager.GetText("trophy.constructedglobal") 
        };

        for (int i = 0; i < texts.Length; i++)
        {
            // Loads prefabs "trophyGlass0" to "trophyGlass5". Unity names each clone
            // "trophyGlassN(Clone)", and later GameObject.Find calls depend on that name.
            GameObject glass = Instantiate(Resources.Load("trophyGlass" + i)) as GameObject;
            glass.transform.parent = moveList.transform;
            glass.transform.localScale = new Vector3(1f, 1f, 1f);
            glass.transform.localPosition = new Vector3(x, 42f, -6f);

            // Each panel must have a banner child with a "text" child holding a tk2dTextMesh.
            // Commit is needed for tk2d to rebuild the mesh with the new text.
            tk2dTextMesh text = glass.transform.FindChild("banner").gameObject.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>();
            text.text = texts[i];
            text.Commit();

            x += 540;
        }

        // All banners are greyed first, then only panel 0's text and icon are set to full white,
        // marking the starting panel.
        HideAllBanners();

        GameObject.Find("trophyGlass0(Clone)").transform.FindChild("banner").gameObject.transform.FindChild("text").GetComponent<tk2dTextMesh>().color = new Color32(255, 255, 255, 255);
        GameObject.Find("trophyGlass0(Clone)").transform.FindChild("banner").gameObject.transform.FindChild("icon").GetComponent<tk2dSprite>().color = new Color32(255, 255, 255, 255);

        // Switches the looping audio from Intro to TaverneAtmo, only when the music pref is on.
        if (ObscuredPrefs.GetBool("music"))
        {
            GameObject.Find("Intro").GetComponent<sharedAudio>().FadeOut();
            GameObject.Find("TaverneAtmo").GetComponent<sharedAudio>().FadeIn();
        }

        // Screens at least 1280 pixels tall get the Retina background prefabs. Both branches
        // parent them under TOP and BOTTOM at z -3.
        if (Screen.height >= 1280)
        {
            GameObject bgTop = Instantiate(Resources.Load("TrophyBgTopRetina")) as GameObject;
            bgTop.transform.parent = GameObject.Find("TOP").transform;
            bgTop.transform.localScale = new Vector3(1f, 1f, 1f);
            bgTop.transform.localPosition = new Vector3(0f, 0f, -3f);

            GameObject bgBottom = Instantiate(Resources.Load("TrophyBgBottomRetina")) as GameObject;
            bgBottom.transform.parent = GameObject.Find("BOTTOM").transform;
            bgBottom.transform.localScale = new Vector3(1f, 1f, 1f);
            bgBottom.transform.localPosition = new Vector3(0f, 0f, -3f);
        }
        else
        {
            GameObject bgTop = Instantiate(Resources.Load("TrophyBgTop")) as GameObject;
            bgTop.transform.parent = GameObject.Find("TOP").transform;
            bgTop.transform.localScale = new Vector3(1f, 1f, 1f);
            bgTop.transform.localPosition = new Vector3(0f, 0f, -3f);

            GameObject bgBottom = Instantiate(Resources.Load("TrophyBgBottom")) as GameObject;
            bgBottom.transform.parent = GameObject.Find("BOTTOM").transform;
            bgBottom.transform.localScale = new Vector3(1f, 1f, 1f);
            bgBottom.transform.localPosition = new Vector3(0f, 0f, -3f);
        }

        // The overlay stays until a result handler or failure branch removes it. CoUnload frees
        // assets after 1.6 s, while CoStartLoad checks the connection at the same time.
        EnableLoadOverlay();
        StartCoroutine(CoUnload());
        StartCoroutine(CoStartLoad());
        base.gameObject.GetComponent<ScreenRaycaster>().Cameras = new Camera[] {cam};
    }

    private IEnumerator CoStartLoad()
    {
        // A reachability check. The result is only used to decide whether any leaderboard request
        // is made at all.
        Ping pingMasterServer = new Ping("173.194.112.113");
        float startTime = Time.time;
        // Polls every 0.1 s for at most 5 s of game time. With no reply the loop ends near 5 s and
        // the else branch shows the authentication failure text.
        while (!pingMasterServer.isDone && Time.time < startTime + 5)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (pingMasterServer.isDone)
        {
            // A short fixed pause before the first request, once the ping has answered.
            yield return new WaitForSeconds(0.6f);

            // AGS path: if the service is ready, the first board loads at once. Otherwise both
            // events are subscribed before Init, and each handler unsubscribes both, so only the
            // first outcome is acted on.
            if (ObscuredPrefs.GetBool("isAmazon"))
            {
                if (AGSClient.IsServiceReady())
                {
                    ShowNormalFriends();
                }
                else
                {
                    AGSClient.ServiceReadyEvent += HandleServiceReadyEvent;
                    AGSClient.ServiceNotReadyEvent += HandleServiceNotReadyEvent;
                    AGSClient.Init();
                }
            }
            else
            {
                // GooglePlay path: when not connected, no scores are requested. The overlay is
                // removed, the roll opens, and the trophy.login text is shown.
                if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
                {
                    ShowNormalFriends();
                }
                else
                {
                    DisableLoadOverlay();

                    if (!listOpen)
                    {
                        StartCoroutine(CoStart());
                        listOpen = true;
                    }

                    errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("trophy.login");
                    errorText.GetComponent<tk2dTextMesh>().Commit();
                }
            }
        }
        else
        {
            // The ping did not finish within 5 s, so the screen opens empty with the failure text.
            DisableLoadOverlay();

            if (!listOpen)
            {
                StartCoroutine(CoStart());
                listOpen = true;
            }

            errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("trophy.authenticationfailed");
            errorText.GetComponent<tk2dTextMesh>().Commit();
        }
    }

    /// <summary>
    /// Unsubscribes both AGS events first so later readiness changes do not load again. It acts
    /// only while an object named TrophyScene exists, and records playerAuthBefore before loading
    /// the normal friends board.
    /// </summary>
    private void HandleServiceReadyEvent()
    {
        AGSClient.ServiceReadyEvent -= HandleServiceReadyEvent;
        AGSClient.ServiceNotReadyEvent -= HandleServiceNotReadyEvent;

        if (GameObject.Find("TrophyScene"))
        {
            ObscuredPrefs.SetBool("playerAuthBefore", true);
            ObscuredPrefs.Save();

            ShowNormalFriends();
        }
    }

    /// <summary>
    /// Failure outcome of AGSClient.Init. It removes both handlers, then opens the screen with the
    /// authentication failure text if TrophyScene still exists.
    /// </summary>
    private void HandleServiceNotReadyEvent(string result)
    {
        AGSClient.ServiceNotReadyEvent -= HandleServiceNotReadyEvent;
        AGSClient.ServiceReadyEvent -= HandleServiceReadyEvent;

        if (GameObject.Find("TrophyScene"))
        {
            DisableLoadOverlay();

            if (!listOpen)
            {
                StartCoroutine(CoStart());
                listOpen = true;
            }

            errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("trophy.authenticationfailed");
            errorText.GetComponent<tk2dTextMesh>().Commit();
        }
    }

    /// <summary>
    /// One-shot GooglePlay connection handler. Success loads the first board. SIGN_IN_REQUIRED
    /// leaves the overlay up and waits for the next connection result in OnSignInComplete. Any
    /// other code opens the screen with the failure text.
    /// </summary>
    private void ActionConnectionResultReceived(GooglePlayConnectionResult result)
    {
        GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;

        if (result.IsSuccess)
        {
            if (GameObject.Find("TrophyScene"))
            {
                ObscuredPrefs.SetBool("playerAuthBefore", true);
                ObscuredPrefs.Save();

                ShowNormalFriends();
            }
        }
        else if (result.code == GP_ConnectionResultCode.SIGN_IN_REQUIRED)
        {
            GooglePlayConnection.ActionConnectionResultReceived += OnSignInComplete;
        }
        else
        {
            DisableLoadOverlay();

            if (!listOpen)
            {
                StartCoroutine(CoStart());
                listOpen = true;
            }

            errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("trophy.authenticationfailed");
            errorText.GetComponent<tk2dTextMesh>().Commit();
        }
    }

    /// <summary>
    /// Handles the connection result that follows SIGN_IN_REQUIRED. Only SUCCESS loads scores;
    /// every other code opens the screen with the authentication failure text.
    /// </summary>
    private void OnSignInComplete(GooglePlayConnectionResult result)
    {
        GooglePlayConnection.ActionConnectionResultReceived -= OnSignInComplete;

        Debug.Log("Sign in complete: " + result.code);

        if(result.code == GP_ConnectionResultCode.SUCCESS)
        {
            if(GameObject.Find("TrophyScene"))
            {
                ObscuredPrefs.SetBool("playerAuthBefore", true);
                ObscuredPrefs.Save();

                ShowNormalFriends();
            }
        }
        else
        {
            DisableLoadOverlay();

            if (!listOpen)
            {
                StartCoroutine(CoStart());
                listOpen = true;
            }

            errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("trophy.authenticationfailed");
            errorText.GetComponent<tk2dTextMesh>().Commit();
        }
    }

    /// <summary>
    /// Click target of the daily button, set in Awake only when a username exists.
    /// </summary>
    private void ShowHighscore()
    {
        StartCoroutine(CoLoadHighscore());
    }

    /// <summary>
    /// Disables the BoxCollider of every "button"-tagged object so nothing behind the daily menu
    /// reacts to taps. This class does not turn them back on. The menu is parented under Scaler and
    /// started with StartResult.
    /// </summary>
    private IEnumerator CoLoadHighscore()
    {
        GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");

        foreach (GameObject button in buttons)
        {
            button.GetComponent<BoxCollider>().enabled = false;
        }

        var highscoreMenu = Instantiate(Resources.Load("dailyHighscoreMenu")) as GameObject;
        highscoreMenu.transform.parent = GameObject.Find("Scaler").transform;
        highscoreMenu.transform.localScale = new Vector3(1f, 1f, 1f);
        highscoreMenu.GetComponent<dailyHighscoreController>().StartResult();

        yield return null;
    }

    /// <summary>
    /// Releases unreferenced assets 1.6 s after the scene starts, after the Awake prefabs have been
    /// instantiated.
    /// </summary>
    private IEnumerator CoUnload()
    {
        yield return new WaitForSeconds(1.6f);

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Non-Amazon builds show the GooglePlay achievements UI; Amazon builds show the AGS
    /// achievements overlay.
    /// </summary>
    private void GameCenter()
    {
        if (!ObscuredPrefs.GetBool("isAmazon"))
        {
            SA_Singleton<GooglePlayManager>.instance.ShowAchievementsUI();
        }
        else
        {
            AGSAchievementsClient.ShowAchievementsOverlay();
        }
    }

    /// <summary>
    /// Opening animation, run once per screen. After 0.2 s it plays the roll sprite and drops
    /// rollAnimation to local y -2143 over 1 s with quartic ease-in. Then it shakes Scaler,
    /// destroys the roll and spawns two smoke puffs at that height. Each puff's x is -300 or 300
    /// plus a random int from -300 to 299; for example, i=0 with a roll of 120 gives -180.
    /// </summary>
    private IEnumerator CoStart()
    {
        yield return new WaitForSeconds(0.2f);

        rollAnimation.transform.FindChild("roll").gameObject.GetComponent<tk2dSpriteAnimator>().Play();

        iTween.MoveTo(rollAnimation, iTween.Hash("y", -2143, "islocal", true, "easeType", iTween.EaseType.easeInQuart, "time", 1f));

        GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");
        yield return new WaitForSeconds(1f);
        StartCoroutine(Shake(8f, 0.3f));
        Destroy(rollAnimation);

        for (int i = 0; i < 2; i++)
        {
            var smokePuff = Instantiate(Resources.Load("smokePuffFx")) as GameObject;
            smokePuff.transform.parent = GameObject.Find("Layout").transform;

            int x = -300;
            if (i == 1)
            {
                x = 300;
            }

            smokePuff.transform.localPosition = new Vector3(x + UnityEngine.Random.Range(-300, 300), -2143f, -3f);
            smokePuff.transform.localScale = new Vector3(1f, 1f, 1f);
            // Sorting order 50 so the smoke renders over lower-ordered sprites. UpdateOrder
            // applies the value.
            smokePuff.GetComponent<SortingLayerExposed>().order = 50;
            smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
        }
    }

    /// <summary>
    /// Jitters Scaler's local x and y by up to magnitude for duration seconds, then puts it back
    /// exactly where it started.
    /// </summary>
    private IEnumerator Shake(float magnitude, float duration)
    {
        GameObject anker = GameObject.Find("Scaler");
        float elapsed = 0f;
        Vector3 originalPos = anker.transform.localPosition;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;

            float percentComplete = elapsed / duration;
            // Damper stays at 1 for the first 75% of the shake, then falls linearly to 0. For
            // example, with duration 0.3 and elapsed 0.27, percent is 0.9, 4*0.9-3 is 0.6, damper
            // is 0.4, and the offset is at most 8*0.4 = 3.2 units.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            // map noise to [-1, 1]
            float x = UnityEngine.Random.value * 2.0f - 1.0f;
            float y = UnityEngine.Random.value * 2.0f - 1.0f;
            x *= magnitude * damper;
            y *= magnitude * damper;

            anker.transform.localPosition = new Vector3(originalPos.x + x, originalPos.y + y, originalPos.z);

            yield return null;
        }

        // Restoring the saved position removes any leftover offset from the last frame.
        anker.transform.localPosition = originalPos;
    }

    /// <summary>
    /// FingerGestures drag handler. A horizontal drag on dragArea makes the list follow the finger,
    /// and release either changes panel or snaps back. Swipes are ignored while canDrag is false
    /// (during a load or move) or while needToResetdrag is set.
    /// </summary>
    private void OnDrag(DragGesture gesture)
    {
        if (canDrag && !needToResetdrag)
        {
            // Only a gesture that selects dragArea starts the latch. Drags elsewhere on screen are
            // ignored.
            if (gesture.Selection && gesture.Selection == dragArea)
            {
                draggedOnArea = true;
            }

            if (draggedOnArea)
            {
                if (gesture.Phase == ContinuousGesturePhase.Started)
                {
                    mouseStartX = gesture.Position.x;
                }
                else if (gesture.Phase == ContinuousGesturePhase.Updated)
                {
                    if (!dragDirectionSet)
                    {
                        // The direction comes from the total movement at the first Updated phase
                        // and is kept for the rest of the gesture. A drag that starts vertical
                        // stays vertical even if it later turns sideways.
                        dir = gesture.TotalMove.normalized;
                        swipeDir = FingerGestures.GetSwipeDirection(dir);
                        dragDirectionSet = true; // avoid seting it each time
                    }

                    // The list moves by 90% of each frame's horizontal finger movement, so it
                    // trails the finger slightly.
                    float decelerationSpeed = 0.9f;

                    if (dragDirectionSet)
                    {
                        // Leftward and diagonal-left swipes move the list unless the gesture is
                        // already set to a vertical direction. The right branch below does the
                        // same for rightward swipes.
                        if (swipeDir == FingerGestures.SwipeDirection.Left ||
                            swipeDir == FingerGestures.SwipeDirection.LowerLeftDiagonal ||
                            swipeDir == FingerGestures.SwipeDirection.UpperLeftDiagonal)
                        {
                            if (dragDirection != "up" && dragDirection != "down")
                            {
                                dragDirection = "left";
                                moveList.transform.localPosition = new Vector3(moveList.transform.localPosition.x + (gesture.DeltaMove.x * decelerationSpeed), moveList.transform.localPosition.y, moveList.transform.localPosition.z);
                            }
                        }
                        else if (swipeDir == FingerGestures.SwipeDirection.Right ||
                            swipeDir == FingerGestures.SwipeDirection.LowerRightDiagonal ||
                            swipeDir == FingerGestures.SwipeDirection.UpperRightDiagonal)
                        {
                            if (dragDirection != "up" && dragDirection != "down")
                            {
                                dragDirection = "right";
                                moveList.transform.localPosition = new Vector3(moveList.transform.localPosition.x + (gesture.DeltaMove.x * decelerationSpeed), moveList.transform.localPosition.y, moveList.transform.localPosition.z);
                            }
                        }
                        else if (swipeDir == FingerGestures.SwipeDirection.Up)
                        {
                            // Vertical swipes only record their direction and never move the
                            // panels. At release they fall into the default case and simply
                            // re-enable swiping.
                            if (dragDirection != "left" && dragDirection != "right")
                            {
                                dragDirection = "up";
                            }
                        }
                        else if (swipeDir == FingerGestures.SwipeDirection.Down)
                        {
                            if (dragDirection != "left" && dragDirection != "right")
                            {
                                dragDirection = "down";
                            }
                        }
                    }
                }
                else if (gesture.Phase == ContinuousGesturePhase.Ended)
                {
                    draggedOnArea = false;

                    // canRelease lets a release be handled once. Clearing canDrag blocks new drags
                    // until CoMoveList snaps back or the loaded board's handler re-enables them.
                    if (canRelease)
                    {
                        canRelease = false;
                        canDrag = false;
                        dragDirectionSet = false;
                        float mouseEndX = gesture.Position.x;

                        if (dragDirection != "empty")
                        {
                            // A swipe counts only if the finger ends more than 85 screen units
                            // from where it started. For example, starting at 400 and ending at
                            // 300 passes the left test because 300 < 315, so activeItem goes up by
                            // one if it is below 5.
                            int swipeLenght = 85;

                            switch (dragDirection)
                            {
                                case "right":

                                    // A right swipe moves to the previous panel. On panel 0 there
                                    // is none, so the list snaps back to its current slot with
                                    // reset set to true, which re-enables swiping without loading.
                                    if (mouseEndX > mouseStartX + swipeLenght)
                                    {
                                        if (activeItem > 0)
                                        {
                                            activeItem--;
                                            StartCoroutine(CoMoveList(false));
                                        }
                                        else
                                        {
                                            StartCoroutine(CoMoveList(true));
                                        }
                                    }
                                    else
                                    {
                                        StartCoroutine(CoMoveList(true));
                                    }
                                    break;
                                case "left":
                                    // A left swipe moves to the next panel. On panel 5 it snaps
                                    // back the same way.
                                    if (mouseEndX < mouseStartX - swipeLenght)
                                    {
                                        if (activeItem < moveListXPos.Length - 1)
                                        {
                                            activeItem++;
                                            StartCoroutine(CoMoveList(false));
                                        }
                                        else
                                        {
                                            StartCoroutine(CoMoveList(true));
                                        }
                                    }
                                    else
                                    {
                                        StartCoroutine(CoMoveList(true));
                                    }
                                    break;
                                // An "up" or "down" release changes nothing and re-enables swiping
                                // immediately.
                                default:
                                    canDrag = true;
                                    canRelease = true;
                                    dragDirection = "empty";
                                    interactionPhaseActive = false;
                                    break;
                            }
                        }
                        else
                        {
                            // The gesture ended before a direction was set, so there is nothing to
                            // snap.
                            canDrag = true;
                            canRelease = true;
                            dragDirection = "empty";
                            interactionPhaseActive = false;
                        }
                    }
                }
            }
        }
        else
        {
            // Reached while swiping is blocked. A drag during a running CoMoveList sets
            // needToResetdrag. A gesture that ends after the move has finished clears it, so the
            // next gesture can drag again.
            if (interactionPhaseActive)
            {
                needToResetdrag = true;
            }

            if (gesture.Phase == ContinuousGesturePhase.Ended)
            {
                if (!interactionPhaseActive)
                {
                    needToResetdrag = false;
                }
            }
        }
    }

    /// <summary>
    /// Tweens moveList to the active panel's x over 0.3 s and waits for the tween to end. With
    /// reset set to true it only re-enables swiping. With reset set to false it plays a swoosh,
    /// punches every glass panel, relights the active banner and starts loading that panel's board.
    /// Swiping stays disabled until that board's handler runs.
    /// </summary>
    private IEnumerator CoMoveList(bool reset)
    {
        // Marks the move as running so OnDrag can set needToResetdrag for drags that arrive during
        // it.
        interactionPhaseActive = true;
        iTween.MoveTo(moveList, iTween.Hash("x", moveListXPos[activeItem], "islocal", true, "easeType", iTween.EaseType.easeInQuad, "time", 0.3f));

        if (!reset)
        {
            GameObject.Find("Sound").GetComponent<audioController>().PlaySounds(new string[] { "swoosh1", "swoosh2" });
        }

        yield return new WaitForSeconds(0.3f);

        if (!reset)
        {
            GameObject[] glasses = GameObject.FindGameObjectsWithTag("glass");

            foreach (GameObject glass in glasses)
            {
                // Punch rotation of 5 degrees on z, flipped to -5 when the swipe went right, so
                // the panels tilt in the swipe direction.
                int punchZ = 5;
                if (dragDirection == "right")
                {
                    punchZ *= -1;
                }

                iTween.PunchRotation(glass, iTween.Hash("z", punchZ, "islocal", true, "time", 0.6f));
            }

            // Greys every banner, then lights only "trophyGlassN(Clone)" for the new activeItem.
            HideAllBanners();

            GameObject.Find("trophyGlass" + activeItem + "(Clone)").transform.FindChild("banner").gameObject.transform.FindChild("text").GetComponent<tk2dTextMesh>().color = new Color32(255, 255, 255, 255);
            GameObject.Find("trophyGlass" + activeItem + "(Clone)").transform.FindChild("banner").gameObject.transform.FindChild("icon").GetComponent<tk2dSprite>().color = new Color32(255, 255, 255, 255);
            // Panel index to board, in the label order set in Awake. Each case raises the overlay
            // before the request, because the handler is what removes it.
            switch (activeItem)
            {
                case 0:
                    EnableLoadOverlay();
                    ShowNormalFriends();
                    break;
                case 1:
                    EnableLoadOverlay();
                    ShowStreakFriends();
                    break;
                case 2:
                    EnableLoadOverlay();
                    ShowConstructedFriends();
                    break;
                case 3:
                    EnableLoadOverlay();
                    ShowNormalGlobal();
                    break;
                case 4:
                    EnableLoadOverlay();
                    ShowStreakGlobal();
                    break;
                case 5:
                    EnableLoadOverlay();
                    ShowConstructedGlobal();
                    break;
            }
        }
        else
        {
            canDrag = true;
            canRelease = true;
            dragDirection = "empty";
        }

        // Cleared after the wait in both branches, so OnDrag stops flagging drags for reset.
        interactionPhaseActive = false;
    }

    /// <summary>
    /// Creates the dimming overlay under the TrophyScene camera's upper-center anchor, unless one
    /// already exists. It starts fully transparent and fades to alpha 0.5 over 0.2 s with HOTween.
    /// Sorting order 99 puts it over lower-ordered sprites. The native activity indicator is
    /// started as well.
    /// </summary>
    void EnableLoadOverlay()
    {
        if (!overlay)
        {
            overlay = Instantiate(Resources.Load("loadOverlay")) as GameObject;

            overlay.transform.parent = GameObject.Find("TrophyScene").transform.FindChild("tk2dCamera").transform.FindChild("Anchor (UpperCenter)").transform;
            overlay.transform.localPosition = new Vector3(0, 0, -6);

            tk2dSlicedSprite overlayComp = overlay.GetComponent<tk2dSlicedSprite>();

            overlayComp.SortingOrder = 99;
            overlayComp.color = new Color32(0, 0, 0, 0);

            HOTween.To(overlayComp, 0.2f, new TweenParms().Prop("color", new Color(overlayComp.color.b, overlayComp.color.g, overlayComp.color.b, 0.5f)));

            Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
            Handheld.StartActivityIndicator();
        }
    }

    /// <summary>
    /// Runs the fade-out as a coroutine, so callers return at once.
    /// </summary>
    void DisableLoadOverlay()
    {
        StartCoroutine(CoDisableLoadOverlay());
    }

    /// <summary>
    /// Fades the overlay's alpha to 0 over 0.2 s and stops the activity indicator. It waits for the
    /// fade to finish before destroying the overlay. If no overlay exists, it does nothing.
    /// </summary>
    private IEnumerator CoDisableLoadOverlay()
    {
        if (overlay)
        {
            tk2dSlicedSprite overlayComp = overlay.GetComponent<tk2dSlicedSprite>();
            HOTween.To(overlayComp, 0.2f, new TweenParms().Prop("color", new Color(overlayComp.color.b, overlayComp.color.g, overlayComp.color.b, 0f)));

            Handheld.StopActivityIndicator();

            yield return new WaitForSeconds(0.2f);
            Destroy(overlay);
        }
    }

    /// <summary>
    /// Game Center authentication result. It handles the result only while TrophyScene exists, but
    /// always unsubscribes itself afterwards, so each subscription handles one result.
    /// </summary>
    private void OnAuthFinished(ISN_Result res)
    {
        if (GameObject.Find("TrophyScene"))
        {
            if (res.IsSucceeded)
            {
                ObscuredPrefs.SetBool("playerAuthBefore", true);
                ObscuredPrefs.Save();

                ShowNormalFriends();
            }
            else
            {
                DisableLoadOverlay();

                if (!listOpen)
                {
                    StartCoroutine(CoStart());
                    listOpen = true;
                }

                errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("trophy.authenticationfailed");
                errorText.GetComponent<tk2dTextMesh>().Commit();
            }
        }

        GameCenterManager.OnAuthFinished -= OnAuthFinished;
    }

    /// <summary>
    /// Each Show method sets one of the six type and reach pairs, then starts the request. A
    /// handler that arrives later reads these fields, so a newer Show call overrides an older one.
    /// </summary>
    private void ShowNormalGlobal()
    {
        highscoreReach = "global";
        highscoreType = "normalMode";
        StartCoroutine(CoShowHighscores());
    }

    private void ShowNormalFriends()
    {
        highscoreReach = "friends";
        highscoreType = "normalMode";
        StartCoroutine(CoShowHighscores());
    }

    private void ShowConstructedGlobal()
    {
        highscoreReach = "global";
        highscoreType = "constructedMode";
        StartCoroutine(CoShowHighscores());
    }

    private void ShowConstructedFriends()
    {
        highscoreReach = "friends";
        highscoreType = "constructedMode";
        StartCoroutine(CoShowHighscores());
    }

    private void ShowStreakFriends()
    {
        highscoreReach = "friends";
        highscoreType = "streakMode";
        StartCoroutine(CoShowHighscores());
    }

    private void ShowStreakGlobal()
    {
        highscoreReach = "global";
        highscoreType = "streakMode";
        StartCoroutine(CoShowHighscores());
    }

    /// <summary>
    /// Greys every "trophyText" and "trophyIcon" object to RGB 100. Callers then whiten only the
    /// active panel's banner.
    /// </summary>
    private void HideAllBanners()
    {
        GameObject[] texts = GameObject.FindGameObjectsWithTag("trophyText");
        GameObject[] icons = GameObject.FindGameObjectsWithTag("trophyIcon");

        foreach (GameObject text in texts)
        {
            text.GetComponent<tk2dTextMesh>().color = new Color32(100, 100, 100, 255);
        }

        foreach (GameObject icon in icons)
        {
            icon.GetComponent<tk2dSprite>().color = new Color32(100, 100, 100, 255);
        }
    }

    /// <summary>
    /// Removes the current rows and scrolls Content back to y 0. It then subscribes the platform's
    /// one-shot result handler before sending the request, so the result cannot arrive unhandled.
    /// The board is chosen by highscoreType, with any value other than normal or streak treated as
    /// constructed, and scope by highscoreReach. The choice is stored for the handler.
    /// </summary>
    private IEnumerator CoShowHighscores()
    {
        GameObject[] listItems = GameObject.FindGameObjectsWithTag("listItem");

        foreach (GameObject item in listItems)
        {
            // Destroy removes the rows at the end of the frame, so the new rows are built after
            // they are gone.
            Destroy(item);
        }

        GameObject.Find("Content").transform.localPosition = new Vector3(GameObject.Find("Content").transform.localPosition.x, 0, GameObject.Find("Content").transform.localPosition.z);

        if (!ObscuredPrefs.GetBool("isAmazon"))
        {
            // GooglePlay path: asks for the top 30 all-time scores. ActionScoreRequestReceived
            // reads ranks 1 to 30 to match.
            GooglePlayManager.ActionScoresListLoaded += ActionScoreRequestReceived;

            if (highscoreType == "normalMode")
            {
                selectedLeaderBoardAndroid = leaderboardIDNormal;

                if (highscoreReach == "global")
                {
                    selectedTypeAndroid = globalAndroid;
                    GooglePlayManager.instance.LoadTopScores(leaderboardIDNormal, GPBoardTimeSpan.ALL_TIME, globalAndroid, 30);
                }
                else
                {
                    selectedTypeAndroid = friendsAndroid;
                    GooglePlayManager.instance.LoadTopScores(leaderboardIDNormal, GPBoardTimeSpan.ALL_TIME, friendsAndroid, 30);
                }
            }
            else if (highscoreType == "streakMode")
            {
                selectedLeaderBoardAndroid = leaderboardIDStreak;

                if (highscoreReach == "global")
                {
                    selectedTypeAndroid = globalAndroid;
                    GooglePlayManager.instance.LoadTopScores(leaderboardIDStreak, GPBoardTimeSpan.ALL_TIME, globalAndroid, 30);
                }
                else
                {
                    selectedTypeAndroid = friendsAndroid;
                    GooglePlayManager.instance.LoadTopScores(leaderboardIDStreak, GPBoardTimeSpan.ALL_TIME, friendsAndroid, 30);
                }
            }
            else
            {
                selectedLeaderBoardAndroid = leaderboardIDConstructed;

                if (highscoreReach == "global")
                {
                    selectedTypeAndroid = globalAndroid;
                    GooglePlayManager.instance.LoadTopScores(leaderboardIDConstructed, GPBoardTimeSpan.ALL_TIME, globalAndroid, 30);
                }
                else
                {
                    selectedTypeAndroid = friendsAndroid;
                    GooglePlayManager.instance.LoadTopScores(leaderboardIDConstructed, GPBoardTimeSpan.ALL_TIME, friendsAndroid, 30);
                }
            }
        }
        else
        {
            // AGS path: requests all-time scores with global or friends scope.
            // OnRequestScoresComplete builds rows from whatever list comes back.
            AGSLeaderboardsClient.RequestScoresCompleted += OnRequestScoresComplete;

            if (highscoreType == "normalMode")
            {
                selectedLeaderBoardAmazon = amazonLeaderboardNormal;

                if (highscoreReach == "global")
                {
                    AGSLeaderboardsClient.RequestScores(amazonLeaderboardNormal, LeaderboardScope.GlobalAllTime, 0);
                }
                else
                {
                    AGSLeaderboardsClient.RequestScores(amazonLeaderboardNormal, LeaderboardScope.FriendsAllTime, 0);
                }
            }
            else if (highscoreType == "streakMode")
            {
                selectedLeaderBoardAmazon = amazonLeaderboardStreak;

                if (highscoreReach == "global")
                {
                    AGSLeaderboardsClient.RequestScores(amazonLeaderboardStreak, LeaderboardScope.GlobalAllTime, 0);
                }
                else
                {
                    AGSLeaderboardsClient.RequestScores(amazonLeaderboardStreak, LeaderboardScope.FriendsAllTime, 0);
                }
            }
            else
            {
                selectedLeaderBoardAmazon = amazonLeaderboardConstructed;

                if (highscoreReach == "global")
                {
                    AGSLeaderboardsClient.RequestScores(amazonLeaderboardConstructed, LeaderboardScope.GlobalAllTime, 0);
                }
                else
                {
                    AGSLeaderboardsClient.RequestScores(amazonLeaderboardConstructed, LeaderboardScope.FriendsAllTime, 0);
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// AGS score handler. It unsubscribes first so each request is handled once, and builds rows
    /// only while TrophyScene exists. All three outcomes (rows, empty list, error) remove the
    /// overlay, open the roll once and re-enable swiping.
    /// </summary>
    private void OnRequestScoresComplete(AGSRequestScoresResponse result)
    {
        AGSLeaderboardsClient.RequestScoresCompleted -= OnRequestScoresComplete;

        if (GameObject.Find("TrophyScene"))
        {
            if (!result.IsError())
            {
                if (result.scores.Count() > 0)
                {
                    int x = 180;
                    int y = -190;

                    // Only the first 50 returned entries are considered. Rows start at (180,
                    // -190), and y drops by 290 for each row actually added; for example, the
                    // third accepted row sits at y -770 whatever was skipped before it.
                    for (int j = 0; j < result.scores.Count(); j++)
                    {
                        if (j < 50)
                        {
                            if (highscoreType == "normalMode" || highscoreType == "constructedMode")
                            {
                                // Normal and constructed scores are packed into at least 14
                                // decimal digits. Shorter or negative values are skipped.
                                string score = result.scores[j].scoreValue.ToString();
                                if (score.Length < 14 || score.StartsWith("-"))
                                {
                                    continue;
                                }

                                bool correctLongFormat = true;

                                // Digit layout: position 0 is a level of 1 or 2, positions 1 to 3
                                // are a time, then five 2-digit fields each limited to 0 to 39.
                                // For example, "11230512203015" gives level 1, time 123, then 5,
                                // 12, 20, 30 and 15, so it is accepted.
                                int level = int.Parse(score[0].ToString());
                                int time = int.Parse(score.Substring(1, 3));
                                int grade = int.Parse(score.Substring(4, 2));
                                int finger = int.Parse(score.Substring(6, 2));
                                int style = int.Parse(score.Substring(8, 2));
                                int intonation = int.Parse(score.Substring(10, 2));
                                int originality = int.Parse(score.Substring(12, 2));

                                if (level > 2 || level < 1)
                                {
                                    correctLongFormat = false;
                                }

                                if (time > 999 || time < 0)
                                {
                                    correctLongFormat = false;
                                }

                                if (grade > 39 || grade < 0)
                                {
                                    correctLongFormat = false;
                                }

                                if (finger > 39 || finger < 0)
                                {
                                    correctLongFormat = false;
                                }

                                if (style > 39 || style < 0)
                                {
                                    correctLongFormat = false;
                                }

                                if (intonation > 39 || intonation < 0)
                                {
                                    correctLongFormat = false;
                                }

                                if (originality > 39 || originality < 0)
                                {
                                    correctLongFormat = false;
                                }

                                if (correctLongFormat)
                                {
                                    // Friends boards use a separate row prefab and also set
                                    // isFriend on the row. Every row gets the score, the board
                                    // name and a Display call.
                                    string prefab = "TrophyListItem";
                                    if (highscoreReach == "friends")
                                    {
                                        prefab = "TrophyListItemFriends";
                                    }

                                    GameObject item = Instantiate(Resources.Load(prefab)) as GameObject;
                                    item.transform.parent = GameObject.Find("Content").transform;
                                    item.transform.localPosition = new Vector3(x, y, 1f);
                                    item.transform.localScale = new Vector3(1f, 1f, 1f);
                                    item.GetComponent<trophyListItemControllerAmazon>().score = result.scores[j];

                                    if (highscoreReach == "friends")
                                    {
                                        item.GetComponent<trophyListItemControllerAmazon>().isFriend = true;
                                    }

                                    item.GetComponent<trophyListItemControllerAmazon>().selectedLeaderBoard = selectedLeaderBoardAmazon;
                                    item.GetComponent<trophyListItemControllerAmazon>().Display();

                                    y -= 290;
                                }
                            }
                            else
                            {
                                // A streak score is shown only if its decimal form has at most 11
                                // characters. Nothing else is checked.
                                bool correctLongFormat = true;
                                string score = result.scores[j].scoreValue.ToString();
                                print(score);
                                if (score.Length > 11)
                                {
                                    correctLongFormat = false;
                                }

                                if (correctLongFormat)
                                {
                                    string prefab = "TrophyListItemStreak";
                                    GameObject item = Instantiate(Resources.Load(prefab)) as GameObject;
                                    item.transform.parent = GameObject.Find("Content").transform;
                                    item.transform.localPosition = new Vector3(x, y, 1f);
                                    item.transform.localScale = new Vector3(1f, 1f, 1f);
                                    item.GetComponent<trophyListItemStreakControllerAmazon>().score = result.scores[j];

                                    if (highscoreReach == "friends")
                                    {
                                        item.GetComponent<trophyListItemStreakControllerAmazon>().isFriend = true;
                                    }

                                    item.GetComponent<trophyListItemStreakControllerAmazon>().selectedLeaderBoard = selectedLeaderBoardAmazon;
                                    item.GetComponent<trophyListItemStreakControllerAmazon>().Display();

                                    y -= 290;
                                }
                            }
                        }
                    }

                    // Recomputes the scroll range for the rows just added, with 20 units of
                    // padding, then moves Content back to the top.
                    scrollList.GetComponent<tk2dUIScrollableArea>().CalculateContentLength(20f);

                    GameObject.Find("Content").transform.localPosition = new Vector3(0, 0, 0);
                    DisableLoadOverlay();

                    errorText.GetComponent<tk2dTextMesh>().text = string.Empty;
                    errorText.GetComponent<tk2dTextMesh>().Commit();

                    if (!listOpen)
                    {
                        StartCoroutine(CoStart());
                        listOpen = true;
                    }

                    canDrag = true;
                    canRelease = true;
                    dragDirection = "empty";
                }
                else
                {
                    // The request succeeded but returned no scores, so the leaderboardempty text
                    // is shown.
                    print("leaderBoard empty");

                    DisableLoadOverlay();
                    
                    if (!listOpen)
                    {
                        StartCoroutine(CoStart());
                        listOpen = true;
                    }

                    errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("trophy.leaderboardempty");
                    errorText.GetComponent<tk2dTextMesh>().Commit();

                    canDrag = true;
                    canRelease = true;
                    dragDirection = "empty";
                }
            }
            else
            {
                // An error response shows the loadfail text. Swiping is re-enabled so the player
                // can move to another board.
                DisableLoadOverlay();
                
                if (!listOpen)
                {
                    StartCoroutine(CoStart());
                    listOpen = true;
                }

                errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("trophy.loadfail");
                errorText.GetComponent<tk2dTextMesh>().Commit();

                canDrag = true;
                canRelease = true;
                dragDirection = "empty";
            }
        }
    }

    /// <summary>
    /// GooglePlay score handler, unsubscribed on entry. It looks up the board by the stored ID and
    /// builds rows only if rank 1 exists for the stored collection; otherwise it shows the
    /// empty-board text. Failure shows loadfail. Every branch re-enables swiping.
    /// </summary>
    private void ActionScoreRequestReceived(GooglePlayResult result)
    {
        GooglePlayManager.ActionScoresListLoaded -= ActionScoreRequestReceived;

        if(GameObject.Find("TrophyScene"))
        {
            if (result.isSuccess)
            {
                GPLeaderBoard leaderBoard = GooglePlayManager.instance.GetLeaderBoard(selectedLeaderBoardAndroid);

                if(leaderBoard != null && leaderBoard.GetScore(1, GPBoardTimeSpan.ALL_TIME, selectedTypeAndroid) != null)
                {
                    int x = 180;
                    int y = -190;
                    print("loop");

                    // Ranks 1 to 30 are read one by one. Missing ranks are skipped without using
                    // up a row slot.
                    for (int j = 1; j <= 30; j++)
                    {
                        GPScore score = leaderBoard.GetScore(j, GPBoardTimeSpan.ALL_TIME, selectedTypeAndroid);

                        if (score != null)
                        {
                            if (highscoreType == "normalMode" || highscoreType == "constructedMode")
                            {
                                // The GooglePlay long format needs at least 19 digits. Position 0
                                // is the level (1 or 2), 1 to 3 is the time, and five 3-digit
                                // fields follow, each limited to 0 to 39. For example,
                                // "1123005012020030015" gives level 1, time 123, then 5, 12, 20,
                                // 30 and 15.
                                string longScore = score.LongScore.ToString();
                                if (longScore.Length < 19 || longScore.StartsWith("-"))
                                {
                                    continue;
                                }
                                bool correctLongFormat = true;

                                int level = int.Parse(longScore[0].ToString());
                                int time = int.Parse(longScore.Substring(1, 3));
                                int grade = int.Parse(longScore.Substring(4, 3));
                                int finger = int.Parse(longScore.Substring(7, 3));
                                int style = int.Parse(longScore.Substring(10, 3));
                                int intonation = int.Parse(longScore.Substring(13, 3));
                                int originality = int.Parse(longScore.Substring(16, 3));

                                if (level > 2 || level < 1)
                                {
                                    correctLongFormat = false;
                                }

                                if (time > 999 || time < 0)
                                {
                                    correctLongFormat = false;
                                }

                                if (grade > 39 || grade < 0)
                                {
                                    correctLongFormat = false;
                                }

                                if (finger > 39 || finger < 0)
                                {
                                    correctLongFormat = false;
                                }

                                if (style > 39 || style < 0)
                                {
                                    correctLongFormat = false;
                                }

                                if (intonation > 39 || intonation < 0)
                                {
                                    correctLongFormat = false;
                                }

                                if (originality > 39 || originality < 0)
                                {
                                    correctLongFormat = false;
                                }

                                if (correctLongFormat)
                                {
                                    string prefab = "TrophyListItem";
                                    if (highscoreReach == "friends")
                                    {
                                        prefab = "TrophyListItemFriends";
                                    }
                                    GameObject item = Instantiate(Resources.Load(prefab)) as GameObject;
                                    item.transform.parent = GameObject.Find("Content").transform;
                                    item.transform.localPosition = new Vector3(x, y, 1f);
                                    item.transform.localScale = new Vector3(1f, 1f, 1f);
                                    item.GetComponent<trophyListItemControllerAndroid>().score = score;
                                    if (highscoreReach == "friends")
                                    {
                                        item.GetComponent<trophyListItemControllerAndroid>().isFriend = true;
                                    }

                                    // Rows also get the collection type and board ID, in addition
                                    // to the score and isFriend flag.
                                    item.GetComponent<trophyListItemControllerAndroid>().selectedType =  selectedTypeAndroid;
                                    item.GetComponent<trophyListItemControllerAndroid>().selectedLeaderBoard = selectedLeaderBoardAndroid;
                                    item.GetComponent<trophyListItemControllerAndroid>().Display();

                                    y -= 290;
                                }
                            }
                            else
                            {
                                bool correctLongFormat = true;
                                // Streak rows use the plain score, shown only when it has at most
                                // 11 characters.
                                string longScore = score.score.ToString();
                                if (longScore.Length > 11)
                                {
                                    correctLongFormat = false;
                                }

                                if (correctLongFormat)
                                {
                                    string prefab = "TrophyListItemStreak";
                                    GameObject item = Instantiate(Resources.Load(prefab)) as GameObject;
                                    item.transform.parent = GameObject.Find("Content").transform;
                                    item.transform.localPosition = new Vector3(x, y, 1f);
                                    item.transform.localScale = new Vector3(1f, 1f, 1f);
                                    item.GetComponent<trophyListItemStreakControllerAndroid>().score = score;

                                    if (highscoreReach == "friends")
                                    {
                                        item.GetComponent<trophyListItemStreakControllerAndroid>().isFriend = true;
                                    }

                                    item.GetComponent<trophyListItemStreakControllerAndroid>().selectedType = selectedTypeAndroid;
                                    item.GetComponent<trophyListItemStreakControllerAndroid>().selectedLeaderBoard = selectedLeaderBoardAndroid;
                                    item.GetComponent<trophyListItemStreakControllerAndroid>().Display();

                                    y -= 290;
                                }
                            }
                        }
                    }

                    scrollList.GetComponent<tk2dUIScrollableArea>().CalculateContentLength(20f);

                    GameObject.Find("Content").transform.localPosition = new Vector3(0, 0, 0);
                    print(GameObject.Find("Content").transform.localPosition);
                    DisableLoadOverlay();

                    errorText.GetComponent<tk2dTextMesh>().text = string.Empty;
                    errorText.GetComponent<tk2dTextMesh>().Commit();

                    if (!listOpen)
                    {
                        StartCoroutine(CoStart());
                        listOpen = true;
                    }

                    canDrag = true;
                    canRelease = true;
                    dragDirection = "empty";
                }
                else
                {
                    DisableLoadOverlay();
                    
                    if (!listOpen)
                    {
                        StartCoroutine(CoStart());
                        listOpen = true;
                    }

                    errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("trophy.leaderboardempty");
                    errorText.GetComponent<tk2dTextMesh>().Commit();

                    canDrag = true;
                    canRelease = true;
                    dragDirection = "empty";
                }
            }
            else
            {
                DisableLoadOverlay();
                
                if (!listOpen)
                {
                    StartCoroutine(CoStart());
                    listOpen = true;
                }

                errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("trophy.loadfail");
                errorText.GetComponent<tk2dTextMesh>().Commit();

                canDrag = true;
                canRelease = true;
                dragDirection = "empty";
            }
        }
    }

    /// <summary>
    /// Game Center score handler. It reads ranks 1 to 50 from the stored board and collection with
    /// the same 19-digit check as GooglePlay, and unsubscribes itself after handling, whether or
    /// not TrophyScene exists. A null board shows the empty-board text, and a failed result shows
    /// loadfail.
    /// </summary>
    private void OnScoresListLoaded(ISN_Result res)
    {
        if (GameObject.Find("TrophyScene"))
        {
            if (res.IsSucceeded)
            {
                Debug.Log("Scores loaded");

                GK_Leaderboard leaderBoard = GameCenterManager.GetLeaderboard(selectedLeaderBoard);

                if (leaderBoard != null)
                {
                    int x = 180;
                    int y = -190;

                    for (int j = 1; j <= 50; j++)
                    {
                        GK_Score score = leaderBoard.GetScore(j, GK_TimeSpan.ALL_TIME, selectedType);

                        if (score != null)
                        {
                            if (highscoreType == "normalMode" || highscoreType == "constructedMode")
                            {
                                // Commas are removed before the length and digit checks, so the
                                // fixed-position parsing sees digits only.
                                string longScore = score.LongScore.ToString().Replace(",", string.Empty);
                                if (longScore.Length < 19 || longScore.StartsWith("-"))
                                {
                                    continue;
                                }
                                bool correctLongFormat = true;

                                int level = int.Parse(longScore[0].ToString());
                                int time = int.Parse(longScore.Substring(1, 3));
                                int grade = int.Parse(longScore.Substring(4, 3));
                                int finger = int.Parse(longScore.Substring(7, 3));
                                int style = int.Parse(longScore.Substring(10, 3));
                                int intonation = int.Parse(longScore.Substring(13, 3));
                                int originality = int.Parse(longScore.Substring(16, 3));

                                if (level > 2 || level < 1)
                                {
                                    correctLongFormat = false;
                                }

                                if (time > 999 || time < 0)
                                {
                                    correctLongFormat = false;
                                }

                                if (grade > 39 || grade < 0)
                                {
                                    correctLongFormat = false;
                                }

                                if (finger > 39 || finger < 0)
                                {
                                    correctLongFormat = false;
                                }

                                if (style > 39 || style < 0)
                                {
                                    correctLongFormat = false;
                                }

                                if (intonation > 39 || intonation < 0)
                                {
                                    correctLongFormat = false;
                                }

                                if (originality > 39 || originality < 0)
                                {
                                    correctLongFormat = false;
                                }

                                if (correctLongFormat)
                                {
                                    string prefab = "TrophyListItem";
                                    if (highscoreReach == "friends")
                                    {
                                        prefab = "TrophyListItemFriends";
                                    }
                                    GameObject item = Instantiate(Resources.Load(prefab)) as GameObject;
                                    item.transform.parent = GameObject.Find("Content").transform;
                                    item.transform.localPosition = new Vector3(x, y, 1f);
                                    item.transform.localScale = new Vector3(1f, 1f, 1f);
                                    item.GetComponent<trophyListItemController>().score = score;
                                    if (highscoreReach == "friends")
                                    {
                                        item.GetComponent<trophyListItemController>().isFriend = true;
                                    }

                                    item.GetComponent<trophyListItemController>().selectedType = selectedType;
                                    item.GetComponent<trophyListItemController>().selectedLeaderBoard = selectedLeaderBoard;
                                    item.GetComponent<trophyListItemController>().Display();

                                    y -= 290;
                                }
                            }
                            else
                            {
                                // Streak rows on this path are created for every non-null score,
                                // with no length check.
                                string prefab = "TrophyListItemStreak";
                                GameObject item = Instantiate(Resources.Load(prefab)) as GameObject;
                                item.transform.parent = GameObject.Find("Content").transform;
                                item.transform.localPosition = new Vector3(x, y, 1f);
                                item.transform.localScale = new Vector3(1f, 1f, 1f);
                                item.GetComponent<trophyListItemStreakController>().score = score;

                                if (highscoreReach == "friends")
                                {
                                    item.GetComponent<trophyListItemStreakController>().isFriend = true;
                                }

                                item.GetComponent<trophyListItemStreakController>().selectedType = selectedType;
                                item.GetComponent<trophyListItemStreakController>().selectedLeaderBoard = selectedLeaderBoard;
                                item.GetComponent<trophyListItemStreakController>().Display();

                                y -= 290;
                            }
                        }
                    }

                    scrollList.GetComponent<tk2dUIScrollableArea>().CalculateContentLength(20f);

                    GameObject.Find("Content").transform.localPosition = new Vector3(0, 0, 0);
                    DisableLoadOverlay();

                    errorText.GetComponent<tk2dTextMesh>().text = string.Empty;
                    errorText.GetComponent<tk2dTextMesh>().Commit();

                    if (!listOpen)
                    {
                        StartCoroutine(CoStart());
                        listOpen = true;
                    }

                    canDrag = true;
                    canRelease = true;
                    dragDirection = "empty";
                }
                else
                {
                    print("leaderBoard empty");
                    DisableLoadOverlay();
                    
                    if (!listOpen)
                    {
                        StartCoroutine(CoStart());
                        listOpen = true;
                    }

                    errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("trophy.leaderboardempty");
                    errorText.GetComponent<tk2dTextMesh>().Commit();

                    canDrag = true;
                    canRelease = true;
                    dragDirection = "empty";
                }
            }
            else
            {
                DisableLoadOverlay();
                
                if (!listOpen)
                {
                    StartCoroutine(CoStart());
                    listOpen = true;
                }

                errorText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("trophy.loadfail");
                errorText.GetComponent<tk2dTextMesh>().Commit();

                canDrag = true;
                canRelease = true;
                dragDirection = "empty";
            }
        }

        GameCenterManager.OnScoresListLoaded -= OnScoresListLoaded;
    }

    /// <summary>
    /// Stops the activity indicator that a still-open overlay may have started. It sets
    /// startAnimation to false, then leaves for StartScene.
    /// </summary>
    private void Close()
    {
        Handheld.StopActivityIndicator();
        ObscuredPrefs.SetBool("startAnimation", false);
        StartCoroutine(CoLoadLevel("StartScene"));
    }

    /// <summary>
    /// Saves the target scene name to prefs before handing the load to mainController on the
    /// MainController object.
    /// </summary>
    private IEnumerator CoLoadLevel(string level)
    {
        ObscuredPrefs.SetString("levelToLoad", level);
        ObscuredPrefs.Save();

        GameObject.Find("MainController").GetComponent<mainController>().LoadLevel(level);

        yield return null;
    }
}
