/*
 * Sets up a card-game scene and builds the starting deck from the game mode stored in
 * ObscuredPrefs. Awake fits the layout to the screen's aspect ratio and swaps the music. It also
 * wires the pause button and loads the dealer prefab and the background art. Start loads the
 * sprite collections and creates the player card, then fills `deck` according to the mode:
 * selected special indices, a fixed tutorial list, a stored daily string, or a stored draft JSON
 * read by CreatePlaytestDeck. Each path then either restores a saved state or clears the four
 * table slots, refreshes the display and starts CoDealCards. Unity runs Awake before Start, so
 * `keeper`, `shopbox` and `audioPlayer` are set before any dealing begins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class gameController : MonoBehaviour {
    public GameObject gameCamera;
    public Camera cam;
    public GameObject deckCard;
    public GameObject deckButton;
    public GameObject discard;
    public GameObject playerButton;
    public GameObject playerLeftHandButton;
    public GameObject playerRightHandButton;
    public GameObject playerEquipHandButton;
    public GameObject playerCard;
    public GameObject empty;
    public GameObject textMainDisplay;
    public GameObject textDeck;
    public GameObject textPlayerHp;
    public GameObject textPlayerGold;
    public GameObject slot0;
    public GameObject slot1;
    public GameObject slot2;
    public GameObject slot3;
    public GameObject knifeIcon;
    public GameObject deckBg;
    public GameObject maskAnim;
    public GameObject floatingCards;
    public GameObject streakUI;

    private bool banderoleOpen = false;

    /// <summary>
    /// Indices into specialCardTypes.cardTypes for the chosen special cards. Start fills and sorts
    /// it in ascending order for the constructed, playtest and custom modes.
    /// </summary>
    public List<int> specialCardsList;
    public int gold = 0;
    /// <summary>
    /// The four table slots. Start fills every slot with the `empty` placeholder object before
    /// dealing, so a slot holds `empty` rather than null when it has no card.
    /// </summary>
    private GameObject[] playCards = new GameObject[4];
    /// <summary>
    /// Starting values for health and maxHealth. CreatePlaytestDeck overwrites both from the
    /// draft's player entry.
    /// </summary>
    private int health = 13;
    private int maxHealth = 13;
    private bool firstShuffle = true;
    private bool canPlacesCard = false;
    public bool canTap = false;

    public int room = 1;
    private List<GameObject> cardsAllowedToDrag = new List<GameObject>();
    private int redrawCost = 5;
    private int redrawRaise = 2;
    private bool canSkip = true;
    private bool canShake = true;
    private bool firstDeal = true;
    private bool canDrag = false;
    private bool canGoToNextRoom = true;
    private List<GameObject> playedCardsToRemove = new List<GameObject>();
    public List<string> deck = new List<string>();

    private List<string> specialCardsSelected = new List<string>();


	private int reflectActive = 0;
	private int frenzyActive = 0;
	private int bashActive = 0;
	private int reviveActive = 0;

    private List<GameObject> statusIcons = new List<GameObject>();

	/// <summary>
	/// Names of the special cards found in a daily deck. Start cuts this list down to five names,
	/// in catalog order.
	/// </summary>
	private List<string> dailySpecialCardsUsed = new List<string>();


	private GameObject selectedPlayCard;

	private GameObject leftHand;
	private GameObject rightHand;
	private GameObject activeSwordHand;
	private GameObject equip;
	private GameObject activeMagicHand;
	private GameObject cardTapedOn;
	private GameObject cardHoldOn;
	private GameObject cardHighlight;
	private GameObject currentHighlightSlot;
	private float playCardOrgPosX;
	private float playCardOrgPosY;

	private Vector3 screenPoint;
	private Vector3 offSet;

	private GameObject tooltip;

	private GameObject tutorialBubble;
	private int tutorialStep = 0;
    private bool canAdvancedTutorial = false;

	private GameObject cardAllowedToDrag;

	public List<string> killedMonsters = new List<string>();
	public List<string> cardsRemoved = new List<string>();
	public List<string> cardsSold = new List<string>();

	private bool highlightCreated = false;

	private int discardCounter = 0;

	private audioController audioPlayer;
	public keeperAnimationController keeper;
	public shopBoxAnimationController shopbox;
	public GameObject keeperObj;
	public GameObject shopboxObj;
	public int activeDealer;

	private string achievementSaveName;
	private string achievementMsg;
	private bool abilityCardUsed = false;
	private bool displayMonsterAttackFx = false;
	private int damageTakenThisTurn = 0;
	private bool resetDamageTaken = false;

	public int headhuntAmount = 0;

	public GameObject tableObj;

	public GameObject pauseBtnObj;

	public GameObject scalerObj;

	public GameObject dealAnchorObj;

	private void Awake()
	{
        // Runs in the background. After 1.7 seconds it unloads assets that nothing references any
        // more, which gives the new scene time to load its own assets first.
        StartCoroutine(CoUnloadLoadBg());

		GameObject layout = GameObject.Find("Layout");
		
		// Height divided by width. For example, 1136x640 gives 1.775, which is above 1.5, so the
		// layout moves down 100 units. 1024x768 gives 1.33, so the layout stays at the origin.
		float ratio = (float)Screen.height/(float)Screen.width;
		if(ratio <= 1.5f)
		{
			layout.transform.localPosition = new Vector3(0, 0, 0);
		}
		else
		{
			layout.transform.localPosition = new Vector3(0, -100, 0);
		}
		
		//fade taverne music
		GameObject.Find("TaverneAtmo").GetComponent<sharedAudio>().FadeOut();
		GameObject.Find("Intro").GetComponent<sharedAudio>().FadeOut();
		
		GameObject.Find("MusicGame").GetComponent<sharedAudio>().FadeIn();

		// Clicks reach this object's Pause method by SendMessage. The collider starts disabled, so
		// the button takes no clicks until the collider is turned on again.
		pauseBtnObj.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
		pauseBtnObj.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Pause";
		pauseBtnObj.GetComponent<BoxCollider>().enabled = false;
		
		audioPlayer = this.gameObject.GetComponent<audioController>();

		// The tutorial hides the deck counter, the knife icon and the deck art, and pushes the
		// shop box to x 1025.
		if(ObscuredPrefs.GetString("gameMode") == "tutorial")
		{
			shopboxObj.transform.localPosition = new Vector3(1025 ,shopboxObj.transform.localPosition.y,shopboxObj.transform.localPosition.z);
			
			textDeck.SetActive(false);
			knifeIcon.SetActive(false);
			
			deckBg.SetActive(false);
			maskAnim.SetActive(false);

			GA.API.Design.NewEvent("tutorial:start");
		}
		
		activeDealer = ObscuredPrefs.GetInt("activeDealer");

		// A comma-separated list of flags, one per dealer. If the saved dealer's flag is not "1",
		// dealer 0 is used. For example, "1,0,1" with activeDealer 1 falls back to 0.
		List<string> curUnlockedDealers = ObscuredPrefs.GetString("unlockedDealers").Split(',').ToList<string>();

		if(curUnlockedDealers[activeDealer] != "1")
		{
			activeDealer = 0;
		}

		// The prefab name is built from the dealer index, e.g. "Keeper2". Energy-save mode swaps
		// in a dummy prefab and places it at a different offset.
		string curKeeper = "Keeper"+activeDealer;
		

		if(ObscuredPrefs.GetBool("energySave") == true)
		{
			curKeeper = "keeperDummy";
		}

		keeperObj = Instantiate(Resources.Load(curKeeper)) as GameObject;
		keeperObj.transform.parent = GameObject.Find("DM").transform;
		keeperObj.transform.localScale = new Vector3(1, 1, 1);
		keeperObj.transform.localPosition = new Vector3(0,-800,0);
		
		if(ObscuredPrefs.GetBool("energySave") == true)
		{
			keeperObj.transform.localPosition = new Vector3(-155,-700,0);
		}
		
		keeper = keeperObj.GetComponent<keeperAnimationController>();
		shopbox = shopboxObj.GetComponent<shopBoxAnimationController>();
		
		// GameObject.Find only returns active objects, so these flame objects must still be active
		// in the scene here. They are kept only for dealer 1 without energy save.
		if(activeDealer != 1 || ObscuredPrefs.GetBool("energySave") == true)
		{
			GameObject.Find("alchiFlameParticles").SetActive(false);
			GameObject.Find("alchiFlameLeft").SetActive(false);
			GameObject.Find("alchiFlameRight").SetActive(false);
		}
		
		// Screens 1280 pixels tall or more get the Retina versions of the top, bottom and cloth
		// art. Otherwise the same three objects come from the standard prefabs.
		if(Screen.height >= 1280)
		{
			GameObject bgTop = Instantiate(Resources.Load("GameBgTopRetina")) as GameObject;
			bgTop.transform.parent = GameObject.Find("TOP").transform;
			bgTop.transform.localScale = new Vector3(1, 1, 1);
			bgTop.transform.localPosition = new Vector3(0,0,0);
			GameObject bgBottom = Instantiate(Resources.Load("GameBgBottomRetina")) as GameObject;
			bgBottom.transform.parent = GameObject.Find("BOTTOM").transform;
			bgBottom.transform.localScale = new Vector3(1, 1 , 1);
			bgBottom.transform.localPosition = new Vector3(0,0,0);
			GameObject cloth = Instantiate(Resources.Load("GameClothRetina")) as GameObject;
			cloth.transform.parent = GameObject.Find("GAMECLOTH").transform;
			cloth.transform.localScale = new Vector3(1, 1 , 1);
			cloth.transform.localPosition = new Vector3(0,0,0);
		}
		else
		{
			GameObject bgTop = Instantiate(Resources.Load("GameBgTop")) as GameObject;
			bgTop.transform.parent = GameObject.Find("TOP").transform;
			bgTop.transform.localScale = new Vector3(1, 1, 1);
			bgTop.transform.localPosition = new Vector3(0,0,0);
			GameObject bgBottom = Instantiate(Resources.Load("GameBgBottom")) as GameObject;
			bgBottom.transform.parent = GameObject.Find("BOTTOM").transform;
			bgBottom.transform.localScale = new Vector3(1, 1, 1);
			bgBottom.transform.localPosition = new Vector3(0,0,0);
			GameObject cloth = Instantiate(Resources.Load("GameCloth")) as GameObject;
			cloth.transform.parent = GameObject.Find("GAMECLOTH").transform;
			cloth.transform.localScale = new Vector3(1, 1 , 1);
			cloth.transform.localPosition = new Vector3(0,0,0);
		}


		// Limits screen raycasts to the game camera.
		gameObject.GetComponent<ScreenRaycaster>().Cameras = new Camera[]{cam};
	}

    /// <summary>
    /// Shows the saved streak count only in normal mode and only when no entry of
    /// specialCardUnlocked is "0". For example, "1,1,0" hides the streak UI, and every other mode
    /// hides it too.
    /// </summary>
    public void UpdateStreakUI()
    {
        if(ObscuredPrefs.GetString("gameMode") == "normal")
        {
            List<string> specCardUnlocked = ObscuredPrefs.GetString("specialCardUnlocked").Split(',').ToList<string>();

            bool allUnlocked = true;

            foreach(string card in specCardUnlocked)
            {
                if(card == "0")
                {
                    allUnlocked = false;
                }
            }

            if(allUnlocked)
            {
                streakUI.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = ObscuredPrefs.GetInt("streak").ToString();
                streakUI.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();
            }
            else
            {
                streakUI.SetActive(false);
            }
        }
        else
        {
            streakUI.SetActive(false);
        }
    }

    private IEnumerator CoUnloadLoadBg()
    {
        yield return new WaitForSeconds(1.7f);
        Resources.UnloadUnusedAssets();
    }

	
	void Start()
	{
        UpdateStreakUI();

        // Each sprite collection is created only if no clone with that name exists yet, so a
        // reloaded scene does not duplicate it. New clones are parented under the object tagged
        // "scene".
        if(!GameObject.Find("collectionCardSpecial(Clone)"))
        {
            tk2dSpriteCollectionData collection = Instantiate(Resources.Load("collectionCardSpecial", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData);
            collection.transform.parent = GameObject.FindGameObjectWithTag("scene").transform;
        }

        if(!GameObject.Find("collectionCardSpecial2(Clone)"))
        {
            tk2dSpriteCollectionData collection = Instantiate(Resources.Load("collectionCardSpecial2", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData);
            collection.transform.parent = GameObject.FindGameObjectWithTag("scene").transform;
        }

        if(!GameObject.Find("collectionCards(Clone)"))
        {
            tk2dSpriteCollectionData collection = Instantiate(Resources.Load("collectionCards", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData);
            collection.transform.parent = GameObject.FindGameObjectWithTag("scene").transform;
        }

		GA.API.Design.NewEvent("gameflow:start");

		// The player card is placed at a fixed position with a 25 degree tilt. The HP and gold
		// text fields are then rebound to the card's own children, replacing whatever objects were
		// assigned before.
		GameObject newPlayerCard = Instantiate(Resources.Load("playerCard")) as GameObject;
		newPlayerCard.name = "playerCard";
		playerCard = newPlayerCard;
		newPlayerCard.transform.parent = tableObj.transform;
		newPlayerCard.transform.localPosition = new Vector3(-22, -1606, 1);
		newPlayerCard.transform.localScale = new Vector3(1, 1, 1);
		newPlayerCard.transform.localRotation = Quaternion.Euler(0,0,25);
		textPlayerHp = newPlayerCard.transform.FindChild("numberTop").gameObject;
		textPlayerGold = newPlayerCard.transform.FindChild("numberGold").gameObject;


		List<string> cardTypes = specialCardTypes.cardTypes;

	
		if(ObscuredPrefs.GetString("gameMode") == "normal")
		{
			GA.API.Design.NewEvent("gametype:normal");
		}
		else if(ObscuredPrefs.GetString("gameMode") == "constructed")
		{
			GA.API.Design.NewEvent("gametype:constructed");

            // Reads the first five indices from specialCardsSelected. Each index picks a card name
            // for the deck, and IndexOf turns that name back into its catalog index. For example,
            // "3,7,…" adds cardTypes[3] and the index 3.
            List<string> selectedCardsList = ObscuredPrefs.GetString("specialCardsSelected").Split(',').ToList<string>();

			for(int i = 0; i < 5; i ++)
			{
				deck.Add(cardTypes[int.Parse(selectedCardsList[i])]);
				specialCardsList.Add(specialCardTypes.cardTypes.IndexOf(cardTypes[int.Parse(selectedCardsList[i])]));
			}
			
			// Sorting makes the analytics events below go out in ascending catalog order.
			specialCardsList.Sort();
			
			foreach(int card in specialCardsList)
			{
				GA.API.Design.NewEvent("game:specialcard:"+specialCardTypes.cardTypes[card]);
			}
		}
		else if(ObscuredPrefs.GetString("gameMode") == "tutorial")
		{
			// The tutorial is marked done as soon as it starts, and the flag is saved at once.
			ObscuredPrefs.SetBool("tutrialDone", true);
			ObscuredPrefs.Save();

			// A fixed, scripted deck for the tutorial. It replaces whatever `deck` held before.
			deck = new List<string>(){"S/3","C/5","D/2","H/3","M/3","M/8","H/5","M/8","M/9","M/10","C/7","S/5","sap","D/5","M/10","C/3","H/5","1M",
									"1M","1M","1M","1M","1M","1M","1M","1M","1M","1M","1M","1M","1M","1M","1M","1M","1M","1M","1M","1M","1M",
									"1M","1M","1M","1M","1M","1M","1M","1M","1M","1M","1M","1M","1M","1M","1M"};
		}
		else if(ObscuredPrefs.GetString("gameMode") == "daily")
		{
			deck.Clear();
			GA.API.Design.NewEvent("gametype:daily");

			string dailyDeckStr = ObscuredPrefs.GetString("dailyDeck");

			// Removes every character except letters, digits and commas. For example, "3S, 1H"
			// becomes "3S,1H".
			string cleanedDeckStr = Regex.Replace(dailyDeckStr, "[^0-9a-zA-Z,]+", string.Empty);

			List<string> dailyEntries = cleanedDeckStr.Split(',').ToList<string>();

			for(int i = 0; i < dailyEntries.Count; i++)
			{
				// Entries longer than two characters are kept as they are. A two-character entry
				// is swapped into name/value form: "3S" becomes "S/3", and a leading "1" stands
				// for 10, so "1H" becomes "H/10".
				if(dailyEntries[i].Length > 2)
				{
					deck.Add(dailyEntries[i]);
				}
				else
				{
					if(dailyEntries[i][0].ToString() == "1")
					{
						deck.Add(dailyEntries[i][1].ToString() + "/10");
					}
					else
					{
						deck.Add(dailyEntries[i][1].ToString() + "/" + dailyEntries[i][0].ToString());
					}
				}
			}

			// The text before the first '/' counts as a special card when it is longer than one
			// character. "S/3" has "S" there, so it is not a special. An entry with no '/' is
			// tested as a whole string.
			for(int i = 0; i < deck.Count;i++)
			{
				string[] cardParts = deck[i].Split('/');

				if(cardParts[0].Length > 1)
				{
					dailySpecialCardsUsed.Add(cardParts[0]);
				}
			}

			// Turns the special names into catalog indices and sorts them. Only the first five,
			// converted back into names, are kept.
			List<int> order = new List<int>();

			foreach(string card in dailySpecialCardsUsed)
			{
				order.Add(specialCardTypes.cardTypes.IndexOf(card));
			}

			order.Sort();

			dailySpecialCardsUsed.Clear();

			for(int i = 0; i < 5; i++)
			{
				dailySpecialCardsUsed.Add(specialCardTypes.cardTypes[order[i]]);
			}
		}
		else if(ObscuredPrefs.GetString("gameMode") == "playtest")
		{
			GA.API.Design.NewEvent("gametype:playtest");

            List<string> selectedCardsList = ObscuredPrefs.GetString("specialCardsSelected").Split(',').ToList<string>();
			
			for(int i = 0; i < 5; i ++)
			{
				deck.Add(cardTypes[int.Parse(selectedCardsList[i])]);
				specialCardsList.Add(specialCardTypes.cardTypes.IndexOf(cardTypes[int.Parse(selectedCardsList[i])]));
			}

			specialCardsList.Sort();
			
			foreach(int card in specialCardsList)
			{
				GA.API.Design.NewEvent("game:specialcard:"+specialCardTypes.cardTypes[card]);
			}
		}
		else if(ObscuredPrefs.GetString("gameMode") == "custom")
		{
			GA.API.Design.NewEvent("gametype:playtest");
			
			List<string> selectedCardsList = ObscuredPrefs.GetString("specialCardsSelected").Split(',').ToList<string>();
			
			for(int i = 0; i < 5; i ++)
			{
				deck.Add(cardTypes[int.Parse(selectedCardsList[i])]);
				specialCardsList.Add(specialCardTypes.cardTypes.IndexOf(cardTypes[int.Parse(selectedCardsList[i])]));
			}
			
			specialCardsList.Sort();
			
			foreach(int card in specialCardsList)
			{
				GA.API.Design.NewEvent("game:specialcard:"+specialCardTypes.cardTypes[card]);
			}
		}

		// The deck is ready at this point, so each mode now picks how play begins.
		if(ObscuredPrefs.GetString("gameMode") == "tutorial")
		{
            playCards = new GameObject[4]{empty, empty, empty, empty};

            UpdateMainDisplay();

			StartCoroutine(CoStartTutorial());
		}
		else if(ObscuredPrefs.GetString("gameMode") == "daily")
		{
            playCards = new GameObject[4]{empty, empty, empty, empty};

            UpdateMainDisplay();

			StartCoroutine(CoDealCards());
		}
		else if(ObscuredPrefs.GetString("gameMode") == "playtest")
		{
			playCards = new GameObject[4]{empty, empty, empty, empty};

			CreatePlaytestDeck();
		}
		else if(ObscuredPrefs.GetString("gameMode") == "custom")
		{
			playCards = new GameObject[4]{empty, empty, empty, empty};
			
			CreateCustomDeck();

			StartCoroutine(CoUploadPlayed());
		}
		else 
		{
			// A saved game is stored per mode under "gameStateSaved" plus the mode name. When one
			// exists it is restored; otherwise the deck is shuffled and dealing starts on four
			// empty slots.
			if(ObscuredPrefs.GetBool("gameStateSaved" + ObscuredPrefs.GetString("gameMode")))
			{
				CreateGameState();
			}
			else
			{
				ShuffleDeck();
			
				playCards = new GameObject[4]{empty, empty, empty, empty};

				UpdateMainDisplay();
				
				StartCoroutine(CoDealCards());
			}
		}
	}

    /// <summary>
    /// Sends the current dungeon ID to the server as a query parameter and yields until the
    /// response arrives.
    /// </summary>
    private IEnumerator CoUploadPlayed()
    {
        string url = "http://www.melnorix.example/CardCrawl/dungeons/uploadPlayedForDungeon.php?dungeonID="+ObscuredPrefs.GetString("dungeonID");

        WWW www = new WWW(url);

        yield return www;

        if (www.text != "error")
        {
        }
    }

	/// <summary>
	/// Builds the deck from the stored draft JSON picked by draftID. The draft's player health
	/// becomes both health and maxHealth. Monster cards and the other card categories are gathered
	/// into two separate comma lists. These are shuffled and merged with the five shuffled special
	/// cards, then eleven cards from the ends are reinserted at random positions before dealing
	/// starts.
	/// </summary>
	private void CreatePlaytestDeck()
	{
		int draftId = ObscuredPrefs.GetInt("draftID");
		var myDraft =  ObscuredPrefs.GetString("draftJson"+draftId);
				
		var json = MiniJSON.Json.Deserialize(myDraft) as Dictionary<string, object>;

		object draftObject;
		List<object> drafts = new List<object>();
		
		// If the JSON has no "draft" key, `drafts` stays empty and neither card string receives
		// anything.
		if(json.TryGetValue("draft", out draftObject))
		{
			drafts = (List<object>)draftObject;
		}
		
		string deckString = string.Empty;
		string monstersString = string.Empty;
		
		if(drafts.Count > 0)
		{
			foreach(object draftItem in drafts)
			{
                var draft = (Dictionary<string, object>)draftItem;

				foreach(object entryItem in (List<object>)draft["player"])
				{
                    var entry = (Dictionary<string, object>)entryItem;

					// Health is overwritten for every player entry, so the last entry wins.
					maxHealth = int.Parse((string)entry["health"]);
					health = maxHealth;
				}
		
				string typeName = string.Empty;
				
				// Index 0 reads monster entries into monstersString. Indexes 1 to 4 read the other
				// categories into deckString.
				for(int i = 0; i < 5; i++)
				{
					switch(i)
					{
					case 0:
						typeName = "monsterCards";
						break;
					case 1:
						typeName = "swordCards";
						break;
					case 2:
						typeName = "shieldCards";
						break;
					case 3:
						typeName = "potionCards";
						break;
					case 4:
						typeName = "coinCards";
						break;
					}
					
					foreach(object entryItem in (List<object>)draft[typeName])
					{
                        var entry = (Dictionary<string, object>)entryItem;

						// The amount only decides whether an entry is included. Its "cards" string
						// is appended once, whatever the amount: amount "3" with cards "x,y" adds
						// "x,y" one time.
						int amount = int.Parse((string)entry["amount"]);
						
						if(amount > 0)
						{
							if(i == 0)
							{
								// Monster entries after the first are joined with a comma.
								if(monstersString != string.Empty)
								{
									monstersString += ",";
								}
								monstersString += ((string)entry["cards"]);
							}
							else
							{
								deckString += ((string)entry["cards"]);

								// Every entry ends with a comma, so the entries of several
								// categories and drafts stay apart; the last comma is removed
								// further down.
								deckString += ",";
							}
						}
					}
				}
			}
		}
		
		// Drops the comma left after the last entry, e.g. "a,b,c," becomes "a,b,c". This indexes
		// the last character, so an empty deckString (no draft entries with amount above zero)
		// throws here.
		if(deckString[deckString.Length-1].ToString() == ",")
		{
			deckString = deckString.Remove(deckString.Length-1);
		}
		
		List<string> cardTypes = new List<string>();

        // Takes the first five selected special indices and turns them into card names.
        List<string> specialCardList = ObscuredPrefs.GetString("specialCardsSelected").Split(',').ToList<string>();

		for(int i = 0; i < 5; i++)
		{
			cardTypes.Add(specialCardTypes.cardTypes[int.Parse(specialCardList[i])]);
		}
		
		List<string> monsters = new List<string>();
		
		deck = new List<string>((from i in deckString.Split(',') select i).ToList());

		cardTypes = ShuffleList(cardTypes);
		deck = ShuffleList(deck);

		if(monstersString == string.Empty)
		{

		}
		else
		{
			monsters = new List<string>((from i in monstersString.Split(',') select i).ToList());

			// Monsters are shuffled on their own and merged into the shuffled deck first. The
			// special cards are merged in afterwards.
			monsters = ShuffleList(monsters);

			deck = deck.MixSpecial(monsters).ToList<string>();
		}


		deck = deck.MixSpecial(cardTypes).ToList<string>();


		// Moves the first 4 and the last 7 cards, 11 in all, into endCards. This needs at least 11
		// cards in the deck.
		List<string> endCards = new List<string>();
	
		for(int i = 0; i < 4; i++)
		{
			endCards.Add(deck[0]);
			
			deck.RemoveAt(0);
		}	
		
		for(int i = 0; i < 7; i++)
		{
			endCards.Add(deck[deck.Count-1]);
			
			deck.RemoveAt(deck.Count-1);
		}
		
		// Random.Range with int arguments excludes its upper bound, so each insert goes before the
		// current last card and never after it. The card left last after the removal therefore
		// stays last. For example, 30 cards shrink to 19 and then grow back to 30.
		for(int i = 0; i < 11; i++)
		{
			deck.Insert(UnityEngine.Random.Range(0,deck.Count),endCards[i]);
		}

		// Like the other modes, the display is refreshed before the deal coroutine starts.
		UpdateMainDisplay();
		
		StartCoroutine(CoDealCards());
	}
}
