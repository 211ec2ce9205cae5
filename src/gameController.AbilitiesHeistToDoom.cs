/*
 * Plays out the ability cards Heist, Resurrect, Headhunt, Vanish, Champion, Chaos and Doom as
 * coroutines on the gameplay controller, each acting on the card held in activeMagicHand, which
 * must be set before the coroutine starts. Each one blocks skipping, lifts the ability card to the
 * top sort layer, slides it below the player button, shows its localized name, shakes the view,
 * starts ActivateSpecialCard and plays its sound before applying its effect. The effects read and
 * change shared state: the deck, cardsSold and cardsRemoved lists, the playCards slots, health and
 * maxHealth, and the leftHand, rightHand and equip slots. Most of them then despawn the ability
 * card, clear the hand slot that held it, null selectedPlayCard and activeMagicHand, and start
 * CoCheckIfRoomIsComplete. Champion ends with GameOver("win") instead, and Chaos can hand over to
 * CoPlayerDeath.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

using PathologicalGames;
using CodeStage.AntiCheat.ObscuredTypes;

// This script controls the entire gameplay scene.

public partial class gameController : MonoBehaviour {

	/// <summary>
	/// Returns sold cards to the deck, one per point of the ability card's amount, stopping early
	/// once cardsSold is empty. Each card is taken from the end of cardsSold, shown briefly face up
	/// and then flown to the deck target. The pause button is disabled again after the opening
	/// animation and re-enabled only after every card is back.
	/// </summary>
	IEnumerator CoHeist() {
		canSkip = false;
		DisablePauseButton();
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());

		audioPlayer.PlaySounds(new string[]{"cardRaldaroPlay1", "cardRaldaroPlay3"});
		
		iTween.MoveTo(activeMagicHand, iTween.Hash("x", playerButton.transform.localPosition.x, "y" ,playerButton.transform.localPosition.y-100, "islocal", true, "time", 0.3f ));
		
		yield return new WaitForSeconds(0.5f);
		
		CreateFloaterAtCard(activeMagicHand, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType));
		
		StartCoroutine(Shake(8f, 0.3f));
		
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		
		audioPlayer.PlaySound("ability/heist");
		
		yield return new WaitForSeconds(0.5f);
		
		DisablePauseButton();
		canTap = false;

		// The bound is re-read on each pass, but the ability card's amount is not changed inside
		// the loop, so an amount of 3 with two sold cards moves two cards and idles the third
		// pass.
		for(int i = 0; i < activeMagicHand.GetComponent<cardData>().amount; i++) {
			if (cardsSold.Count > 0) {
				
				GameObject card =  PoolManager.Pools["Pool"].Spawn("card").gameObject;
				card.transform.parent = tableObj.transform;
				card.transform.localPosition = new Vector3(460,260,-1);
				card.transform.localScale = new Vector3(0.3f,0.3f,0.3f);

				// The last entry is taken and removed, so repeated passes work backwards through
				// cardsSold.
				string nextCard = cardsSold[cardsSold.Count-1];
				cardsSold.RemoveAt(cardsSold.Count-1);
				// Random.Range with integer bounds excludes the maximum, so the card lands
				// anywhere from index 0 to deck.Count-1 and is never appended after the current
				// last card.
				deck.Insert(UnityEngine.Random.Range(0, deck.Count), nextCard);
				
				// The code is split on '/': a code with a slash and a prefix longer than one
				// character, or a code with no slash at all, gets the special particle, while a
				// one-character prefix such as in "X/7" leaves it off.
				string[] cardDetails = nextCard.Split('/');
				string cardType = string.Empty;
				cardData cardsData = card.GetComponent<cardData>();

				if(cardDetails.Length > 1) {
					cardType = cardDetails[0];
					if (cardType.Length > 1) {
						cardsData.specialParticle = true;
					}
				} else {
					cardsData.specialParticle = true;
				}

				cardsData.cardType = nextCard;
				// cardType must be assigned before SetupCard, which builds the visuals from it.
				cardsData.SetupCard(string.Empty);
				
				UpdateDeckDisplay();
				
				// Each spawned card takes the next highest layer so it draws above everything
				// placed earlier, including the ability card.
				cardsData.MoveCardToLayer(GetNextHighestSortLayer());
				cardsData.DisplayBack();
				
				audioPlayer.PlaySounds(new string[]{"cardRaldaroPlay1", "cardRaldaroPlay2", "cardRaldaroPlay3", "cardRaldaroPlay4"});

				keeper.UpdateCardStack();

				iTween.RotateTo(card, iTween.Hash("z", UnityEngine.Random.Range(3,-3), "islocal",true, "easeType", "easeOutQuad", "time", 0.3f));
				iTween.MoveTo(card, iTween.Hash("x", 0, "y", 0+UnityEngine.Random.Range(35,50), "islocal",true, "easeType", "easeOutCirc", "time", 0.5f));
				
				card.GetComponent<cardData>().FlipVisible(card);
				
				// Holds the card face up long enough for the move and flip tweens (0.5 s and 0.3
				// s) to finish before it is sent away.
				yield return new WaitForSeconds (1.3f); 
				
				card.GetComponent<cardData>().DisableShadow();
				
				audioPlayer.PlaySounds(new string[]{"cardRaldaroPlay1", "cardRaldaroPlay2", "cardRaldaroPlay3", "cardRaldaroPlay4"});

				iTween.ScaleTo(card, iTween.Hash("x", .3f, "y", .3f, "z", .3f,"islocal",true, "easeType", "easeOutQuad", "time", 0.3f));
				
				// The fly-to target is the deck button unless dealer 1 is active, in which case
				// cards go to the deal anchor; the same choice is repeated in Resurrect and
				// Vanish.
				GameObject target = deckButton;
				
				if(activeDealer == 1) {
					target = dealAnchorObj;
				}
				
				// Unlike the earlier tweens this one uses world coordinates ("islocal" false),
				// because the target's world position is read.
				iTween.MoveTo(card, iTween.Hash("x", target.transform.position.x, "y", target.transform.position.y,"islocal",false, "easeType", "easeOutQuad", "time", 0.3f));
				
				// Waiting for the 0.3 s move lets the card reach the target before it is
				// despawned.
				yield return new WaitForSeconds (0.3f);
				
				
				// Despawned cards are reparented under scalerObj; keeper and the deck display are
				// refreshed after the card has left the table.
				PoolManager.Pools["Pool"].Despawn(card.transform, scalerObj.transform);
				keeper.UpdateCardStack();
				
				UpdateDeckDisplay();
			}
		}
		
		// The collider is turned off before despawn so the used ability card can no longer be
		// tapped.
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		
		PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		
		// Only the slot that actually holds the ability card is cleared; the other hand keeps its
		// card.
		if(activeMagicHand == leftHand) {
			leftHand = null;
		}
		else if(activeMagicHand == rightHand) {
			rightHand = null;
		}
		
		selectedPlayCard = null;
		activeMagicHand = null;
		
		UpdateDeckDisplay();
		
		EnablePauseButton();
		
		StartCoroutine(CoCheckIfRoomIsComplete());
	}
	
	/// <summary>
	/// Brings up to three cards back from cardsRemoved into the deck, each chosen at random and
	/// shown with a bounce, a rise and a flip before flying to the deck target. Fewer than three
	/// come back when cardsRemoved runs out.
	/// </summary>
	IEnumerator CoResurrect() {
		canSkip = false;
		DisablePauseButton();
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());

		audioPlayer.PlaySounds(new string[]{"cardRaldaroPlay1", "cardRaldaroPlay3"});
		
		iTween.MoveTo(activeMagicHand, iTween.Hash("x", playerButton.transform.localPosition.x, "y" ,playerButton.transform.localPosition.y-100, "islocal", true, "time", 0.3f ));
		
		yield return new WaitForSeconds(0.5f);
		
		CreateFloaterAtCard(activeMagicHand, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType));
		
		StartCoroutine(Shake(8f, 0.3f));
		
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		
		audioPlayer.PlaySound("ability/resurrect");
		
		yield return new WaitForSeconds(0.5f);
		
		// The loop count is fixed at 3 rather than taken from the ability card's amount.
		for(int i = 0; i < 3; i++) {
			if (cardsRemoved.Count > 0) {
				
				GameObject card =  PoolManager.Pools["Pool"].Spawn("card").gameObject;
				card.transform.parent = tableObj.transform;
				card.transform.localPosition = new Vector3(0,0,-1);
				card.transform.localScale = new Vector3(0.3f,0.3f,0.3f);

				int rand = UnityEngine.Random.Range(0, cardsRemoved.Count);
				string nextCard = cardsRemoved[rand];
				// Remove drops the first equal string, which may sit at a different index than
				// rand when codes repeat, but the value removed is the same.
				cardsRemoved.Remove(nextCard);
				deck.Insert(UnityEngine.Random.Range(0, deck.Count), nextCard);
				
				string[] cardDetails = nextCard.Split('/');
				string cardType = string.Empty;
				
				if(cardDetails.Length > 1) {
					cardType = cardDetails[0];
					if (cardType.Length > 1) {
						card.GetComponent<cardData>().specialParticle = true;
					}
				} else {
					card.GetComponent<cardData>().specialParticle = true;
				}
				
				card.GetComponent<cardData>().cardType = nextCard;
				card.GetComponent<cardData>().SetupCard(string.Empty);
				
				UpdateDeckDisplay();
				
				card.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
				card.GetComponent<cardData>().EnableShadow();
				card.GetComponent<cardData>().DisplayBack();
				
				// The shovel sounds are skipped for the first card, whose rise overlaps the
				// ability sound played just before.
				if (i != 0) {
					audioPlayer.PlaySound("ability/shovel0");
				}
				
				// Cards spawn at scale 0.3 and bounce up to full size while rising, then shrink
				// back to 0.3 before flying off.
				iTween.ScaleTo(card, iTween.Hash("x", 1, "y", 1, "z", 1, "islocal",true, "easeType", "easeOutBounce", "time", 0.5f));
				
				iTween.RotateTo(card, iTween.Hash("z", UnityEngine.Random.Range(3,-3), "islocal",true, "easeType", "easeOutQuad", "time", 0.3f));
				iTween.MoveTo(card, iTween.Hash("x", card.transform.localPosition.x, "y", card.transform.localPosition.y+UnityEngine.Random.Range(35,50), "islocal",true, "easeType", "easeOutCirc", "time", 1.0f));
				
				// Two one-second waits separate the rise, the flip and the send-off, so three
				// cards take roughly seven seconds.
				yield return new WaitForSeconds (1f); 
				
				card.GetComponent<cardData>().FlipVisible(card);
				
				if(i != 0) {
					audioPlayer.PlaySound("ability/shovel1");
				}
				
				yield return new WaitForSeconds (1f); 
				
				card.GetComponent<cardData>().DisableShadow();
				
				audioPlayer.PlaySounds(new string[]{"cardRaldaroPlay1", "cardRaldaroPlay2", "cardRaldaroPlay3", "cardRaldaroPlay4"});

				iTween.ScaleTo(card, iTween.Hash("x", .3f, "y", .3f, "z", .3f,"islocal",true, "easeType", "easeOutQuad", "time", 0.3f));
				
				GameObject target = deckButton;
				
				if(activeDealer == 1) {
					target = dealAnchorObj;
				}
				
				iTween.MoveTo(card, iTween.Hash("x", target.transform.position.x, "y", target.transform.position.y,"islocal",false, "easeType", "easeOutQuad", "time", 0.3f));
				
				yield return new WaitForSeconds (0.3f);
				
				
				PoolManager.Pools["Pool"].Despawn(card.transform, scalerObj.transform);
				keeper.UpdateCardStack();
				UpdateDeckDisplay();
			}
		}
		
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		
		PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		
		if(activeMagicHand == leftHand) {
			leftHand = null;
		}
		else if(activeMagicHand == rightHand) {
			rightHand = null;
		}
		
		selectedPlayCard = null;
		activeMagicHand = null;
		
		UpdateDeckDisplay();
		
		EnablePauseButton();
		
		StartCoroutine(CoCheckIfRoomIsComplete());
	}
	
	/// <summary>
	/// Pays out coins equal to the ability card's amount times headhuntAmount and may complete a
	/// dealer quest; unlike Heist and Resurrect it neither disables nor re-enables the pause
	/// button.
	/// </summary>
	IEnumerator CoHeadhunt() {
		canSkip = false;
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());

		audioPlayer.PlaySounds(new string[]{"cardRaldaroPlay1", "cardRaldaroPlay3"});
		
		iTween.MoveTo(activeMagicHand, iTween.Hash("x", playerButton.transform.localPosition.x, "y" ,playerButton.transform.localPosition.y-100, "islocal", true, "time", 0.3f ));
		
		yield return new WaitForSeconds(0.5f);
		
		CreateFloaterAtCard(activeMagicHand, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType));
		
		StartCoroutine(Shake(8f, 0.3f));
		
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		
		audioPlayer.PlaySound("ability/headhunt");
		
		yield return new WaitForSeconds(0.5f);
		
		// The same product feeds both the moving coin floater and the text; for example amount 3
		// with headhuntAmount 10 shows "+$30".
		StartCoroutine(CreateMovingCoinFloater(activeMagicHand.GetComponent<cardData>().amount*(headhuntAmount), "playerCard"));
		CreateFloaterAtCard(playerCard, "+$"+activeMagicHand.GetComponent<cardData>().amount*(headhuntAmount), 20);

		// Are we in normal mode?
		if (ObscuredPrefs.GetString("gameMode") != "custom" && ObscuredPrefs.GetString("gameMode") != "playtest") {
			// The quest flag is set at most once: a payout of 25 or more (30 in the example above)
			// marks it done, saves the prefs and shows the quest box, and later payouts skip this
			// block.
			if (!ObscuredPrefs.GetBool("dealerQuestTopDone2") && activeMagicHand.GetComponent<cardData>().amount*(headhuntAmount) >= 25) {
				ObscuredPrefs.SetBool("dealerQuestTopDone2", true);
				ObscuredPrefs.Save();
	
				DisplayQuestBox(true, true, 2);
			}
		}
		
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		
		PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		
		if(activeMagicHand == leftHand) {
			leftHand = null;
		}
		else if(activeMagicHand == rightHand) {
			rightHand = null;
		}
		
		selectedPlayCard = null;
		activeMagicHand = null;
		
		UpdateDeckDisplay();
		
		StartCoroutine(CoCheckIfRoomIsComplete());
	}
	
	/// <summary>
	/// Sends every occupied play slot back into the deck, in two passes over playCards.
	/// </summary>
	IEnumerator CoVanish() {
		canSkip = false;
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());

		audioPlayer.PlaySounds(new string[]{"cardRaldaroPlay1", "cardRaldaroPlay3"});
		
		iTween.MoveTo(activeMagicHand, iTween.Hash("x", playerButton.transform.localPosition.x, "y" ,playerButton.transform.localPosition.y-100, "islocal", true, "time", 0.3f));
		
		yield return new WaitForSeconds(0.5f);
		
		CreateFloaterAtCard(activeMagicHand, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType));
		
		StartCoroutine(Shake(8f, 0.3f));
		
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		
		audioPlayer.PlaySound("ability/vanish");
		
		yield return new WaitForSeconds(0.5f);

		// The first loop is used to hide all the cards.
		foreach(GameObject card in playCards) {
			// empty is the placeholder object that marks an unused play slot, so only real cards
			// are processed.
			if (card != empty) {
				// Hide the card by revealing the back.
				card.GetComponent<cardData>().HideCard();
				
				// Each card is hidden 0.3 s apart; its collider is turned off only after that
				// wait, so a card can no longer be tapped once its back is showing.
				yield return new WaitForSeconds(0.3f);
				
				card.GetComponent<BoxCollider>().enabled = false;
			}
		}

		// The second loop through the play cards uses itween to move them to the deck.
		foreach(GameObject card in playCards) {
			if (card != empty) {
				audioPlayer.PlaySounds(new string[]{"cardRaldaroPlay1", "cardRaldaroPlay2", "cardRaldaroPlay3", "cardRaldaroPlay4"});
				
				GameObject target = deckButton;
				
				if(activeDealer == 1) {
					target = dealAnchorObj;
				}

				iTween.MoveTo(card, iTween.Hash("x", target.transform.position.x, "y", target.transform.position.y,"islocal",false, "easeType", "easeOutQuad", "time", 0.3f));
				iTween.ScaleTo(card, iTween.Hash("x", .5, "y", .5,"islocal",true, "easeType", "easeOutQuad", "time", 0.3f));

				// The card's code is added after its 0.3 s move, so it goes on the end of the
				// deck, unlike Heist and Resurrect, which insert at random positions.
				yield return new WaitForSeconds (0.3f);
				
				if (card.GetComponent<cardData>().specialCard) {
					// It is a class card. Add the type to the deck.
					deck.Add(GetCardCodeForCard(card));
				} else {
					// Add the suit and rank to the deck.
					deck.Add(GetCardCodeForCard(card));
				}
				
				// The card is taken out of the play slots and keeper is refreshed before the card
				// object is despawned.
				PlayCardsRemove(card);
				keeper.UpdateCardStack();

				PoolManager.Pools["Pool"].Despawn(card.transform, scalerObj.transform);
			}
		}
		
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		
		PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		
		if(activeMagicHand == leftHand) {
			leftHand = null;
		}
		else if(activeMagicHand == rightHand) {
			rightHand = null;
		}
		
		selectedPlayCard = null;
		activeMagicHand = null;
		
		UpdateDeckDisplay();
		
		StartCoroutine(CoCheckIfRoomIsComplete());
	}
	
	/// <summary>
	/// Cashes out a coin-holding equipment card, clears the table and wins the game at once.
	/// </summary>
	IEnumerator CoChampion() {
		canSkip = false;
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());

		audioPlayer.PlaySounds(new string[]{"cardRaldaroPlay1", "cardRaldaroPlay3"});
		
		iTween.MoveTo(activeMagicHand, iTween.Hash("x", playerButton.transform.localPosition.x, "y" ,playerButton.transform.localPosition.y-100, "islocal", true, "time", 0.3f ));
		
		yield return new WaitForSeconds(0.5f);
		
		CreateFloaterAtCard(activeMagicHand, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType));
		
		StartCoroutine(Shake(8f, 0.3f));
		
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		
		audioPlayer.PlaySound("ability/champion");
		
		UpdateDeckDisplay();
		
		yield return new WaitForSeconds(0.5f);
		
		if(equip != null) {
			// Only these five equipment types are cashed out; any other equip card is left
			// untouched.
			if(equip.GetComponent<cardData>().cardType == "S" || equip.GetComponent<cardData>().cardType == "C" || equip.GetComponent<cardData>().cardType == "H" || equip.GetComponent<cardData>().cardType == "tamed" || equip.GetComponent<cardData>().cardType == "poisened") {
				equip.GetComponent<cardData>().DeactivateCard();
				
				CreateFloaterAtCard(equip, "$+"+equip.GetComponent<cardData>().amount);
				
				audioPlayer.PlaySound("equipCoin");
				
				StartCoroutine(CreateMovingCoinFloater(equip.GetComponent<cardData>().amount, "equip"));
				StartCoroutine(CreateCoinParticleAt(equip));
				
				// Zeroing the amount after the floaters have read it keeps the payout from being
				// counted twice, and DisplayValues redraws the zero.
				equip.GetComponent<cardData>().amount = 0;
				equip.GetComponent<cardData>().DisplayValues();
			}
		}

		yield return new WaitForSeconds(0.5f);
		
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		
		PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);

		// Cards fade one every 0.2 s, then a 0.3 s pause lets the last fade finish before every
		// card is despawned in a second pass.
		foreach(GameObject card in playCards) {
			if (card != empty) {
				card.GetComponent<cardData>().FadeOut(true);
				
				yield return new WaitForSeconds(0.2f);
				
			}
		}
		
		yield return new WaitForSeconds(0.3f);
		
		foreach(GameObject card in playCards) {
			if (card != empty) {
				PoolManager.Pools["Pool"].Despawn(card.transform, scalerObj.transform);
			}
		}
		
		// All slots are reset to the empty placeholder so no despawned object is left referenced
		// in playCards.
		for(int i = 0; i < playCards.Length; i++) {
			playCards[i] = empty;
		}
		
		// Tapping is blocked before GameOver; activeMagicHand and the hand slots are not cleared
		// here, since the run ends.
		canTap = false;
		
		GameOver("win");
	}
	
	/// <summary>
	/// Shuffles the player's health and the values of the cards on the table among each other, then
	/// cashes out or drinks one hand card and a coin equip card, and finally checks for death or a
	/// revive.
	/// </summary>
	IEnumerator CoChaos() {
		canSkip = false;
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());

		audioPlayer.PlaySounds(new string[]{"cardRaldaroPlay1", "cardRaldaroPlay3"});
		
		iTween.MoveTo(activeMagicHand, iTween.Hash("x", playerButton.transform.localPosition.x, "y" ,playerButton.transform.localPosition.y-100, "islocal", true, "time", 0.3f ));
		
		yield return new WaitForSeconds(0.5f);
		
		CreateFloaterAtCard(activeMagicHand, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType));
		
		StartCoroutine(Shake(8f, 0.3f));
		
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		
		audioPlayer.PlaySound("ability/chaos");
		
		yield return new WaitForSeconds(0.5f);
		
		// The tag search runs once, and the same array is used by both passes, so cards are
		// visited in the same order.
		GameObject[] allCards = GameObject.FindGameObjectsWithTag("card");
		List<int> values = new List<int>();
		
		// The player's health goes in first; non-special cards always add their amount, and
		// special cards add it only when it is above 0.
		values.Add(health);
		
		foreach(GameObject card in allCards) {
			cardData cardsData = card.GetComponent<cardData>();
			
			if(cardsData.specialCard) {
				if(cardsData.amount > 0) {
					values.Add(cardsData.amount);
				}
			}
			else {
				values.Add(cardsData.amount);
			}
		}
			
		// With only the health value collected nothing is shuffled, so health and cards stay as
		// they were.
		if(values.Count > 1) {
			List<int> shuffledValues = new List<int>();

			for(int i = 0; i < values.Count; i++) {
				// Each value is inserted at a random index from 0 to the current count inclusive
				// (the +1 offsets the exclusive maximum), which builds a shuffled copy.
				shuffledValues.Insert(UnityEngine.Random.Range(0, shuffledValues.Count + 1), values[i]);
			}
			
			values = new List<int>(shuffledValues);

			// CheckPlayerHp receives the old and new health before the field is changed; maxHealth
			// grows when the new value exceeds it.
			playerCard.GetComponent<playerCardController>().CheckPlayerHp(health, values[0]);
			
			if (values[0] > maxHealth) {
				maxHealth = values[0];
			}
			
			health = values[0];
			
			playerCard.GetComponent<playerCardController>().Hit();
			
			StartCoroutine(CoSpawnSpecialCardParticleAtCard(playerCard));
			
			UpdateMainDisplay();
			
			CreateFloaterAtCard(playerCard, values[0].ToString());
			
			// After the player's value is removed, the pool holds one value for each card the same
			// filter selects. Example: health 7, a normal card with 4, a special card with 0 and a
			// special card with 9 give [7,4,9]; if the shuffle yields [9,7,4], health becomes 9
			// and the values 7 and 4 are dealt at random to the normal card and the special 9
			// card, while the special 0 card is skipped.
			values.RemoveAt(0);
			
			yield return new WaitForSeconds(0.3f);

			foreach(GameObject card in allCards) {
				cardData cardsData = card.GetComponent<cardData>();
				
				if(cardsData.specialCard) {
					if(cardsData.amount > 0) {
						int rand = UnityEngine.Random.Range(0, values.Count);
						// maxAmount is set along with amount, so the card's cap changes to the
						// value it receives.
						cardsData.maxAmount = values[rand];
						cardsData.amount = values[rand];
						cardsData.Hit();
						
						StartCoroutine(CoSpawnSpecialCardParticleAtCard(cardsData.gameObject));
						
						cardsData.DisplayValues();
						CreateFloaterAtCard(card, values[rand].ToString());
						values.RemoveAt(rand);						
					}
				}
				else {
					int rand = UnityEngine.Random.Range(0, values.Count);
					cardsData.maxAmount = values[rand];
					cardsData.amount = values[rand];
					cardsData.Hit();
					
					StartCoroutine(CoSpawnSpecialCardParticleAtCard(cardsData.gameObject));
					
					cardsData.DisplayValues();
					
					CreateFloaterAtCard(card, values[rand].ToString());
					values.RemoveAt(rand);
				}
				
				yield return new WaitForSeconds(0.3f);
			}
		}
		
		// Only one hand card is handled: the left hand is checked first and the right hand only
		// when the left is empty or is the ability card itself.
		if( leftHand != null || rightHand != null) {
			GameObject hand = null;
			
			if(leftHand != null && leftHand != activeMagicHand) {
				hand = leftHand;
			}
			else if(rightHand != null && rightHand != activeMagicHand) {
				hand = rightHand;
			}
				
			if(hand != null) {
				// A potion ("H") with amount 0 is only deactivated; otherwise it heals, capped at
				// maxHealth, so health 5, max 10 and amount 8 give 10.
				if(hand.GetComponent<cardData>().cardType == "H") {
					print ("potion");
					
					if(hand.GetComponent<cardData>().amount == 0) {
						hand.GetComponent<cardData>().DeactivateCard();
					}
					else {
						StartCoroutine(CreatePotionParticleAt(hand));
						
						CreateFloaterAtCard(playerCard, "+"+hand.GetComponent<cardData>().amount);
						
						audioPlayer.PlaySound("equipPotion");
						
						hand.GetComponent<cardData>().DeactivateCard();

						playerCard.GetComponent<playerCardController>().CheckPlayerHp(health, health+hand.GetComponent<cardData>().amount);
						
						if(health+hand.GetComponent<cardData>().amount >= maxHealth) {
							health = maxHealth;
						}
						else {
							health += hand.GetComponent<cardData>().amount;	
						}
						
						
						hand.GetComponent<cardData>().amount = 0;
						hand.GetComponent<cardData>().DisplayValues();
						UpdateMainDisplay();
					}
				}
				
				// A coin card ("D") is cashed out the same way; the slot name passed to
				// CreateMovingCoinFloater tells where the floater starts.
				if(hand.GetComponent<cardData>().cardType == "D") {
					print ("coin");
					
					if(hand.GetComponent<cardData>().amount == 0) {
						hand.GetComponent<cardData>().DeactivateCard();
					}
					else {
						hand.GetComponent<cardData>().DeactivateCard();
						
						CreateFloaterAtCard(hand, "$+"+hand.GetComponent<cardData>().amount);
						
						audioPlayer.PlaySound("equipCoin");
						
						StartCoroutine(CreateCoinParticleAt(hand));
								
						if(hand == leftHand) {
							StartCoroutine(CreateMovingCoinFloater(hand.GetComponent<cardData>().amount, "leftHand"));
						}
						else if(hand == rightHand) {
							StartCoroutine(CreateMovingCoinFloater(hand.GetComponent<cardData>().amount, "rightHand"));
						}
						else if(hand == equip) {
							StartCoroutine(CreateMovingCoinFloater(hand.GetComponent<cardData>().amount, "equip"));
						}
						
						hand.GetComponent<cardData>().amount = 0;
						hand.GetComponent<cardData>().DisplayValues();
					}
				}
			}
		}
		
		// A coin card in the equip slot is cashed out as well, independent of which hand was
		// handled above.
		if(equip != null) {
			GameObject equipCard = equip;
			
			if(equipCard.GetComponent<cardData>().cardType == "D") {

				if(equipCard.GetComponent<cardData>().amount == 0) {
					equipCard.GetComponent<cardData>().DeactivateCard();
				}
				else {
					equipCard.GetComponent<cardData>().DeactivateCard();
					CreateFloaterAtCard(equipCard, "$+"+equipCard.GetComponent<cardData>().amount);
					audioPlayer.PlaySound("equipCoin");
					
					StartCoroutine(CreateCoinParticleAt(equipCard));
					
					if(equipCard == leftHand) {
						StartCoroutine(CreateMovingCoinFloater(equipCard.GetComponent<cardData>().amount, "leftHand"));
					}
					else if(equipCard == rightHand) {
						StartCoroutine(CreateMovingCoinFloater(equipCard.GetComponent<cardData>().amount, "rightHand"));
					}
					else if(equipCard == equip) {
						StartCoroutine(CreateMovingCoinFloater(equipCard.GetComponent<cardData>().amount, "equip"));
					}
					
					// Zeroing the amounts keeps a later ability or the room check from paying out
					// the same coins again.
					equipCard.GetComponent<cardData>().amount = 0;
					equipCard.GetComponent<cardData>().DisplayValues();
				}
			}
		}
		
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		
		PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		
		if(activeMagicHand == leftHand) {
			leftHand = null;
		}
		else if(activeMagicHand == rightHand) {
			rightHand = null;
		}
		
		selectedPlayCard = null;
		activeMagicHand = null;
		
		UpdateDeckDisplay();
		
		// The shuffle can give the player 0 or less; a revive charge then sets health to 1 and
		// uses up one charge, removing the status icon when none remain, and without charges
		// CoPlayerDeath runs instead of the room check.
		if(health <= 0) {
			if(reviveActive > 0) {
				CreateFloaterAtCard(playerCard, "Revived");
				health = 1;
				playerCard.GetComponent<playerCardController>().CheckPlayerHp(1, 1);
				
				reviveActive -= 1;
				
				if(reviveActive == 0) {
					RemoveStatusIcon("revive");
				}
				
				UpdateMainDisplay();
				
				yield return new WaitForSeconds(0.3f);
				
				StartCoroutine(CoCheckIfRoomIsComplete());
			}
			else {
				StartCoroutine(CoPlayerDeath());
			}
		}
		else {
			StartCoroutine(CoCheckIfRoomIsComplete());
		}
	}
	
	/// <summary>
	/// Sets the player to 1 health and clears every other card object from the scene, passing each
	/// one to AddCardToRemovedCards.
	/// </summary>
	IEnumerator CoDoom() {
		canSkip = false;
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());

		audioPlayer.PlaySounds(new string[]{"cardRaldaroPlay1", "cardRaldaroPlay3"});
		
		iTween.MoveTo(activeMagicHand, iTween.Hash("x", playerButton.transform.localPosition.x, "y" ,playerButton.transform.localPosition.y-100, "islocal", true, "time", 0.3f ));
		
		yield return new WaitForSeconds(0.5f);
		
		CreateFloaterAtCard(activeMagicHand, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType));
		
		StartCoroutine(Shake(8f, 0.3f));
		
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		
		audioPlayer.PlaySound("ability/doom");
		
		// Health is forced to 1 whatever its value was, including when it was higher.
		health = 1;
		
		UpdateMainDisplay();
		
		yield return new WaitForSeconds(0.5f);
		
		GameObject[] allCards = GameObject.FindGameObjectsWithTag("card");
		
		// The ability card is skipped here because it is despawned separately after the loop.
		foreach(GameObject card in allCards) {

			if(card != activeMagicHand) {

				card.GetComponent<BoxCollider>().enabled = false;
				card.GetComponent<cardData>().FadeOut(true);
				
				audioPlayer.PlaySounds(new string[]{"cardRaldaroPlay1", "cardRaldaroPlay2", "cardRaldaroPlay3", "cardRaldaroPlay4"});

				yield return new WaitForSeconds(0.2f);
				
				// Each card leaves the play slots and is recorded as removed before it might be
				// despawned.
				PlayCardsRemove(card);
				
				AddCardToRemovedCards(card);
				
				// Cards listed in playedCardsToRemove are faded and recorded but not despawned
				// here.
				if(!playedCardsToRemove.Contains(card)) {
					PoolManager.Pools["Pool"].Despawn(card.transform, scalerObj.transform);
					// A despawned card no longer fills its hand or the backpack.
					if(card == leftHand) leftHand = null;
					if(card == rightHand) rightHand = null;
					if(card == equip) equip = null;
				}
			}
		}
		
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		
		PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		
		if(activeMagicHand == leftHand) {
			leftHand = null;
		}
		else if(activeMagicHand == rightHand) {
			rightHand = null;
		}
		
		selectedPlayCard = null;
		activeMagicHand = null;
		
		UpdateDeckDisplay();
		
		StartCoroutine(CoCheckIfRoomIsComplete());
	}

}
