/*
 * Runs the shop screen. Special cards are listed vertically and browsed with vertical drags, and a
 * card is unlocked by dragging a key onto it or tapping the key. Awake fills the gold and title
 * labels, builds one list item per card type through CreateShopList, and restores the last viewed
 * index from prefs. OnDrag and OnFingerUp turn input into the coroutines CoMoveList, CoUnlock and
 * CoResetKey. These share the flags canDrag, canRelease, dragDirection, interactionPhaseActive and
 * dragKey, which block new input while an animation runs and go back to their idle values when it
 * ends. Unlock state is kept under "specialCardUnlocked" as a comma-separated flag string indexed
 * by card position, where 0 means locked and "1" is written on unlock.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Holoville.HOTween;

public class shopController : MonoBehaviour
{
	public GameObject content;
	public GameObject totalGoldText;
	public GameObject closeButton;
	public GameObject topText;

	// unlock
	public GameObject key;
	/// <summary>
	/// Cached in Awake. Enabling or disabling it is how the code makes the key available or
	/// unavailable for the current card.
	/// </summary>
	private BoxCollider keyCollider;
	
	// info
	public GameObject cardName; 
	/// <summary>
	/// Requirement panels for the current card: winRequirement shows wins against wins needed,
	/// coinRequrement shows the gold cost, and complete shows the card's position once it is
	/// unlocked. Each has a textCost or textCard child that the code fills in.
	/// </summary>
	public GameObject winRequirement;
	public GameObject unlocked;
	public GameObject coinRequrement;
	public GameObject complete;
	public GameObject cardDescription;
	
	public GameObject listMover;
	public GameObject gameCamera;
	public Camera cam;
	
	/// <summary>
	/// World-space gap between the key and the touch point when a key drag starts. It is added back
	/// on each update so the key keeps its grip point instead of jumping under the finger.
	/// </summary>
	private Vector3 offSet;
	private bool isDragging = false;
	/// <summary>
	/// Set when drag events arrive while input is blocked during an animation. It is cleared only
	/// by an Ended phase that comes once no animation is running, so a gesture begun mid-animation
	/// is ignored to its end.
	/// </summary>
	private bool needToResetdrag = false;
	/// <summary>
	/// Becomes true on the first Updated phase of a list drag, which fixes swipeDir for the rest of
	/// that gesture. Release clears it.
	/// </summary>
	private bool dragDirectionSet = false;
	/// <summary>
	/// True while CoUnlock, CoResetKey or CoMoveList is running. OnDrag uses it to mark a drag as
	/// needing reset, and OnFingerUp ignores taps while it is set.
	/// </summary>
	private bool interactionPhaseActive = false;
	private bool canDrag = true;
	private bool canRelease = true;
	private bool dragKey = false;
	/// <summary>
	/// Index into specialCards, specialCardsCost, shopItems and moveListPositions. It is saved
	/// under "activeItem" whenever the list moves.
	/// </summary>
	private int activeItem = 0;
	
	private float lastMousePosX;
	private float lastMousePosY;
	private float mouseStartY;
	/// <summary>
	/// The key's local position at pickup, which CoResetKey tweens the key back to.
	/// </summary>
	private float keyOrgX;
	private float keyOrgY;
	
	private Vector2 dir;
	private FingerGestures.SwipeDirection swipeDir;
	
	/// <summary>
	/// One of "empty", "left", "right", "up" or "down". Once a horizontal value is set, up and down
	/// are refused for the rest of the gesture, and the reverse also holds.
	/// </summary>
	private string dragDirection = "empty";
    private string[] specialCards = new string[28];
	/// <summary>
	/// Cost per card index. Awake replaces it with specialCardTypes.specialCardCost.
	/// </summary>
	public int[] specialCardsCost;
	
	private GameObject[] shopItems;
	/// <summary>
	/// Target local y of listMover for each card index. It is filled in Awake as index times 640.
	/// </summary>
	private int[] moveListPositions;
	
	void Awake()
	{
		// Shows the stored gold wrapped in text-mesh formatting codes. CoUnlock rebuilds this same
		// format after it takes gold.
		totalGoldText.GetComponent<tk2dTextMesh>().text = "^1$^0^2" + ObscuredPrefs.GetInt("totalGold") + "^0";
		totalGoldText.GetComponent<tk2dTextMesh>().Commit();
		// A click on the close button sends the "Close" message to this object.
		closeButton.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		closeButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Close";
		
	specialCards = specialCardTypes.cardTypes.ToArray();
	topText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("startscene.button.shop");
	topText.GetComponent<tk2dTextMesh>().Commit();
	specialCardsCost = specialCardTypes.specialCardCost;
	
	// One slot per card type. CreateShopList fills the slots in order.
	shopItems = new GameObject[specialCardTypes.cardTypes.Count];
	
	moveListPositions = new int[specialCardTypes.cardTypes.Count];
	// For example, index 3 gets 1920. Moving listMover to that y scrolls the list so card 3 sits
	// where card 0 sits at y 0.
	for (int i = 0; i < moveListPositions.Length; i++)
	{
		moveListPositions[i] = i * 640;
	}
	
	keyCollider = key.GetComponent<BoxCollider>();
		
		// Must run after specialCards, specialCardsCost, shopItems, moveListPositions and
		// keyCollider are set, because it reads all of them.
		CreateShopList();
		
		if (ObscuredPrefs.GetBool("music"))
		{
			GameObject.Find("Intro").GetComponent<sharedAudio>().FadeOut();
			GameObject.Find("TaverneAtmo").GetComponent<sharedAudio>().FadeIn();
		}
	
	// Screens 1280 pixels tall or more load the Retina background prefabs. Both branches place the
	// top and bottom pieces at the same offsets.
	if (Screen.height >= 1280)
	{
	GameObject bgTop = Instantiate(Resources.Load("ShopBgTopRetina")) as GameObject;
	bgTop.transform.parent = GameObject.Find("TOP").transform;
	bgTop.transform.localScale = new Vector3(1,1,1);
	bgTop.transform.localPosition = new Vector3(0,-1136,0);
		
	GameObject bgBottom = Instantiate(Resources.Load("ShopBgBottomRetina")) as GameObject;
	bgBottom.transform.parent = GameObject.Find("BOTTOM").transform;
	bgBottom.transform.localScale = new Vector3(1,1,1);
	bgBottom.transform.localPosition = new Vector3(0,-2272,0);
	}
	else
	{
	GameObject bgTop = Instantiate(Resources.Load("ShopBgTop")) as GameObject;
	bgTop.transform.parent = GameObject.Find("TOP").transform;
	bgTop.transform.localScale = new Vector3(1,1,1);
	bgTop.transform.localPosition = new Vector3(0,-1136,0);
		
	GameObject bgBottom = Instantiate(Resources.Load("ShopBgBottom")) as GameObject;
	bgBottom.transform.parent = GameObject.Find("BOTTOM").transform;
	bgBottom.transform.localScale = new Vector3(1,1,1);
	bgBottom.transform.localPosition = new Vector3(0,-2272,0);
	}

		// Frees unused assets 1.6 seconds after the screen opens.
		StartCoroutine(CoUnload());
		
		// Limits gesture hit-testing to cam, so gesture.Selection in OnDrag and OnFingerUp comes
		// from that camera's view.
		gameObject.GetComponent<ScreenRaycaster>().Cameras = new Camera[] {cam};
	}

	IEnumerator CoUnload()
	{
		yield return new WaitForSeconds(1.6f);
		Resources.UnloadUnusedAssets();
	}

	void Close()
	{
		// StartCoroutine runs CoLoadLevel up to its first yield right away, so LoadLevel is called
		// before startAnimation is set to false.
		StartCoroutine(CoLoadLevel("StartScene"));
		ObscuredPrefs.SetBool("startAnimation", false);
	}
	
	IEnumerator CoLoadLevel(string level)
	{
		// Stores and saves the target level name before asking mainController to load it.
		ObscuredPrefs.SetString("levelToLoad", level);
		ObscuredPrefs.Save();
		GameObject.Find("MainController").GetComponent<mainController>().LoadLevel(level);
		yield return null;
	}
	
	void CreateShopList()
	{
		// Splits on the comma character. Element i is the unlock flag for card i.
		string[] cardsUnlocked = ObscuredPrefs.GetString("specialCardUnlocked").Split(","[0]);
		
		// Item i sits at local y -970 - 640·i under the object named listMover. For example, item
		// 2 is at -2250. With listMover at 640·i this becomes -970 for the active item.
		int positionY = -970;
		for (int i = 0; i < specialCards.Length; i++)
		{
			GameObject listItem = Instantiate(Resources.Load("collectionItem")) as GameObject;
			listItem.transform.parent = GameObject.Find("listMover").transform;
			listItem.transform.localPosition = new Vector3(0, positionY,0);
			listItem.transform.localScale = new Vector3(1,1,1);
			
			shopItems[i] = listItem;
			
			listItem.GetComponent<collectionItemController>().cardType = specialCards[i];
			listItem.GetComponent<collectionItemController>().cardId = i;
			listItem.GetComponent<collectionItemController>().Setup();
			
			positionY -= 640;
		}
		
		// Restores the last viewed card and snaps the list to it with no tween.
		activeItem = ObscuredPrefs.GetInt("activeItem");
		listMover.transform.localPosition = new Vector3(listMover.transform.localPosition.x, moveListPositions[activeItem], listMover.transform.localPosition.z);
	
		string cardNameString = LanguageManager.GetText("cardtype." + specialCardTypes.cardTypes[activeItem]);

		// Line breaks in the localized card name become spaces so the name fits on one line.
		cardNameString = cardNameString.Replace(System.Environment.NewLine, " ");
		
		cardName.GetComponent<tk2dTextMesh>().text = cardNameString;
		
		cardName.GetComponent<tk2dTextMesh>().Commit();
		
		cardDescription.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("specialcarddescription." + specialCards[activeItem]);
		cardDescription.GetComponent<tk2dTextMesh>().Commit();
		
		
		// A flag of 0 means the card is locked, so the key is shown along with the requirement
		// that applies.
		if (int.Parse(cardsUnlocked[activeItem]) == 0)
		{
			key.SetActive(true);
			complete.SetActive(false);

			// Cards 5, 6 and 7 are unlocked by total wins. Every other card costs gold.
			if (activeItem != 5 && activeItem != 6 && activeItem != 7)
			{
				winRequirement.SetActive(false);
				winRequirement.SetActive(false);
				unlocked.SetActive(false);
				coinRequrement.SetActive(true);
				
				coinRequrement.transform.FindChild("textCost").gameObject.GetComponent<tk2dTextMesh>().text = specialCardsCost[activeItem].ToString();
				coinRequrement.transform.FindChild("textCost").gameObject.GetComponent<tk2dTextMesh>().Commit();

				// Too little gold disables the key collider and shows the key as a tinted outline
				// sprite.
				if (ObscuredPrefs.GetInt("totalGold") < specialCardsCost[activeItem])
				{
					keyCollider.enabled = false;
					key.GetComponent<tk2dSprite>().color = new Color32(189, 182, 156, 255);
					key.GetComponent<tk2dSprite>().SetSprite("collectionKeyShape");
				}
				else
				{
					keyCollider.enabled = true;
					// Also enables the active item's collider, which is the drop target that
					// OnDrag's key-release branch looks for among shopItems.
					shopItems[activeItem].GetComponent<BoxCollider>().enabled = true;
					key.GetComponent<tk2dSprite>().color = new Color32(255, 255, 255, 255);
					key.GetComponent<tk2dSprite>().SetSprite("collectionKey");
				}
				
			}
			else
			{
				int winsNeeded = 0;
				bool unlockAvailable = false;
				// Card 5 needs 1 win, card 6 needs 2 and card 7 needs 3. For example, with 2 total
				// wins card 7 shows "2/3" and its key stays disabled.
				switch (activeItem)
				{
					case 5:
						winsNeeded = 1;
						
						if (ObscuredPrefs.GetInt("totalWins") >= winsNeeded)
							unlockAvailable = true;
						
						break;
					case 6:
						winsNeeded = 2;
						
						if (ObscuredPrefs.GetInt("totalWins") >= winsNeeded)
							unlockAvailable = true;
							
						break;
					case 7:
						winsNeeded = 3;
						
						if (ObscuredPrefs.GetInt("totalWins") >= winsNeeded)
							unlockAvailable = true;
						
						break;
				}
			
				unlocked.SetActive(false);
				coinRequrement.SetActive(false);
				winRequirement.SetActive(true);
				
				winRequirement.transform.FindChild("textCost").gameObject.GetComponent<tk2dTextMesh>().text = ObscuredPrefs.GetInt("totalWins") + "/" + winsNeeded;
				winRequirement.transform.FindChild("textCost").gameObject.GetComponent<tk2dTextMesh>().Commit();
				
				if (!unlockAvailable)
				{
					keyCollider.enabled = false;
					key.GetComponent<tk2dSprite>().color = new Color32(189, 182, 156, 255);
					key.GetComponent<tk2dSprite>().SetSprite("collectionKeyShape");
				}
				else
				{
					keyCollider.enabled = true;
					shopItems[activeItem].GetComponent<BoxCollider>().enabled = true;
					key.GetComponent<tk2dSprite>().color = new Color32(255, 255, 255, 255);
					key.GetComponent<tk2dSprite>().SetSprite("collectionKey");
				}
				
			}
		}
		else
		{
			// An unlocked card hides the key and shows its 1-based position. For example,
			// activeItem 4 with N items shows "*5/N".
			key.SetActive(false);
			winRequirement.SetActive(false);
			coinRequrement.SetActive(false);
			unlocked.SetActive(false);
			complete.SetActive(true);
			
			complete.transform.FindChild("textCard").gameObject.GetComponent<tk2dTextMesh>().text = "*" + (activeItem + 1) + "/" + shopItems.Length;
			complete.transform.FindChild("textCard").gameObject.GetComponent<tk2dTextMesh>().Commit();
		}
	}

	/// <summary>
	/// Handles drags only while canDrag is set and no reset is pending. A drag that starts on the
	/// key moves the key toward a card. Any other drag scrolls the list and, on release, may change
	/// the active card.
	/// </summary>
	void OnDrag(DragGesture gesture)
	{
		if (canDrag && !needToResetdrag)
		{
			if (gesture.Phase == ContinuousGesturePhase.Started)
			 {
				 isDragging = true;
				 
				if (gesture.Selection == key)
				{
					dragKey = true;
				
					// The camera converts the touch to world space so the offset can be kept
					// through the drag.
					offSet = key.transform.position - gameCamera.GetComponent<Camera>().ScreenToWorldPoint(gesture.Position);
					keyOrgX = key.transform.localPosition.x;
					keyOrgY = key.transform.localPosition.y;
					
					
					tk2dSprite keyShade = key.transform.FindChild("shadow").gameObject.GetComponent<tk2dSprite>();
					// Raises the shadow to 0.7 alpha and slides it 80 units down over half a
					// second. CoResetKey reverses both.
					HOTween.To(keyShade, 0.5f, new TweenParms().Prop("color", new Color(keyShade.color.r, keyShade.color.g, keyShade.color.b, 0.7f)).Ease(EaseType.EaseOutQuad));
					
					iTween.MoveTo(key.transform.FindChild("shadow").gameObject, iTween.Hash("y", key.transform.FindChild("shadow").gameObject.transform.localPosition.y - 80, "islocal", true, "easeType", iTween.EaseType.easeOutQuad, "time", 0.5f));
					GameObject.Find("Sound").GetComponent<audioController>().PlaySound("cardPickup1");
				}
				else
				{
					// The start y is compared with the release y in the Ended phase to decide
					// whether the swipe was long enough.
					mouseStartY = gesture.Position.y;
				}
				
			 }
			 else if (gesture.Phase == ContinuousGesturePhase.Updated)
			 {
			 	if (!dragKey)
				{
					if (!dragDirectionSet)
					{
						// The direction comes from the total movement at the first update and is
						// not checked again during the gesture.
						dir = gesture.TotalMove.normalized;
						swipeDir = FingerGestures.GetSwipeDirection(dir);
						dragDirectionSet = true;
					}
					
					// The list follows the finger at 0.9 of its vertical delta per update.
					// Diagonal swipes count as vertical.
					float distance = 0.9f;
				
					if (dragDirectionSet)
					{
						// Horizontal swipes only record their direction and never move the list.
						// They also stop a later vertical reading from scrolling it.
						if (swipeDir == FingerGestures.SwipeDirection.Left && dragDirection != "up" && dragDirection != "down" && dragDirection != "right")
						{
							dragDirection = "left";
						}
						else if (swipeDir == FingerGestures.SwipeDirection.Right && dragDirection != "up" && dragDirection != "down" && dragDirection != "left")
						{
							dragDirection = "right";
						}
						else if (swipeDir == FingerGestures.SwipeDirection.Up || swipeDir == FingerGestures.SwipeDirection.UpperLeftDiagonal || swipeDir == FingerGestures.SwipeDirection.UpperRightDiagonal)
						{
							if (dragDirection != "left" && dragDirection != "right")
							{
								dragDirection = "up";
								listMover.transform.localPosition = new Vector2(listMover.transform.localPosition.x, listMover.transform.localPosition.y + (gesture.DeltaMove.y * distance));
							}
						}
						else if (swipeDir == FingerGestures.SwipeDirection.Down || swipeDir == FingerGestures.SwipeDirection.LowerLeftDiagonal || swipeDir == FingerGestures.SwipeDirection.LowerRightDiagonal)
						{
							if (dragDirection != "left" && dragDirection != "right")
							{
								dragDirection = "down";
								listMover.transform.localPosition = new Vector2(listMover.transform.localPosition.x, listMover.transform.localPosition.y + (gesture.DeltaMove.y * distance));
							}
						}
					}
				}
				else
				{
					 Vector3 curPosition = gameCamera.GetComponent<Camera>().ScreenToWorldPoint(gesture.Position);
             	    curPosition.x += offSet.x;
             	    curPosition.y += offSet.y;
		
					// Moves the key 17·deltaTime of the way toward the finger each frame, which
					// smooths its motion rather than pinning it to the touch.
					key.transform.position = Vector3.Lerp(key.transform.position, new Vector3(curPosition.x, curPosition.y, key.transform.position.z), 17 * Time.deltaTime);
					
					// At speed below 5 the key settles toward 1.1 scale and no tilt. When faster
					// it grows toward 1.15 and tilts +15 degrees when speedLeft is under -50, or
					// -15 degrees when speedRight is over 50.
					if (key.GetComponent<velocity>().speed < 5)
					{
						Vector3 newTarget = new Vector3(1.1f, 1.1f, key.transform.localScale.z);
						key.transform.localScale = Vector3.Lerp(key.transform.localScale, newTarget, 10 * Time.deltaTime);
					
						Vector3 targetAngle = new Vector3(0,0,0);
					
						key.transform.localRotation = Quaternion.Lerp(key.transform.localRotation, Quaternion.Euler(targetAngle), 10 * Time.deltaTime);
					}	
					else
					{
						Vector3 newTarget = new Vector3(1.15f, 1.15f, key.transform.localScale.z);
						key.transform.localScale = Vector3.Lerp(key.transform.localScale, newTarget, 10 * Time.deltaTime);
					
						if (key.GetComponent<velocity>().speedLeft < -50)
						{
							Vector3 targetAngle = new Vector3(0,0,15);
							key.transform.localRotation = Quaternion.Lerp(key.transform.localRotation, Quaternion.Euler(targetAngle), 10 * Time.deltaTime);
						}
						else if (key.GetComponent<velocity>().speedRight > 50)
						{
							Vector3 targetAngle = new Vector3(0,0,-15);
							key.transform.localRotation = Quaternion.Lerp(key.transform.localRotation, Quaternion.Euler(targetAngle), 10 * Time.deltaTime);
						}
					}					
				}
			 }
			 else if (gesture.Phase == ContinuousGesturePhase.Ended)
			 {
				isDragging = false;
				if (!dragKey)
				{
					// canRelease makes sure one release is handled only once. Both flags stay
					// false until the coroutine started here sets them back.
					if (canRelease)
					{
						canRelease = false;
						canDrag = false;
						dragDirectionSet = false;
						
						float mousePosY = gesture.Position.y;
						
						if (dragDirection != "empty")
						{
							// A swipe must end more than 85 pixels past its start to change card.
							// For example, an "up" swipe from y 300 ending at 400 moves to the
							// next card, while ending at 350 snaps back through CoMoveList with
							// reset true.
							int range = 85;
							
							switch (dragDirection)
							{
								
								case "up":
									if (mousePosY > mouseStartY + range)
									{
										// At the last card, and at the first card for "down", the
										// list snaps back instead of going out of range.
										if (activeItem < (specialCardTypes.cardTypes.Count - 1) )
										{
											activeItem++;
											StartCoroutine(CoMoveList(false, "up"));
										}
										else
										{
											StartCoroutine(CoMoveList(true, "up"));
										}
									}
									else
									{
										StartCoroutine(CoMoveList(true, "up"));
									}
									break;
								case "down":
									if (mousePosY < mouseStartY - range)
									{
										if (activeItem > 0)
										{
											activeItem--;
											StartCoroutine(CoMoveList(false, "down"));
										}
										else
										{
											StartCoroutine(CoMoveList(true, "down"));
										}
									}
									else
									{
										StartCoroutine(CoMoveList(true, "down"));
									}
									break;
								// A horizontal drag changes nothing and just restores the idle
								// flags.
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
							canDrag = true;
							canRelease = true;
							dragDirection = "empty";
							interactionPhaseActive = false;
						}
					}
				}
				else
				{
					if (canRelease)
					{
						canRelease = false;
						canDrag = false;
						dragDirectionSet = false;
						
						// Uses Unity's object-to-bool conversion, so a null or destroyed selection
						// counts as false and the key goes back.
						if ((bool)gesture.Selection)
						{
							bool itemFound = false;
							GameObject unlockItem = null;
							
							// The key must be released over one of the list items. The matched
							// item goes to CoUnlock, which reads that item's cardId.
							for(int i = 0 ; i < shopItems.Length ; i++)
							{
								if (gesture.Selection ==  shopItems[i])
								{
									itemFound = true;
									unlockItem = shopItems[i];
								}
							}
							
							if (itemFound)
							{
								bool unlocked = true;
								
								unlocked = ObscuredPrefs.GetBool("androidIsUnlocked");
								
								// Cards below index 10 unlock directly. From index 10 up they need
								// the "androidIsUnlocked" pref; without it, the key goes back and
								// the unlock menu opens with type "cards".
								if (activeItem < 10)
								{
									StartCoroutine(CoUnlock(unlockItem));
								}
								else
								{
									if(unlocked)
									{
										StartCoroutine(CoUnlock(unlockItem));
									}
									else
									{
										StartCoroutine(CoResetKey(keyOrgX, keyOrgY));
										
										// show menu
										GameObject mainMenu = Instantiate(Resources.Load("androidUnlockMenu")) as GameObject;
										mainMenu.transform.parent = GameObject.Find("Scaler").transform;
										mainMenu.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
										mainMenu.transform.localPosition = new Vector3(0,1900,1);
					
										mainMenu.GetComponent<androidUnlockMenuController>().type = "cards";
										mainMenu.GetComponent<androidUnlockMenuController>().Setup();
									
										// Drag stays off while the menu is open. KeyAndPack(false)
										// also disables the key, item and close-button colliders.
										canDrag = false;
									
										KeyAndPack(false);
									}
								}
								
							}
							else
							{
								// A release that is not over a list item sends the key back to its
								// pickup spot.
								StartCoroutine(CoResetKey(keyOrgX, keyOrgY));
							}
							
						}
						else
						{
							StartCoroutine(CoResetKey(keyOrgX, keyOrgY));
						}
						
					}
				}
			 }
		}
		else
		{
			if (interactionPhaseActive)
			{
				needToResetdrag = true;
			}
			
			if (gesture.Phase == ContinuousGesturePhase.Ended && !interactionPhaseActive)
			{
				needToResetdrag = false;
			}
		}
	}
	
	
	/// <summary>
	/// A plain tap on the key, with no drag or animation running, takes the same unlock path as a
	/// drop on the active card. The key was never moved, so the menu branch does not call
	/// CoResetKey.
	/// </summary>
	void OnFingerUp( FingerUpEvent e )
	{
		if (e.Selection == key && !isDragging && !interactionPhaseActive)
		{
			canRelease = false;
			canDrag = false;
			dragDirectionSet = false;
				
			bool unlocked = true;
			
			unlocked = ObscuredPrefs.GetBool("androidIsUnlocked");
				
			if (activeItem < 10)
			{
				StartCoroutine(CoUnlock(shopItems[activeItem]));
			}
			else
			{
				if(unlocked)
				{
					StartCoroutine(CoUnlock(shopItems[activeItem]));
				}
				else
				{
					// show menu
					GameObject mainMenu = Instantiate(Resources.Load("androidUnlockMenu")) as GameObject;
					mainMenu.transform.parent = GameObject.Find("Scaler").transform;
					mainMenu.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					mainMenu.transform.localPosition = new Vector3(0,1900,1);
				
					mainMenu.GetComponent<androidUnlockMenuController>().type = "cards";
					mainMenu.GetComponent<androidUnlockMenuController>().Setup();
					
					canDrag = false;
									
					KeyAndPack(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Turns on or off the colliders of the active item, the key under unlockArea, and the close
	/// button. Passing true also puts every input flag back to idle, which ends the lock that the
	/// unlock menu branch sets.
	/// </summary>
	public void KeyAndPack(bool enabled)
	{
		shopItems[activeItem].GetComponent<BoxCollider>().enabled = enabled;
		GameObject.Find("unlockArea").transform.FindChild("key").gameObject.GetComponent<BoxCollider>().enabled = enabled;
		GameObject.Find("closeButton").GetComponent<BoxCollider>().enabled = enabled;
        
       if (enabled)
       {
       		canDrag = true;
			canRelease = true;
			dragDirection = "empty";
			interactionPhaseActive = false;
			dragKey = false;
       }
	}
	
	/// <summary>
	/// Raises the unlocked-card counter and saves it before the gold or win check below runs.
	/// </summary>
	IEnumerator CoUnlock(GameObject unlockItem)
	{
		ObscuredPrefs.SetInt("amountOfSpecialCardsUnlocked", ObscuredPrefs.GetInt("amountOfSpecialCardsUnlocked") + 1);
		ObscuredPrefs.Save();
		
		interactionPhaseActive = true;
		winRequirement.SetActive(false);
		coinRequrement.SetActive(false);
		unlocked.SetActive(false);
		// Makes the key and its shadow transparent before handing the key's transform to the
		// item's Unlock.
		key.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0);
		key.transform.FindChild("shadow").gameObject.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0);
		
		unlockItem.GetComponent<collectionItemController>().Unlock(key.transform);
		
		// Resets the key to a fixed local pose and hides it, so it looks the same the next time a
		// locked card shows it.
		key.transform.localPosition = new Vector3(383, -199, key.transform.localPosition.z);
		key.transform.localScale = new Vector3(1,1,1);
		key.transform.localRotation = Quaternion.Euler(new Vector3(0,0,0));
		key.transform.FindChild("shadow").gameObject.transform.localPosition = new Vector3(0,-5,0);
		
		key.SetActive(false);
		
		complete.SetActive(true);
		complete.transform.FindChild("textCard").gameObject.GetComponent<tk2dTextMesh>().text = "*" + (activeItem + 1) + "/" + shopItems.Length;
		complete.transform.FindChild("textCard").gameObject.GetComponent<tk2dTextMesh>().Commit();
		
		// Uses the dropped item's own cardId rather than activeItem for the cost, win and flag
		// lookups.
		int cardId = unlockItem.GetComponent<collectionItemController>().cardId;
		
		if (cardId == 5 || cardId == 6 || cardId == 7)
		{
			int totalWinsNeeded = 0;
			
			switch (cardId)
			{
				case 5:
					totalWinsNeeded = 1;
					break;
				case 6:
					totalWinsNeeded = 2;
					break;
				case 7:
					totalWinsNeeded = 3;
					break;
			}
			
			// Checks the win threshold again. On success it sets this card's flag to "1" and joins
			// the list with commas again; for example, "0,1,0" with cardId 2 becomes "0,1,1".
			if (ObscuredPrefs.GetInt("totalWins") >= totalWinsNeeded)
			{
				string[] specialCardsUnlocked = ObscuredPrefs.GetString("specialCardUnlocked").Split(","[0]);
				specialCardsUnlocked[cardId] = "1";
			
				string unlockString = string.Empty;
			
				for (int i = 0; i < specialCardsUnlocked.Length; i++)
				{
					if (i < specialCardsUnlocked.Length - 1)
					{
						unlockString += specialCardsUnlocked[i] + ",";
					}
					else
					{
						unlockString += specialCardsUnlocked[i];
					}
				}
			
				ObscuredPrefs.SetString("specialCardUnlocked", unlockString);
				ObscuredPrefs.Save();
			}
		}
		else
		{
			// unlock if player has enough gold and deduct it
			if (ObscuredPrefs.GetInt("totalGold") >= specialCardsCost[cardId])
			{
				ObscuredPrefs.SetInt("totalGold", ObscuredPrefs.GetInt("totalGold") - specialCardsCost[cardId]);
				ObscuredPrefs.Save();
				
				totalGoldText.GetComponent<tk2dTextMesh>().text = "^1$^0^2" + ObscuredPrefs.GetInt("totalGold") + "^0";
				totalGoldText.GetComponent<tk2dTextMesh>().Commit();
				
				string[] specialCardsUnlocked = ObscuredPrefs.GetString("specialCardUnlocked").Split(","[0]);
				specialCardsUnlocked[cardId] = "1";
			
				string unlockString = string.Empty;
			
				for (int i = 0; i < specialCardsUnlocked.Length; i++)
				{
					if (i < specialCardsUnlocked.Length - 1)
					{
						unlockString += specialCardsUnlocked[i] + ",";
					}
					else
					{
						unlockString += specialCardsUnlocked[i];
					}
				}
			
				ObscuredPrefs.SetString("specialCardUnlocked", unlockString);
				ObscuredPrefs.Save();
			}
		}
		
		// Input stays blocked for these 8 seconds, because the caller cleared canDrag and
		// canRelease and interactionPhaseActive is set above.
		yield return new WaitForSeconds(8);

		// Only an exact match of the whole stored string with this fixed all-ones value counts as
		// every card being unlocked.
		if (ObscuredPrefs.GetString("specialCardUnlocked") == "1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1")
		{
			// achievement unlock
			if (GameCenterManager.IsPlayerAuthenticated)
			{
				// When the player is authenticated and progress is not yet 100, it submits 100 and
				// marks the sync as done. When not authenticated, it sets the pending sync flag
				// unless the done flag is already set.
				if (GameCenterManager.GetAchievementProgress("com.cardcrawl.15AbilityCards") != 100)
				{
					GameCenterManager.SubmitAchievement(100f, "com.cardcrawl.15AbilityCards", true);
					ObscuredPrefs.SetBool("Synch15AbilityCards", false);
					ObscuredPrefs.SetBool("Synch15AbilityCardsDone", true);
					ObscuredPrefs.Save();
				}
			}
			else
			{
				if (!ObscuredPrefs.GetBool("Synch15AbilityCardsDone"))
				{
					ObscuredPrefs.SetBool("Synch15AbilityCards", true);
					ObscuredPrefs.Save();
				}
			}
		}
		
		// Puts every input flag back to idle once the unlock has finished.
		canDrag = true;
			canRelease = true;
			dragDirection = "empty";
			interactionPhaseActive = false;
			dragKey = false;
	}
	
	/// <summary>
	/// Refreshes the description for the active card and runs Setup again on every list item.
	/// </summary>
	public void UpdateAllItems()
	{
		cardDescription.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("specialcarddescription." + specialCards[activeItem]);
		cardDescription.GetComponent<tk2dTextMesh>().Commit();
		
		foreach (GameObject listItem in shopItems)
		{
			listItem.GetComponent<collectionItemController>().Setup();
		}
	}
	
	IEnumerator CoResetKey(float x, float y)
	{
		// Blocks taps on the key and marks drags for reset until the return animation ends.
		interactionPhaseActive = true;
		
		tk2dSprite keyShade = key.transform.FindChild("shadow").gameObject.GetComponent<tk2dSprite>();
		HOTween.To(keyShade, 0.5f, new TweenParms().Prop("color", new Color(keyShade.color.r, keyShade.color.g, keyShade.color.b, 0f)).Ease(EaseType.EaseOutQuad));
		
		// Stops the shadow's MoveTo from drag start so it does not fight the return tween below.
		iTween.Stop(key.transform.FindChild("shadow").gameObject, "MoveTo");
					
		iTween.MoveTo(key.transform.FindChild("shadow").gameObject, iTween.Hash("x", 0, "y", -5, "islocal", true, "easeType", iTween.EaseType.easeOutQuad, "time", 0.5f));
					
		iTween.RotateTo(key, iTween.Hash("x", 0, "y", 0, "z", 0, "islocal", true, "easeType", iTween.EaseType.easeInOutQuad, "time", 0.3f));
		// The key tweens back to the position passed in, which is the one recorded at pickup in
		// OnDrag.
		iTween.MoveTo(key, iTween.Hash("x", x, "y", y, "islocal", true, "easeType", iTween.EaseType.easeInOutQuad, "time", 0.3f));
		iTween.ScaleTo(key, iTween.Hash("x", 1, "y", 1, "islocal", true, "easeType", iTween.EaseType.easeInOutQuad, "time", 0.3f));
		
		// Waits for the 0.3-second return tweens to finish before drag input is re-enabled; while
		// the unlock menu is open it stays off until KeyAndPack(true).
		yield return new WaitForSeconds(0.30f);
		
		// Plays the landing sound once the key is back in place.
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("shieldHit1");
		
		canDrag = !GameObject.Find("androidUnlockMenu");
		canRelease = true;
		dragDirection = "empty";
		interactionPhaseActive = false;
		dragKey = false;
	}
	
	IEnumerator CoMoveList(bool reset, string moveDirection)
	{
		// Saves the index first so the screen reopens on this card even if the animation is cut
		// short.
		ObscuredPrefs.SetInt("activeItem", activeItem);
		ObscuredPrefs.Save();
		
		interactionPhaseActive = true;
		
		// Tweens the list to the active card's position over 0.2 seconds. A reset uses the same
		// index, which snaps the list back after an overshoot.
		iTween.MoveTo(listMover, iTween.Hash("y", moveListPositions[activeItem], "islocal", true, "easeType", iTween.EaseType.easeOutBack, "time", 0.2f));
		
		if (reset)
		{
			// A reset only waits for the tween. Labels, key and panels stay as they are.
			yield return new WaitForSeconds(0.1f);
		}
		else
		{
			GameObject.Find("Sound").GetComponent<audioController>().PlaySound("cardDrop1");
			// Turns off every item's collider. Only the active item's collider is turned back on
			// below, and only when its key is available.
			for (int i = 0; i < shopItems.Length; i++)
			{
				shopItems[i].GetComponent<BoxCollider>().enabled = false;
			}
			
			string newCardName = LanguageManager.GetText("cardtype." + specialCardTypes.cardTypes[activeItem]);
			// new line replace
			newCardName = newCardName.Replace(System.Environment.NewLine, " ");
			
			tk2dTextMesh cardNameText = cardName.GetComponent<tk2dTextMesh>();
			// Fades the name and description out over 0.1 seconds. The 0.11 second wait lets the
			// fade finish before the text is swapped and faded back in.
			HOTween.To(cardNameText, 0.1f, new TweenParms().Prop("color", new Color(cardNameText.color.r, cardNameText.color.g, cardNameText.color.b, 0f)));
			tk2dTextMesh cardDescriptionText = cardDescription.GetComponent<tk2dTextMesh>();
			HOTween.To(cardDescriptionText, 0.1f, new TweenParms().Prop("color", new Color(cardDescriptionText.color.r, cardDescriptionText.color.g, cardDescriptionText.color.b, 0f)));
			
			yield return new WaitForSeconds(0.11f);
			
			cardName.GetComponent<tk2dTextMesh>().text = newCardName;
			
			cardName.GetComponent<tk2dTextMesh>().Commit();
			
			HOTween.To(cardNameText, 0.1f, new TweenParms().Prop("color", new Color(cardNameText.color.r, cardNameText.color.g, cardNameText.color.b, 1f)));

			cardDescription.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("specialcarddescription." + specialCards[activeItem]);
			
			cardDescription.GetComponent<tk2dTextMesh>().Commit();
			
			HOTween.To(cardDescriptionText, 0.1f, new TweenParms().Prop("color", new Color(cardDescriptionText.color.r, cardDescriptionText.color.g, cardDescriptionText.color.b, 1f)));

			// Unlock Information
			string[] cardsUnlocked = ObscuredPrefs.GetString("specialCardUnlocked").Split(","[0]);
		
			// Shows the same unlock display as CreateShopList, and adds a punch and a particle
			// burst when the key can be used.
			if (int.Parse(cardsUnlocked[activeItem]) == 0)
			{
				key.SetActive(true);
				complete.SetActive(false);

				if (activeItem != 5 && activeItem != 6 && activeItem != 7)
				{
					winRequirement.SetActive(false);
					unlocked.SetActive(false);
					coinRequrement.SetActive(true);
					
					coinRequrement.transform.FindChild("textCost").gameObject.GetComponent<tk2dTextMesh>().text = specialCardsCost[activeItem].ToString();
					coinRequrement.transform.FindChild("textCost").gameObject.GetComponent<tk2dTextMesh>().Commit();
				
					if (ObscuredPrefs.GetInt("totalGold") < specialCardsCost[activeItem])
					{
						keyCollider.enabled = false;
						key.GetComponent<tk2dSprite>().color = new Color32(189, 182, 156, 255);
						key.GetComponent<tk2dSprite>().SetSprite("collectionKeyShape");
					}
					else
					{
						keyCollider.enabled = true;

						shopItems[activeItem].GetComponent<BoxCollider>().enabled = true;
					
						// The key is pushed 15 units up after an "up" move and 15 down after a
						// "down" move.
						float kickDir = 15;
						if (moveDirection == "down")
							kickDir = -15;
					
						iTween.PunchPosition(key, iTween.Hash("y", kickDir, "time", 0.5f));
				
						GameObject keyParticle = Instantiate(Resources.Load("keyParticleRetina")) as GameObject;
						keyParticle.transform.parent = GameObject.Find("Scaler").transform;
						keyParticle.transform.localScale = new Vector3(1,1,1);
						keyParticle.transform.position = key.transform.position;
					
						key.GetComponent<tk2dSprite>().color = new Color32(255, 255, 255, 255);
						key.GetComponent<tk2dSprite>().SetSprite("collectionKey");
					}
				}
				else
				{
					int winsNeeded = 0;
				
					bool unlockAvailable = false;
				
					switch (activeItem)
					{
						case 5:
							winsNeeded = 1;
						
							if (ObscuredPrefs.GetInt("totalWins") >= winsNeeded)
								unlockAvailable = true;
						
							break;
						case 6:
							winsNeeded = 2;
						
							if (ObscuredPrefs.GetInt("totalWins") >= winsNeeded)
								unlockAvailable = true;
							
							break;
						case 7:
							winsNeeded = 3;
						
							if (ObscuredPrefs.GetInt("totalWins") >= winsNeeded)
								unlockAvailable = true;
						
							break;
					}
				
					
					winRequirement.SetActive(true);
					coinRequrement.SetActive(false);
					unlocked.SetActive(false);
					
					winRequirement.transform.FindChild("textCost").gameObject.GetComponent<tk2dTextMesh>().text = ObscuredPrefs.GetInt("totalWins") + "/" + winsNeeded;
					winRequirement.transform.FindChild("textCost").gameObject.GetComponent<tk2dTextMesh>().Commit();
				
					if (unlockAvailable)
					{
						keyCollider.enabled = true;

						shopItems[activeItem].GetComponent<BoxCollider>().enabled = true;
						
						float kickDir = 15;
						if (moveDirection == "down")
							kickDir = -15;
						
						iTween.PunchPosition(key, iTween.Hash("y", kickDir, "time", 0.5f));
						
						GameObject keyParticle = Instantiate(Resources.Load("keyParticleRetina")) as GameObject;
						keyParticle.transform.parent = GameObject.Find("Scaler").transform;
						keyParticle.transform.localScale = new Vector3(1,1,1);
						keyParticle.transform.position = key.transform.position;
						
						key.GetComponent<tk2dSprite>().color = new Color32(255, 255, 255, 255);
						key.GetComponent<tk2dSprite>().SetSprite("collectionKey");
					}
					else
					{
						keyCollider.enabled = false;
						key.GetComponent<tk2dSprite>().color = new Color32(189, 182, 156, 255);
						key.GetComponent<tk2dSprite>().SetSprite("collectionKeyShape");
					}
				}
			}
			else
			{
				key.SetActive(false);
				winRequirement.SetActive(false);
				coinRequrement.SetActive(false);
				unlocked.SetActive(false);
				complete.SetActive(true);
				
				complete.transform.FindChild("textCard").gameObject.GetComponent<tk2dTextMesh>().text = "*" + (activeItem + 1) + "/" + shopItems.Length;
				complete.transform.FindChild("textCard").gameObject.GetComponent<tk2dTextMesh>().Commit();
			}
		}
		
		// A short pause before the idle flags come back keeps a new drag from starting during the
		// tween's overshoot.
		yield return new WaitForSeconds(0.1f);
		
		canDrag = true;
		canRelease = true;
		dragDirection = "empty";
		interactionPhaseActive = false;
	}
}
