/*
 * Builds, saves and restores the state of a dungeon run for the gameController partial class, and
 * drives the pause menu and the row of ability icons on the player card. CreateCustomDeck reads
 * the chosen deck from ObscuredPrefs, shuffles it, mixes in special cards, and then starts
 * dealing. SaveGameState writes the deck, the card lists, counters, player stats, the four table
 * slots and the three hand slots as one hand-built JSON string under a key per game mode.
 * CreateGameState reads that same layout back, spawns pooled card objects and ends in
 * CoKeeperSaveGame. AddStatusIcon, RemoveStatusIcon and CoRemoveIcon keep statusIcons as a
 * left-to-right row, 35 units apart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using MiniJSON;

public partial class gameController : MonoBehaviour {

	/// <summary>
	/// "dungeonCards" is a dash-separated string: field 0 holds the special slot and fields 1 to 4
	/// the regular slots, each either "empty" or a comma list of card codes. Indexes 0 to 4 are
	/// read, so the string must split into at least five fields.
	/// </summary>
	void CreateCustomDeck(){
		//Read out normal deck
		string normalDeck = ObscuredPrefs.GetString("dungeonCards");

		// Health comes from "dungeonPlayer" parsed as an int, and the run starts at full health.
		maxHealth = int.Parse(ObscuredPrefs.GetString("dungeonPlayer"));
		health = maxHealth;

		//Separate normal and special deck
		string[] decks = normalDeck.Split(new char[]{'-'});
		string newDeck = string.Empty;
		string newDeckSpecial = string.Empty;

		if(decks[0] != "empty"){
			newDeckSpecial = decks [0];
		}

		//Check every card - fill newDeck
		for (int i = 1; i < 5; i++) {
			// Each non-empty slot is appended with a trailing comma, so slots "A,B" and "C" give
			// "A,B,C,".
			if(decks[i] != "empty"){
				newDeck += decks[i];
				newDeck += ",";
			}
		}
		// Drops the one trailing comma left by the loop, so "A,B,C," becomes "A,B,C" and the later
		// split makes no blank entry.
		if(newDeck[newDeck.Length-1].ToString() == ","){
			newDeck = newDeck.Remove(newDeck.Length-1);
		}

		List<string> specialDeckTemp = new List<string>();
		// "specialCardsSelected" is a comma list of indexes into specialCardTypes.cardTypes. Only
		// its first five entries are used, and it must hold at least five.
		List<string> specialCardsSelectedTemp = ObscuredPrefs.GetString ("specialCardsSelected").Split (new char[]{ ',' }).ToList ();
		for (int i = 0; i < 5; i++) {
			specialDeckTemp.Add (specialCardTypes.cardTypes[int.Parse (specialCardsSelectedTemp [i])]);
		}


		//Separate normalDeck
		deck = new List<string> (newDeck.Split(new char[]{','}).ToList());
		// Both lists are shuffled on their own before merging, so neither the order of regular
		// cards nor the order of selected special cards is fixed.
		specialDeckTemp = ShuffleList(specialDeckTemp);
		deck = ShuffleList(deck);

		//Check if there is anything to add to special Deck
		if (string.IsNullOrEmpty(newDeckSpecial)) {
			//Do nothing
		} else {
			//Mix the shuffled special slot cards into the deck
			List<string> specialDeck = newDeckSpecial.Split(new char[]{','}).ToList();
			specialDeck = ShuffleList(specialDeck);
			// Cards from the special slot are merged first, and the five selected special cards
			// are merged into the result after that.
			deck = ExtensionMethods.MixSpecial<string>(deck,specialDeck).ToList();
		}
		deck = ExtensionMethods.MixSpecial<string>(deck,specialDeckTemp).ToList();

		//Take 11 cards from the ends of the deck and reinsert them randomly
		List<string> endCards= new List<string>();
		// Four cards come off the front and seven off the back. The int overload of Random.Range
		// excludes its maximum, so no card is ever appended at the very end. For example, a
		// 30-card deck drops to 19 cards, and the first reinsert picks an index from 0 to 18. The
		// deck needs at least 11 cards here.
		for (int i = 0; i < 4; i++) {
			endCards.Add(deck[0]);
			deck.RemoveAt(0);
		}
		for (int i = 0; i < 7; i++) {
			endCards.Add(deck[deck.Count-1]);
			deck.RemoveAt(deck.Count-1);
		}
		for (int i = 0; i < 11; i++) {
			deck.Insert(UnityEngine.Random.Range(0,deck.Count), endCards[i]);
		}
		// The displays are refreshed with the new health and deck before the dealing coroutine
		// starts.
		UpdateMainDisplay();
		StartCoroutine(CoDealCards());
	}

	/// <summary>
	/// Spawns the questBox prefab under the "UI" object at local (0,150,0). The flags and ID are
	/// set before Setup, so Setup sees them.
	/// </summary>
	public void DisplayQuestBox(bool isDealerQuest, bool isTopQuest, int ID){
		GameObject questBox = Instantiate(Resources.Load("questBox")) as GameObject;
		questBox.transform.parent = GameObject.Find("UI").transform;
		questBox.transform.localPosition = new Vector3 (0, 150, 0);
		questBox.transform.localScale = new Vector3 (1f, 1f, 1f);
		questBox.GetComponent<questBoxController> ().isDealerQuest = isDealerQuest;
		questBox.GetComponent<questBoxController> ().isTopQuest = isTopQuest;
		questBox.GetComponent<questBoxController> ().questID = ID;
		questBox.GetComponent<questBoxController> ().Setup ();
	}

	/// <summary>
	/// Encodes a card as "type/amount". A one-character type always carries its amount, so "H" with
	/// amount 5 gives "H/5". A longer type gets the suffix only when amount is above zero, so
	/// "headhunt" with amount 0 stays "headhunt".
	/// </summary>
	string GetCardCodeForCard(GameObject card){
		cardData cD = card.GetComponent<cardData> ();
		string cardCode = cD.cardType;
		string value = cD.amount.ToString();
		if(cardCode.Length > 1){
			if(int.Parse(value) > 0){
				cardCode = cardCode + "/" + value;
			}
		}else{
			cardCode = cardCode + "/" + value;
		}
		return cardCode;
	}

	/// <summary>
	/// Uses the same encoding as GetCardCodeForCard, except that a one-character type records the
	/// larger of amount and maxAmount. For example, "M" with amount 3 and maxAmount 7 gives "M/7",
	/// and with amount 9 it gives "M/9".
	/// </summary>
	void AddCardToSoldCards(GameObject card){
		string cardCode = string.Empty;
		cardData cD = card.GetComponent<cardData> ();
		if(cD.cardType.Length > 1){
			if(cD.amount > 0){
				cardCode = cD.cardType + "/" + cD.amount;
			}else{
				cardCode = cD.cardType;
			}
		}else{
			if(cD.amount > cD.maxAmount){
				cardCode = cD.cardType + "/" + cD.amount;
			}else{
				cardCode = cD.cardType + "/" + cD.maxAmount;
			}
		}
		cardsSold.Add (cardCode);
	}

	/// <summary>
	/// Uses the same encoding as AddCardToSoldCards and appends it to cardsRemoved. A code whose
	/// type part is "M" is also added to killedMonsters.
	/// </summary>
	void AddCardToRemovedCards(GameObject card){
		string cardCode = string.Empty;
		cardData cD = card.GetComponent<cardData> ();
		if(cD.cardType.Length > 1){
			if(cD.amount > 0){
				cardCode = cD.cardType + "/" + cD.amount;
			}else{
				cardCode = cD.cardType;
			}
		}else{
			if(cD.amount > cD.maxAmount){
				cardCode = cD.cardType + "/" + cD.amount;
			}else{
				cardCode = cD.cardType + "/" + cD.maxAmount;
			}
		}
		cardsRemoved.Add(cardCode);
		string[] cardArray = cardCode.Split (new char[]{ '/' });
		if (cardArray [0] == "M") {
			killedMonsters.Add (cardCode);
			// This quest only fires outside the custom and playtest modes, and only for a monster
			// with maxAmount of 20 or more. The flag is saved before the box is shown, so it
			// happens once.
			if ((ObscuredPrefs.GetString ("gameMode") != "custom") && (ObscuredPrefs.GetString ("gameMode") != "playtest") && (card.GetComponent<cardData> ().maxAmount >= 20) && (ObscuredPrefs.GetBool ("avatarQuestTopDone2") == false)) {
				ObscuredPrefs.SetBool ("avatarQuestTopDone2", true);
				ObscuredPrefs.Save ();
				DisplayQuestBox (false, true, 2);
			}
			// A monster with maxAmount of 10 or more adds to headhuntAmount. Every table object
			// tagged "card" whose type is "headhunt" then refreshes its count.
			if (card.GetComponent<cardData> ().maxAmount >= 10) {
				headhuntAmount += 1;
			}

			foreach (GameObject tableCard in GameObject.FindGameObjectsWithTag ("card")) {
				if (tableCard.GetComponent<cardData> ().cardType == "headhunt") {
					tableCard.GetComponent<cardData> ().UpdateHeadHuntAmount ();
				}
			}
		}
	}

	/// <summary>
	/// Reads the JSON stored under "gameState" plus the game mode, in the layout that SaveGameState
	/// writes. Every value is a string: numbers go through int.Parse and flags through bool.Parse.
	/// If the "gameState" list is missing or empty, nothing is restored.
	/// </summary>
	void CreateGameState(){
		string loadState = ObscuredPrefs.GetString ("gameState" + ObscuredPrefs.GetString ("gameMode"));

		var stateJson = Json.Deserialize(loadState) as Dictionary<string, object>;

		object gameStateObject;
		List<object> gameStates = new List<object> ();
		if(stateJson.TryGetValue("gameState", out gameStateObject))
		{
			gameStates = (List<object>)gameStateObject;
		}

		if (gameStates.Count > 0) {
			// Each entry overwrites the same fields. SaveGameState writes exactly one entry.
			foreach (object stateItem in gameStates) {
				Dictionary<string, object> state = (Dictionary<string, object>)stateItem;

				deck.Clear();
				// "empty" is the marker SaveGameState writes for an empty list. Because the list
				// was cleared first, it stays empty.
				if((string)state["deck"] != "empty"){
					string deckString = (string)state["deck"];
					deck = deckString.Split(new char[]{','}).ToList();
				}
				cardsRemoved.Clear();
				if((string)state["cardsRemoved"] != "empty"){
					string cardsRem = (string)state["cardsRemoved"];
					cardsRemoved = cardsRem.Split(new char[]{','}).ToList();
				}
				killedMonsters.Clear();
				if((string)state["killedMonsters"] != "empty"){
					string kills = (string)state["killedMonsters"];
					killedMonsters = kills.Split(new char[]{','}).ToList();
				}
				cardsSold.Clear();
				if((string)state["cardsSold"] != "empty"){
					string cardsSoldString = (string)state["cardsSold"];
					cardsSold = cardsSoldString.Split(new char[]{','}).ToList();
				}
				headhuntAmount = int.Parse((string)state["headhuntAmount"]);
				gold = int.Parse((string)state["gold"]);
				redrawCost = int.Parse((string)state["redraw"]);
				// A restored run skips the first deal and shuffle. canSkip starts true and is
				// turned off below if any table slot is empty.
				firstDeal = false;
				firstShuffle = false;
				canSkip = true;
				Destroy(GameObject.Find("maskAnim"));
				banderoleOpen = true;

				specialCardsList.Clear();
				// specialCards has no "empty" marker, and each comma-separated piece is parsed as
				// an int.
				string specialCardsString = (string)state["specialCards"];
				List<string> specialCardsTemp = specialCardsString.Split(new char[]{','}).ToList();
				specialCardsList = specialCardsTemp.Select(s => int.Parse(s)).ToList();


				foreach(object playerItem in (List<object>)state["player"]){
					Dictionary<string, object> playerState = (Dictionary<string, object>)playerItem;

					playerCard.transform.localPosition = playerButton.transform.localPosition;
					playerCard.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
					// The card is snapped to the player button, and then its depth is set from the
					// saved z.
					playerCard.transform.localPosition = new Vector3(playerCard.transform.localPosition.x, playerCard.transform.localPosition.y, int.Parse((string)playerState["z"]));
					playerCard.GetComponent<playerCardController>().MoveToLayer(4);

					//Player
					health = int.Parse((string)playerState["health"]);
					maxHealth = int.Parse((string)playerState["maxHealth"]);

					//Abilities
					string reflect = (string)playerState["reflect"];
					string revive = (string)playerState["revive"];
					string bash = (string)playerState["bash"];
					string frenzy = (string)playerState["frenzy"];

					// The ability counters are added to the values the fields already hold, not
					// assigned. An icon is added for each counter above zero.
					reflectActive = reflectActive + int.Parse(reflect);
					reviveActive = reviveActive + int.Parse(revive);
					bashActive = bashActive + int.Parse(bash);
					frenzyActive = frenzyActive + int.Parse(frenzy);

					if(reflectActive  > 0){
						AddStatusIcon("reflect");
					}
					if(reviveActive > 0){
						AddStatusIcon("revive");
					}
					if(bashActive > 0){
						AddStatusIcon("bash");
					}
					if(frenzyActive > 0){
						AddStatusIcon("frenzy");
					}
				}
				// Each table slot is saved as a list of one object, and slot i is rebuilt at the
				// position of slotPos[i].
				List<List<object>> playCardsArray = new List<List<object>> ();
				playCardsArray.Add((List<object>)state["playCard0"]);
				playCardsArray.Add((List<object>)state["playCard1"]);
				playCardsArray.Add((List<object>)state["playCard2"]);
				playCardsArray.Add((List<object>)state["playCard3"]);
				List<GameObject> slotPos = new List<GameObject>(){slot0,slot1,slot2,slot3};

				for (int i = 0; i < 4; i++) {
					foreach(object slotItem in playCardsArray[i]){
						Dictionary<string, object> slotState = (Dictionary<string, object>)slotItem;

						if((string)slotState["cardType"] == "empty"){
							// An empty slot holds the shared `empty` object, not null.
							// SaveGameState tests for that same reference.
							playCards[i] = empty;
							canSkip = false;
						}else{
							GameObject card = PathologicalGames.PoolManager.Pools["Pool"].Spawn("card").gameObject;
							card.transform.parent = tableObj.transform;
							card.transform.position = slotPos[i].transform.position;
							card.transform.localScale = new Vector3(1f,1f,1f);
							card.transform.localPosition = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y, -1);
							cardData cD = card.GetComponent<cardData>();
							string cardCode = (string)slotState["cardType"];
							string[] cardFormat = cardCode.Split(new char[]{'/'});
							string typePart = string.Empty;
							// specialParticle is set when the code has no '/' or when its type
							// part is longer than one character. For example, "headhunt" and
							// "ab/3" set it, but "H/5" does not.
							if(cardFormat.Length > 1){
								typePart = cardFormat[0];
								if(typePart.Length > 1){
									cD.specialParticle = true;
								}
							}else{
								cD.specialParticle = true;
							}
							cD.cardType = cardCode;
							cD.SetupCard(string.Empty);
							// The trap is applied after SetupCard has built the card from its
							// code.
							if(bool.Parse((string)slotState["isTrapped"])) cD.Trap();
							UpdateDeckDisplay();
							if(card.GetComponent<cardData>().cardType == "headhunt"){
								card.GetComponent<cardData>().UpdateHeadHuntAmount();
							}
							playCards[i] = card;
						}
					}
				}

				// The hands use null for an empty slot instead of the `empty` placeholder, and
				// each card is placed at its hand button with the saved z.
				List<List<object>> playerHandArray = new List<List<object>> ();
				playerHandArray.Add((List<object>)state["leftHand"]);
				playerHandArray.Add((List<object>)state["rightHand"]);
				playerHandArray.Add((List<object>)state["equip"]);
				List<GameObject> slotHandPos = new List<GameObject>(){playerLeftHandButton,playerRightHandButton,playerEquipHandButton};

				for (int i = 0; i < 3; i++) {
					foreach(object handItem in playerHandArray[i]){
						Dictionary<string, object> handState = (Dictionary<string, object>)handItem;

						if((string)handState["cardType"] == "empty"){
							switch(i){
							case 0: leftHand = null;break;
							case 1: rightHand = null;break;
							case 2: equip = null;break;
							}
						}else{
							GameObject card = PathologicalGames.PoolManager.Pools["Pool"].Spawn("card").gameObject;
							card.transform.parent = tableObj.transform;
							card.transform.position = slotHandPos[i].transform.position;
							card.transform.localScale = new Vector3(1f,1f,1f);
							card.transform.localPosition = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y, int.Parse((string)handState["z"]));
							cardData cD = card.GetComponent<cardData>();
							string cardCode =(string)handState["cardType"];
							string[] cardFormat = cardCode.Split(new char[]{'/'});
							string typePart = string.Empty;
							if(cardFormat.Length > 1){
								typePart = cardFormat[0];
								if(typePart.Length > 1){
									cD.specialParticle = true;
								}
							}else{
								cD.specialParticle = true;
							}
							cD.cardType = cardCode;
							cD.SetupCard(string.Empty);
							UpdateDeckDisplay();
							if(card.GetComponent<cardData>().cardType == "headhunt"){
								card.GetComponent<cardData>().UpdateHeadHuntAmount();
							}

							switch(i){
							case 0: leftHand = card;break;
							case 1: rightHand = card;break;
							case 2: equip = card;break;
							}
							// Cards that were queued for removal when the game was saved are
							// queued again.
							if(bool.Parse((string)handState["playedCardsToRemove"]) == true){
								switch(i){
								case 0: playedCardsToRemove.Add(leftHand);break;
								case 1: playedCardsToRemove.Add(rightHand);break;
								case 2: playedCardsToRemove.Add(equip);break;
								}
							}

							// In the left or right hand, an "H" or "D" card with amount 0 is
							// deactivated. In the equip slot, only "D" is checked.
							if(i == 0 || i == 1){
								if(cD.cardType == "H" || cD.cardType == "D"){
									if(cD.amount == 0){
										cD.DeactivateCard();
									}
								}
							}
							if(i == 2){
								if(cD.cardType == "D"){
									if(cD.amount == 0){
										cD.DeactivateCard();
									}
								}
							}
						}
					}
				}
			}
			UpdateMainDisplay();
			UpdateDeckDisplay();
			// After restoring, the pause button bounces in to local (475,8) and its collider is
			// enabled.
			iTween.MoveTo(pauseBtnObj,iTween.Hash(
				"x", 475,
				"y", 8,
				"islocal",true,
				"easeType", "easeOutBounce",
				"time",1f
			));
			pauseBtnObj.GetComponent<BoxCollider>().enabled = true;
			StartCoroutine(CoKeeperSaveGame());
		}
	}
		
	/// <summary>
	/// After 0.1 s the keeper goes idle and refreshes its card stack. "alchiShuffle" plays only
	/// when activeDealer is 1 and energySave is off; otherwise "hoerniShuffle" plays. After another
	/// 0.2 s the room check starts.
	/// </summary>
	IEnumerator CoKeeperSaveGame(){
		yield return new WaitForSeconds(0.1f);
		keeper.PlayAnimation("idle");
		keeper.UpdateCardStack();
		if(activeDealer == 1 && !ObscuredPrefs.GetBool("energySave")){
			audioPlayer.PlaySound("alchiShuffle");
		}else{
			audioPlayer.PlaySound("hoerniShuffle");
		}
		yield return new WaitForSeconds(0.2f);
		StartCoroutine (CoCheckIfRoomIsComplete());
	}

	void SaveGameState(){
		// The JSON is built by string concatenation, and every value is quoted as a string to
		// match the parsing in CreateGameState.
		string json = "{\"gameState\": [{";
		json += "\"deck\":\"";
		// An empty list is written as "empty", and a filled list as its codes joined by commas
		// with no trailing comma.
		if (deck.Count > 0) {
			for (int i = 0; i < deck.Count; i++) {
				json += deck [i];
				if (i != deck.Count - 1) {
					json += ",";
				}
			}
		} else {
			json += "empty";
		}
		json += "\",";

		json += "\"cardsRemoved\":\"";
		if (cardsRemoved.Count > 0) {
			for (int i = 0; i < cardsRemoved.Count; i++) {
				json += cardsRemoved [i];
				if (i != cardsRemoved.Count - 1) {
					json += ",";
				}
			}
		} else {
			json += "empty";
		}
		json += "\",";

		json += "\"cardsSold\":\"";
		if (cardsSold.Count > 0) {
			for (int i = 0; i < cardsSold.Count; i++) {
				json += cardsSold [i];
				if (i != cardsSold.Count - 1) {
					json += ",";
				}
			}
		} else {
			json += "empty";
		}
		json += "\",";

		json += "\"killedMonsters\":\"";
		if (killedMonsters.Count > 0) {
			for (int i = 0; i < killedMonsters.Count; i++) {
				json += killedMonsters [i];
				if (i != killedMonsters.Count - 1) {
					json += ",";
				}
			}
		} else {
			json += "empty";
		}
		json += "\",";

		json += "\"headhuntAmount\":\"";
		json += headhuntAmount;
		json += "\",";

		json += "\"gold\":\"";
		json += gold;
		json += "\",";

		json += "\"streak\":\"";
		// streak, layer, amount and maxAmount are written here, but CreateGameState does not read
		// them back. Cards are rebuilt from the card code alone.
		json += ObscuredPrefs.GetInt("streak");
		json += "\",";

		json += "\"redraw\":\"";
		json += redrawCost;
		json += "\",";
		json += "\"specialCards\":\"";
		// Unlike the lists above, an empty specialCardsList writes an empty string.
		for (int i = 0; i < specialCardsList.Count; i++) {
			json += specialCardsList [i];
			if (i != specialCardsList.Count - 1) {
				json += ",";
			}
		}
		json += "\",";
		json += "\"player\":[{";

		json += "\"health\":\"";
		json += health;
		json += "\",";

		json += "\"maxHealth\":\"";
		json += maxHealth;
		json += "\",";

		json += "\"reflect\":\"";
		json += reflectActive;
		json += "\",";

		json += "\"revive\":\"";
		json += reviveActive;
		json += "\",";

		json += "\"bash\":\"";
		json += bashActive;
		json += "\",";

		json += "\"frenzy\":\"";
		json += frenzyActive;
		json += "\",";

		json += "\"z\":\"";
		json += playerCard.transform.localPosition.z;
		json += "\",";

		json += "\"layer\":\"";
		json += playerCard.GetComponent<tk2dSprite>().SortingOrder;
		json += "\"}],";

		for (int i = 0; i < 4; i++) {
			json += "\"playCard" + i + "\":[{";
			json += "\"cardType\":\"";
			// The `empty` placeholder is compared by reference. An empty slot still writes all
			// four keys.
			if (playCards [i] != empty) {
				json += GetCardCodeForCard (playCards [i]) + "\",";
			} else {
				json += "empty\",";
			}

			json += "\"isTrapped\":\"";
			if (playCards [i] != empty) {
				json += playCards [i].GetComponent<cardData> ().isTrapped + "\",";
			} else {
				json += "false\",";
			}

			json += "\"amount\":\"";
			if (playCards [i] != empty) {
				json += playCards [i].GetComponent<cardData> ().amount + "\",";
			} else {
				json += "empty\",";
			}

			json += "\"maxAmount\":\"";
			if (playCards [i] != empty) {
				json += playCards [i].GetComponent<cardData> ().maxAmount + "\"}],";
			} else {
				json += "empty\"}],";
			}
		}

		json += "\"leftHand\":[{";
		// A missing hand card writes only cardType "empty", and that is the only key the loader
		// reads before it branches.
		if (leftHand != null) {
			json += "\"cardType\":\"";
			json += GetCardCodeForCard (leftHand) + "\",";
			json += "\"amount\":\"";
			json += leftHand.GetComponent<cardData> ().amount + "\",";
			json += "\"maxAmount\":\"";
			json += leftHand.GetComponent<cardData> ().maxAmount + "\",";
			if (playedCardsToRemove.Contains (leftHand)) {
				json += "\"playedCardsToRemove\":\"";
				json += "true\",";
			} else {
				json += "\"playedCardsToRemove\":\"";
				json += "false\",";
			}
			json += "\"z\":\"";
			json += leftHand.transform.localPosition.z;
		} else {
			json += "\"cardType\":\"";
			json += "empty";
		}
		json += "\"}],";

		json += "\"rightHand\":[{";
		if (rightHand != null) {
			json += "\"cardType\":\"";
			json += GetCardCodeForCard (rightHand) + "\",";
			json += "\"amount\":\"";
			json += rightHand.GetComponent<cardData> ().amount + "\",";
			json += "\"maxAmount\":\"";
			json += rightHand.GetComponent<cardData> ().maxAmount + "\",";
			if (playedCardsToRemove.Contains (rightHand)) {
				json += "\"playedCardsToRemove\":\"";
				json += "true\",";
			} else {
				json += "\"playedCardsToRemove\":\"";
				json += "false\",";
			}
			json += "\"z\":\"";
			json += rightHand.transform.localPosition.z;
		} else {
			json += "\"cardType\":\"";
			json += "empty";
		}
		json += "\"}],";

		json += "\"equip\":[{";
		if (equip != null) {
			json += "\"cardType\":\"";
			json += GetCardCodeForCard (equip) + "\",";
			json += "\"amount\":\"";
			json += equip.GetComponent<cardData> ().amount + "\",";
			json += "\"maxAmount\":\"";
			json += equip.GetComponent<cardData> ().maxAmount + "\",";
			if (playedCardsToRemove.Contains (equip)) {
				json += "\"playedCardsToRemove\":\"";
				json += "true\",";
			} else {
				json += "\"playedCardsToRemove\":\"";
				json += "false\",";
			}
			json += "\"z\":\"";
			json += equip.transform.localPosition.z;
		} else {
			json += "\"cardType\":\"";
			json += "empty";
		}
		json += "\"}]";
		json += "}]}";

		// The key is suffixed with the game mode, so each mode keeps its own save. The matching
		// "gameStateSaved" flag is set, and Save writes both to storage.
		ObscuredPrefs.SetString("gameState" + ObscuredPrefs.GetString ("gameMode"), json);
		ObscuredPrefs.SetBool ("gameStateSaved" + ObscuredPrefs.GetString ("gameMode"), true);
		ObscuredPrefs.Save ();
	}

	/// <summary>
	/// One second after start, the first tutorial bubble is shown, the step is set to 1 and the
	/// analytics event is sent.
	/// </summary>
	IEnumerator CoStartTutorial(){
		yield return new WaitForSeconds(1f);
		CreateTutorialBubble (LanguageManager.GetText ("tutorial.step1"), 0f, -430f);
		tutorialStep = 1;
		canAdvancedTutorial = true;
		GA.API.Design.NewEvent("tutorial:Step1");
	}

	/// <summary>
	/// Always opens the pause menu. Pause does the same only when cardTapedOn is null.
	/// </summary>
	public void OpenPause(){
		audioPlayer.PlaySound ("button1");
		canTap = false;
		StartCoroutine (CoPause());
	}

	void Pause(){
		if (cardTapedOn == null) {
			audioPlayer.PlaySound ("button1");
			canTap = false;
			StartCoroutine (CoPause ());
		}
	}

	void DisablePauseButton(){
		pauseBtnObj.GetComponent<BoxCollider> ().enabled = false;
	}

	void EnablePauseButton(){
		pauseBtnObj.GetComponent<BoxCollider> ().enabled = true;
	}

	/// <summary>
	/// The menu is created only if no object named "pauseMenu" exists. It is given that name so
	/// that a later call finds it and does nothing. The pause button is moved into the menu at
	/// local y -1845, which cancels the menu's own 1845 offset, and its collider is turned off.
	/// </summary>
	IEnumerator CoPause(){
		if (!GameObject.Find ("pauseMenu")) {
			GameObject pauseMenu = Instantiate (Resources.Load ("pauseMenu")) as GameObject;
			pauseMenu.transform.parent = scalerObj.transform;
			pauseMenu.transform.localScale = new Vector3 (1f, 1f, 1f);
			pauseMenu.transform.localPosition = new Vector3 (0f, 1845f, 0f);
			pauseMenu.name = "pauseMenu";

			GameObject btnPause = pauseBtnObj;
			btnPause.GetComponent<BoxCollider> ().enabled = false;
			btnPause.transform.parent = pauseMenu.transform;
			btnPause.transform.localPosition = new Vector3 (475, -1845, btnPause.transform.localPosition.z);
			btnPause.GetComponent<batController> ().Active ();
		}
		yield return new WaitForSeconds (0.01f);
	}

	/// <summary>
	/// The first icon sits at (-105,171) on the player card. Each later icon is placed 35 to the
	/// right of the last one in the list, so the third is at x -35. Icons grow from scale zero with
	/// a bounce. The particle object is created once under a fixed name, and later first icons turn
	/// its emission back on at 6.
	/// </summary>
	void AddStatusIcon(string ability){
		if (statusIcons.Count > 0) {
			GameObject icon = Instantiate (Resources.Load ("statusIcon")) as GameObject;
			icon.transform.parent = playerCard.transform;
			icon.transform.localScale = new Vector3 (0f, 0f, 0f);
			icon.GetComponent<tk2dSprite> ().SetSprite ("status" + ability);
			icon.transform.localPosition = new Vector3 (statusIcons [statusIcons.Count - 1].transform.localPosition.x + 35f, statusIcons [statusIcons.Count - 1].transform.localPosition.y, 0f);
			icon.name = ability;
			statusIcons.Add (icon);
			iTween.ScaleTo (icon, iTween.Hash (
				"x", 1,
				"y", 1,
				"z", 1,
				"islocal", true,
				"easeType", iTween.EaseType.easeOutBounce,
				"time", 0.8f
			));
		} else {
			GameObject icon = Instantiate (Resources.Load ("statusIcon")) as GameObject;
			icon.transform.parent = playerCard.transform;
			icon.transform.localScale = new Vector3 (0f, 0f, 0f);
			icon.transform.localPosition = new Vector3 (-105, 171, 0);
			icon.GetComponent<tk2dSprite> ().SetSprite ("status" + ability);
			icon.name = ability;

			statusIcons.Add (icon);

			if (!GameObject.Find ("statusIconParticles")) {
				GameObject particles = Instantiate (Resources.Load ("specialCardParticle")) as GameObject;
				particles.transform.parent = playerCard.transform;
				particles.transform.localScale = new Vector3 (1f, 1f, 1f);
				particles.transform.localPosition = new Vector3 (0, 0, 0);
				particles.name = "statusIconParticles";
				particles.GetComponent<SortingLayerExposed> ().order = 9;
				particles.GetComponent<SortingLayerExposed> ().UpdateOrder ();
			} else {
				GameObject.Find ("statusIconParticles").GetComponent<ParticleSystem> ().emissionRate = 6f;
			}

			iTween.ScaleTo (icon, iTween.Hash (
				"x", 1,
				"y", 1,
				"z", 1,
				"islocal", true,
				"easeType", iTween.EaseType.easeOutBounce,
				"time", 0.8f
			));
		}
	}

	void RemoveStatusIcon(string ability){
		GameObject iconToRemove = null;
		// The loop keeps overwriting, so the last icon whose name matches the ability is removed.
		foreach (GameObject icon in statusIcons) {
			if(icon.name == ability){
				iconToRemove = icon;
			}
		}
		statusIcons.Remove(iconToRemove);
		StartCoroutine (CoRemoveIcon(iconToRemove));
	}

	/// <summary>
	/// The icon's alpha fades to 0 over 0.15 s and the icon is destroyed at 0.2 s. The remaining
	/// icons then slide to x = -105 + i*35 to close the gap; for example, removing the first of
	/// three moves the others to -105 and -70. When no icons are left, particle emission is set to
	/// 0.
	/// </summary>
	IEnumerator CoRemoveIcon(GameObject icon){
		tk2dSprite sprite = icon.GetComponent<tk2dSprite> ();
		Holoville.HOTween.HOTween.To(sprite, 0.15f, new Holoville.HOTween.TweenParms().Prop("color", new Color(sprite.color.r,sprite.color.g,sprite.color.b, 0)));
		yield return new WaitForSeconds(0.2f);
		Destroy (icon);

		if (statusIcons.Count > 0) {
			for (int i = 0; i < statusIcons.Count; i++) {
				if(i == 0){
					iTween.MoveTo(statusIcons[i],iTween.Hash(
						"x",-105,
						"y",171,
						"islocal",true,
						"easeType", iTween.EaseType.easeOutCirc,
						"time",0.3f
					));
				}else{
					iTween.MoveTo(statusIcons[i],iTween.Hash(
						"x",-105 + i * 35,
						"y",171,
						"islocal",true,
						"easeType", iTween.EaseType.easeOutCirc,
						"time",0.3f
					));
				}
			}
		} else {
			if (GameObject.Find ("statusIconParticles")) {
				GameObject.Find ("statusIconParticles").GetComponent<ParticleSystem> ().emissionRate = 0f;
			}
		}
	}
}
