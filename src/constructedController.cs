/*
 * Drives the deck-building screen, where the player drags unlocked special cards from a horizontal
 * scroll list onto five slots. The chosen card type indices are saved as a comma-separated string
 * under "specialCardsSelected" in ObscuredPrefs. Awake wires the buttons and caches the card type
 * list and slot array, then Start builds the scroll list and refills the slots from the saved
 * string. Releasing a dragged card over a slot runs CoCheckCardList, which appends the index,
 * fills the first free slot and disables the list card; RemoveCard reverses that. Every change
 * goes through CreateSelectedCardsString, which dims the play button unless exactly five entries
 * are stored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;

public class constructedController : MonoBehaviour {

	/// <summary>
	/// Gate for all drag handling in OnDrag; cleared while a card tweens back or into a slot and
	/// set again when that coroutine finishes, so another card can't be grabbed mid-animation.
	/// </summary>
	private bool canTap = true;
	/// <summary>
	/// Local y for each of the five list positions, indexed like cardListCards;
	/// CoUpdateListItemDisplay reads cardListYPos[i] when shifting a card to index i, so index 3
	/// sits at -450.
	/// </summary>
	private float[] cardListYPos = new float[5] { 0, -150, -300, -450, -600};

	/// <summary>
	/// Cleared while Shake runs, so a second shake started meanwhile does nothing instead of
	/// capturing the already displaced position as its rest position.
	/// </summary>
	private bool canShake = true;

	//skript anfang..
	public GameObject content;
	public GameObject closeButton;
	public GameObject playButton;
	public GameObject empty;
	public GameObject cardText;
	public GameObject buttonText;
	public GameObject textInfo;
	public Camera gameCamera;
	/// <summary>
	/// The card grabbed at drag start; the coroutines started on release act on it too.
	/// </summary>
	private GameObject cardTapedOn;
	private float playCardOrgPosX;
	private float playCardOrgPosY;
	/// <summary>
	/// World-space difference between card and touch at drag start, added to each touch position so
	/// the card keeps its grip point instead of snapping its centre to the finger.
	/// </summary>
	private Vector3 offSet;
	/// <summary>
	/// True only for drags that started on a "card"-tagged object; the Updated and Ended phases
	/// ignore all others.
	/// </summary>
	private bool canDrag;
	/// <summary>
	/// Latches once the card is pulled below the threshold, so it keeps following the finger even
	/// if moved back up, and the scroll list stays frozen until release.
	/// </summary>
	private bool scrollStoped;
	private tk2dUIScrollableArea scroller;
	/// <summary>
	/// Five list positions; emptiness is tested by reference against the empty placeholder.
	/// </summary>
	private GameObject[] cardListCards;
	private string[] specialCards;
	/// <summary>
	/// Scroll-list cards indexed by card type index, the same index stored in the saved selection;
	/// entries for locked types stay null.
	/// </summary>
	private GameObject[] listItems;
	/// <summary>
	/// Becomes true only after CoShowCardText has swapped in a description, so a finger-up during
	/// its fade-out is ignored and the description stays until a later finger-up.
	/// </summary>
	private bool canResetCardText;

	//Kartenslots
	public GameObject cardSlot0;
	public GameObject cardSlot1;
	public GameObject cardSlot2;
	public GameObject cardSlot3;
	public GameObject cardSlot4;

	/// <summary>
	/// Slots in display order; CoCheckCardList fills the lowest-indexed free one and CreateCardList
	/// puts saved entry i into slot i.
	/// </summary>
	private GameObject[] cardSlots;
	/// <summary>
	/// Makes the shadow and pickup sound happen once per drag, on the first frame past the
	/// threshold, and tells the Ended phase whether to undo them.
	/// </summary>
	private bool cardShadowActive;

	void Awake() {
		// The tk2d items call these method names on this object, which is how Close and PlayGame
		// are reached.
		closeButton.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		closeButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Close";

		playButton.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		playButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "PlayGame";

		// specialCards is replaced by ToArray right after; listItems keeps this size so it can be
		// indexed by type index.
		specialCards = new string[specialCardTypes.cardTypes.Count];
		listItems = new GameObject[specialCardTypes.cardTypes.Count];

		specialCards = specialCardTypes.cardTypes.ToArray();

		// Splitting an empty string yields one empty entry, so with nothing saved the count is 1
		// and the play text gets alpha 0.3; only exactly five entries make it opaque.
		List<string> savedSpecialCards = (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("specialCardsSelected")).Split(',').ToList();
		if(savedSpecialCards.Count == 5) {
			buttonText.GetComponent<tk2dTextMesh>().color = new Color(buttonText.GetComponent<tk2dTextMesh>().color.r, buttonText.GetComponent<tk2dTextMesh>().color.g, buttonText.GetComponent<tk2dTextMesh>().color.b, 1);
		} else {
			buttonText.GetComponent<tk2dTextMesh>().color = new Color(buttonText.GetComponent<tk2dTextMesh>().color.r, buttonText.GetComponent<tk2dTextMesh>().color.g, buttonText.GetComponent<tk2dTextMesh>().color.b, 0.3f);
		}

		//set the scrollable area button
		scroller = GameObject.Find("ScrollableArea_Horizontal").GetComponent<tk2dUIScrollableArea>();

		//set texts
		cardText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("constructed.cardInfo");
		cardText.GetComponent<tk2dTextMesh>().Commit();

		textInfo.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("constructed.choose");
		textInfo.GetComponent<tk2dTextMesh>().Commit();

		//button
		playButton.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("startscene.button.play");
		playButton.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
		
		// Built here because CreateCardList in Start and later CoCheckCardList index into it.
		cardSlots = new GameObject[5] {cardSlot0, cardSlot1, cardSlot2, cardSlot3, cardSlot4};

		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("music")) {
			GameObject.Find("Intro").GetComponent<sharedAudio>().FadeOut();
			GameObject.Find("TaverneAtmo").GetComponent<sharedAudio>().FadeIn();
		}

		StartCoroutine(CoUnload());
		gameObject.GetComponent<ScreenRaycaster>().Cameras = new Camera[1]{ gameCamera };

		bool isUnlocked = true;
		// The stored flag replaces the initial true, so the unlock menu opens whenever it reads
		// false.
		isUnlocked = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("androidIsUnlocked");
				
		if(!isUnlocked) {
			StartCoroutine(CoOpenUnlockMenu("constructed"));
		}
	}

	/// <summary>
	/// Disables the colliders of every "button"-tagged object so nothing behind the menu can be
	/// pressed, waits 0.8 s, then spawns the menu under Scaler at local y 1900 and passes it the
	/// type string. The colliders are not re-enabled here.
	/// </summary>
	IEnumerator CoOpenUnlockMenu(string type) {
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");

		foreach(GameObject button in buttons) {
			button.GetComponent<BoxCollider>().enabled = false;
		}

		yield return new WaitForSeconds(0.8f);
		GameObject androidUnlockMenu = Instantiate(Resources.Load("androidUnlockMenu")) as GameObject;
		androidUnlockMenu.transform.parent = GameObject.Find("Scaler").transform;
		androidUnlockMenu.transform.localScale = new Vector3(1,1,1); 
		androidUnlockMenu.transform.localPosition = new Vector3(0, 1900, 1);
		androidUnlockMenu.GetComponent<androidUnlockMenuController>().type = type;
		androidUnlockMenu.GetComponent<androidUnlockMenuController>().Setup();
		
		yield return null;
	}

	IEnumerator CoUnload() {
		yield return new WaitForSeconds(1.6f);
		
		Resources.UnloadUnusedAssets();
	}

	// Use this for initialization
	 void Start () {
		// Both builders rely on specialCards and cardSlots, which Awake prepares before Start
		// runs.
		CreateCardSelection();
		CreateCardList();
	}

	 /// <summary>
	 /// Picks the exit scene from the stored gameMode: playtest returns to the builder, custom to
	 /// builder selection with trader music, and any other mode to the start scene with its
	 /// animation flag cleared.
	 /// </summary>
	 void Close() {
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "playtest") {
			StartCoroutine(CoLoadLevel("BuilderBuilderScene"));
		} else if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "custom") {
			GameObject.Find("MusicTrader").GetComponent<sharedAudio>().FadeIn();
			StartCoroutine(CoLoadLevel("BuilderSelectionScene"));
		} else {
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("startAnimation", false);
			StartCoroutine(CoLoadLevel("StartScene"));
		}
	}
	
	IEnumerator CoLoadLevel(string level) {
		// The target scene name is saved and flushed before mainController starts loading.
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("levelToLoad", level);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();

		GameObject.Find("MainController").GetComponent<mainController>().LoadLevel(level);
		yield return null;
	}

	 /// <summary>
	 /// Enters the game only with exactly five saved entries; with fewer a press does nothing.
	 /// Playtest and custom keep their mode, any other mode is overwritten with "constructed".
	 /// </summary>
	 void PlayGame() {	
		bool isUnlocked = true;
		isUnlocked = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("androidIsUnlocked");

		if(!isUnlocked) {
			StartCoroutine(CoOpenUnlockMenu("constructed"));
		} else {
			List<string> savedSpecialCards = (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("specialCardsSelected")).Split(',').ToList();
			if(savedSpecialCards.Count == 5) {
				if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") == "playtest") {

				} else if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("gameMode") != "custom") {
					CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("gameMode", "constructed");
					CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
				}
				StartCoroutine(CoLoadLevel("GameScene"));
			} else {

			}
		}
	}

	 void OnLongPress(LongPressGesture gesture) {
		if(gesture.State == GestureRecognitionState.Ended) {
			GameObject card = gesture.Selection;
			if(card != null) {
				if(card.GetComponent<cardData>()) {
					if(card.GetComponent<cardData>().specialCard) {
						StartCoroutine(CoShowCardText(card.GetComponent<cardData>().cardType));
					}
				}
			}
		}
	}

	IEnumerator CoShowCardText(string cardType) {
		tk2dTextMesh cardTextMesh = cardText.GetComponent<tk2dTextMesh>();
		float hideTime = 0.2f;

		// Fades out over 0.2 s, swaps the text once invisible, then fades back in with the current
		// rgb and alpha 1.
		HOTween.To(cardTextMesh, hideTime, new TweenParms().Prop("color", new Color(cardTextMesh.color.r, cardTextMesh.color.g, cardTextMesh.color.b, 0)));

		yield return new WaitForSeconds(hideTime);

		cardText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("specialcarddescription." + cardType);
		cardText.GetComponent<tk2dTextMesh>().Commit();

		HOTween.To(cardTextMesh, hideTime, new TweenParms().Prop("color", new Color(cardTextMesh.color.r, cardTextMesh.color.g, cardTextMesh.color.b, 1)));

		canResetCardText = true;
	}

	/// <summary>
	/// Runs on every finger-up but does work only once per shown description, since it clears
	/// canResetCardText first; it restores the default info text with the same fade.
	/// </summary>
	IEnumerator CoHideCardText() {
		if(canResetCardText) {
			canResetCardText = false;
			tk2dTextMesh cardTextMesh = cardText.GetComponent<tk2dTextMesh>();
			float hideTime = 0.2f;

			HOTween.To(cardTextMesh, hideTime, new TweenParms().Prop("color", new Color(cardTextMesh.color.r, cardTextMesh.color.g, cardTextMesh.color.b, 0)));

			yield return new WaitForSeconds(hideTime);
	
			cardText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("constructed.cardInfo");
			cardText.GetComponent<tk2dTextMesh>().Commit();

			HOTween.To(cardTextMesh, hideTime, new TweenParms().Prop("color", new Color(cardTextMesh.color.r, cardTextMesh.color.g, cardTextMesh.color.b, 1)));
		}
	}

	 void OnFingerUp(FingerUpEvent e) {

		 StartCoroutine(CoHideCardText());
	}

	private void CreateCardList() {

		List<string> palyerSpecialCards = new List<string>();

		// An empty string would split into one empty entry, which int.Parse could not read, so it
		// is skipped.
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("specialCardsSelected") != string.Empty) {
			palyerSpecialCards = (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("specialCardsSelected")).Split(',').ToList();
		}

		cardListCards = new GameObject[5] { empty, empty, empty, empty, empty};

		if(palyerSpecialCards.Count > 0) {
			// Saved entry i fills slot i, so the slots repeat the saved order; the string is
			// expected to hold at most five entries.
			for(int i = palyerSpecialCards.Count - 1; i >= 0; i--) {
				constructedSlotController slot = cardSlots[i].GetComponent<constructedSlotController>();
				slot.slotFree = false;
				
				slot.cardId = int.Parse(palyerSpecialCards[i]);
				slot.Set();
			}
		} else {
			
		}
	}

	private void CreateCardSelection() {
		// Both strings are indexed by card type index; the unlocked list needs an entry for every
		// index of specialCards, and "0" marks a locked type that gets no card.
		string[] specialCardsUnlocked = (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("specialCardUnlocked")).Split(',');
		List<string> specialCardsSelected = (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("specialCardsSelected")).Split(',').ToList();

		int cardY = -280;
		int cardX = 183;
		int x = 0;
		
		for(int i=0; i < specialCards.Length; i++) {
			if(specialCardsUnlocked[i] != "0") {
				//card
				GameObject card = Instantiate(Resources.Load("constructedCard")) as GameObject;
				card.transform.parent = content.transform;
				// cardX starts at 183 and grows by 336 for each unlocked card (183, 519, 855, …), while
				// cardY stays fixed at -280.
				card.transform.localPosition = new Vector3(cardX,cardY, -1);
				card.transform.localScale = new Vector3(1,1,1); 

				// Stored at the type index, not the visual position: with type 1 locked,
				// listItems[1] stays null and type 2 becomes the second card shown, at x 519.
				listItems[i] = card;

				//cardbg
				GameObject cardBg = Instantiate(Resources.Load("constructedCardBg")) as GameObject;
				cardBg.transform.parent = content.transform;
				// The card sits at z -1, in front of its background at z 0.
				cardBg.transform.localPosition = new Vector3(cardX,cardY, 0);
				cardBg.transform.localScale = new Vector3(1,1,1); 

				card.GetComponent<cardData>().cardType = specialCards[i];
				card.GetComponent<cardData>().SetupCard(string.Empty);

				// A card already in the saved selection is shown transparent and loses its
				// collider, so it can't be dragged until RemoveCard adds one back.
				foreach(string cardId in specialCardsSelected) {
					if(cardId == i.ToString()) {
						card.GetComponent<cardData>().MakeCardTransparent();
						Destroy(card.GetComponent<BoxCollider>());
					}
				}
				x += 1;
				cardX = cardX + 336;
			}
		}
		
		GameObject arena = GameObject.Find("ScrollableArea_Horizontal");
		float containerXpos = 128;
		arena.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = 1280;
		arena.transform.localPosition = new Vector3(arena.transform.localPosition.x + containerXpos, arena.transform.localPosition.y, arena.transform.localPosition.z);
		arena.GetComponent<tk2dUIScrollableArea>().CalculateContentLength(40);
	}

	/// <summary>
	/// Returns six above the highest sorting order among "card"-tagged sprites, never below 20;
	/// orders 10, 10 and 26 give 32, and after ResetSortingLayers it gives 20.
	/// </summary>
	public int GetNextHighestSortLayer() {
		GameObject[] cards = GameObject.FindGameObjectsWithTag("card");
		int nextHighestSortLayer = 20;
		foreach(GameObject card in cards) {
			if(card.GetComponent<tk2dSprite>()) {
				if(card.GetComponent<tk2dSprite>().SortingOrder + 6 > nextHighestSortLayer) {
					nextHighestSortLayer = card.GetComponent<tk2dSprite>().SortingOrder + 6;
				}
			}
		}
		return nextHighestSortLayer;
	}

	private void OnDrag(DragGesture gesture)
	{
		if(canTap) {
			// Only "card"-tagged objects start a drag; anything else leaves canDrag false.
			if (gesture.Phase == ContinuousGesturePhase.Started) {
				cardTapedOn = gesture.Selection;

				if(cardTapedOn != null) {
					if(cardTapedOn.tag == "card"){
						cardTapedOn.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
				
						offSet = cardTapedOn.transform.position - gameCamera.GetComponent<UnityEngine.Camera>().ScreenToWorldPoint(gesture.Position);

						playCardOrgPosX = cardTapedOn.transform.localPosition.x;
						playCardOrgPosY = cardTapedOn.transform.localPosition.y;

						canDrag = true;
					}
				}
			}

			if(gesture.Phase == ContinuousGesturePhase.Updated) {
				Vector3 mouse = gameCamera.GetComponent<UnityEngine.Camera>().ScreenToWorldPoint(gesture.Position);
			
				// Ratios up to 1.5 use a height of 1920, taller screens 2272.
				float ratio = (float)Screen.height / (float)Screen.width;

				float camOrthSize = 2272;
				//iphone4
				if(ratio <= 1.5f) {
					camOrthSize = 1920;
				}
				
				// The card detaches only once this shifted y is below -715. With 2272, a touch
				// world y of 400 gives -736 and starts the drag, while 500 gives -636 and the
				// gesture keeps scrolling the list.
				float currentMouseY = mouse.y - (camOrthSize / 2);
				
				float maxMouseY = -715;
				
				if(canDrag) {
					if(currentMouseY < maxMouseY || scrollStoped) {
						// The list is frozen so horizontal movement moves only the card.
						scroller.canScroll = false;
						scrollStoped = true;
						
						Vector3 newpos = gameCamera.GetComponent<UnityEngine.Camera>().ScreenToWorldPoint(gesture.Position);
						newpos += offSet;
						
						if(!cardShadowActive) {
							cardTapedOn.GetComponent<cardData>().EnableShadow();
							cardShadowActive = true;

							GameObject.Find("Sound").GetComponent<audioController>().PlaySound("cardPickup1");
						}
						
						// Reparented to Layout so it no longer moves with the scroll content.
						cardTapedOn.transform.parent = GameObject.Find("Layout").transform;
						// Eased toward the finger rather than snapped: at 60 frames per second
						// each frame covers about 28% of the remaining distance (17 × 1/60).
						cardTapedOn.transform.position = Vector3.Lerp(cardTapedOn.transform.position, new Vector3(newpos.x, newpos.y, cardTapedOn.transform.position.z), (17 * Time.deltaTime));
					
						// Grows toward 1.1 when the velocity component reports a speed under 5,
						// else toward 1.15.
						if(cardTapedOn.GetComponent<velocity>().speed < 5) {
							Vector3 newScale = new Vector3(1.1f,1.1f,cardTapedOn.transform.localScale.z);
							cardTapedOn.transform.localScale = Vector3.Lerp (cardTapedOn.transform.localScale, newScale, (10 * Time.deltaTime));
						
						} else {
							Vector3 newScale = new Vector3(1.15f,1.15f,cardTapedOn.transform.localScale.z);
							cardTapedOn.transform.localScale = Vector3.Lerp (cardTapedOn.transform.localScale, newScale, (10 * Time.deltaTime));
						}
					}
				}
			}

			if(gesture.Phase == ContinuousGesturePhase.Ended) {
				if(canDrag) {
					if(cardShadowActive) {
						GameObject.Find("Sound").GetComponent<audioController>().PlaySound("cardDrop1");
						cardTapedOn.GetComponent<cardData>().DisableShadow();
						cardShadowActive = false;
					}

					canDrag = false;
				
					// Re-applies the current scroll value without events and re-enables scrolling;
					// zeroing the swipe velocity keeps the list from flinging with the drag's
					// motion.
					scroller.SetScrollPercentWithoutEvent(scroller.Value);
					scroller.canScroll = true;
					
					if(scrollStoped) {
						scrollStoped = false;
						scroller.swipeCurrVelocity = 0;
					}
				
					// The object under the finger at release decides: a "slot" tag tries to add
					// the card, anything else or nothing sends it back.
					GameObject cardSelected = gesture.Selection;
					
					if(cardSelected != null) {
						if(cardSelected.tag == "slot") {
							StartCoroutine(CoCheckCardList(cardTapedOn));
						} else {
							StartCoroutine(MoveCardToOrgPosition(cardTapedOn, playCardOrgPosX, playCardOrgPosY));
						}

					} else {
						StartCoroutine(MoveCardToOrgPosition(cardTapedOn, playCardOrgPosX, playCardOrgPosY));
					}
				}
			}
		}
	}

	/// <summary>
	/// Puts the grabbed card back into Content and tweens it to its saved local position and scale
	/// 1 over 0.2 s; taps stay blocked for 0.25 s, just past the tween, before cardTapedOn is
	/// cleared.
	/// </summary>
	IEnumerator MoveCardToOrgPosition(GameObject card, float x, float y) {

		cardTapedOn.transform.parent = GameObject.Find("Content").transform;
		canTap = false;
		iTween.MoveTo(card, iTween.Hash("x", x, "y", y, "islocal", true, "easeType", "easeOutQuad", "time", 0.2f));
		iTween.ScaleTo(card, iTween.Hash("x", 1.0f, "y", 1.0f, "islocal", true, "easeType", "easeOutQuad", "time", 0.2f));
		
		yield return new WaitForSeconds(0.25f);
		cardTapedOn = null;
		canTap = true;
	}

	IEnumerator CoCheckCardList(GameObject card) {
		canTap = false;

		// The type index comes from matching cardType in the global list; with no match it stays
		// 0.
		int cardId = 0;
		for(int i = 0; i < specialCardTypes.cardTypes.Count; i++) {
			if(specialCardTypes.cardTypes[i] == card.GetComponent<cardData>().cardType) {
				cardId = i;
			}
		}

		List<string> specialCardsSelected = new List<string>();
		// An empty saved string would split into one empty entry and count as a selection, so it
		// becomes an empty list.
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("specialCardsSelected") != string.Empty) {
			specialCardsSelected = (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("specialCardsSelected")).Split(',').ToList();
		}

		// With five already chosen the card goes back; otherwise it flies to the "slot" object
		// over 0.3 s and the code waits 0.2 s more.
		if(specialCardsSelected.Count < 5) {
			cardTapedOn.transform.parent = GameObject.Find("Layout").transform;

			float timeMove = 0.3f;

			iTween.MoveTo(cardTapedOn, iTween.Hash("x", GameObject.Find("slot").transform.position.x, "y", GameObject.Find("slot").transform.position.y, "easeType", "easeInQuad", "time", timeMove));
		
			yield return new WaitForSeconds(timeMove + 0.2f);
			
			
			// The index is added only once: appended, saved, and placed into the first free slot.
			if(!specialCardsSelected.Contains(cardId.ToString())) {
				GameObject.Find("Sound").GetComponent<audioController>().PlaySound("magic");
				specialCardsSelected.Add(cardId.ToString());
				CreateSelectedCardsString(specialCardsSelected);
	
				bool slotselected = false;
				GameObject slot = null;
				for(int i = 0; i < cardSlots.Length; i++) {
					if(cardSlots[i].GetComponent<constructedSlotController>().slotFree && !slotselected) {
						slotselected = true;
						slot = cardSlots[i];
					}
				}

				constructedSlotController slotData = slot.GetComponent<constructedSlotController>();
				slotData.slotFree = false;
				slotData.cardId = cardId;
				slotData.Setup();

				// The list card fades and loses its collider so it can't be picked again;
				// RemoveCard restores both.
				card.GetComponent<cardData>().FadeOut(false);
				Destroy(card.GetComponent<BoxCollider>());

				StartCoroutine(Shake(8, 0.2f));
			
				GameObject particle = Instantiate(Resources.Load("specialParticle")) as GameObject;
				// Parenting to the card and zeroing its local position places the particle on it;
				// moving it to Layout then keeps that world position while detaching it.
				particle.transform.parent = cardTapedOn.transform;
				particle.transform.localScale = new Vector3(1,1,1);
				particle.transform.localPosition = new Vector3(0,0,0);
				particle.transform.parent = GameObject.Find("Layout").transform;
				// Ten orders above the top card layer, so the particle shows over every card.
				particle.GetComponent<SortingLayerExposed>().order = GetNextHighestSortLayer() + 10;
				particle.GetComponent<SortingLayerExposed>().UpdateOrder();

				yield return new WaitForSeconds(0.35f);

				// After 0.35 s the card returns to its list spot, taps are allowed again and all
				// cards drop to the base layer; the particle is removed 1.5 s later.
				cardTapedOn.transform.parent = GameObject.Find("Content").transform;
				cardTapedOn.transform.localPosition = new Vector3(playCardOrgPosX, playCardOrgPosY, cardTapedOn.transform.localPosition.z);
			
				canTap = true;
				ResetSortingLayers();

				yield return new WaitForSeconds(1.5f);
				Destroy(particle);
			}
		} else {
			StartCoroutine(MoveCardToOrgPosition(cardTapedOn, playCardOrgPosX, playCardOrgPosY));
		}
		
		yield return null;
	}

	/// <summary>
	/// Undoes a selection for a type index: the first matching saved entry is removed and the
	/// string rewritten, then listItems[cardId] fades in and gets a new collider so it can be
	/// dragged again. A card must exist at that index, which CreateCardSelection creates only for
	/// unlocked types.
	/// </summary>
	public void RemoveCard(int cardId) {
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("button2");

		List<string> specialCardsSelected = new List<string>();

		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("specialCardsSelected") != string.Empty) {
			specialCardsSelected = (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("specialCardsSelected")).Split(',').ToList();
		}

		specialCardsSelected.Remove(cardId.ToString());
			
		CreateSelectedCardsString(specialCardsSelected);

		listItems[cardId].GetComponent<cardData>().FadeIn();

		//readd BoxCollider
		listItems[cardId].AddComponent<BoxCollider>();

		StartCoroutine(CoParticle(listItems[cardId]));
				
		ResetSortingLayers();

		StartCoroutine(Shake(8, 0.2f));
	}

	/// <summary>
	/// Spawns a particle at the card's world position above every card and destroys it after 2 s.
	/// </summary>
	IEnumerator CoParticle(GameObject card) {
		GameObject particle = Instantiate(Resources.Load("specialParticle")) as GameObject;
		particle.transform.parent = GameObject.Find("Layout").transform;
		particle.transform.localScale = new Vector3(1,1,1);
		particle.transform.position = card.transform.position;
		particle.GetComponent<SortingLayerExposed>().order = GetNextHighestSortLayer() + 10;
		particle.GetComponent<SortingLayerExposed>().UpdateOrder();

		yield return new WaitForSeconds(2f);

		Destroy(particle);
	}

	/// <summary>
	/// One pass from index 4 down, moving a card one position toward 4 when the position below it
	/// is empty. For example, [A, B, empty, empty, empty] becomes [empty, A, B, empty, empty]: at i
	/// 2 B moves to index 2, then at i 1 A moves to index 1. Each card tweens to the x of the
	/// placeholder it replaces and to cardListYPos[i].
	/// </summary>
	IEnumerator CoUpdateListItemDisplay() {
	
		for(int i = 4; i >= 0; i--) {
			if(i - 1 >= 0) {
				if(cardListCards[i] == empty && cardListCards[i - 1] != empty) { //Not the last slot in the list
					iTween.MoveTo(cardListCards[i - 1], iTween.Hash("x", cardListCards[i].transform.localPosition.x, "y", cardListYPos[i], "islocal", true, "easeType", "easeOutBounce", "time", 0.2f));
					cardListCards[i] = cardListCards[i - 1];
					cardListCards[i - 1] = empty;
				}
			}
		}
		
		yield return null;
	}

	/// <summary>
	/// Puts every "card"-tagged sprite at sorting order 10, then calls MoveCardToLayer(10) on each;
	/// each such object must also carry cardData.
	/// </summary>
	private void ResetSortingLayers() {
		
		GameObject[] cards = GameObject.FindGameObjectsWithTag("card");
		int sortLayer = 10;
		foreach(GameObject card in cards) {
			if(card.GetComponent<tk2dSprite>()) {
				card.GetComponent<tk2dSprite>().SortingOrder = sortLayer;
			}
		}

		foreach(GameObject card in cards) {
			if(card.GetComponent<tk2dSprite>()) {
				card.GetComponent<cardData>().MoveCardToLayer(sortLayer);
			}
		}	
	}

	/// <summary>
	/// Joins the entries with commas: ["3", "0", "7"] becomes "3,0,7", and an empty list becomes an
	/// empty string.
	/// </summary>
	private void CreateSelectedCardsString(List<string> cardsSelected) {

		string updatedString = string.Empty;
		if(cardsSelected.Count == 1) {
			updatedString = updatedString + cardsSelected[0];
		} else if (cardsSelected.Count > 1) {
			for(int i = 0; i < cardsSelected.Count; i++) {
				if(i < cardsSelected.Count - 1) {
					updatedString = updatedString + cardsSelected[i] + (",");
				} else {
					updatedString = updatedString + cardsSelected[i];
				}
			}
		}

		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("specialCardsSelected", updatedString);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();

		// The play text alpha is recomputed from the saved string with the same rule as in Awake.
		List<string> savedSpecialCards = (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("specialCardsSelected")).Split(',').ToList();

		if(savedSpecialCards.Count == 5) {
			buttonText.GetComponent<tk2dTextMesh>().color = new Color(buttonText.GetComponent<tk2dTextMesh>().color.r, buttonText.GetComponent<tk2dTextMesh>().color.g, buttonText.GetComponent<tk2dTextMesh>().color.b, 1);
		} else {
			buttonText.GetComponent<tk2dTextMesh>().color = new Color(buttonText.GetComponent<tk2dTextMesh>().color.r, buttonText.GetComponent<tk2dTextMesh>().color.g, buttonText.GetComponent<tk2dTextMesh>().color.b, 0.3f);
		}
	}

	/// <summary>
	/// Jitters Scaler by up to magnitude on x and y each frame for the given duration, then
	/// restores its start position.
	/// </summary>
	IEnumerator Shake(float magnitude, float duration)
	{
		if(canShake) {
			canShake = false;

			GameObject anker = GameObject.Find("Scaler");
			float elapsed = 0.0f;
		
			Vector3 originalPos = anker.transform.localPosition;

			while (elapsed < duration)
			{
				elapsed += Time.deltaTime;
				float percentComplete = elapsed / duration;
				// Damper stays 1 for the first 75% of the duration, then falls linearly to 0; with
				// duration 0.2 and 0.175 s elapsed, 4 × 0.875 − 3 = 0.5, so magnitude 8 gives an
				// offset of at most 4.
				float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

				float x = UnityEngine.Random.value * 2.0f - 1.0f;
				float y = UnityEngine.Random.value * 2.0f - 1.0f;
			
				x *= magnitude * damper;
				y *= magnitude * damper;

				anker.transform.localPosition = new Vector3 (originalPos.x + x, originalPos.y + y, originalPos.z);
			
				yield return null;
			}

			anker.transform.localPosition = originalPos;
			canShake = true;
		}
	}
}
