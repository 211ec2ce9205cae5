/*
 * Part of the game controller that builds and shuffles the draw deck, refreshes the on-screen
 * counters, and drives short-lived visual feedback: screen shake, floating text, slot highlights
 * and the card tooltip. ShuffleDeck fills the shared deck list, and UpdateDeckDisplay then shows
 * its count. The highlight, floater and tooltip code spawns objects from the "Pool" pool or from
 * Resources and despawns or destroys them later through coroutines. Sort orders come from
 * GetNextHighestSortLayer, which looks at every object tagged "card", so new overlays draw above
 * the cards present at that moment. The shared fields cardHighlight, currentHighlightSlot and
 * tooltip each hold one live object at a time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Holoville.HOTween;
using CodeStage.AntiCheat.ObscuredTypes;
using PathologicalGames;



public partial class gameController : MonoBehaviour {

	/// <summary>
	/// Shows the redraw cost and the number of cards left in the deck, and fades the knife icon and
	/// deck label to full opacity when canSkip is set and to 0.3 alpha otherwise. In tutorial mode
	/// the fade only runs from tutorial step 24 on, so earlier steps keep whatever alpha the icon
	/// already has.
	/// </summary>
	void UpdateDeckDisplay() {
		string redrawCostText;
		// With redrawCost 3, the label reads "%-3".
		redrawCostText = "%-" + redrawCost;
		var knifeSprite = knifeIcon.GetComponent<tk2dSprite>();
		var cTextDeck = textDeck.GetComponent<tk2dTextMesh>();
		if (canSkip) {
			if (ObscuredPrefs.GetString ("gameMode") == "tutorial") {
				if (tutorialStep >= 24) {
					Holoville.HOTween.HOTween.To (knifeSprite, 0.3f, "color", new Color (knifeSprite.color.r, knifeSprite.color.g, knifeSprite.color.b, 1.0f));
					Holoville.HOTween.HOTween.To (cTextDeck, 0.3f, "color", new Color (cTextDeck.color.r, cTextDeck.color.g, cTextDeck.color.b, 1.0f));
				}
			} else {
				Holoville.HOTween.HOTween.To (knifeSprite, 0.3f, "color", new Color (knifeSprite.color.r, knifeSprite.color.g, knifeSprite.color.b, 1.0f));
				Holoville.HOTween.HOTween.To (cTextDeck, 0.3f, "color", new Color (cTextDeck.color.r, cTextDeck.color.g, cTextDeck.color.b, 1.0f));
			}

		} else {
			if (ObscuredPrefs.GetString ("gameMode") == "tutorial") {
				if (tutorialStep >= 24) {
					Holoville.HOTween.HOTween.To (knifeSprite, 0.3f, "color", new Color (knifeSprite.color.r, knifeSprite.color.g, knifeSprite.color.b, 0.3f));
					Holoville.HOTween.HOTween.To (cTextDeck, 0.3f, "color", new Color (cTextDeck.color.r, cTextDeck.color.g, cTextDeck.color.b, 0.3f));
				}
			} else {
				Holoville.HOTween.HOTween.To (knifeSprite, 0.3f, "color", new Color (knifeSprite.color.r, knifeSprite.color.g, knifeSprite.color.b, 0.3f));
				Holoville.HOTween.HOTween.To (cTextDeck, 0.3f, "color", new Color (cTextDeck.color.r, cTextDeck.color.g, cTextDeck.color.b, 0.3f));
			}
		}
		// The text is assigned and then Commit is called, because tk2dTextMesh does not rebuild
		// its mesh until Commit runs.
		textDeck.GetComponent<tk2dTextMesh> ().text = redrawCostText;
		textDeck.GetComponent<tk2dTextMesh> ().Commit ();



		textMainDisplay.GetComponent<tk2dTextMesh> ().text = deck.Count.ToString ();
		textMainDisplay.GetComponent<tk2dTextMesh> ().Commit ();
	}

	/// <summary>
	/// Writes health as "health/maxHealth" and the gold amount, but only when both text objects are
	/// assigned.
	/// </summary>
	public void UpdateMainDisplay() {
		if (textPlayerHp && textPlayerGold) {
			textPlayerHp.GetComponent<tk2dTextMesh> ().text = health + "/" + maxHealth;
			textPlayerHp.GetComponent<tk2dTextMesh> ().Commit ();
			
			textPlayerGold.GetComponent<tk2dTextMesh> ().text = gold.ToString ();
			textPlayerGold.GetComponent<tk2dTextMesh> ().Commit ();
		}

		// Awards a one-time quest once health reaches 25 or more, outside custom and playtest
		// modes. The flag is saved before the quest box is shown, so later calls skip this block.
		if (ObscuredPrefs.GetString ("gameMode") != "custom" &&
			ObscuredPrefs.GetString ("gameMode") != "playtest" &&
		    !ObscuredPrefs.GetBool ("avatarQuestTopDone3") && health >= 25) {
			ObscuredPrefs.SetBool ("avatarQuestTopDone3", true);
			ObscuredPrefs.Save ();
			DisplayQuestBox (false, true, 3);
		}
	}

	/// <summary>
	/// Rebuilds the deck from scratch: it picks five special cards, logs them to analytics, creates
	/// 30 suit cards, adds nine player magic cards and five enemy magic cards chosen at random from
	/// nine, and combines them with Mix. It overwrites deck, specialCardsSelected and
	/// specialCardsList.
	/// </summary>
	void ShuffleDeck() {
		specialCardsSelected.Clear ();
		specialCardsList.Clear();
		List<string> specialCardsUnlock = new List<string>();
		List<string> specialCardsFinal = new List<string> ();

		if (ObscuredPrefs.GetString ("gameMode") == "normal") {

			// specialCardUnlocked is a comma-separated flag list whose position x matches
			// specialCardTypes.cardTypes[x]. A "1" there means that card type is unlocked.
			specialCardsUnlock = ObscuredPrefs.GetString ("specialCardUnlocked").Split (',').ToList ();
			for (int x = 0; x < specialCardsUnlock.Count; x++) {
				if (specialCardsUnlock[x] == "1" ) {
					specialCardsFinal.Add(specialCardTypes.cardTypes[x]);
				}
			}

			// Draws five distinct unlocked cards. Each pick is removed from specialCardsFinal so
			// it cannot be drawn again, and the matching cardTypes index is stored alongside the
			// name.
			for (int x = 0; x < 5; x++) {
	            int randSpecial = UnityEngine.Random.Range(0, specialCardsFinal.Count);
				specialCardsSelected.Add(specialCardsFinal[randSpecial]);
				specialCardsList.Add(specialCardTypes.cardTypes.IndexOf(specialCardsFinal[randSpecial]));
				specialCardsFinal.Remove(specialCardsFinal[randSpecial]);
			}
		} else if (ObscuredPrefs.GetString ("gameMode") == "constructed") {

			// In constructed mode, specialCardsSelected in prefs holds comma-separated cardTypes
			// indexes, and the first five of them are used in order.
			specialCardsUnlock = ObscuredPrefs.GetString ("specialCardsSelected").Split (',').ToList ();

			for (int x = 0; x < 5; x++) {
				specialCardsSelected.Add(specialCardTypes.cardTypes[int.Parse(specialCardsUnlock[x])]);
				specialCardsList.Add(specialCardTypes.cardTypes.IndexOf(specialCardTypes.cardTypes[int.Parse(specialCardsUnlock[x])]));
			}
		}

		// The indexes are sorted ascending so the analytics events below are sent in cardTypes
		// order, whatever order the cards were drawn in.
		specialCardsList.Sort();
		
		foreach (int selectedCard in specialCardsList)
		{
			GA.API.Design.NewEvent("game:specialcard:"+specialCardTypes.cardTypes[selectedCard]);
		}

		deck.Clear ();

		// The clubs and spades run 2 to 7 and the diamonds and hearts run 2 to 10, for 30 cards in
		// all.
		deck = new List<string> { "C/2", "C/3", "C/4", "C/5", "C/6", "C/7"
			, "S/2", "S/3", "S/4", "S/5", "S/6", "S/7"
			, "D/*/2", "D/*/3", "D/4", "D/5", "D/6", "D/7", "D/8", "D/9", "D/10"
			, "H/*/2", "H/*/3", "H/4", "H/5", "H/6", "H/7", "H/8", "H/9", "H/10" };
		
		List<string> playerMagicCards;
		playerMagicCards = new List<string> { "M/2", "M/3", "M/4", "M/5", "M/6", "M/7", "M/8", "M/9", "M/*/10" };
		
		List<string> enemyMagicCards;
		
		enemyMagicCards = new List<string> { "M/*/10", "M/2", "M/3", "M/4", "M/5", "M/6", "M/7", "M/8", "M/9"};
		
		List<string> enemyBonusMagicCards;
		
		
		enemyBonusMagicCards = new List<string> ();
		
		// Picks five of the nine enemy magic cards without replacement, removing each pick so none
		// repeats.
		for (int x = 0; x < 5; x++)
		{
			int randMagic = UnityEngine.Random.Range(0,enemyMagicCards.Count);
			enemyBonusMagicCards.Add(enemyMagicCards[randMagic]);
			enemyMagicCards.RemoveAt(randMagic);
		}
		
		playerMagicCards = ShuffleList(playerMagicCards);
		enemyBonusMagicCards = ShuffleList(enemyBonusMagicCards);

		// ShuffleList shuffles in place and returns the same list, so these assignments keep the
		// same instances.
		specialCardsSelected = ShuffleList (specialCardsSelected);
		deck = ShuffleList (deck);
		
		deck = deck.Mix (playerMagicCards).ToList ();
		
		foreach (var card in enemyBonusMagicCards) {
			// Random.Range with int arguments excludes the upper bound. With 39 cards, for
			// example, the index runs from 0 to 33, so at least six cards follow each inserted
			// enemy card.
			deck.Insert (UnityEngine.Random.Range (0, deck.Count-5), card);
		}

		deck = deck.Mix (specialCardsSelected).ToList ();
	}

	/// <summary>
	/// Returns the elements of lista followed by those of listb. Concat evaluates lazily, so
	/// nothing is copied until the result is enumerated.
	/// </summary>
	static IEnumerable<T> MergeLists<T>(
		IEnumerable<T> lista, IEnumerable<T> listb)
	{
		
		return lista.Concat(listb);			
	}

	/// <summary>
	/// Shuffles by swapping each position n with a random position from n to the end, like a
	/// Fisher-Yates pass. For a 4-item list at n = 1, k falls between 1 and 3. The caller's list is
	/// modified in place.
	/// </summary>
	List<string> ShuffleList(List<string> listToShuffle)
	{
		System.Random random = new System.Random();
		int k = 0;
		// loop through the list to shuffle
		for (int n = 0; n < listToShuffle.Count; n++) {
			// next random item to swap with (random item ranges from current item to end of list)
			k = n + random.Next() % (listToShuffle.Count - n);
			string temp = listToShuffle[n];
			// swap current item with random item
			listToShuffle[n] = listToShuffle[k];
			listToShuffle[k] = temp;
		}
		return listToShuffle;
	}

	/// <summary>
	/// Starts a shake of the scalerObj root. Shake ignores the request while another shake is
	/// already running.
	/// </summary>
	public void ShakeScreen(float mag, float dur)
	{
		StartCoroutine(Shake(mag, dur));
	}

	IEnumerator Shake (float magnitude, float duration)
	{
		// canShake stays false for the whole shake. A second shake would otherwise record the
		// already displaced position as its rest position and leave the root offset.
		if (canShake) {
		GameObject anker = scalerObj;
		float elapsed = 0.0f;
		canShake = false;

		Vector3 originalPos = anker.transform.localPosition;

		while (elapsed < duration) {

			elapsed += Time.deltaTime;          
			
			float percentComplete = elapsed / duration;         
			// The shake keeps full strength for the first 75% of its duration and then falls off
			// linearly to zero. At 87.5%, 4 × 0.875 − 3 = 0.5, so the damper is 0.5.
			float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
			
			// map value to [-1, 1]
			float x = UnityEngine.Random.value * 2.0f - 1.0f;
			float y = UnityEngine.Random.value * 2.0f - 1.0f;
			x *= magnitude * damper;
			y *= magnitude * damper;
			
			// Only x and y are offset, and z keeps its original value so the draw depth does not
			// change.
			anker.transform.localPosition = new Vector3(originalPos.x + x, originalPos.y + y, originalPos.z);
			yield return null;
		}
		
			 // Restores the exact starting position, because the last random offset is rarely
			 // zero.
			 anker.transform.localPosition = originalPos;
			canShake = true;
		}
	}

	/// <summary>
	/// Spawns a pooled floater under scalerObj, places it at the card, 60 units lower for the
	/// player card, and hands it the text. removeFloater displays the floater through
	/// CreateFloater, using the layer set just before.
	/// </summary>
	void CreateFloaterAtCard(GameObject card, String text) {
		
		GameObject floater = PoolManager.Pools ["Pool"].Spawn ("floater").gameObject;
		floater.transform.parent = scalerObj.transform;
		floater.transform.localScale = new Vector3 (1, 1, 1);
		
		if (card == playerCard) {
			floater.transform.position = new Vector3 (card.transform.position.x, card.transform.position.y-60, -1);
		} else {
			floater.transform.position = new Vector3 (card.transform.position.x, card.transform.position.y, -1);
		}
		
		// After positioning in world space, local z is reset to 0 so the floater sits in the plane
		// of scalerObj.
		floater.transform.localPosition = new Vector3 (floater.transform.localPosition.x, floater.transform.localPosition.y, 0);
		floater.GetComponent<removeFloater>().floaterText = text;
		
		GameObject[] floaters = GameObject.FindGameObjectsWithTag ("floater");
		int layer = 0;
		bool match = false;

		foreach (GameObject thisFloater in floaters) {
			if (thisFloater.GetComponent<tk2dTextMesh>().SortingOrder > layer) {
				layer = thisFloater.GetComponent<tk2dTextMesh>().SortingOrder;
			}
		}

		if (match) {
			floater.GetComponent<removeFloater>().layer = layer + 12;
		} else {
			floater.GetComponent<removeFloater>().layer = GetNextHighestSortLayer()+12;
		}
		floater.GetComponent<removeFloater>().CreateFloater();
	}

	/// <summary>
	/// Same as the two-argument floater, except non-player cards get the text 120 units above the
	/// card.
	/// </summary>
	void CreateFloaterAtCard(GameObject card, String text, bool isDiscard) {
		GameObject floater = PoolManager.Pools ["Pool"].Spawn ("floater").gameObject;
		
		floater.transform.parent = scalerObj.transform;
		floater.transform.localScale = new Vector3 (1, 1, 1);
		
		if (card == playerCard) {
			floater.transform.position = new Vector3 (card.transform.position.x, card.transform.position.y - 60, -1);
		} else {
			floater.transform.position = new Vector3 (card.transform.position.x, card.transform.position.y + 120, -1);
		}
		
		floater.transform.localPosition = new Vector3 (floater.transform.localPosition.x, floater.transform.localPosition.y, 0);
		floater.GetComponent<removeFloater>().floaterText = text;
		
		GameObject[] floaters = GameObject.FindGameObjectsWithTag ("floater");
		int layer = 0;
		bool match = false;
		
		foreach (GameObject thisFloater in floaters) {
			if (thisFloater.GetComponent<tk2dTextMesh>().SortingOrder > layer) {
				layer = thisFloater.GetComponent<tk2dTextMesh>().SortingOrder;
			}
		}
		
		if (match) {
			floater.GetComponent<removeFloater> ().layer = layer + 1;
		} else {
			floater.GetComponent<removeFloater>().layer = 99;
		}
		floater.GetComponent<removeFloater>().CreateFloater();
	}

	/// <summary>
	/// Places the floater at a caller-chosen vertical offset from the card, whichever card it is.
	/// </summary>
	void CreateFloaterAtCard(GameObject card, String text, int offset) {
		GameObject floater = PoolManager.Pools ["Pool"].Spawn ("floater").gameObject;
		floater.transform.parent = scalerObj.transform;
		floater.transform.localScale = new Vector3 (1, 1, 1);
		
		floater.transform.position = new Vector3 (card.transform.position.x, card.transform.position.y + offset, -1);

		floater.transform.localPosition = new Vector3 (floater.transform.localPosition.x, floater.transform.localPosition.y, 0);
		floater.GetComponent<removeFloater>().floaterText = text;
		
		GameObject[] floaters = GameObject.FindGameObjectsWithTag ("floater");
		int layer = 0;
		bool match = false;
		
		foreach (GameObject thisFloater in floaters) {
			if (thisFloater.GetComponent<tk2dTextMesh>().SortingOrder > layer) {
				layer = thisFloater.GetComponent<tk2dTextMesh>().SortingOrder;
			}
		}
		
		if (match) {
			floater.GetComponent<removeFloater> ().layer = layer + 1;
		} else {
			floater.GetComponent<removeFloater> ().layer = 99;
		}
		floater.GetComponent<removeFloater>().CreateFloater();
	}

	/// <summary>
	/// Slides the active magic card back down 20 local units over 0.3 s and then clears
	/// activeMagicHand. The position is read before the field is cleared, and the method expects
	/// activeMagicHand to be set.
	/// </summary>
	void DeselectMagicCard() {
		print ("deselect magic");
		iTween.MoveTo(activeMagicHand, iTween.Hash(
			"x", activeMagicHand.transform.localPosition.x,
			"y", activeMagicHand.transform.localPosition.y - 20,
			"islocal", true,
			"time", 0.3f
			));
		
		activeMagicHand = null;
	}
	
	/// <summary>
	/// Replaces every playCards entry that refers to card with the empty placeholder, so duplicates
	/// are cleared too and the array keeps its length.
	/// </summary>
	void PlayCardsRemove(GameObject card) {
		
		for (int i = 0; i < playCards.Length; i++) {
			if (playCards [i] == card) {
				playCards [i] = empty;
			}
		}
	}

	/// <summary>
	/// Returns the highest sprite SortingOrder among objects tagged "card", plus 10, and never less
	/// than 20. For orders 10, 11 and 15 it returns 25, and with no card sprites it returns 20.
	/// </summary>
	public int GetNextHighestSortLayer() {
		GameObject[] cards = GameObject.FindGameObjectsWithTag ("card");
		int nextHighest = 20;
		
		foreach (var card in cards) {
			if (card.GetComponent<tk2dSprite> () && card.GetComponent<tk2dSprite> ().SortingOrder+10 > nextHighest) {
				nextHighest = card.GetComponent<tk2dSprite> ().SortingOrder+10;
			}
		}
		
		return nextHighest;
	}
	
	/// <summary>
	/// First numbers every card sprite from 10 upward in FindGameObjectsWithTag order, then asks
	/// each card to move to the next highest layer.
	/// </summary>
	void ResetSortingLayers() {
		
		GameObject[] cards = GameObject.FindGameObjectsWithTag ("card");
		
		int i = 10;
		
		foreach (var card in cards) {
			if (card.GetComponent<tk2dSprite>()) {
				card.GetComponent<tk2dSprite>().SortingOrder = i;
				i++;
			}
		}

		foreach (var card in cards) {
			if (card.GetComponent<tk2dSprite>()) {

				// GetNextHighestSortLayer is called again for each card, so it reflects any layer
				// change made to the cards handled before it.
				card.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
			}
		}
	}

	/// <summary>
	/// Spawns a pooled highlight on slot and fades it in from alpha 0 over 0.1 s. The prefab
	/// depends on the slot: shop for discard, banderole for deckBg, slot highlight for hand buttons
	/// and slots 0 to 3, and deckLeft for scalerObj. The later checks win, so scalerObj always gets
	/// deckLeft. Only the newest highlight is kept in the cardHighlight field.
	/// </summary>
	void CreateHighlightAt(GameObject slot, int layer) {

		string highlightPrefab = "cardHighlight";
		
		if (slot == discard) {
			highlightPrefab = "shopHighlight";
		}

		if (slot == GameObject.Find("deckBg")) {
			highlightPrefab = "banderoleHighlight";
		}
		
		if (slot == playerLeftHandButton
			|| slot == playerRightHandButton
		    || slot == playerEquipHandButton
		    || slot == slot0
		    || slot == slot1
		    || slot == slot2
		    || slot == slot3) {
			highlightPrefab = "slotHighlight";
		}

		if (slot == scalerObj) {
			highlightPrefab = "deckLeft";
		}
		
		// In this branch highlightPrefab is always deckLeft. Its sprites sit on the children,
		// while the sorting and particle components sit on the grandchildren. Every grandchild
		// must have both components.
		if (slot == scalerObj) {

			if (highlightPrefab == "cardHighlight") {
				cardHighlight = PoolManager.Pools ["Pool"].Spawn ("cardHighlight").gameObject;
			} else if (highlightPrefab == "slotHighlight") {
				cardHighlight = PoolManager.Pools ["Pool"].Spawn ("slotHighlight").gameObject;
			} else if (highlightPrefab == "shopHighlight") {
				cardHighlight = PoolManager.Pools ["Pool"].Spawn ("shopHighlight").gameObject;
			} else if (highlightPrefab == "banderoleHighlight") {
				cardHighlight = PoolManager.Pools ["Pool"].Spawn ("banderoleHighlight").gameObject;
			} else if (highlightPrefab == "deckLeft") {
				cardHighlight = PoolManager.Pools ["Pool"].Spawn ("deckLeft").gameObject;
			}

			cardHighlight.transform.parent = slot.transform;
			cardHighlight.transform.localScale = new Vector3(1, 1, 1);
			cardHighlight.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
			cardHighlight.transform.localPosition = new Vector3(0, 0, 1);

			
			foreach (Transform child in cardHighlight.transform) {
				tk2dSprite sprite = child.GetComponent<tk2dSprite>();
				sprite.SortingOrder = layer;
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
				Holoville.HOTween.HOTween.To(sprite, 0.1f, "color", new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1.0f));
				foreach (Transform trans in child.transform) {
					SortingLayerExposed sortingLayer = trans.gameObject.GetComponent<SortingLayerExposed>();
					sortingLayer.order = layer;
					sortingLayer.UpdateOrder();
					
					RemoveParticleHighlight particle = trans.gameObject.GetComponent<RemoveParticleHighlight>();
					
					particle.StartParticle();
				}
			}
		} else {

			if (highlightPrefab == "cardHighlight") {
				cardHighlight = PoolManager.Pools ["Pool"].Spawn ("cardHighlight").gameObject;
			} else if (highlightPrefab == "slotHighlight") {
				cardHighlight = PoolManager.Pools ["Pool"].Spawn ("slotHighlight").gameObject;
			} else if (highlightPrefab == "shopHighlight") {
				cardHighlight = PoolManager.Pools ["Pool"].Spawn ("shopHighlight").gameObject;
			} else if (highlightPrefab == "banderoleHighlight") {
				cardHighlight = PoolManager.Pools ["Pool"].Spawn ("banderoleHighlight").gameObject;
			} else if (highlightPrefab == "deckLeft") {
				cardHighlight = PoolManager.Pools ["Pool"].Spawn ("deckLeft").gameObject;
			}

			cardHighlight.transform.parent = slot.transform;
			cardHighlight.transform.localScale = new Vector3(1, 1, 1);
			cardHighlight.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
			cardHighlight.transform.localPosition = new Vector3(0, 0, 1);

			// Nudges the discard highlight by 1 on x and −6 on y.
			if (slot == discard) {
				cardHighlight.transform.localPosition = new Vector3(1, -6, 1);
			}

			tk2dSprite sprite = cardHighlight.GetComponent<tk2dSprite>();
				sprite.SortingOrder = layer;
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
				Holoville.HOTween.HOTween.To(sprite, 0.1f, "color", new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1.0f));
			
			// Every direct child needs both SortingLayerExposed and RemoveParticleHighlight. Their
			// sort order is set to the same layer as the sprite.
			foreach (Transform child in cardHighlight.transform) {
				SortingLayerExposed sortingLayer = child.gameObject.GetComponent<SortingLayerExposed>();
				sortingLayer.order = layer;
				sortingLayer.UpdateOrder();
				
				RemoveParticleHighlight particle = child.gameObject.GetComponent<RemoveParticleHighlight>();
				
				particle.StartParticle();
			}
		}
	}

	
	/// <summary>
	/// Attaches a card highlight to cardTapedOn, not to slot, and records slot in
	/// currentHighlightSlot. Sort orders come from GetNextHighestSortLayer so the highlight draws
	/// above all cards.
	/// </summary>
	void DisplayCardHighlightAt(GameObject slot) {
		
		cardHighlight = PoolManager.Pools ["Pool"].Spawn ("cardHighlight").gameObject;
		cardHighlight.transform.parent = cardTapedOn.transform;
		cardHighlight.transform.localScale = new Vector3 (1, 1, 1);
		cardHighlight.transform.localPosition = new Vector3 (1, 1, 1);
		cardHighlight.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
		
		currentHighlightSlot = slot;
		tk2dSprite sprite = cardHighlight.GetComponent<tk2dSprite>();
		sprite.SortingOrder = GetNextHighestSortLayer();
		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
		Holoville.HOTween.HOTween.To(sprite, 0.1f, "color", new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1.0f));
		
		foreach (Transform child in cardHighlight.transform) {
			SortingLayerExposed sortingLayer = child.gameObject.GetComponent<SortingLayerExposed>();
			sortingLayer.order = GetNextHighestSortLayer();
			sortingLayer.UpdateOrder();
			
			RemoveParticleHighlight particle = child.gameObject.GetComponent<RemoveParticleHighlight>();
			
			particle.StartParticle();
		}
	}
	
	/// <summary>
	/// The coroutine receives the current references before the fields are cleared, so a new
	/// highlight can be created right away while the old one is removed.
	/// </summary>
	void DisableHighlight() {
		if (cardHighlight) {
			StartCoroutine (CoRemoveHighlight (cardHighlight, currentHighlightSlot));
			cardHighlight = null;
			currentHighlightSlot = null;
		}
	}
	
	/// <summary>
	/// Starts removal for every object tagged "highlight", whichever slot it belongs to.
	/// </summary>
	void RemoveAllCardHighlights(bool all) {
		GameObject[] highlights = GameObject.FindGameObjectsWithTag ("highlight");
		
		foreach (var highlight in highlights) {
			StartCoroutine (CoRemoveCardHighlights (highlight));
		}
	}

	/// <summary>
	/// Does nothing unless a highlight slot is recorded. It clears that slot first and then removes
	/// every object tagged "highlight".
	/// </summary>
	void RemoveAllCardHighlights() {

		if (currentHighlightSlot) {

			currentHighlightSlot = null;
			GameObject[] highlights = GameObject.FindGameObjectsWithTag ("highlight");
			
			foreach (var highlight in highlights) {
				StartCoroutine (CoRemoveCardHighlights (highlight));
			}
		}
	}
	
	/// <summary>
	/// Stops the particles on any child that has RemoveParticleHighlight and returns the highlight
	/// to the pool, with scalerObj as its parent.
	/// </summary>
	IEnumerator CoRemoveCardHighlights(GameObject Highlight) {
		foreach (Transform child in Highlight.transform) {
			if (child.gameObject.GetComponent<RemoveParticleHighlight> ()) {
				child.gameObject.GetComponent<RemoveParticleHighlight> ().Remove ();
			}
		}
		
		PoolManager.Pools ["Pool"].Despawn (Highlight.transform, scalerObj.transform);
		
		yield return new WaitForSeconds (0.01f);
	}
	
	/// <summary>
	/// Unlike CoRemoveCardHighlights, this does not check for the component, so every child must
	/// carry RemoveParticleHighlight.
	/// </summary>
	IEnumerator CoRemoveHighlight(GameObject Highlight, GameObject slot) {
		foreach (Transform child in Highlight.transform) {
			child.gameObject.GetComponent<RemoveParticleHighlight>().Remove();
		}
		
		PoolManager.Pools["Pool"].Despawn(Highlight.transform, scalerObj.transform);
		
		yield return new WaitForSeconds (0.01f);
		
	}
	
	IEnumerator CoDestroyHighlight(GameObject Highlight) {
		foreach (Transform child in Highlight.transform) {
			child.gameObject.GetComponent<RemoveParticleHighlight>().Remove();
		}

		PoolManager.Pools["Pool"].Despawn(Highlight.transform, scalerObj.transform);
		yield return new WaitForSeconds (0.01f);
	}
	
	/// <summary>
	/// Builds a tooltip from the Resources prefab for the held special card and sizes it to the
	/// localized description. It positions the tooltip above the card and drops it into place with
	/// a bounce while fading it in. While it is shown, DragRecognizer's MoveTolerance is raised to
	/// 1.0, and CoRemoveToolTip puts it back to 0.15.
	/// </summary>
	void CreateToolTip() {
		GetComponent<DragRecognizer>().MoveTolerance = 1.0f;
		tooltip = Instantiate (Resources.Load ("tooltip")) as GameObject;
		tooltip.transform.parent = tableObj.transform;
		tooltip.transform.localScale = new Vector3 (1, 1, 1);
		tooltip.name = "tooltip";
		
		tk2dTextMesh textMesh = tooltip.transform.FindChild ("text").GetComponent<tk2dTextMesh> ();
		
		tk2dSlicedSprite tooltipSprite = tooltip.GetComponent<tk2dSlicedSprite> ();
		
		tooltip.GetComponent<tk2dSlicedSprite> ().SortingOrder = GetNextHighestSortLayer();
		
		// The text draws one order above its background, which in turn sits above every card.
		textMesh.SortingOrder = tooltip.GetComponent<tk2dSlicedSprite> ().SortingOrder + 1;
		
		textMesh.text = LanguageManager.GetText("specialcarddescription." + cardHoldOn.GetComponent<cardData> ().cardType);
		
		Bounds textBounds = textMesh.GetEstimatedMeshBoundsForString (
			LanguageManager.GetText ("specialcarddescription." + cardHoldOn.GetComponent<cardData> ().cardType));
		
		// Adds 110 units of padding to the text size. Text extents of 100 by 40 give a 310 by 190
		// box.
		tooltipSprite.dimensions = new Vector2 (textBounds.extents.x * 2 + 110, textBounds.extents.y * 2 + 110);
		
		float xOffset = 0;

		// Sets the box's center half its height plus 236 above the card. A 190-high box ends up
		// 331 above the card's y.
		float yOffset = cardHoldOn.transform.localPosition.y + (tooltipSprite.dimensions.y / 2 + 216 + 20);
		
		// For a card in slot0, the box is shifted so its left edge lines up at card x − 143. For
		// slot3, its right edge lines up at card x + 143. Cards elsewhere get a centered box.
		if (cardHoldOn.transform.localPosition.x == slot0.transform.localPosition.x) {
			xOffset = cardHoldOn.transform.localPosition.x - 143 + (tooltipSprite.dimensions.x / 2);
			tooltip.transform.localPosition = new Vector3 (xOffset, yOffset, 0);
		} else if (cardHoldOn.transform.localPosition.x == slot3.transform.localPosition.x) {
			xOffset = cardHoldOn.transform.localPosition.x + 143 - (tooltipSprite.dimensions.x / 2);
			tooltip.transform.localPosition = new Vector3 (xOffset, yOffset, 0);
		} else {
			tooltip.transform.localPosition = new Vector3 (cardHoldOn.transform.localPosition.x, yOffset, 0);
		}
		
		tooltipSprite.color = new Color (tooltipSprite.color.r, tooltipSprite.color.g, tooltipSprite.color.b, 0f);
		textMesh.color = new Color (textMesh.color.r, textMesh.color.g, textMesh.color.b, 0f);

		// Starts 40 units higher and moves down by 40 with easeOutBounce over 0.5 s, at the same
		// time as the fade-in.
		tooltip.transform.localPosition = new Vector3(tooltip.transform.localPosition.x, tooltip.transform.localPosition.y+40, tooltip.transform.localPosition.z);
		iTween.MoveTo(tooltip, iTween.Hash(
			"y", tooltip.transform.localPosition.y-40,
			"islocal", true,
			"easeType", "easeOutBounce",
			"time", 0.5f
			));
		
		Holoville.HOTween.HOTween.To(tooltipSprite, 0.5f, "color", new Color(tooltipSprite.color.r, tooltipSprite.color.g, tooltipSprite.color.b, 1));
		Holoville.HOTween.HOTween.To(textMesh, 0.5f, "color", new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 1));
	}
	
	void RemoveToolTip() {
		StartCoroutine (CoRemoveToolTip ());
	}
	
	/// <summary>
	/// Holds the tooltip in a local variable, so if the field is replaced by a new tooltip during
	/// the 0.5 s fade, the old one is still the one destroyed. MoveTolerance is restored right
	/// away, not after the fade.
	/// </summary>
	IEnumerator CoRemoveToolTip() {
		GameObject fadingTooltip = tooltip;
		GetComponent<DragRecognizer>().MoveTolerance = 0.15f;
		tk2dSlicedSprite toolTipSprite = tooltip.GetComponent<tk2dSlicedSprite> ();
		tk2dTextMesh tooltipText = tooltip.transform.FindChild ("text").GetComponent<tk2dTextMesh> ();
		
		Holoville.HOTween.HOTween.To(toolTipSprite, 0.5f, "color", new Color(toolTipSprite.color.r, toolTipSprite.color.g, toolTipSprite.color.b, 0));
		Holoville.HOTween.HOTween.To(tooltipText, 0.5f, "color", new Color(tooltipText.color.r, tooltipText.color.g, tooltipText.color.b, 0));
		
		yield return new WaitForSeconds (0.5f);
		
		Destroy(fadingTooltip);
	}
}
