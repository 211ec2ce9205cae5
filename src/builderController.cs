/*
 * Runs a deck-building screen where the user adds five kinds of card (monster, sword, shield,
 * potion, coin) to horizontal scroll rows and sets a player health value on a separate card. Each
 * add, remove or health change rebuilds the row layout from the matching list, recomputes each
 * kind's count and value sum, refreshes the stat texts and rewrites the whole draft as a JSON
 * string in ObscuredPrefs under keys suffixed with draftID; on start a saved draft is parsed and
 * the rows rebuilt from it. One builder button switches between disabled, Playtest and Share,
 * depending on the total card count (25 to 100 inclusive) and a per-draft "isComplete" flag. Share
 * opens a name dialog, then an upload that sends a compact, encrypted card string and, on success,
 * a completion menu showing the returned ID with a share action. A first-run tutorial disables
 * every collider tagged "button" and steps through bubbles on finger-up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;
using Holoville.HOTween;
using MiniJSON;

public class builderController : MonoBehaviour
{
	public GameObject closeBtn;
	public GameObject builderButton;
	public GameObject cardsText;
	/// <summary>
	/// Sum of the five list counts, recomputed in UpdateStats; it drives the 25 to 100 gate for the
	/// builder button and is saved in the draft and the upload string.
	/// </summary>
	private int totalCards;
	
	public GameObject playerText;
	public GameObject playerValueText;
	public GameObject playerMinusBtn;
	public GameObject playerPlusBtn;
	public GameObject playerCard;
	/// <summary>
	/// Copied from the player card's cardValue by UpdatePlayer, UpdatePlayerLoad and nowhere else,
	/// then saved in the draft JSON and sent in the upload string.
	/// </summary>
	private int health;
	
	public GameObject goldText;
	public GameObject damageText;
	public GameObject itemText;
	/// <summary>
	/// Derived in UpdateStats from the cached sums: gold is the coin sum, damage is the monster
	/// sum, and items is sword plus shield plus potion.
	/// </summary>
	private int goldStat;
	private int damageStat;
	private int itemStat;
	
	public GameObject addMonsterButton;
	public GameObject monsterCard;
	public GameObject monsterScrollUI;
	public GameObject monsterCardsText;
	public GameObject monsterValueText;
	/// <summary>
	/// Cached copies of the list count and value sum, refreshed by UpdateMonsterInfo; the list
	/// itself is the source of truth.
	/// </summary>
	private int monsterCards;
	private int monsterValue;
	/// <summary>
	/// List order is display order: the card at index i is placed at x = 100 + i * cardListOffset,
	/// y = -137.
	/// </summary>
	private List<GameObject> monsterCardList = new List<GameObject>();
	
	public GameObject addSwordButton;
	public GameObject swordCard;
	public GameObject swordScrollUI;
	public GameObject swordCardsText;
	public GameObject swordValueText;
	private int swordCards;
	private int swordValue;
	private List<GameObject> swordCardList = new List<GameObject>();
	
	public GameObject addShieldButton;
	public GameObject shieldCard;
	public GameObject shieldScrollUI;
	public GameObject shieldCardsText;
	public GameObject shieldValueText;
	private int shieldCards;
	private int shieldValue;
	private List<GameObject> shieldCardList = new List<GameObject>();
	
	public GameObject addPotionButton;
	public GameObject potionCard;
	public GameObject potionScrollUI;
	public GameObject potionCardsText;
	public GameObject potionValueText;
	private int potionCards;
	private int potionValue;
	private List<GameObject> potionCardList = new List<GameObject>();
	
	public GameObject addCoinButton;
	public GameObject coinCard;
	public GameObject coinScrollUI;
	public GameObject coinCardsText;
	public GameObject coinValueText;
	private int coinCards;
	private int coinValue;
	private List<GameObject> coinCardList = new List<GameObject>();
	
	private GameObject overlay;
	/// <summary>
	/// Horizontal gap between card slots in a row; for example, the third card (index 2) sits at x
	/// = 100 + 2 * 180 = 460.
	/// </summary>
	private int cardListOffset = 180;
	/// <summary>
	/// Read once in Awake; it is appended to the "hasDraft", "draftJson" and "isComplete" keys so
	/// each draft slot keeps separate saved data.
	/// </summary>
	private int draftID;
	
	/// <summary>
	/// Raw text from the name dialog; dungeonName and creatorName hold the sanitized forms used in
	/// the upload.
	/// </summary>
	private string dungeonNameInput;
	private string creatorNameInput;
	private string dungeonName;
	private string creatorName;
	/// <summary>
	/// Set from the server's response body after a successful upload; it is shown in the completion
	/// menu and sent with the share image request.
	/// </summary>
	private string dungeonID;
	private GameObject dungeonNameMenu;
	private GameObject uploadMenu;
	private GameObject uploadCompleteMenu;
	/// <summary>
	/// Set only when the upload succeeds; CoCloseUploadMenu checks it to decide whether the
	/// completion menu follows.
	/// </summary>
	private bool uploadComplete;
	
	/// <summary>
	/// Starts at 1 and selects the text key "builderTutorial.step" + n; steps 1 to 10 are shown,
	/// and reaching 11 ends the tutorial.
	/// </summary>
	private int tutorialStep = 1;
	/// <summary>
	/// Becomes true only once a bubble is on screen, so taps during the one-second delay before
	/// each bubble are ignored.
	/// </summary>
	private bool canAdvanceTutorial;
	private bool isTutorialRunning;
	private GameObject tutorialBubble;
	
	void Awake()
	{
		// tk2dUIItem sends the named method to the target object on click, so each name given here
		// must match a method of this class.
		closeBtn.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
		closeBtn.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Close";
		
		// Runs in Awake, before Start calls Setup, so every prefs key built from draftID uses the
		// right slot.
		draftID = ObscuredPrefs.GetInt ("draftID");
		
		GameObject.Find("MusicTrader").GetComponent<sharedAudio>().FadeIn();
		StartCoroutine(CoUnload());
	}

	private IEnumerator CoUnload()
	{
		// Waits 1.6 seconds after the scene starts before freeing assets that are no longer
		// referenced.
		yield return new WaitForSeconds(1.6f);
		Resources.UnloadUnusedAssets();
	}
	
	void Start()
	{
		Setup();
	}
	
	/// <summary>
	/// Marks the tutorial as done as soon as it starts, so it is not shown again even if the user
	/// leaves part-way through.
	/// </summary>
	void StartBuilderTutorial()
	{
		isTutorialRunning = true;
		
		ObscuredPrefs.SetBool("hasDoneBuilderTutorial", true);
		ObscuredPrefs.Save();
		
		// Disables the collider of every object tagged "button" so taps cannot trigger them
		// mid-tutorial; OnFingerUp re-enables them after the last step.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		foreach(GameObject button in buttons)
		{
			button.GetComponent<BoxCollider>().enabled = false;
		}
		
		StartCoroutine (CoNextTutorialStep());
	}
	
	private IEnumerator CoNextTutorialStep()
	{
		yield return new WaitForSeconds(1f);
		
		// The bubble text comes from the current step's language key and is placed at x 0, at the
		// height of the shieldCardsUI object.
		CreateTutorialBubble(LanguageManager.GetText("builderTutorial.step" + tutorialStep), 0, GameObject.Find("shieldCardsUI").transform.localPosition.y);
		canAdvanceTutorial = true;
	}
	
	/// <summary>
	/// Each finger-up while a bubble is fully shown advances one step; clearing canAdvanceTutorial
	/// first blocks further taps until the next bubble exists.
	/// </summary>
	void OnFingerUp(FingerUpEvent e)
	{
		if(isTutorialRunning == true && canAdvanceTutorial == true)
		{
			canAdvanceTutorial = false;
			tutorialStep++;
			
			// Trace: a tap on step 10 raises tutorialStep to 11, which falls to the else branch,
			// removes the last bubble and restores all button colliders.
			if(tutorialStep < 11)
			{
				// Both coroutines start together, so the old bubble fades out while the next one
				// waits one second to appear.
				StartCoroutine (CoRemoveTutorialBubble());
				StartCoroutine (CoNextTutorialStep());
			}
			else
			{
				StartCoroutine(CoRemoveTutorialBubble());
				isTutorialRunning = false;
				
				GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
				foreach(GameObject button in buttons)
				{
					button.GetComponent<BoxCollider>().enabled = true;
				}
			}
		}
	}
	
	private void CreateTutorialBubble(string text, float xPos, float yPos)
	{
		// Loads the bubble prefab, puts it under the "UI" object and lets tutorialBubbleController
		// lay out the text at the given position.
		tutorialBubble = Instantiate(Resources.Load("builderTutorialBubble")) as GameObject;
		tutorialBubble.transform.parent = GameObject.Find("UI").transform;
		tutorialBubble.GetComponent<tutorialBubbleController>().CreateTutorialBubble(text, xPos, yPos);
	}
	
	private IEnumerator CoRemoveTutorialBubble()
	{
		// Fades the bubble sprite, its shadow and its text to zero alpha over 0.5 seconds, keeping
		// their RGB values.
		tk2dSlicedSprite tutorialBubbleSprite = tutorialBubble.GetComponent<tk2dSlicedSprite>();
		tk2dTextMesh tutorialBubbleText = tutorialBubble.transform.FindChild("text").GetComponent<tk2dTextMesh>();
		
		tk2dSlicedSprite tutorialShadowSprite = tutorialBubble.transform.FindChild("shadow").GetComponent<tk2dSlicedSprite>();
		
		HOTween.To(tutorialBubbleSprite, 0.5f, new TweenParms().Prop("color", new Color(tutorialBubbleSprite.color.r, tutorialBubbleSprite.color.g, tutorialBubbleSprite.color.b, 0)));
		HOTween.To(tutorialShadowSprite, 0.5f, new TweenParms().Prop("color", new Color(tutorialShadowSprite.color.r, tutorialShadowSprite.color.g, tutorialShadowSprite.color.b, 0)));
		HOTween.To(tutorialBubbleText, 0.5f, new TweenParms().Prop("color", new Color(tutorialBubbleText.color.r, tutorialBubbleText.color.g, tutorialBubbleText.color.b, 0)));
		
		yield return new WaitForSeconds(0.5f);
		
		// Reads the tutorialBubble field at this point; this still names the old bubble because
		// the next one is created only after CoNextTutorialStep's one-second wait, which outlasts
		// this 0.5-second fade.
		Destroy(tutorialBubble);
	}
	
	/// <summary>
	/// Wires the five add buttons to their handlers, then either rebuilds the saved draft or starts
	/// with a disabled builder button, and finally starts the tutorial on the first visit.
	/// </summary>
	private void Setup()
	{
		addMonsterButton.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
		addMonsterButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "AddMonster";
		
		addSwordButton.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
		addSwordButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "AddSword";
		
		addShieldButton.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
		addShieldButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "AddShield";
		
		addPotionButton.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
		addPotionButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "AddPotion";
		
		addCoinButton.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
		addCoinButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "AddCoin";
		
		playerText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("builder.player");
		playerText.GetComponent<tk2dTextMesh>().Commit();
		
		// A draft slot counts as saved only after SaveDraft has set "hasDraft" for it; a
		// successful upload clears it again.
		if(ObscuredPrefs.GetBool ("hasDraft"+ draftID) == true)
		{
			LoadDraft ();
		}
		else
		{
			SetButton ("Disabled");
			playerCard.GetComponent<cardValueController>().UpdateValueLoad();
		}
		
		// Runs after the draft is loaded, so the tutorial starts over a fully built screen.
		if(!ObscuredPrefs.GetBool("hasDoneBuilderTutorial"))
		{
			StartBuilderTutorial();
		}
	}
	
	private void AddMonster()
	{
		AddCard("monster");
	}
	
	private void AddSword()
	{
		AddCard("sword");
	}
	
	private void AddShield()
	{
		AddCard("shield");
	}
	
	private void AddPotion()
	{
		AddCard("potion");
	}
	
	private void AddCoin()
	{
		AddCard("coin");
	}
	
	/// <summary>
	/// Shared path for the five add handlers: it clones a card item into the row for the given
	/// type, lays the row out again, refreshes counts, stats and the saved draft, then sets the
	/// builder button from the new total.
	/// </summary>
	private void AddCard(string type)
	{
		// Any change to the deck clears isComplete for this draft, so LoadDraft will not show
		// Share for an edited deck.
		if(ObscuredPrefs.GetBool("isComplete"+draftID) == true)
		{
			ObscuredPrefs.SetBool("isComplete"+draftID, false);
		}
		
		GameObject scrollContent = null;
		GameObject cardTemplate = null;
		
		// Type must be one of the five names; each case picks that row's scroll content and the
		// template card that supplies the value.
		switch(type)
		{
			case "monster":
				scrollContent = monsterScrollUI.transform.FindChild("Content").gameObject;
				cardTemplate = monsterCard;
				break;
			case "sword":
				scrollContent = swordScrollUI.transform.FindChild("Content").gameObject;
				cardTemplate = swordCard;
				break;
			case "shield":
				scrollContent = shieldScrollUI.transform.FindChild("Content").gameObject;
				cardTemplate = shieldCard;
				break;
			case "potion":
				scrollContent = potionScrollUI.transform.FindChild("Content").gameObject;
				cardTemplate = potionCard;
				break;
			case "coin":
				scrollContent = coinScrollUI.transform.FindChild("Content").gameObject;
				cardTemplate = coinCard;
				break;
		}
		
		GameObject cardItem = Instantiate(Resources.Load("builderCardItem")) as GameObject;
		
		cardItem.transform.parent = scrollContent.transform;
		// A temporary position; the layout loop below sets the final slot.
		cardItem.transform.localPosition = new Vector3(1, 1, 10);
		
		builderCardItemController cardItemController = cardItem.GetComponent<builderCardItemController>();
		cardItemController.type = type;
		// The value is copied from the template card at the moment of adding, so later changes to
		// the template do not alter cards already in the row.
		cardItemController.value = cardTemplate.GetComponent<cardValueController>().cardValue;
		cardItemController.Setup();
		
		// Each case re-places every card in the row, not just the new one; for example, with three
		// cards they end at x 100, 280 and 460.
		int posX = 100;
		
		switch(type)
		{
			case "monster":
				monsterCardList.Add(cardItem);
				for(int i=0; i<monsterCardList.Count; i++)
				{
					monsterCardList[i].transform.localPosition = new Vector3(posX, -137, 0);
					posX += cardListOffset;
				}
				// Recalculated after layout so the scroll area's length covers the new last card.
				monsterScrollUI.GetComponent<tk2dUIScrollableArea>().CalculateContentLength(20);
				
				UpdateMonsterInfo();
				break;
			case "sword":
				swordCardList.Add(cardItem);
				for(int i=0; i<swordCardList.Count; i++)
				{
					swordCardList[i].transform.localPosition = new Vector3(posX, -137, 0);
					posX += cardListOffset;
				}
				swordScrollUI.GetComponent<tk2dUIScrollableArea>().CalculateContentLength(20);
				
				UpdateSwordInfo();
				break;
			case "shield":
				shieldCardList.Add(cardItem);
				for(int i=0; i<shieldCardList.Count; i++)
				{
					shieldCardList[i].transform.localPosition = new Vector3(posX, -137, 0);
					posX += cardListOffset;
				}
				shieldScrollUI.GetComponent<tk2dUIScrollableArea>().CalculateContentLength(20);
				
				UpdateShieldInfo();
				break;
			case "potion":
				potionCardList.Add(cardItem);
				for(int i=0; i<potionCardList.Count; i++)
				{
					potionCardList[i].transform.localPosition = new Vector3(posX, -137, 0);
					posX += cardListOffset;
				}
				potionScrollUI.GetComponent<tk2dUIScrollableArea>().CalculateContentLength(20);
				
				UpdatePotionInfo();
				break;
			case "coin":
				coinCardList.Add(cardItem);
				for(int i=0; i<coinCardList.Count; i++)
				{
					coinCardList[i].transform.localPosition = new Vector3(posX, -137, 0);
					posX += cardListOffset;
				}
				coinScrollUI.GetComponent<tk2dUIScrollableArea>().CalculateContentLength(20);
				
				UpdateCoinInfo();
				break;
		}
		
		UpdateStats();
		
		SaveDraft();
		
		// Inclusive gate: 25 cards enables Playtest, while 24 or 101 disable the button, and
		// SetButton chooses the matching message from totalCards.
		if(totalCards >= 25 && totalCards <= 100)
		{
			SetButton("Playtest");
		}
		else
		{
			SetButton("Disabled");
		}
	}
	
	/// <summary>
	/// Public entry for removal; it runs as a coroutine because removal waits for the slide
	/// animations.
	/// </summary>
	public void RemoveCard(GameObject card, string type)
	{
		StartCoroutine (CoRemoveCard (card, type));
	}
	
	private IEnumerator CoRemoveCard(GameObject card, string type)
	{
		if(ObscuredPrefs.GetBool("isComplete"+draftID) == true)
		{
			ObscuredPrefs.SetBool("isComplete"+draftID, false);
		}
		
		GameObject scrollUI = null;
		// tempList is pointed at the field list in the switch, so Remove below changes the real
		// row list.
		List<GameObject> tempList = new List<GameObject>();
		
		switch(type)
		{
			case "monster":
				scrollUI = monsterScrollUI;
				tempList = monsterCardList;
				break;
			case "sword":
				scrollUI = swordScrollUI;
				tempList = swordCardList;
				break;
			case "shield":
				scrollUI = shieldScrollUI;
				tempList = shieldCardList;
				break;
			case "potion":
				scrollUI = potionScrollUI;
				tempList = potionCardList;
				break;
			case "coin":
				scrollUI = coinScrollUI;
				tempList = coinCardList;
				break;
		}
		
		tempList.Remove(card);
		Destroy(card);
		
		// Scrolling is paused and both velocities zeroed so the scroll area does not move the
		// content while the cards slide into place.
		scrollUI.GetComponent<tk2dUIScrollableArea>().canScroll = false;
		scrollUI.GetComponent<tk2dUIScrollableArea>().swipeCurrVelocity = 0;
		scrollUI.GetComponent<tk2dUIScrollableArea>().snapBackVelocity = 0;
			
		int posX = 100;
		
		for(int i=0; i<tempList.Count; i++)
		{
			// Each remaining card tweens to its new slot over 0.2 seconds; the 0.21-second wait
			// below lets the tweens finish first.
			iTween.MoveTo(tempList[i], iTween.Hash("x", posX, "y", -137, "z", 0, "islocal", true, "easetype", iTween.EaseType.easeOutCirc, "time", 0.2f));
			posX += cardListOffset;
		}
		
		yield return new WaitForSeconds(0.21f);
		
		// The content length is recalculated only while the row still holds cards.
		if(tempList.Count > 0)
		{
			scrollUI.GetComponent<tk2dUIScrollableArea>().CalculateContentLength(20);
		}
		
		// With fewer than five cards the content is slid back to x 0; for example, four cards end
		// at x 640, which this code treats as fitting without a scroll offset.
		if(tempList.Count < 5)
		{
			iTween.MoveTo(scrollUI.transform.FindChild("Content").gameObject, iTween.Hash("x", 0, "islocal", true, "easetype", iTween.EaseType.easeOutCirc, "time", 0.2f));
			yield return new WaitForSeconds(0.21f);
		}
		
		scrollUI.GetComponent<tk2dUIScrollableArea>().canScroll = true;
			
		// All five info methods run because only the list that matches type changed, and each call
		// recomputes its own cached values.
		UpdateMonsterInfo();
		UpdateSwordInfo();
		UpdateShieldInfo();
		UpdatePotionInfo();
		UpdateCoinInfo();
		UpdateStats();
		
		SaveDraft();
		
		if(totalCards >= 25 && totalCards <= 100)
		{
			SetButton("Playtest");
		}
		else
		{
			SetButton("Disabled");
		}
	}
	
	/// <summary>
	/// Recounts the monster list and sums each item's value, for example values 3, 5 and 7 give
	/// count 3 and value 15, writes both to the row texts, then refreshes the stats.
	/// </summary>
	private void UpdateMonsterInfo()
	{
		monsterCards = monsterCardList.Count;
		
		monsterValue = 0;
		foreach(GameObject card in monsterCardList)
		{
			monsterValue += card.GetComponent<builderCardItemController>().value;
		}
		
		monsterCardsText.GetComponent<tk2dTextMesh>().text = monsterCards.ToString();
		monsterCardsText.GetComponent<tk2dTextMesh>().Commit();
		
		monsterValueText.GetComponent<tk2dTextMesh>().text = monsterValue.ToString();
		monsterValueText.GetComponent<tk2dTextMesh>().Commit();	
		
		UpdateStats();	
	}
	
	/// <summary>
	/// Same steps as UpdateMonsterInfo, for the sword row.
	/// </summary>
	private void UpdateSwordInfo()
	{
		swordCards = swordCardList.Count;
		
		swordValue = 0;
		foreach(GameObject card in swordCardList)
		{
			swordValue += card.GetComponent<builderCardItemController>().value;
		}
		
		swordCardsText.GetComponent<tk2dTextMesh>().text = swordCards.ToString();
		swordCardsText.GetComponent<tk2dTextMesh>().Commit();
		
		swordValueText.GetComponent<tk2dTextMesh>().text = swordValue.ToString();
		swordValueText.GetComponent<tk2dTextMesh>().Commit();
		
		UpdateStats();	
	}
	
	/// <summary>
	/// Same steps as UpdateMonsterInfo, for the shield row.
	/// </summary>
	private void UpdateShieldInfo()
	{
		shieldCards = shieldCardList.Count;
		
		shieldValue = 0;
		foreach(GameObject card in shieldCardList)
		{
			shieldValue += card.GetComponent<builderCardItemController>().value;
		}
		
		shieldCardsText.GetComponent<tk2dTextMesh>().text = shieldCards.ToString();
		shieldCardsText.GetComponent<tk2dTextMesh>().Commit();
		
		shieldValueText.GetComponent<tk2dTextMesh>().text = shieldValue.ToString();
		shieldValueText.GetComponent<tk2dTextMesh>().Commit();
		
		UpdateStats();	
	}
	
	/// <summary>
	/// Same steps as UpdateMonsterInfo, for the potion row.
	/// </summary>
	private void UpdatePotionInfo()
	{
		potionCards = potionCardList.Count;
		
		potionValue = 0;
		foreach(GameObject card in potionCardList)
		{
			potionValue += card.GetComponent<builderCardItemController>().value;
		}
		
		potionCardsText.GetComponent<tk2dTextMesh>().text = potionCards.ToString();
		potionCardsText.GetComponent<tk2dTextMesh>().Commit();
		
		potionValueText.GetComponent<tk2dTextMesh>().text = potionValue.ToString();
		potionValueText.GetComponent<tk2dTextMesh>().Commit();	
		
		UpdateStats();	
	}
	
	/// <summary>
	/// Same steps as UpdateMonsterInfo, for the coin row.
	/// </summary>
	private void UpdateCoinInfo()
	{
		coinCards = coinCardList.Count;
		
		coinValue = 0;
		foreach(GameObject card in coinCardList)
		{
			coinValue += card.GetComponent<builderCardItemController>().value;
		}
		
		coinCardsText.GetComponent<tk2dTextMesh>().text = coinCards.ToString();
		coinCardsText.GetComponent<tk2dTextMesh>().Commit();
		
		coinValueText.GetComponent<tk2dTextMesh>().text = coinValue.ToString();
		coinValueText.GetComponent<tk2dTextMesh>().Commit();
		
		UpdateStats();	
	}
	
	/// <summary>
	/// totalCards is read straight from the lists, but the three stats use the cached sums, so they
	/// are current only after the matching Update*Info methods have run.
	/// </summary>
	private void UpdateStats()
	{
		totalCards = monsterCardList.Count +swordCardList.Count +shieldCardList.Count +potionCardList.Count + coinCardList.Count;
		cardsText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("builder.cards") + ": " + totalCards.ToString();
		cardsText.GetComponent<tk2dTextMesh>().Commit();
		
		goldStat = coinValue;
		damageStat = monsterValue;
		itemStat = swordValue + shieldValue + potionValue;
		
		goldText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("builder.gold") + ": " + goldStat.ToString();
		goldText.GetComponent<tk2dTextMesh>().Commit();
		
		damageText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("builder.damage") + ": " + damageStat.ToString();
		damageText.GetComponent<tk2dTextMesh>().Commit();
		
		itemText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("builder.items") + ": " + itemStat.ToString();
		itemText.GetComponent<tk2dTextMesh>().Commit();
	}
	
	/// <summary>
	/// Public entry for a player health change: it clears isComplete, reads the new health, regates
	/// the builder button and saves the draft.
	/// </summary>
	public void UpdatePlayer()
	{
		if(ObscuredPrefs.GetBool ("isComplete"+ draftID) == true)
		{
			ObscuredPrefs.SetBool("isComplete"+draftID, false);
		}
		
		health = playerCard.GetComponent<cardValueController>().cardValue;
		UpdateStats();
		
		if(totalCards >= 25 && totalCards <= 100)
		{
			SetButton("Playtest");
		}
		else
		{
			SetButton("Disabled");
		}
		
		SaveDraft();
	}
	
	/// <summary>
	/// Load-time version of UpdatePlayer: it leaves isComplete and the button state as they are, so
	/// restoring a draft does not undo its Share state.
	/// </summary>
	public void UpdatePlayerLoad()
	{
		health = playerCard.GetComponent<cardValueController>().cardValue;
		UpdateStats();
		
		SaveDraft();
	}
	
	/// <summary>
	/// Builds the draft JSON by string concatenation. Every number is written as a quoted string,
	/// and each section is a one-element array, for example
	/// {"draft":[{"totalCards":"1","monsterCards":[{"amount":"1","value":"4","cards":"M/4"}],...}]}.
	/// LoadDraft depends on this exact shape and casts each value to string before int.Parse.
	/// </summary>
	public void SaveDraft()
	{
		string draftJson = "{\"draft\":[{";
		draftJson += "\"totalCards\":\"" + totalCards + "\"";
		draftJson += ",";
		draftJson += "\"monsterCards\":[{";
		draftJson += "\"amount\":\"" + monsterCardList.Count + "\",";
		draftJson += "\"value\":\"" + monsterValue + "\",";
		string cardsString = GetCardsFromList(monsterCardList);
		// The cards value is "empty" when the list has no items, otherwise comma-separated
		// "letter/value" tokens.
		draftJson += "\"cards\":\"" + cardsString + "\"";
		draftJson += "}],";
		draftJson += "\"swordCards\":[{";
		draftJson += "\"amount\":\"" + swordCardList.Count + "\",";
		draftJson += "\"value\":\"" + swordValue + "\",";
		cardsString = GetCardsFromList(swordCardList);
		draftJson += "\"cards\":\"" + cardsString + "\"";
		draftJson += "}],";
		draftJson += "\"shieldCards\":[{";
		draftJson += "\"amount\":\"" + shieldCardList.Count + "\",";
		draftJson += "\"value\":\"" + shieldValue + "\",";
		cardsString = GetCardsFromList(shieldCardList);
		draftJson += "\"cards\":\"" + cardsString + "\"";
		draftJson += "}],";
		draftJson += "\"potionCards\":[{";
		draftJson += "\"amount\":\"" + potionCardList.Count + "\",";
		draftJson += "\"value\":\"" + potionValue + "\",";
		cardsString = GetCardsFromList(potionCardList);
		draftJson += "\"cards\":\"" + cardsString + "\"";
		draftJson += "}],";
		draftJson += "\"coinCards\":[{";
		draftJson += "\"amount\":\"" + coinCardList.Count + "\",";
		draftJson += "\"value\":\"" + coinValue + "\",";
		cardsString = GetCardsFromList(coinCardList);
		draftJson += "\"cards\":\"" + cardsString + "\"";
		draftJson += "}],";
		draftJson += "\"stats\":[{";
		draftJson += "\"gold\":\"" + goldStat + "\",";
		draftJson += "\"damage\":\"" + damageStat + "\",";
		draftJson += "\"items\":\"" + itemStat + "\"";
		draftJson += "}],";
		draftJson += "\"player\":[{";
		draftJson += "\"health\":\"" + health + "\"";
		draftJson += "}]";
		draftJson += "}]}";
		
		// Setting hasDraft here is what makes Setup call LoadDraft next time; Save writes the keys
		// out at once.
		ObscuredPrefs.SetBool ("hasDraft"+ draftID, true);
		ObscuredPrefs.SetString ("draftJson"+draftID, draftJson);
		ObscuredPrefs.Save();
	}
	
	/// <summary>
	/// Rebuilds the screen from the saved JSON: it restores the button state, recreates every card
	/// item in each row and sets the player card's value, then recomputes all cached counts and
	/// stats.
	/// </summary>
	private void LoadDraft()
	{
		// Share is set first; the gate further down runs only when isComplete is false, so a
		// completed draft keeps Share.
		if(ObscuredPrefs.GetBool ("isComplete"+ draftID) == true)
		{
			SetButton("Share");
		}
		
		string draftJson = ObscuredPrefs.GetString ("draftJson"+ draftID);
		
		// MiniJSON returns nested Dictionary<string, object> and List<object> values, with these
		// numbers still as strings, hence the casts and int.Parse calls below.
		var deserializedJsonDraft = Json.Deserialize(draftJson) as Dictionary<string, object>;
		object draftObj;
		List<object> draftList = new List<object>();

		if(deserializedJsonDraft.TryGetValue("draft", out draftObj))
		{
			draftList = (List<object>)draftObj;
		}
		
		if(draftList.Count > 0)
		{
			foreach(object draftObject in draftList)
			{
				
				Dictionary<string, object> draftDict = (Dictionary<string, object>)draftObject;
				// totalCards is taken from the saved value before the rows are rebuilt, so the
				// button gate uses the saved count.
				totalCards = int.Parse((string)draftDict["totalCards"]);
				
				if(ObscuredPrefs.GetBool ("isComplete"+ draftID) == false)
				{
					if(totalCards >= 25 && totalCards <= 100)
					{
						SetButton("Playtest");
					}
					else
					{
						SetButton("Disabled");
					}
				}
				
				// Index selects the category: 0 monster, 1 sword, 2 shield, 3 potion, 4 coin.
				for(int i=0; i<5; i++)
				{
					//monster: i = 0| sword: i = 1| shield: i = 2| potion: i = 3| coin: i = 4
					List<GameObject> cardList = new List<GameObject>();
					GameObject scrollUI = null;
					string type = string.Empty;
					string cardsKey = string.Empty;
					int count = 0;
					int value = 0;
					
					switch(i)
					{
						case 0:
							//monster
							cardList = monsterCardList;
							scrollUI = monsterScrollUI;
							type = "monster";
							cardsKey = "monsterCards";
							count = monsterCards;
							value = monsterValue;
							break;
						case 1:
							//sword
							cardList = swordCardList;
							scrollUI = swordScrollUI;
							type = "sword";
							cardsKey = "swordCards";
							count = swordCards;
							value = swordValue;
							break;
						case 2:
							//shield
							cardList = shieldCardList;
							scrollUI = shieldScrollUI;
							type = "shield";
							cardsKey = "shieldCards";
							count = shieldCards;
							value = shieldValue;
							break;
						case 3:
							//potion
							cardList = potionCardList;
							scrollUI = potionScrollUI;
							type = "potion";
							cardsKey = "potionCards";
							count = potionCards;
							value = potionValue;
							break;
						case 4:
							//coin
							cardList = coinCardList;
							scrollUI = coinScrollUI;
							type = "coin";
							cardsKey = "coinCards";
							count =	coinCards;
							value = coinValue;
							break;
					}
					
					// Each category entry is a one-element list holding "amount", "value" and
					// "cards", all stored as strings. This loop reads whichever category cardsKey selects.
					List<object> categoryEntries = (List<object>)draftDict[cardsKey];
					
					foreach(object categoryEntry in categoryEntries)
					{
						Dictionary<string, object> categoryDict = (Dictionary<string, object>)categoryEntry;
						count = int.Parse((string)categoryDict["amount"]);
						value = int.Parse((string)categoryDict["value"]);
						
						// Skipping zero counts matters: an empty row is saved as "empty", which
						// has no "/" part for the parse below to read.
						if(count > 0)
						{
							string allCards = (string)categoryDict["cards"];
							
							string[] splitCards = allCards.Split(',');
							for(int j=0; j<splitCards.Length; j++)
							{
								GameObject cardItem = Instantiate(Resources.Load("builderCardItem")) as GameObject;
								
								cardItem.transform.parent = scrollUI.transform.FindChild("Content").transform;
								cardItem.transform.localPosition = new Vector3(1, 1, 10);
								
								builderCardItemController cardItemController = cardItem.GetComponent<builderCardItemController>();
								cardItemController.type = type;
								// Each token looks like "M/4": the part after "/" becomes the
								// value (4 here), while the type comes from the current category
								// rather than the letter.
								string[] splitValue = splitCards[j].Split('/');
								cardItemController.value = int.Parse(splitValue[1]);
								cardItemController.Setup();
								
								cardList.Add(cardItem);
							}
							
							// Same slot layout as AddCard, applied once after all of this row's
							// cards exist.
							int posX = 100;
							for(int j=0; j<cardList.Count; j++)
							{
								cardList[j].transform.localPosition = new Vector3(posX, -137, 0);
								posX += cardListOffset;
							}
							
							scrollUI.GetComponent<tk2dUIScrollableArea>().CalculateContentLength(20);
						}
					}
				}
				
				// Restores the saved health onto the player card and has the card refresh its
				// shown value.
				List<object> playerEntries = (List<object>)draftDict["player"];
					
				foreach(object playerEntry in playerEntries)
				{
					Dictionary<string, object> playerDict = (Dictionary<string, object>)playerEntry;
					playerCard.GetComponent<cardValueController>().cardValue = int.Parse((string)playerDict["health"]);
					playerCard.GetComponent<cardValueController>().UpdateValueLoad();
				}
			}
			
			// Runs after all rows are rebuilt, so the cached counts and sums come from the
			// recreated lists.
			UpdateMonsterInfo();
			UpdateSwordInfo();
			UpdateShieldInfo();
			UpdatePotionInfo();
			UpdateCoinInfo();
			UpdateStats();
		}
	}
	
	/// <summary>
	/// Encodes a row as comma-separated "letter/value" tokens with M, S, C, H and D for monster,
	/// sword, shield, potion and coin; sword values 2 and 6 give "S/2,S/6", and an empty list gives
	/// "empty".
	/// </summary>
	private string GetCardsFromList(List<GameObject> cardList)
	{
		string cardsString = string.Empty;
		
		if(cardList.Count == 0)
		{
			return "empty";
		}

		for(int i=0; i<cardList.Count; i++)
		{
			builderCardItemController cardInfo = cardList[i].GetComponent<builderCardItemController>();
			
			string type = string.Empty;
			switch(cardInfo.type)
			{
				case "monster":
					type = "M";
					break;
				case "sword":
					type = "S";
					break;
				case "shield":
					type = "C";
					break;
				case "potion":
					type = "H";
					break;
				case "coin":
					type = "D";
					break;
			}
			
			cardsString += type + "/" + cardInfo.value;

			// The comma goes only between tokens, so the last token has none.
			if(i < cardList.Count-1)
			{
				cardsString += ",";
			}
		}
		
		return cardsString;
	}
	
	/// <summary>
	/// Disabled turns off the button's collider and picks its text from totalCards; Share and
	/// Playtest turn the collider on and point the click at the method of the same name.
	/// </summary>
	private void SetButton(string state)
	{
		switch(state)
		{
			case "Disabled":

				builderButton.GetComponent<BoxCollider>().enabled = false;
				
				// Below 25 shows the minimum message and above 100 the maximum message; a count in
				// range leaves the text unchanged.
				if(totalCards < 25)
				{
					builderButton.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("builder.disabled");
				}
				else if(totalCards > 100)
				{
					builderButton.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("builder.max");
				}
				
				builderButton.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
				break;
			case "Share":
				builderButton.GetComponent<BoxCollider>().enabled = true;
				builderButton.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
				builderButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Share";
				builderButton.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("builder.share");
				builderButton.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
				break;
			case "Playtest":
				builderButton.GetComponent<BoxCollider>().enabled = true;
				builderButton.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
				builderButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Playtest";
				builderButton.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("builder.playtest");
				builderButton.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
				break;
		}
	}
	
	/// <summary>
	/// Fades the music, stores "playtest" as the game mode and loads the constructed scene.
	/// </summary>
	private void Playtest()
	{
		GameObject.Find("MusicTrader").GetComponent<sharedAudio>().FadeOut();
		
		ObscuredPrefs.SetString ("gameMode", "playtest");
		ObscuredPrefs.Save();
		
		StartCoroutine(CoLoadLevel("ConstructedScene"));
	}
	
	private void Share()
	{
		OpenDungeonNameMenu();
	}
	
	private void OpenDungeonNameMenu()
	{
		StartCoroutine(CoOpenDungeonNameMenu());
	}
	
	/// <summary>
	/// Disables all buttons and fades in the overlay, then after 0.5 seconds creates the name menu
	/// above the screen at y 1900, wires its texts, inputs and buttons, drops it to y -960 with a
	/// bounce and adds two smoke puffs 0.4 seconds apart.
	/// </summary>
	private IEnumerator CoOpenDungeonNameMenu()
	{
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		foreach(GameObject button in buttons)
		{
			button.GetComponent<BoxCollider>().enabled = false;
		}
		
		LoadOverlay();
		
		yield return new WaitForSeconds(0.5f);
		
		dungeonNameMenu = Instantiate(Resources.Load("dungeonNameMenu")) as GameObject;
		dungeonNameMenu.transform.parent = GameObject.Find ("Scaler").transform;
		dungeonNameMenu.transform.localScale = new Vector3(1, 1, 1);
		dungeonNameMenu.transform.localPosition = new Vector3(0, 1900, 1);
		
		dungeonNameMenu.transform.FindChild("dungeonText").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("builder.dungeon");
		dungeonNameMenu.transform.FindChild("dungeonText").GetComponent<tk2dTextMesh>().Commit();
		
		dungeonNameMenu.transform.FindChild("creatorText").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("builder.creator");
		dungeonNameMenu.transform.FindChild("creatorText").GetComponent<tk2dTextMesh>().Commit();
		
		dungeonNameMenu.transform.FindChild("dungeonNameInput").GetComponent<tk2dUITextInput>().SendMessageTarget = this.gameObject;
		dungeonNameMenu.transform.FindChild("dungeonNameInput").GetComponent<tk2dUITextInput>().SendMessageOnTextChangeMethodName = "UpdateDungeonNameInputText";
		
		dungeonNameMenu.transform.FindChild("creatorNameInput").GetComponent<tk2dUITextInput>().SendMessageTarget = this.gameObject;
		dungeonNameMenu.transform.FindChild("creatorNameInput").GetComponent<tk2dUITextInput>().SendMessageOnTextChangeMethodName = "UpdateCreatorNameInputText";
		
		dungeonNameMenu.transform.FindChild("button").gameObject.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
		dungeonNameMenu.transform.FindChild("button").gameObject.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "SaveDungeonName";
		
		dungeonNameMenu.transform.FindChild("closeButton").gameObject.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
		dungeonNameMenu.transform.FindChild("closeButton").gameObject.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "CloseDungeonMenu";
		
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");
		iTween.MoveTo(dungeonNameMenu, iTween.Hash("x", 0, "y", -960, "isLocal", true, "easeType", iTween.EaseType.easeOutBounce, "time", 1f));
		
		yield return new WaitForSeconds(0.4f);
		
		for(int i=0; i<2; i++)
		{
			GameObject smokePuff = Instantiate(Resources.Load("smokePuffFx")) as GameObject;
			smokePuff.transform.parent = GameObject.Find("UI").transform;
			float x = -300;
			if(i == 1)
			{
				x = +300;
			}
			// The puffs land near x -300 and +300; the integer Random.Range(-200, 200) adds a
			// shift from -200 to 199.
			smokePuff.transform.localPosition = new Vector3(x + Random.Range(-200, 200), -1136, 1);
			smokePuff.transform.localScale = new Vector3(1, 1, 1);
			smokePuff.GetComponent<SortingLayerExposed>().order = 95;
			smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
			
			yield return new WaitForSeconds(0.4f);
		}
		
		yield return null;
	}
	
	private void CloseDungeonMenu()
	{
		StartCoroutine(CoCloseDungeonMenu());
	}
	
	/// <summary>
	/// HideOverlay re-enables the buttons at once, while the menu slides up over 0.7 seconds and is
	/// destroyed just after the slide ends.
	/// </summary>
	private IEnumerator CoCloseDungeonMenu()
	{
		StartCoroutine (HideOverlay());
		
		iTween.MoveTo(dungeonNameMenu, iTween.Hash("y", 1900, "x", 0, "isLocal", true, "easeType", iTween.EaseType.easeInBack, "time", 0.7f));
		
		yield return new WaitForSeconds(0.71f);
		
		Destroy(dungeonNameMenu);
		
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Text-change handlers keep a copy of each field; SaveDungeonName reads both fields again
	/// anyway, so the copies do not need to be current.
	/// </summary>
	private void UpdateDungeonNameInputText()
	{
		dungeonNameInput = dungeonNameMenu.transform.FindChild("dungeonNameInput").GetComponent<tk2dUITextInput>().Text;
	}
	
	private void UpdateCreatorNameInputText()
	{
		creatorNameInput = dungeonNameMenu.transform.FindChild("creatorNameInput").GetComponent<tk2dUITextInput>().Text;
	}
	
	/// <summary>
	/// Needs both fields non-empty, otherwise nothing happens and the menu stays. It removes every
	/// character that is not a letter, digit or whitespace, then turns each run of whitespace into
	/// "_", so "My  Cave!" becomes "My_Cave". The menu slides away but is destroyed only by
	/// CoCloseUploadMenu, and the overlay stays up through the upload.
	/// </summary>
	private void SaveDungeonName()
	{
		dungeonNameInput = dungeonNameMenu.transform.FindChild("dungeonNameInput").gameObject.GetComponent<tk2dUITextInput>().Text;
		creatorNameInput = dungeonNameMenu.transform.FindChild("creatorNameInput").gameObject.GetComponent<tk2dUITextInput>().Text;
		
		if(!string.IsNullOrEmpty(dungeonNameInput) && !string.IsNullOrEmpty(creatorNameInput))
		{
			dungeonName = Regex.Replace(dungeonNameInput, @"[^0-9a-zA-Z\s]+", string.Empty);
			creatorName = Regex.Replace(creatorNameInput, @"[^0-9a-zA-Z\s]+", string.Empty);
			
			dungeonName = Regex.Replace(dungeonName, @"\s+", "_");
			creatorName = Regex.Replace(creatorName, @"\s+", "_");
			
			iTween.MoveTo(dungeonNameMenu, iTween.Hash("y", 1900, "x", 0, "isLocal", true, "easeType", iTween.EaseType.easeInBack, "time", 0.7f));
			
			StartCoroutine(CoUploadDungeon());
		}
	}
	
	/// <summary>
	/// Shows the upload menu with its close button hidden, checks reachability with a ping, then
	/// sends the encrypted deck; the close button appears only on failure.
	/// </summary>
	private IEnumerator CoUploadDungeon()
	{
		uploadMenu = Instantiate(Resources.Load("uploadMenu")) as GameObject;
		uploadMenu.transform.parent = GameObject.Find ("Scaler").transform;
		uploadMenu.transform.localScale = new Vector3(1, 1, 1);
		uploadMenu.transform.localPosition = new Vector3(0, 1900, 1);
		
		uploadMenu.transform.FindChild("statusText").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("upload.upload");
		uploadMenu.transform.FindChild("statusText").GetComponent<tk2dTextMesh>().Commit();
		
		uploadMenu.transform.FindChild("button").gameObject.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
		uploadMenu.transform.FindChild("button").gameObject.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "CloseUploadMenu";
		uploadMenu.transform.FindChild("button").gameObject.SetActive(false);
		
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");
		iTween.MoveTo(uploadMenu, iTween.Hash("x", 0, "y", -960, "isLocal", true, "easeType", iTween.EaseType.easeOutBounce, "time", 1f));
		
		yield return new WaitForSeconds(0.4f);
		
		for(int i=0; i<2; i++)
		{
			GameObject smokePuff = Instantiate(Resources.Load("smokePuffFx")) as GameObject;
			smokePuff.transform.parent = GameObject.Find("UI").transform;
			float x = -300;
			if(i == 1)
			{
				x = +300;
			}
			smokePuff.transform.localPosition = new Vector3(x + Random.Range(-200, 200), -1136, 1);
			smokePuff.transform.localScale = new Vector3(1, 1, 1);
			smokePuff.GetComponent<SortingLayerExposed>().order = 95;
			smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
			
			yield return new WaitForSeconds(0.4f);
		}
		
		// Polls every 0.1 seconds and gives up after 5 seconds if the ping has not finished.
		Ping pingMasterServer = new Ping("173.194.112.113");
		float startTime = Time.time;
		
		while(!pingMasterServer.isDone && Time.time < startTime + 5.0f)
		{
			yield return new WaitForSeconds(0.1f);
		}

		// The upload proceeds only when the ping finished within the wait and its reported time is
		// above 2; any other result shows the connection message.
		if(pingMasterServer.isDone && pingMasterServer.time > 2) 
		{
			// The five row strings are joined with "-", for example "M/4,M/2-S/3-empty-empty-D/5";
			// the sanitized names hold only letters, digits and underscores, so neither "-" nor
			// "#" can appear inside them.
			string cardsString = GetCardsFromList(monsterCardList);
			cardsString += "-";
			cardsString += GetCardsFromList(swordCardList);
			cardsString += "-";
			cardsString += GetCardsFromList(shieldCardList);
			cardsString += "-";
			cardsString += GetCardsFromList(potionCardList);
			cardsString += "-";
			cardsString += GetCardsFromList(coinCardList);
			
			// Fields are joined with "#" in this order: name, creator, cards, health, total.
			string infoString = dungeonName + "#" + creatorName + "#" + cardsString + "#" + health + "#" + totalCards;
			string cryptString = crypt.EncryptRJ256(infoString);
			string url = "http://www.dungeonhost.example/CardCrawl/dungeons/uploadDungeon.php?info=" + cryptString;
			
			WWW www = new WWW(url);
			yield return www;
			// A failed request, or the server's literal "error", is a failure. Any other body is
			// taken as the new dungeon ID.
			if(www.error == null && www.text != "error")
			{
				dungeonID = www.text;
				uploadComplete = true;
				
				// On success the draft slot is cleared, so the next visit to this slot starts with
				// an empty builder.
				ObscuredPrefs.SetBool("hasDraft"+draftID, false);
				ObscuredPrefs.SetBool("isComplete"+draftID, false);
				ObscuredPrefs.Save();
				
				CloseUploadMenu();
			}
			else
			{
				// A failed request or the "error" reply shows the connection message and reveals
				// the close button; closing then skips the completion menu because uploadComplete
				// stays false.
				uploadMenu.transform.FindChild("statusText").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("upload.inet");
				uploadMenu.transform.FindChild("statusText").GetComponent<tk2dTextMesh>().Commit();
				uploadMenu.transform.FindChild("button").gameObject.SetActive(true);
			}
		}
		else
		{
			uploadMenu.transform.FindChild("statusText").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("upload.inet");
			uploadMenu.transform.FindChild("statusText").GetComponent<tk2dTextMesh>().Commit();
			uploadMenu.transform.FindChild("button").gameObject.SetActive(true);
		}
		
		yield return null;
	}
	
	private void CloseUploadMenu()
	{
		StartCoroutine(CoCloseUploadMenu());
	}
	
	/// <summary>
	/// Fades out the overlay, slides the upload menu up and destroys it together with the name
	/// menu, which was only moved off screen before. After a successful upload it then shows the
	/// completion menu with the returned ID, using the same drop and smoke-puff sequence.
	/// </summary>
	private IEnumerator CoCloseUploadMenu()
	{
		StartCoroutine (HideOverlay());
		
		iTween.MoveTo(uploadMenu, iTween.Hash("y", 1900, "x", 0, "isLocal", true, "easeType", iTween.EaseType.easeInBack, "time", 0.7f));
		
		yield return new WaitForSeconds(0.71f);
		
		Destroy(dungeonNameMenu);
		Destroy(uploadMenu);
		
		Resources.UnloadUnusedAssets();
		
		if(uploadComplete == true)
		{
			uploadCompleteMenu = Instantiate(Resources.Load("uploadCompleteMenu")) as GameObject;
			uploadCompleteMenu.transform.parent = GameObject.Find ("Scaler").transform;
			uploadCompleteMenu.transform.localScale = new Vector3(1, 1, 1);
			uploadCompleteMenu.transform.localPosition = new Vector3(0, 1900, 1);
			
			uploadCompleteMenu.transform.FindChild("statusText").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("uploadcomplete.status");
			uploadCompleteMenu.transform.FindChild("statusText").GetComponent<tk2dTextMesh>().Commit();
			
			uploadCompleteMenu.transform.FindChild("dungeonText").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("uploadcomplete.dungeon");
			uploadCompleteMenu.transform.FindChild("dungeonText").GetComponent<tk2dTextMesh>().Commit();
			
			uploadCompleteMenu.transform.FindChild("idText").GetComponent<tk2dTextMesh>().text = dungeonID;
			uploadCompleteMenu.transform.FindChild("idText").GetComponent<tk2dTextMesh>().Commit();
			
			uploadCompleteMenu.transform.FindChild("closeButton").gameObject.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
			uploadCompleteMenu.transform.FindChild("closeButton").gameObject.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "CloseUploadCompleteMenu";
			
			uploadCompleteMenu.transform.FindChild("tweetButton").gameObject.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
			uploadCompleteMenu.transform.FindChild("tweetButton").gameObject.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Tweet";
			
			uploadCompleteMenu.transform.FindChild("tweetButton/text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("result.share");
			uploadCompleteMenu.transform.FindChild("tweetButton/text").gameObject.GetComponent<tk2dTextMesh>().Commit();
			
			GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");
			iTween.MoveTo(uploadCompleteMenu, iTween.Hash("x", 0, "y", -960, "isLocal", true, "easeType", iTween.EaseType.easeOutBounce, "time", 1f));
			
			yield return new WaitForSeconds(0.4f);
			
			for(int i=0; i<2; i++)
			{
				GameObject smokePuff = Instantiate(Resources.Load("smokePuffFx")) as GameObject;
				smokePuff.transform.parent = GameObject.Find("UI").transform;
				float x = -300;
				if(i == 1)
				{
					x = +300;
				}
				smokePuff.transform.localPosition = new Vector3(x + Random.Range(-200, 200), -1136, 1);
				smokePuff.transform.localScale = new Vector3(1, 1, 1);
				smokePuff.GetComponent<SortingLayerExposed>().order = 95;
				smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
				
				yield return new WaitForSeconds(0.4f);
			}
		}
	}
	
	private void Tweet()
	{
		StartCoroutine(CoTweet());
	}
	
	/// <summary>
	/// Turns the underscores in the name back into "%20" for the request, then fetches a share
	/// image for the uploaded ID.
	/// </summary>
	private IEnumerator CoTweet()
	{
		string urlName = dungeonName.Replace("_", "%20");
		string url = "http://www.dungeonhost.example/CardCrawlTwitterImageDeck/index.php?dungeonID=" + dungeonID + "&name=" + urlName;
		
		WWW www = new WWW(url);
		yield return www;
		
		if(string.IsNullOrEmpty(www.error))
		{
			int imgHeight = www.texture.height;
			int imgWidth = www.texture.width;

			string msg = "Check out my new Dungeon Deck for @CardCrawl with this ID: " + dungeonID;
			// An 8 by 8 texture is treated as no image, so only the message is shared; any other
			// size attaches the downloaded image.
			if(imgHeight == 8 && imgWidth == 8)
			{
				AndroidSocialGate.StartShareIntent ("Card Crawl", msg, string.Empty);
			}
			else
			{
				AndroidSocialGate.StartShareIntent ("Card Crawl", msg, www.texture, string.Empty);
			}
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Unsubscribes itself first, so it handles one result per subscription. It hides the overlay
	/// only while the builder scene object exists, and logs an analytics event when the post
	/// succeeded.
	/// </summary>
	private void OnTwitterPostResult(ISN_Result result) 
	{
		IOSSocialManager.OnTwitterPostResult -= OnTwitterPostResult;
		
		print ("Event Twitter complete: " + result.IsSucceeded);
		
		if(GameObject.Find("BuilderBuilderScene"))
		{
			if(result.IsFailed)
			{
				StartCoroutine (HideOverlay());
			}
			else
			{
				GA.API.Design.NewEvent("gamesocial:tweet");
				StartCoroutine (HideOverlay());
			}
		}
	}

	private void CloseUploadCompleteMenu()
	{
		// Leaves for the builder selection scene after the user closes the completion menu.
		StartCoroutine(CoLoadLevel("BuilderSelectionScene"));
	}
	
	/// <summary>
	/// Puts the overlay under the builder scene camera's upper-centre anchor at sorting order 89,
	/// then fades it from fully transparent to half-opaque black over 0.3 seconds.
	/// </summary>
	private void LoadOverlay()
	{
		overlay = Instantiate(Resources.Load("Overlay")) as GameObject;
		overlay.transform.parent = GameObject.Find("BuilderBuilderScene").transform.FindChild("tk2dCamera").transform.FindChild("Anchor (UpperCenter)").transform;
		overlay.transform.localPosition = new Vector3(0, 0, -2);
		
		tk2dSlicedSprite overlaySprite = overlay.GetComponent<tk2dSlicedSprite>();
		overlaySprite.SortingOrder = 89;
		overlaySprite.color = new Color32(0, 0, 0, 0);
		
		HOTween.To(overlaySprite, 0.3f, new TweenParms().Prop("color", new Color(overlaySprite.color.r, overlaySprite.color.g, overlaySprite.color.b, 0.5f)));
	}
	
	/// <summary>
	/// Re-enables every button collider at once, fades the overlay to transparent over 0.3 seconds
	/// and destroys it after 0.5; it uses the overlay field, so LoadOverlay must have run first.
	/// </summary>
	private IEnumerator HideOverlay()
	{
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		
		foreach(GameObject button in buttons)
		{
			button.GetComponent<BoxCollider>().enabled = true;
		}
		
		tk2dSlicedSprite overlayComp = overlay.GetComponent<tk2dSlicedSprite>();
		
		HOTween.To(overlayComp, 0.3f, new TweenParms().Prop("color", new Color(overlayComp.color.r, overlayComp.color.g, overlayComp.color.b, 0)));
		
		yield return new WaitForSeconds(0.5f);
		
		Destroy(overlay);
	}

	private void Close()
	{
		// The close button returns to the builder selection scene.
		StartCoroutine(CoLoadLevel("BuilderSelectionScene"));
	}
	
	/// <summary>
	/// Stores the target scene under "levelToLoad" in prefs before handing the load to
	/// mainController.
	/// </summary>
	private IEnumerator CoLoadLevel(string level)
	{
		ObscuredPrefs.SetString ("levelToLoad", level);
		ObscuredPrefs.Save();

		GameObject.Find("MainController").GetComponent<mainController>().LoadLevel(level);
		
		yield return null;
	}
}
