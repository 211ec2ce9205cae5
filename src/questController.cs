/*
 * Drives a quest screen with two horizontally sliding rows, one of dealers and one of avatars,
 * whose lock state comes from comma-separated "0"/"1" preference strings indexed by position.
 * Awake wires the buttons and loads the backgrounds, then CreateDealerList builds the dealer row
 * and chains into CreateAvatarList, which sets canDrag last so input is accepted only once both
 * rows exist. Drags on either touch area and the hand buttons change activeDealer or activeAvatar
 * and start CoMoveList, which tweens the row, saves the index and refreshes the quest boxes
 * through UpdateDealerQuestUI or UpdateAvatarQuestUI. When both quests of a locked entry are done,
 * an unlock button rewrites the preference string and plays an animation that holds canDrag false
 * until it ends. OnDrag and the coroutines share the flags canDrag, canRelease,
 * interactionPhaseActive and needToResetdrag so that only one move runs at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Debug = UnityEngine.Debug;
using Holoville.HOTween;
using CodeStage.AntiCheat.ObscuredTypes;


public class questController : MonoBehaviour {

	public GameObject closeButton;
	public GameObject dealerList;
	public GameObject questBoxDealerTop;
	public GameObject questTextDealerTop;
	public GameObject questBoxDealerBottom;
	public GameObject questTextDealerBottom;
	public GameObject dealerName;
	public GameObject dealerTouchArea;
	public GameObject questBoxDealerButton;
	public GameObject avatarList;
	public GameObject questBoxAvatarTop;
	public GameObject questTextAvatarTop;
	public GameObject questBoxAvatarBottom;
	public GameObject questTextAvatarBottom;
	public GameObject avatarName;
	public GameObject avatarTouchArea;
	public GameObject questBoxAvatarButton;
	public GameObject handR;
	public GameObject handL;
	public Camera cam;

	private List<GameObject> dealerItems = new List<GameObject>();
	/// <summary>
	/// Target local x of dealerList for each index, j * -1215; with three dealers this is 0, -1215,
	/// -2430, which brings the chosen item (placed at 1215 * j inside the list) to x 0.
	/// </summary>
	private List<int> dealerListPositions = new List<int>();
	/// <summary>
	/// Index into dealerItems, dealerListPositions and the unlockedDealers string; it must stay
	/// within 0..Count-1 because it is used unchecked as a list index.
	/// </summary>
	private int activeDealer;
	private List<GameObject> avatarItems = new List<GameObject>();
	/// <summary>
	/// Target local x of avatarList per index, j * -400. Items sit at -415 + 400 * j, so the active
	/// one always lands at -415 in the parent: for index 2 the list is at -800 and the item at 385.
	/// </summary>
	private List<int> avatarListPositions = new List<int>();
	private int activeAvatar;
	/// <summary>
	/// Slot 0 holds the first regular avatar card and slot 1 the extra card stacked behind it;
	/// ToggleAndroid and UpdateAvatarQuestUI swap which of them is in front.
	/// </summary>
	private GameObject[] toggleCards = new GameObject[2];

	/// <summary>
	/// Front and back positions of the stacked first-avatar pair, recorded once in
	/// CreateAvatarList; the back spot is 40 left of and 40 above the front one.
	/// </summary>
	private float frontX, frontY, backX, backY;

	/// <summary>
	/// Tell CoMoveList which row to tween, save and refresh; it tests the dealer flag first, so
	/// when both are true the dealer row wins.
	/// </summary>
	private bool moveAvatarList;
	private bool moveDealerList;
	/// <summary>
	/// Lets only one drag release start a move; cleared on release and set again when CoMoveList
	/// ends or when the release chose no horizontal direction.
	/// </summary>
	private bool canRelease = true;

	/// <summary>
	/// canDrag gates all input; needToResetdrag swallows the rest of a gesture that began while a
	/// move was running; dragDirectionSet makes the swipe direction be judged once per drag;
	/// interactionPhaseActive is true while CoMoveList runs.
	/// </summary>
	private bool canDrag, draggedOnArea, needToResetdrag, dragDirectionSet, interactionPhaseActive;
	/// <summary>
	/// One of "empty", "left", "right", "up" or "down"; once horizontal it cannot turn vertical
	/// within the same drag, and the other way round.
	/// </summary>
	private string dragDirection = "empty";
	private float lastMousePosX, lastMousePosY;
	private float mouseStartX, keyOrgX, keyOrgY;
	private bool draggedOnDealer, draggedOnAvatar;
	private Vector2 dir;
	private FingerGestures.SwipeDirection swipeDir;
	/// <summary>
	/// The row the current drag moves, picked from the touch area the gesture selected.
	/// </summary>
	private GameObject moveList;

	private bool activeItem;

	private static Dictionary<string,int> dgt;

	/// <summary>
	/// Guards Shake so that a call made while another shake runs ends at once instead of stacking
	/// offsets on Scaler.
	/// </summary>
	private bool canShake = true;

	void Awake () {

		// Buttons report clicks by method name to this object, so Close, MoveLeft and MoveRight
		// must keep these exact names.
		closeButton.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		closeButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Close";

		handL.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		handL.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "MoveLeft";
		handR.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		handR.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "MoveRight";
		
		//musik
		if(ObscuredPrefs.GetBool("music")){
			GameObject.Find("Intro").GetComponent<sharedAudio>().FadeOut();
			GameObject.Find("TaverneAtmo").GetComponent<sharedAudio>().FadeIn();
		}

		//BG
		if(Screen.height >= 1280){
			// Screens at least 1280 pixels tall get the Retina prefabs; both branches parent the
			// top half under TOP at z -3 and the bottom half under BOTTOM, 1136 units lower.
			GameObject bgTop =  Instantiate(Resources.Load("QuestBgTopRetina")) as GameObject;
			bgTop.transform.parent = GameObject.Find("TOP").transform;
			bgTop.transform.localScale = new Vector3(1f, 1f, 1f);
			bgTop.transform.localPosition = new Vector3(0, 0, -3f);
			
			GameObject bgBottom =  Instantiate(Resources.Load("QuestBgBottomRetina")) as GameObject;
			bgBottom.transform.parent = GameObject.Find("BOTTOM").transform;
			bgBottom.transform.localScale = new Vector3(1f, 1f, 1f);
			bgBottom.transform.localPosition = new Vector3(0, -1136, -3f);

		}else{
			GameObject bgTop =  Instantiate(Resources.Load("QuestBgTop")) as GameObject;
			bgTop.transform.parent = GameObject.Find("TOP").transform;
			bgTop.transform.localScale = new Vector3(1f, 1f, 1f);
			bgTop.transform.localPosition = new Vector3(0, 0, -3f);
			
			GameObject bgBottom =  Instantiate(Resources.Load("QuestBgBottom")) as GameObject;
			bgBottom.transform.parent = GameObject.Find("BOTTOM").transform;
			bgBottom.transform.localScale = new Vector3(1f, 1f, 1f);
			bgBottom.transform.localPosition = new Vector3(0, -1136, -3f);
		}

		// CoUnload frees unused assets 1.6 seconds later, after Awake and the list building it
		// runs synchronously have finished loading their prefabs.
		StartCoroutine(CoUnload());
		// Selection in OnDrag comes from hits through cam; without a hit on a touch area neither
		// row can be dragged.
		gameObject.GetComponent<ScreenRaycaster>().Cameras = new Camera[] { cam };

		// Builds the dealer row and, through it, the avatar row; canDrag becomes true only at the
		// end of that chain.
		CreateDealerList();

		//open unlock menu
		bool unlocked = true;
		unlocked = ObscuredPrefs.GetBool("androidIsUnlocked");
		// When the "androidIsUnlocked" preference is false, the unlock menu opens over this screen
		// after its delay.
		if(unlocked == false){
			StartCoroutine(CoOpenUnlockMenu("quests"));
		}
	}

	/// <summary>
	/// Disables the BoxCollider of every object tagged "button" so the screen underneath stops
	/// taking clicks, waits 0.8 seconds, then creates the unlock menu under Scaler at y 1900 and
	/// sets its type before calling Setup. Awake, ToggleAndroid, UnlockDealer and UnlockAvatar all
	/// call it with "quests".
	/// </summary>
	private IEnumerator CoOpenUnlockMenu(string type){
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		foreach(GameObject button in buttons){
			button.GetComponent<BoxCollider>().enabled = false;
		}

		yield return new WaitForSeconds(0.8f);

		GameObject androidUnlockMenu =  Instantiate(Resources.Load ("androidUnlockMenu")) as GameObject;
		androidUnlockMenu.transform.parent = GameObject.Find("Scaler").transform;
		androidUnlockMenu.transform.localScale = new Vector3(1f, 1f, 1f);
		androidUnlockMenu.transform.localPosition = new Vector3(0f, 1900f, 1f);
		androidUnlockMenu.GetComponent<androidUnlockMenuController>().type = type;
		androidUnlockMenu.GetComponent<androidUnlockMenuController>().Setup();
		yield return null;
	}

	/// <summary>
	/// Handler for the left hand button, stepping the dealer row back one entry. Repeated clicks
	/// are ignored while a move runs, because CoMoveList sets interactionPhaseActive before its
	/// first yield.
	/// </summary>
	void MoveLeft(){

		if(canDrag && !interactionPhaseActive){
			if(activeDealer > 0){
				activeDealer -= 1;

				// Only moveDealerList is set; a leftover moveAvatarList from an earlier drag does
				// not matter because CoMoveList tests the dealer flag first.
				moveDealerList = true;
				

				StartCoroutine(CoMoveList(false));
			}
		}
	}

	/// <summary>
	/// Mirror of MoveLeft; the bound Count-1 keeps activeDealer a valid index into
	/// dealerListPositions.
	/// </summary>
	void MoveRight(){
		
		if(canDrag && !interactionPhaseActive){
			if(activeDealer < dealerListPositions.Count-1){
				activeDealer += 1;

				moveDealerList = true;

				StartCoroutine(CoMoveList(false));
			}
		}
	}

	IEnumerator CoUnload(){
		yield return new WaitForSeconds(1.6f);
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// StartCoroutine runs CoLoadLevel up to its first yield at once, so levelToLoad is saved and
	/// LoadLevel is called before startAnimation is set to false.
	/// </summary>
	void Close(){
		StartCoroutine(CoLoadLevel("StartScene"));
		ObscuredPrefs.SetBool("startAnimation", false);
	}
	
	/// <summary>
	/// Stores and saves the target scene under "levelToLoad", then hands the name to
	/// mainController.LoadLevel on the MainController object.
	/// </summary>
	IEnumerator CoLoadLevel(string level){
		ObscuredPrefs.SetString("levelToLoad", level);
		ObscuredPrefs.Save();
		GameObject.Find("MainController").GetComponent<mainController>().LoadLevel(level);
		yield return null;
	}

	/// <summary>
	/// Reads "unlockedDealers" as comma-separated flags, one per dealer; the entry count decides
	/// how many items and positions exist. An empty preference still splits into one empty entry,
	/// which gives a single dealer.
	/// </summary>
	void CreateDealerList(){
		List<string> unlockedDealers = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("unlockedDealers").Split(',').ToList();

		for(int j = 0; j < unlockedDealers.Count; j++){
			dealerListPositions.Add(j * -1215);
		}

		int offset = 0;

		for(int j = 0; j < unlockedDealers.Count; j++){

			// Each index loads its own prefab (dealerItem0, dealerItem1 and so on). The items are
			// spaced 1215 apart at y -590, matching the step in dealerListPositions.
			GameObject dealerItem =  Instantiate(Resources.Load ("dealerItem" + j)) as GameObject;
			dealerItem.transform.parent = dealerList.transform;
			dealerItem.transform.localScale = new Vector3(1f, 1f, 1f);
			dealerItem.transform.localPosition = new Vector3(offset, -590, 0f);

			dealerItems.Add(dealerItem);

			// Entries equal to "0" are drawn fully black; UpdateDealerQuestUI repeats this for the
			// active locked entry and CoUnlockDealer fades it back to white.
			if(unlockedDealers[j] == "0"){
				dealerItem.GetComponent<tk2dSprite>().color = new Color(0, 0, 0, 1f);
			}


			offset += 1215;
		}

		// The saved index is used directly, so it must be below the number of entries or the
		// position lookup throws.
		activeDealer = ObscuredPrefs.GetInt("activeDealer");
		dealerList.transform.localPosition = new Vector3(dealerListPositions[activeDealer], 0f, 0f);

		// Hands and dealer quest boxes are refreshed before the avatar row is built;
		// CreateAvatarList comes last because it is what enables canDrag.
		UpdateHands();
		UpdateDealerQuestUI();

		CreateAvatarList();
	}

	/// <summary>
	/// Builds the avatar row from "unlockedAvatars". Every item uses the same avatarItem prefab
	/// with sprite "avatar" + j, spaced 400 apart from x -415 at y -1400, and entries equal to "1"
	/// have their pack child hidden. Index 0 also gets a second card stacked behind it, and both
	/// cards of that pair receive colliders that call ToggleAndroid.
	/// </summary>
	void CreateAvatarList(){
		//gehe durch und mach boxen dran
		List<string> unlockedAvatars = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("unlockedAvatars").Split(',').ToList();
		
		for(int j = 0; j < unlockedAvatars.Count; j++){
			avatarListPositions.Add(j * -400);
		}
		
		int offset = -415;
		
		for(int j = 0; j < unlockedAvatars.Count; j++){
			
			GameObject avatarItem =  Instantiate(Resources.Load ("avatarItem")) as GameObject;
			avatarItem.transform.parent = avatarList.transform;
			avatarItem.transform.localScale = new Vector3(1f, 1f, 1f);
			avatarItem.transform.localPosition = new Vector3(offset, -1400, 0f);
			avatarItem.transform.FindChild("card").gameObject.transform.FindChild("image").gameObject.GetComponent<tk2dSprite>().SetSprite("avatar" + j);
			
			avatarItems.Add(avatarItem);
			
			if(unlockedAvatars[j] == "1"){
				avatarItem.transform.FindChild("pack").gameObject.SetActive(false);
			}
			
			if(j == 0){
				GameObject avatarItemAndroid =  Instantiate(Resources.Load ("avatarItem")) as GameObject;
				avatarItemAndroid.transform.parent = avatarList.transform;
				avatarItemAndroid.transform.localScale = new Vector3(1f, 1f, 1f);
				// The extra card sits 40 left and 40 up from the first card; these two spots
				// become the back and front positions used whenever the pair is swapped.
				avatarItemAndroid.transform.localPosition = new Vector3(avatarItem.transform.localPosition.x - 40f, avatarItem.transform.localPosition.y + 40f, avatarItem.transform.localPosition.z);
				avatarItemAndroid.transform.FindChild("card").gameObject.transform.FindChild("image").gameObject.GetComponent<tk2dSprite>().SetSprite("android");
				avatarItemAndroid.transform.FindChild("pack").gameObject.SetActive(false);

				// Front and back coordinates are read before both cards get z -1 below, and only x
				// and y are kept.
				frontX = avatarItem.transform.localPosition.x;
				frontY = avatarItem.transform.localPosition.y;
				backX = avatarItemAndroid.transform.localPosition.x;
				backY = avatarItemAndroid.transform.localPosition.y;

				//add colliders
				avatarItemAndroid.AddComponent(typeof(BoxCollider));
				// Colliders of 286 by 432 units are added at runtime so the pair can be clicked;
				// the other avatar items get none here.
				avatarItemAndroid.GetComponent<BoxCollider>().size = new Vector3(286f, 432f, 1f);
				avatarItemAndroid.AddComponent(typeof(tk2dUIItem));
				avatarItemAndroid.transform.localPosition = new Vector3(avatarItemAndroid.transform.localPosition.x, avatarItemAndroid.transform.localPosition.y, -1f);
				avatarItemAndroid.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
				avatarItemAndroid.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "ToggleAndroid";

				avatarItem.AddComponent(typeof(BoxCollider));
				avatarItem.GetComponent<BoxCollider>().size = new Vector3(286f, 432f, 1f);
				avatarItem.AddComponent(typeof(tk2dUIItem));
				avatarItem.transform.localPosition = new Vector3(avatarItem.transform.localPosition.x, avatarItem.transform.localPosition.y, -1f);
				avatarItem.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
				avatarItem.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "ToggleAndroid";

				// ToggleAndroid and UpdateAvatarQuestUI rely on this order: the regular first
				// avatar in slot 0, the extra card in slot 1.
				toggleCards[0] = avatarItem;
				toggleCards[1] = avatarItemAndroid;
			}
			
			offset += 400;
		}
		
		// As with dealers, the saved index is used unchecked to place the row, so it must be below
		// the number of entries.
		activeAvatar = ObscuredPrefs.GetInt("activeAvatar");
		avatarList.transform.localPosition = new Vector3(avatarListPositions[activeAvatar], 0f, 0f);

		//update avatar unlock ui
		UpdateAvatarQuestUI();

		//let drag
		canDrag = true;
	}

	/// <summary>
	/// Clicked from either card of the stacked pair. With the unlock preference set, it flips and
	/// saves "androidActive", puts the chosen card in front at frontX, frontY and moves the other
	/// behind. The front card gets sorting orders 8 to 10 when avatar 0 is active and 4 to 6
	/// otherwise, and the back card gets 1 to 3, matching UpdateAvatarQuestUI for index 0. Without
	/// the preference it opens the unlock menu instead.
	/// </summary>
	void ToggleAndroid(){
		if(ObscuredPrefs.GetBool("androidIsUnlocked")){
			print ("toggle");
			if(ObscuredPrefs.GetBool("androidActive") == true){
				ObscuredPrefs.SetBool("androidActive", false);
			}else{
				ObscuredPrefs.SetBool("androidActive", true);
			}

			ObscuredPrefs.Save();

			if(ObscuredPrefs.GetBool("androidActive") == true){
				// This reads the saved "activeAvatar" preference, not the field; CoMoveList saves
				// it on every real step, so the two agree once a move has completed.
				if(ObscuredPrefs.GetInt("activeAvatar") == 0){
					SetLayerForCard(toggleCards[1], 8, 9, 10);
					SetLayerForCard(toggleCards[0], 1, 2, 3);
					toggleCards[1].transform.localPosition = new Vector3(frontX, frontY, -1f);
					toggleCards[0].transform.localPosition = new Vector3(backX, backY, -1f);
				}else{
					SetLayerForCard(toggleCards[1], 4, 5, 6);
					SetLayerForCard(toggleCards[0], 1, 2, 3);
					toggleCards[1].transform.localPosition = new Vector3(frontX, frontY, -1f);
					toggleCards[0].transform.localPosition = new Vector3(backX, backY, -1f);
				}
			}else{
				if(ObscuredPrefs.GetInt("activeAvatar") == 0){
					SetLayerForCard(toggleCards[0], 8, 9, 10);
					SetLayerForCard(toggleCards[1], 1, 2, 3);
					toggleCards[0].transform.localPosition = new Vector3(frontX, frontY, -1f);
					toggleCards[1].transform.localPosition = new Vector3(backX, backY, -1f);
				}else{
					SetLayerForCard(toggleCards[0], 4, 5, 6);
					SetLayerForCard(toggleCards[1], 1, 2, 3);
					toggleCards[0].transform.localPosition = new Vector3(frontX, frontY, -1f);
					toggleCards[1].transform.localPosition = new Vector3(backX, backY, -1f);
				}
			}
		}else{
			StartCoroutine(CoOpenUnlockMenu("quests"));
		}
	}

	/// <summary>
	/// Sets SortingOrder on the base, background and image sprites under the card's "card" child;
	/// higher values draw on top, so a card given 8 to 10 covers one given 1 to 3.
	/// </summary>
	void SetLayerForCard(GameObject card, int baseLayer, int backgroundLayer, int imageLayer){
		card.transform.FindChild("card").gameObject.transform.FindChild("base").gameObject.GetComponent<tk2dSprite>().SortingOrder = baseLayer;
		card.transform.FindChild("card").gameObject.transform.FindChild("background").gameObject.GetComponent<tk2dSprite>().SortingOrder = backgroundLayer;
		card.transform.FindChild("card").gameObject.transform.FindChild("image").gameObject.GetComponent<tk2dSprite>().SortingOrder = imageLayer;
	}

	/// <summary>
	/// Shows only the right hand on the first dealer, only the left on the last, and both in
	/// between, counting dealers from the preference string again. With three dealers: index 0
	/// shows right only, index 1 both, index 2 left only.
	/// </summary>
	void UpdateHands(){
		List<string> unlockedDealers = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("unlockedDealers").Split(',').ToList();

		if(activeDealer == 0){
			handR.SetActive(true);
			handL.SetActive(false);
		}else if(activeDealer == unlockedDealers.Count - 1){
			handR.SetActive(false);
			handL.SetActive(true);
		}else{
			handR.SetActive(true);
			handL.SetActive(true);
		}
	}

	/// <summary>
	/// Drag handler shared by both rows. A drag that began on dealerTouchArea or avatarTouchArea
	/// moves that row horizontally while it lasts. On release, CoMoveList either steps the index by
	/// one or snaps the row back. Input counts only while canDrag is true and needToResetdrag is
	/// false.
	/// </summary>
	void OnDrag(DragGesture gesture){
		if(canDrag && !needToResetdrag){

			//sieht ob man auf dem dealer slide area drag macht
			if(gesture.Selection){
				if(gesture.Selection == dealerTouchArea){
					draggedOnDealer = true;

					moveList = dealerList;
				}else if(gesture.Selection == avatarTouchArea){
					draggedOnAvatar = true;

					moveList = avatarList;
				}
			}

			//wenn man auf jeweilige area draggt
			if(draggedOnDealer || draggedOnAvatar){
				if(gesture.Phase == ContinuousGesturePhase.Started){
					// The start x is kept so the release can judge whether the finger travelled
					// past the threshold.
					mouseStartX = gesture.Position.x;
				}

				if(gesture.Phase == ContinuousGesturePhase.Updated){
					
					// The swipe direction is judged once, from the total move at the first update,
					// and kept until the release clears dragDirectionSet.
					if(!dragDirectionSet){
						dir = gesture.TotalMove.normalized; 
						swipeDir = FingerGestures.GetSwipeDirection(dir);
						dragDirectionSet = true;
					}

					// The row follows the finger at 90 percent of its movement: a 100 pixel delta
					// moves it 90 units.
					float ratio = 0.9f;

					//links rechts
					if(dragDirectionSet){
						if((swipeDir == FingerGestures.SwipeDirection.UpperLeftDiagonal) || (swipeDir == FingerGestures.SwipeDirection.Left) || (swipeDir == FingerGestures.SwipeDirection.LowerLeftDiagonal)){
							
							if(dragDirection != "up" && dragDirection != "down"){
								dragDirection = "left";
							
								// The delta is applied with its own sign, so after a leftward
								// start the row still follows the finger back to the right.
								moveList.transform.localPosition = new Vector3(moveList.transform.localPosition.x + (gesture.DeltaMove.x * ratio), moveList.transform.localPosition.y, moveList.transform.localPosition.z);
							}
							
						}
						
						if((swipeDir == FingerGestures.SwipeDirection.UpperRightDiagonal) || (swipeDir == FingerGestures.SwipeDirection.Right) || (swipeDir == FingerGestures.SwipeDirection.LowerRightDiagonal)){
							
							if(dragDirection != "up" && dragDirection != "down"){
								dragDirection = "right";
							
								moveList.transform.localPosition = new Vector3(moveList.transform.localPosition.x + (gesture.DeltaMove.x * ratio), moveList.transform.localPosition.y, moveList.transform.localPosition.z);
							}
							
						}
						
						// Vertical swipes only record the direction and never move the row; on
						// release they reach the default case, which only restores the flags.
						if(swipeDir == FingerGestures.SwipeDirection.Up){
							
							if(dragDirection != "left" && dragDirection != "right"){
								dragDirection = "up";
							}
						}
					
						if(swipeDir == FingerGestures.SwipeDirection.Down){
							if(dragDirection != "left" && dragDirection != "right"){
								dragDirection = "down";
							}
						}
					}
				}
				
				if(gesture.Phase == ContinuousGesturePhase.Ended){

					// The release records which row was dragged so CoMoveList knows what to tween,
					// then clears the area flags for the next gesture.
					moveAvatarList = false;
					moveDealerList = false;

					if(draggedOnDealer){
						moveDealerList = true;
					}else if(draggedOnAvatar){
						moveAvatarList = true;
					}

					draggedOnAvatar = false;
					draggedOnDealer = false;
					
					// canRelease stays false until CoMoveList finishes, so a second release during
					// the move is ignored.
					if(canRelease){
						
						canRelease = false;
						canDrag = false;
						dragDirectionSet = false;
						
						float posX = gesture.Position.x;
						
						if(dragDirection != "empty"){
							// A release counts as a step only if the finger ended more than 85
							// pixels from its start in the drag's direction. Example: start x 300
							// and a right drag ending at 390 passes 385, so the previous entry is
							// chosen; ending at 380 snaps the row back with CoMoveList(true).
							int threshold = 85;
						
							switch(dragDirection){
							case "right":
								if(moveDealerList){
									if(posX > mouseStartX + threshold){
										// At the first entry a right drag has nowhere to go, so
										// the row snaps back to its current position.
										if(activeDealer > 0){
											activeDealer -= 1;
											StartCoroutine(CoMoveList(false));
										}else{
											StartCoroutine(CoMoveList(true));
										}
									}else{
										StartCoroutine(CoMoveList(true));
									}
								}else if(moveAvatarList){
									if(posX > mouseStartX + threshold){
										if(activeAvatar > 0){
											activeAvatar -= 1;
											StartCoroutine(CoMoveList(false));
										}else{
											StartCoroutine(CoMoveList(true));
										}
									}else{
										StartCoroutine(CoMoveList(true));
									}
								}

								break;
							case "left":
								if(moveDealerList){
									if(posX < mouseStartX - threshold){
										// At the last entry a left drag snaps back instead of
										// stepping past the end.
										if(activeDealer < dealerListPositions.Count-1){
											activeDealer += 1;
											StartCoroutine(CoMoveList(false));
										}else{
											StartCoroutine(CoMoveList(true));
										}
									}else{
										StartCoroutine(CoMoveList(true));
									}
								}else if(moveAvatarList){
									if(posX < mouseStartX - threshold){
										if(activeAvatar < avatarListPositions.Count-1){
											activeAvatar += 1;
											StartCoroutine(CoMoveList(false));
										}else{
											StartCoroutine(CoMoveList(true));
										}
									}else{
										StartCoroutine(CoMoveList(true));
									}
								}


								break;
							default:
								canDrag = true;
								canRelease = true;
								dragDirection = "empty";
								interactionPhaseActive = false;
								break;
							}
						}else{
							// dragDirection is still "empty" when no update frame set a direction,
							// so the release only restores the flags.
							canDrag = true;
							canRelease = true;
							dragDirection = "empty";
							interactionPhaseActive = false;
						}
					}
				}
			}
		}else{

			//wenn man gerade in der moveListphase ist dann stop
			if(interactionPhaseActive){
				// A gesture that touches down while a move runs is marked and stays ignored until
				// it ends, even if the move finishes first; the mark clears only when a gesture
				// ends with no move running.
				needToResetdrag = true;
			}
		
			if(gesture.Phase == ContinuousGesturePhase.Ended && !interactionPhaseActive){
				needToResetdrag = false;
			}
		}
	}

	/// <summary>
	/// Tweens the flagged row to the stored position of its current index over 0.3 seconds. A real
	/// step (reset false) also plays a swoosh, saves the index and refreshes the hands or quest
	/// boxes; a reset only slides back. Both paths wait out the 0.3 second tween before releasing
	/// canDrag, canRelease and dragDirection.
	/// </summary>
	IEnumerator CoMoveList(bool reset){
		// Set before the first yield, so it is already true when StartCoroutine returns to the
		// caller.
		interactionPhaseActive = true;

		if(moveDealerList){
			iTween.MoveTo(dealerList,iTween.Hash("x", dealerListPositions[activeDealer], "islocal", true, "easeType", iTween.EaseType.easeOutBack, "time", 0.3f));
		}else if(moveAvatarList){
			iTween.MoveTo(avatarList,iTween.Hash("x", avatarListPositions[activeAvatar], "islocal", true, "easeType", iTween.EaseType.easeOutBack, "time", 0.3f));
		}

		if(!reset){
			GameObject.Find("Sound").GetComponent<audioController>().PlaySounds(new string[]{"swoosh1","swoosh2"});
		}

		if(!reset){

			if(moveDealerList){
				// Saving here lets the next Awake restore this dealer and lets ToggleAndroid read
				// the avatar index from the same store.
				ObscuredPrefs.SetInt("activeDealer", activeDealer);
				ObscuredPrefs.Save();

				UpdateHands();
				UpdateDealerQuestUI();
			}else if(moveAvatarList){
				ObscuredPrefs.SetInt("activeAvatar", activeAvatar);
				ObscuredPrefs.Save();
				
				UpdateAvatarQuestUI();
			}

			// The wait matches the 0.3 second tween, so a new drag cannot start while the row is
			// still sliding.
			yield return new WaitForSeconds(0.3f);

			canDrag = true;
			canRelease = true;
			dragDirection = "empty";

		}else{
			yield return new WaitForSeconds(0.3f);

			canDrag = true;
			canRelease = true;
			dragDirection = "empty";
		}

		interactionPhaseActive = false;
	}

	/// <summary>
	/// Fills the dealer name from "quest.dealer." + index and sets up the quest boxes for the
	/// active dealer. An entry marked "1" slides the boxes away. A locked entry is drawn black; if
	/// both its quests are done, the boxes slide away and the unlock button appears, otherwise the
	/// boxes slide in with quest text.
	/// </summary>
	void UpdateDealerQuestUI(){
		dealerName.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.dealer." + activeDealer);
		dealerName.GetComponent<tk2dTextMesh>().Commit();
		

		List<string> unlockedDealers = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("unlockedDealers").Split(',').ToList();

		// The button is hidden first and shown again only on the both-done path, so moving away
		// from a ready entry removes it.
		questBoxDealerButton.SetActive(false);

		if(unlockedDealers[activeDealer] == "1"){
			//dealer is already unlocked
			StartCoroutine(CoHideDealerBoxes());

		}else{
				
			//not unlocked show quest ui
			dealerItems[activeDealer].GetComponent<tk2dSprite>().color = new Color(0, 0, 0, 1f);
			
			if(ObscuredPrefs.GetBool("dealerQuestTopDone" + activeDealer) && ObscuredPrefs.GetBool("dealerQuestBottomDone" + activeDealer)){
				
				StartCoroutine(CoHideDealerBoxes());
				
				questBoxDealerButton.SetActive(true);
				questBoxDealerButton.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
				questBoxDealerButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "UnlockDealer";
				
				questBoxDealerButton.transform.FindChild("questBoxButtonText").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.unlock");
				questBoxDealerButton.transform.FindChild("questBoxButtonText").GetComponent<tk2dTextMesh>().Commit();
			}else{
				//not done
				
				StartCoroutine(CoShowDealerBoxes());
				
				// Only dealers 1 and 2 have quest texts; the bottom one shows progress out of 10,
				// so a stored count of 4 reads as the shop.win text, then "4/10 ", then the quest
				// text.
				switch(activeDealer){
					case 1:
						questTextDealerTop.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.dealer1.0");
						questTextDealerTop.GetComponent<tk2dTextMesh>().Commit();
						
						questTextDealerBottom.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("shop.win") + " " + ObscuredPrefs.GetInt("gamesWonOver100") + "/10 " + LanguageManager.GetText("quest.dealer1.1");
						questTextDealerBottom.GetComponent<tk2dTextMesh>().Commit();
						break;
					case 2:
						questTextDealerTop.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.dealer2.0");
						questTextDealerTop.GetComponent<tk2dTextMesh>().Commit();
						
						questTextDealerBottom.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("shop.win") + " " + ObscuredPrefs.GetInt("gamesWonOver120") + "/10 " + LanguageManager.GetText("quest.dealer2.1");
						questTextDealerBottom.GetComponent<tk2dTextMesh>().Commit();
						break;
				}
				
				// Runs after the switch so a finished half overwrites its quest text with the
				// completion text; when neither half is done, both keep their quest text.
				if(!ObscuredPrefs.GetBool("dealerQuestTopDone" + activeDealer) && ObscuredPrefs.GetBool("dealerQuestBottomDone" + activeDealer)){
					questTextDealerBottom.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.complete");
					questTextDealerBottom.GetComponent<tk2dTextMesh>().Commit();
				}else if (ObscuredPrefs.GetBool("dealerQuestTopDone" + activeDealer) && !ObscuredPrefs.GetBool("dealerQuestBottomDone" + activeDealer)){
					questTextDealerTop.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.complete");
					questTextDealerTop.GetComponent<tk2dTextMesh>().Commit();
				}
			}
		}
	}

	/// <summary>
	/// Slides the top box to x 1275 and the bottom box 0.1 seconds later, each over 0.8 seconds.
	/// </summary>
	IEnumerator CoHideDealerBoxes(){

		iTween.MoveTo(questBoxDealerTop,iTween.Hash("x", 1275, "islocal", true, "easeType", iTween.EaseType.easeOutBack, "time", 0.8f));
		yield return new WaitForSeconds(0.1f);
		iTween.MoveTo(questBoxDealerBottom,iTween.Hash("x", 1275, "islocal", true, "easeType", iTween.EaseType.easeOutBack, "time", 0.8f));
	}

	/// <summary>
	/// Brings both boxes back to x 207 with a bounce, using the same 0.1 second stagger as the
	/// hide.
	/// </summary>
	IEnumerator CoShowDealerBoxes(){

		iTween.MoveTo(questBoxDealerTop,iTween.Hash("x", 207, "islocal", true, "easeType", iTween.EaseType.easeOutBounce, "time", 0.8f));
		yield return new WaitForSeconds(0.1f);
		iTween.MoveTo(questBoxDealerBottom,iTween.Hash("x", 207, "islocal", true, "easeType", iTween.EaseType.easeOutBounce, "time", 0.8f));
	}

	/// <summary>
	/// Sets the avatar name, then every card's draw order: the active card gets 8 to 10 with its
	/// pack at 11, the others 1 to 3 with the pack at 4. Index 0 is handled as the stacked pair,
	/// whose front card follows "androidActive" and gets 8 to 10 when active or 4 to 6 otherwise.
	/// The quest boxes then follow the same rules as UpdateDealerQuestUI, with the unlock button
	/// calling UnlockAvatar.
	/// </summary>
	void UpdateAvatarQuestUI(){

		avatarName.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.avatar." + activeAvatar);
		avatarName.GetComponent<tk2dTextMesh>().Commit();

		List<string> unlockedAvatars = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("unlockedAvatars").Split(',').ToList();
	
		foreach(GameObject avatarItem in avatarItems){
			// Cards are matched by reference against the items at activeAvatar and at index 0.
			if(avatarItem == avatarItems[activeAvatar]){
				//active card
				if(avatarItem == avatarItems[0]){
					if(ObscuredPrefs.GetBool("androidActive") == true){
						SetLayerForCard(toggleCards[1], 8, 9, 10);
						SetLayerForCard(toggleCards[0], 1, 2, 3);
						toggleCards[1].transform.localPosition = new Vector3(frontX, frontY, -1f);
						toggleCards[0].transform.localPosition = new Vector3(backX, backY, -1f);
					}else{
						SetLayerForCard(toggleCards[0], 8, 9, 10);
						SetLayerForCard(toggleCards[1], 1, 2, 3);
						toggleCards[0].transform.localPosition = new Vector3(frontX, frontY, -1f);
						toggleCards[1].transform.localPosition = new Vector3(backX, backY, -1f);
					}
				}else{
					avatarItem.transform.FindChild("card").gameObject.transform.FindChild("base").gameObject.GetComponent<tk2dSprite>().SortingOrder = 8;
					avatarItem.transform.FindChild("card").gameObject.transform.FindChild("background").gameObject.GetComponent<tk2dSprite>().SortingOrder = 9;
					avatarItem.transform.FindChild("card").gameObject.transform.FindChild("image").gameObject.GetComponent<tk2dSprite>().SortingOrder = 10;
					
					if(avatarItem.transform.FindChild("pack").gameObject != null){
						avatarItem.transform.FindChild("pack").gameObject.GetComponent<tk2dSprite>().SortingOrder = 11;
					}
				}
			}else{
				if(avatarItem == avatarItems[0]){

					if(ObscuredPrefs.GetBool("androidActive") == true){
						SetLayerForCard(toggleCards[1], 4, 5, 6);
						SetLayerForCard(toggleCards[0], 1, 2, 3);
						toggleCards[1].transform.localPosition = new Vector3(frontX, frontY, -1f);
						toggleCards[0].transform.localPosition = new Vector3(backX, backY, -1f);
					}else{
						SetLayerForCard(toggleCards[0], 4, 5, 6);
						SetLayerForCard(toggleCards[1], 1, 2, 3);
						toggleCards[0].transform.localPosition = new Vector3(frontX, frontY, -1f);
						toggleCards[1].transform.localPosition = new Vector3(backX, backY, -1f);
					}
				}else{

					avatarItem.transform.FindChild("card").gameObject.transform.FindChild("base").gameObject.GetComponent<tk2dSprite>().SortingOrder = 1;
					avatarItem.transform.FindChild("card").gameObject.transform.FindChild("background").gameObject.GetComponent<tk2dSprite>().SortingOrder = 2;
					avatarItem.transform.FindChild("card").gameObject.transform.FindChild("image").gameObject.GetComponent<tk2dSprite>().SortingOrder = 3;
					
					if(avatarItem.transform.FindChild("pack").gameObject != null){
						avatarItem.transform.FindChild("pack").gameObject.GetComponent<tk2dSprite>().SortingOrder = 4;
					}
				}
			}
		}
		
		questBoxAvatarButton.SetActive(false);
		
		if(unlockedAvatars[activeAvatar] == "1"){
			//avatar is already unlocked
			StartCoroutine(CoHideAvatarBoxes());
		}else{
			if(ObscuredPrefs.GetBool("avatarQuestTopDone" + activeAvatar) && ObscuredPrefs.GetBool("avatarQuestBottomDone" + activeAvatar)){
				
				StartCoroutine(CoHideAvatarBoxes());
				
				questBoxAvatarButton.SetActive(true);
				questBoxAvatarButton.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
				questBoxAvatarButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "UnlockAvatar";
				
				
				questBoxAvatarButton.transform.FindChild("questBoxButtonText").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.unlock");
				questBoxAvatarButton.transform.FindChild("questBoxButtonText").GetComponent<tk2dTextMesh>().Commit();
			}else{
				//not done
				
				StartCoroutine(CoShowAvatarBoxes());
				
				// Avatars 1 to 3 have quest texts; only 1 and 3 show a progress count out of 10.
				switch(activeAvatar){
					case 1:
						questTextAvatarTop.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.avatar1.0");
						questTextAvatarTop.GetComponent<tk2dTextMesh>().Commit();
						
						questTextAvatarBottom.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("shop.win") + " " + ObscuredPrefs.GetInt("gamesWonWithoutAbility") + "/10 " + LanguageManager.GetText("quest.avatar1.1");
						questTextAvatarBottom.GetComponent<tk2dTextMesh>().Commit();
						break;
					case 2:
						questTextAvatarTop.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.avatar2.0");
						questTextAvatarTop.GetComponent<tk2dTextMesh>().Commit();
						
						questTextAvatarBottom.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.avatar2.1");
						questTextAvatarBottom.GetComponent<tk2dTextMesh>().Commit();
						break;
					case 3:
						questTextAvatarTop.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.avatar3.0");
						questTextAvatarTop.GetComponent<tk2dTextMesh>().Commit();
						
						questTextAvatarBottom.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("shop.win") + " " + ObscuredPrefs.GetInt("gamesWonWithMoreThan20Life") + "/10 " + LanguageManager.GetText("quest.avatar3.1");
						questTextAvatarBottom.GetComponent<tk2dTextMesh>().Commit();
						break;
				}
				
				// Same overwrite as for dealers: the finished half shows the completion text only
				// while the other half is still open.
				if(ObscuredPrefs.GetBool("avatarQuestTopDone" + activeAvatar) && !ObscuredPrefs.GetBool("avatarQuestBottomDone" + activeAvatar)){
					
					questTextAvatarTop.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.complete");
					questTextAvatarTop.GetComponent<tk2dTextMesh>().Commit();
					
				}else if (!ObscuredPrefs.GetBool("avatarQuestTopDone" + activeAvatar) && ObscuredPrefs.GetBool("avatarQuestBottomDone" + activeAvatar)){
					
					questTextAvatarBottom.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.complete");
					questTextAvatarBottom.GetComponent<tk2dTextMesh>().Commit();
				}
			}
		}
	}
	
	/// <summary>
	/// Same slide-out as CoHideDealerBoxes, applied to the avatar quest boxes.
	/// </summary>
	IEnumerator CoHideAvatarBoxes(){
		
		iTween.MoveTo(questBoxAvatarTop,iTween.Hash("x", 1275, "islocal", true, "easeType", iTween.EaseType.easeOutBack, "time", 0.8f));
		yield return new WaitForSeconds(0.1f);
		iTween.MoveTo(questBoxAvatarBottom,iTween.Hash("x", 1275, "islocal", true, "easeType", iTween.EaseType.easeOutBack, "time", 0.8f));
	}
	
	IEnumerator CoShowAvatarBoxes(){
		
		iTween.MoveTo(questBoxAvatarTop,iTween.Hash("x", 207, "islocal", true, "easeType", iTween.EaseType.easeOutBounce, "time", 0.8f));
		yield return new WaitForSeconds(0.1f);
		iTween.MoveTo(questBoxAvatarBottom,iTween.Hash("x", 207, "islocal", true, "easeType", iTween.EaseType.easeOutBounce, "time", 0.8f));
	}

	/// <summary>
	/// Unlock button handler for dealers. Without the "androidIsUnlocked" preference it only opens
	/// the unlock menu. Otherwise it blocks drags, hides the button, sends an event for dealers 1
	/// and 2, writes "1" at the active index of the preference string and saves it before the
	/// animation starts.
	/// </summary>
	void UnlockDealer(){
		bool unlocked = true;
		unlocked = ObscuredPrefs.GetBool("androidIsUnlocked");
		
		if(unlocked == false){
			StartCoroutine(CoOpenUnlockMenu("quests"));
		}else{
			canDrag = false;
			
			//send analytics event
			questBoxDealerButton.SetActive(false);
			
			switch(activeDealer){
			case 1:
				GA.API.Design.NewEvent("quest:dealer:alchimist");
				break;
			case 2:
				GA.API.Design.NewEvent("quest:dealer:undead");
				break;
			}

			List<string> unlockedDealers = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("unlockedDealers").Split(',').ToList();
			string dealers = string.Empty;

			// The string is rebuilt entry by entry, with commas only between entries: "1,0,0" with
			// activeDealer 1 becomes "1,1,0".
			for(int j = 0; j < unlockedDealers.Count; j++){
				
				if(j == activeDealer){
					dealers += "1";
				}else{
					dealers += unlockedDealers[j];
				}

				if(j < unlockedDealers.Count-1){
					dealers += ",";
				}
			}

			ObscuredPrefs.SetString("unlockedDealers", dealers);
			ObscuredPrefs.Save();
			
			GameObject.Find("Sound").GetComponent<audioController>().PlaySound("cardUnlockQuest");
			StartCoroutine(CoUnlockDealer());
		}
	}

	/// <summary>
	/// Unlock timeline: a 2 second shake and a falling particle start at once. At 0.5 s the dealer
	/// sprite begins a 2 second fade from black to white, and at 1 s emission stops. At 2.5 s, as
	/// the fade ends, dragging is allowed again, and the particle object is destroyed at 5.5 s.
	/// </summary>
	IEnumerator CoUnlockDealer(){

		StartCoroutine(Shake(8,2f));

		GameObject dealerParticle =  Instantiate(Resources.Load ("dealerParticleRetina")) as GameObject;
		dealerParticle.transform.parent = GameObject.Find("Dealer").transform;
		dealerParticle.transform.localScale = new Vector3(1f, 1f, 1f);
		dealerParticle.transform.localPosition = new Vector3(0, -200, -3f);
		
		// The particle drops from y -200 to -800 over 1 second in local space under the Dealer
		// object.
		iTween.MoveTo(dealerParticle,iTween.Hash("y", -800, "time", 1.0f, "islocal", true, "easeType", iTween.EaseType.linear));

		yield return new WaitForSeconds(0.5f);

		tk2dSprite dealerSprite = dealerItems[activeDealer].GetComponent<tk2dSprite>();
		HOTween.To(dealerSprite, 2f, new TweenParms().Prop("color", new Color(1, 1, 1, 1)).Ease(EaseType.EaseOutQuad));

		yield return new WaitForSeconds(0.5f);

		// Stopping emission instead of destroying the object lets the particles already emitted
		// play out during the remaining waits.
		dealerParticle.GetComponent<ParticleSystem>().emissionRate = 0f;

		yield return new WaitForSeconds(1.5f);

		canDrag = true;

		yield return new WaitForSeconds(3f);

		Destroy(dealerParticle);
	}

	/// <summary>
	/// Avatar counterpart of UnlockDealer, with events for avatars 1 to 3; the same rebuild sets
	/// the active entry of "unlockedAvatars" to "1".
	/// </summary>
	void UnlockAvatar(){
		bool unlocked = true;
		unlocked = ObscuredPrefs.GetBool("androidIsUnlocked");
		
		if(unlocked == false){
			StartCoroutine(CoOpenUnlockMenu("quests"));
		}else{
			canDrag = false;
			
			//send analytics event
			questBoxAvatarButton.SetActive(false);
			
			switch(activeAvatar){
			case 1:
				GA.API.Design.NewEvent("quest:avatar:archer");
				break;
			case 2:
				GA.API.Design.NewEvent("quest:avatar:assassin");
				break;
			case 3:
				GA.API.Design.NewEvent("quest:avatar:woodlouse");
				break;
			}

			List<string> unlockedAvatars = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("unlockedAvatars").Split(',').ToList();
			string avatars = string.Empty;

			for(int j = 0; j < unlockedAvatars.Count; j++){

				if(j == activeAvatar){
					avatars += "1";
				}else{
					avatars += unlockedAvatars[j];
				}

				if(j < unlockedAvatars.Count-1){
					avatars += ",";
				}
			}
			
			ObscuredPrefs.SetString("unlockedAvatars", avatars);
			ObscuredPrefs.Save();
			
			GameObject.Find("Sound").GetComponent<audioController>().PlaySound("cardUnlockQuest");
			StartCoroutine(CoUnlockAvatar());
		}
	}

	/// <summary>
	/// Raises and enlarges the active card and its pack for 1 second. At 1.5 s it shakes, spawns
	/// sparks at the pack, punches the card and hides the pack. At 3 s the card drops back and
	/// returns to scale 1, and dragging is allowed at 3.3 s.
	/// </summary>
	IEnumerator CoUnlockAvatar(){

		GameObject pack = avatarItems[activeAvatar].transform.FindChild("pack").gameObject;
		GameObject card = avatarItems[activeAvatar].transform.FindChild("card").gameObject;

		iTween.ScaleTo(pack, iTween.Hash("x", 1.2f, "y", 1.2f, "time", 1.0f, "islocal", true, "easeType", iTween.EaseType.easeOutElastic));
		iTween.ScaleTo(card, iTween.Hash("x", 1.2f, "y", 1.2f, "time", 1.0f, "islocal", true, "easeType", iTween.EaseType.easeOutElastic));

		iTween.MoveTo(card, iTween.Hash("y", card.transform.localPosition.y + 50f, "time", 1.0f, "islocal", true, "easeType", iTween.EaseType.easeOutQuad));
		iTween.MoveTo(pack, iTween.Hash("y", pack.transform.localPosition.y + 50f, "time", 1.0f, "islocal", true, "easeType", iTween.EaseType.easeOutQuad));

		yield return new WaitForSeconds(1.5f);

		StartCoroutine(Shake(8,0.5f));

		GameObject sparkParticle =  Instantiate(Resources.Load ("sparkParticleRetina")) as GameObject;
		sparkParticle.transform.parent = GameObject.Find("Scaler").transform;
		sparkParticle.transform.localScale = new Vector3(1f, 1f, 1f);
		// World position is copied, so the sparks appear on the pack even though they are parented
		// under Scaler.
		sparkParticle.transform.position = pack.transform.position;

		iTween.PunchScale(card, iTween.Hash("x", 0.4f, "y", 0.4f, "time", 1.5f));
		pack.SetActive(false);

		yield return new WaitForSeconds(1.5f);
	
		iTween.ScaleTo(card, iTween.Hash("x", 1f, "y", 1f, "time", 0.3f, "islocal", true, "easeType", iTween.EaseType.easeOutBounce));
		// The card's y is read after its rise has ended, so subtracting 50 returns it to its
		// start: from y0 it rose to y0 + 50 and now goes back to y0.
		iTween.MoveTo(card, iTween.Hash("y", card.transform.localPosition.y - 50f, "time", 0.3f, "islocal", true, "easeType", iTween.EaseType.easeOutBounce));

		// The 0.5 second shake started at 1.5 s has ended by now, so the canShake guard lets this
		// one run.
		StartCoroutine(Shake(8,0.3f));
		
		yield return new WaitForSeconds(0.3f);

		canDrag = true;
	}

	/// <summary>
	/// Jitters the Scaler object's local position for the given seconds with random offsets up to
	/// magnitude units on x and y, then restores the start position. The damper keeps full strength
	/// for the first 75 percent and then fades linearly to zero: at 87.5 percent it is 1 - (3.5 -
	/// 3) = 0.5, so with magnitude 8 the offsets reach at most 4.
	/// </summary>
	IEnumerator Shake(float magnitude, float duration){

		if(canShake){

			canShake = false;

			GameObject anker = GameObject.Find("Scaler");

			float elapsed = 0.0f;
			Vector3 originalPos = anker.transform.localPosition;
			
			while (elapsed < duration){				
				elapsed += Time.deltaTime;				
				
				float percentComplete = elapsed / duration;				
				float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
				
				float x = Random.value * 2.0f - 1.0f;
				float y = Random.value * 2.0f - 1.0f;
				x *= magnitude * damper;
				y *= magnitude * damper;

				// Offsets are added to the position captured at the start, not to the previous
				// frame's, so the shake does not drift.
				anker.transform.localPosition = new Vector3(originalPos.x + x, originalPos.y + y, originalPos.z);
				
				yield return null;
			}
			
			anker.transform.localPosition = originalPos;

			// Released only after the position is restored, so an overlapping call cannot capture
			// a shaken position as its original.
			canShake = true;
		}
	}
}
