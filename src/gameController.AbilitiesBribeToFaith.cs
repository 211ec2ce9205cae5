using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using PathologicalGames;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class gameController : MonoBehaviour {
	
	#region "magic"
	
	// the magic functions
	
	/// <summary>
	///  corutine that handles the bribe magic
	/// </summary>
	IEnumerator CoBribe() {		
		// stop the player from skipping
		canSkip = false;
		
		// move the card to the highest layer
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		// play the cardPlay sound
		#region sound
		audioPlayer.PlaySounds(new string[]{"cardHoerniPlay1","cardHoerniPlay3"});
		#endregion
		#region hotween
		// move the card to be over the card being Bribed	
		iTween.MoveTo(activeMagicHand, iTween.Hash("x",selectedPlayCard.transform.localPosition.x,"y", selectedPlayCard.transform.localPosition.y - 100f, "islocal", true, "easeType","easeOutQuad", "time", 0.3f));
		#endregion
		// Waits for the 0.3s move so the floater shows up once the card is over its target.
		yield return new WaitForSeconds(0.3f);
		// display the card value
		CreateFloaterAtCard(selectedPlayCard,LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType));
		#region hotween shake
		// shake the magic cards (for effect)
		StartCoroutine(Shake(8f, 0.3f));
		#endregion
		// activate the special card (if there is one)
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		
		// hit the bribed card
		selectedPlayCard.GetComponent<cardData>().Hit();
		
		#region sound
		// play sound (push card for effect)
		audioPlayer.PlaySound("ability/bribe");
		#endregion
		
		// disable the card from being tapped
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		
		// Lets the hit and shake play out before the magic card is despawned.
		yield return new WaitForSeconds(0.3f);
		
		PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		// medium card flip sound
		#region sound
		audioPlayer.PlaySounds(new string[]{"cardHoerniPlay1","cardHoerniPlay3"});
		// monster hit sound
		audioPlayer.PlaySound("monsterHit2");
		#endregion
		
		selectedPlayCard.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		// highlight the card, and fade it out
		selectedPlayCard.GetComponent<cardData>().FadeOut(true);
		// disable collider
		selectedPlayCard.GetComponent<BoxCollider>().enabled = false;
		
		// The monster is given time to fade before it is removed and paid for.
		yield return new WaitForSeconds(0.5f);
		
		// The bribe cost is the monster's amount, read after the fade. Its value at this point is
		// what gets charged.
		int cost = selectedPlayCard.GetComponent<cardData>().amount;
		
		// spit out a float text displaying amount of gold spent
		CreateFloaterAtCard(playerCard, "$-"+cost);
		// spit out a gold particle
		StartCoroutine(CreateCoinParticleAt(playerCard));
		
		// minus money from player
		gold -= cost;
		// Gold is clamped to zero, so bribing a monster that costs more than the player has still
		// works. It just empties the gold.
		if( gold < 0 ) {
			gold = 0;
		}
		UpdateMainDisplay();
		
		// take the card out of the play cards
		PlayCardsRemove(selectedPlayCard);
		// Bribed cards are tracked as removed and are not put back into the deck, unlike exchanged
		// cards.
		AddCardToRemovedCards(selectedPlayCard);
		keeper.UpdateCardStack();
		
		// Despawned only after it is out of playCards and the card stack, so there are no slots
		// still pointing at a despawned card.
		PoolManager.Pools["Pool"].Despawn(selectedPlayCard.transform, scalerObj.transform);
		
		// remove the active magic "hand" from game
		if( activeMagicHand == leftHand ) {
			// Only the hand that was used is cleared. Clearing it frees that magic slot.
			leftHand = null;
		} else if( activeMagicHand == rightHand ) {
			rightHand = null;
		}
		
		
		// These references are cleared last, because every step above reads them.
		selectedPlayCard = null;
		activeMagicHand = null;
		
		UpdateDeckDisplay();
		
		// Room completion is checked only after all state has been cleared.
		StartCoroutine(CoCheckIfRoomIsComplete());
	}
	
	/// <summary>
	///  corutine that handles the exchange magic
	/// </summary>
	IEnumerator CoExchange() {
		// stop the player from skipping
		canSkip = false;
		
		// move the card to the highest layer
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		// play the cardPlay sound
		#region sound
		audioPlayer.PlaySounds(new string[]{"cardHoerniPlay1","cardHoerniPlay3"});
		#endregion		
		// move the card to be over the card being exchanged
		iTween.MoveTo(activeMagicHand, iTween.Hash("x",selectedPlayCard.transform.localPosition.x,"y", selectedPlayCard.transform.localPosition.y - 100f, "islocal", true, "easeType","easeOutQuad", "time", 0.3f));

		yield return new WaitForSeconds(0.5f);
		
		CreateFloaterAtCard(selectedPlayCard, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType));
		
		// shake the magic cards (for effect)
		StartCoroutine(Shake(8f, 0.3f));
		
		// activate the special card (if there is one)
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		
		// play sound
		#region sound
		audioPlayer.PlaySound("ability/exchange");
		#endregion
		
		yield return new WaitForSeconds(0.5f);
		
		// add the card that has been exchanged back to the deck
		deck.Add(GetCardCodeForCard(selectedPlayCard));
		
		selectedPlayCard.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		// display back of card
		selectedPlayCard.GetComponent<cardData>().HideCard();
		// disable collider
		selectedPlayCard.GetComponent<BoxCollider>().enabled = false;
		
		yield return new WaitForSeconds(0.5f);
		
		// move card to deck
		GameObject target = deckButton;
		if( activeDealer == 1 ) {
			target = dealAnchorObj;
		}
		iTween.MoveTo(selectedPlayCard, iTween.Hash("x", target.transform.position.x,"y", target.transform.position.y, "islocal", false, "easeType","easeOutQuad", "time", 0.3f));
		iTween.ScaleTo(selectedPlayCard, iTween.Hash("x", 0.5f,"y", 0.5f, "islocal", true, "easeType","easeOutQuad", "time", 0.3f));
		
		// store the slot index
		int slotIndex = 0;
		// get the slot the card is in
		for( int q = 0; q < playCards.Length; q++ ) {
			if( playCards[q] == selectedPlayCard ) {
				slotIndex = q;
			}
		}
		
		yield return new WaitForSeconds(0.5f);
		
		// take the card out of the play cards
		PlayCardsRemove(selectedPlayCard);
		keeper.UpdateCardStack();
		
		PoolManager.Pools["Pool"].Despawn(selectedPlayCard.transform, scalerObj.transform);
		
		// find a special card in the deck
		List<string> itemsToPick = new List<string>();

		// A card counts as special when the part before the first '/' is longer than one
		// character. Single-letter types are plain cards. If nothing qualifies, the exchange only
		// shows a floater.
		foreach( string activeCardString in deck ) {
			string[] activeCardDetail = activeCardString.Split('/');
			if( activeCardDetail[0].Length > 1 ) {
				itemsToPick.Add(activeCardString);
			}
		}
		
		GameObject card = null;
		GameObject[] slots = { slot0, slot1, slot2, slot3 };
		
		// check if we have a special card to put on the table
		if( itemsToPick.Count > 0 ) {
			card = PoolManager.Pools["Pool"].Spawn("card").gameObject;
			card.transform.parent = tableObj.transform;
			card.transform.localPosition = deckButton.transform.localPosition;
			// z 4 keeps the new card behind the cards on the table while it flies in.
			card.transform.localPosition = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y,4);
			// It starts at scale zero and grows to full size as it moves into the slot.
			card.transform.localScale = new Vector3(0, 0, 0);
			
			// pick a card
			int randomIndex = Random.Range(0,itemsToPick.Count);
			string nextCard = itemsToPick[randomIndex];
			// remove from the deck, so we don't use it again
			deck.Remove(nextCard);
			
			string[] cardDetails = nextCard.Split('/');
			string cardType = string.Empty;
			
			// A code with no '/' is always marked special. Otherwise the card is marked special
			// only when its type prefix is longer than one character. The same rule is used in the
			// Steal, Suicide and Faith draws.
			if( cardDetails.Length > 1 ) {
				cardType = cardDetails[0];
				if( cardType.Length > 1 ) {
					card.GetComponent<cardData>().specialParticle = true;
				}
			} else {
				card.GetComponent<cardData>().specialParticle = true;
			}
			card.GetComponent<cardData>().cardType = nextCard;
			
			card.GetComponent<cardData>().SetupCard();
			UpdateDeckDisplay();
			
			card.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
			// display back of card
			card.GetComponent<cardData>().DisplayBack();
			// put it into the freed slot
			playCards[slotIndex] = card;
			
			#region sound
			// put the card on the table with sound effect
			audioPlayer.PlaySounds(new string[]{"cardHoerniPlay1","cardHoerniPlay3"});
			#endregion
			
			// move the card into the slot
			keeper.UpdateCardStack();
			iTween.MoveTo(card, iTween.Hash("x", slots[slotIndex].transform.localPosition.x, "y", slots[slotIndex].transform.localPosition.y, "islocal", true, "time", 0.3f));
			iTween.ScaleTo(card, iTween.Hash("x", 1, "y", 1, "z", 1, "islocal", true, "time", 0.3f));
			// With int arguments (3, -3), Random.Range returns a tilt somewhere from -2 to 3
			// degrees.
			iTween.RotateTo(card, iTween.Hash("z", Random.Range(3,-3), "islocal", true, "time", 0.3f));
			
			UpdateDeckDisplay();
			
			yield return new WaitForSeconds(0.3f);
			
			card.GetComponent<cardData>().FlipVisible(slots[slotIndex]);
			
			// Pooled cards may already have a collider from an earlier use. Reuse it if so,
			// otherwise add one.
			if( card.GetComponent<BoxCollider>() ) {
				card.GetComponent<BoxCollider>().enabled = true;
			} else {
				card.AddComponent<BoxCollider>();
			}
			
		} else {
			CreateFloaterAtCard(playerCard , LanguageManager.GetText("game.nospecialcard"));
		}
		
		// disable the card from being tapped
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		
		PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		
		// remove the active magic "hand" from game
		if( activeMagicHand == leftHand ) {
			leftHand = null;
		} else if( activeMagicHand == rightHand ) {
			rightHand = null;
		}
		
		
		selectedPlayCard = null;
		activeMagicHand = null;
		
		UpdateDeckDisplay();
		
		StartCoroutine(CoCheckIfRoomIsComplete());
	}
	
	/// <summary>
	///  corutine that handles the steal magic
	/// </summary>
	IEnumerator CoSteal() {
		// move the card to the highest layer
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		
		// play the cardPlay sound
		#region sound
		audioPlayer.PlaySounds(new string[]{"cardHoerniPlay1","cardHoerniPlay3"});
		#endregion		
		// move the card to be over the player button
		iTween.MoveTo(activeMagicHand, iTween.Hash("x",playerButton.transform.localPosition.x,"y", playerButton.transform.localPosition.y - 100f, "islocal", true, "time", 0.3f));
		
		yield return new WaitForSeconds(0.5f);
		
		// show floater text
		CreateFloaterAtCard(playerCard, LanguageManager.GetText("cardtype.steal"));
		
		// shake the magic cards (for effect)
		StartCoroutine(Shake(8f, 0.3f));
		
		// activate the special card (if there is one)
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		
		// play sound
		#region sound
		audioPlayer.PlaySound("ability/steal");
		#endregion
		
		yield return new WaitForSeconds(0.5f);
		
		// spawn a card from the deck to the player equipment slot
		if( equip == null && deck.Count > 0 ) {
			GameObject card = PoolManager.Pools["Pool"].Spawn("card").gameObject;
			card.transform.parent = tableObj.transform;
			card.transform.localPosition = deckButton.transform.localPosition;
			card.transform.localPosition = new Vector3(deckButton.transform.localPosition.x, deckButton.transform.localPosition.y ,4);
			card.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			
			// pick a card
			string nextCard = deck[0];
			// remove from the deck, so we don't use it again
			deck.RemoveAt(0);
			
			string[] cardDetails = nextCard.Split('/');
			
			string cardType = string.Empty;
			
			if( cardDetails.Length > 1 ) {
				cardType = cardDetails[0];
				if( cardType.Length > 1 ) {
					card.GetComponent<cardData>().specialParticle = true;
				}
			} else {
				card.GetComponent<cardData>().specialParticle = true;
			}
			card.GetComponent<cardData>().cardType = nextCard;
			
			card.GetComponent<cardData>().SetupCard();
			UpdateDeckDisplay();
			
			card.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
			// display back of card
			card.GetComponent<cardData>().DisplayBack();

			#region sound
			// card flip sound
			audioPlayer.PlaySounds(new string[]{"cardHoerniPlay1","cardHoerniPlay3"});
			#endregion
			
			// add the card to the player
			keeper.UpdateCardStack();
			iTween.MoveTo(card, iTween.Hash("x", playerEquipHandButton.transform.localPosition.x, "y", playerEquipHandButton.transform.localPosition.y, "islocal", true, "time", 0.5f));
			iTween.ScaleTo(card, iTween.Hash("x", 1, "y", 1, "z", 1, "islocal", true, "time", 0.5f));
			iTween.RotateTo(card, iTween.Hash("z", Random.Range(3,-3), "islocal", true, "time", 0.5f));
			
			UpdateDeckDisplay();
			
			equip = card;
			
			// A coin card ("D") is placed at z 12 and everything else at z -1. This sets how the
			// card layers against the player card.
			if( equip.GetComponent<cardData>().cardType != "D" ) {
				equip.transform.localPosition = new Vector3(equip.transform.localPosition.x, equip.transform.localPosition.y, -1);
			} else {
				equip.transform.localPosition = new Vector3(equip.transform.localPosition.x, equip.transform.localPosition.y, 12);
			}
			// put equipment behind player card
			
			yield return new WaitForSeconds(0.5f);
			
			equip.GetComponent<cardData>().FlipVisible(playerEquipHandButton);
			
			if( equip.GetComponent<BoxCollider>() ) {
				equip.GetComponent<BoxCollider>().enabled = true;
			} else {
				equip.AddComponent<BoxCollider>();
			}

			// a coin card pays its value out to the player
			if( equip.GetComponent<cardData>().cardType == "D" ) {
				yield return new WaitForSeconds(0.5f);
				
				CreateFloaterAtCard(equip, "$+"+equip.GetComponent<cardData>().amount);
				
				#region sound
                audioPlayer.PlaySound("equipCoin");
				#endregion
								
				// move the money over to the player
				StartCoroutine(CreateMovingCoinFloater(equip.GetComponent<cardData>().amount, "equip"));
				StartCoroutine(CreateCoinParticleAt(equip));
				
				equip.GetComponent<cardData>().DeactivateCard();
				equip.GetComponent<cardData>().amount = 0;
                equip.GetComponent<cardData>().DisplayValues();
				
				playedCardsToRemove.Add(equip);
			}
		} else {
			// we already have an equipped card
			if( equip != null ) {
				CreateFloaterAtCard(playerEquipHandButton , LanguageManager.GetText("game.inventoryfull") );
			}
			// maybe the deck is empty
			if( deck.Count == 0 ) {
				CreateFloaterAtCard(playerEquipHandButton , LanguageManager.GetText("game.deckempty") );
			}
			
			yield return new WaitForSeconds(0.3f);
		}
		
		// disable the card from being tapped
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		
		PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		
		// remove the active magic "hand" from game
		if( activeMagicHand == leftHand ) {
			leftHand = null;
		} else if( activeMagicHand == rightHand ) {
			rightHand = null;
		}
		
		
		selectedPlayCard = null;
		activeMagicHand = null;
		
		UpdateDeckDisplay();
		
		StartCoroutine(CoCheckIfRoomIsComplete());
	}
	
	/// <summary>
	///  corutine that handles the Shield magic
	/// </summary>
	IEnumerator CoShield() {
		
		// stop the player from skipping
		canSkip = false;
		
		// move the card to the highest layer
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		
		// play the cardPlay sound
		#region sound
		audioPlayer.PlaySounds(new string[]{"cardHoerniPlay1","cardHoerniPlay3"});
		#endregion		
		// move the card to be over the player button
		iTween.MoveTo(activeMagicHand, iTween.Hash("x",playerButton.transform.localPosition.x,"y", playerButton.transform.localPosition.y - 100f, "islocal", true, "time", 0.3f));

		yield return new WaitForSeconds(0.5f);
		
		CreateFloaterAtCard(activeMagicHand,LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType));
		
		// shake the magic cards (for effect)
		StartCoroutine(Shake(8f, 0.3f));
		
		// activate the special card (if there is one)
		StartCoroutine(ActivateSpecialCard(activeMagicHand));		
		
		// play sound
		#region sound
		audioPlayer.PlaySound("ability/shield");
		#endregion
		
		yield return new WaitForSeconds(0.5f);
		
		playerCard.GetComponent<playerCardController>().Hit();
		
		// Healing may go above maxHealth. In that case maxHealth is raised to the new health, so
		// the cap grows instead of cutting off the heal.
		health += activeMagicHand.GetComponent<cardData>().amount;
		
		if( health > maxHealth ) {
			maxHealth = health;
		}
		
		UpdateDeckDisplay();
		UpdateMainDisplay();
		
		// disable the card from being tapped
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		
		PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		
		// remove the active magic "hand" from game
		if( activeMagicHand == leftHand ) {
			leftHand = null;
		} else if( activeMagicHand == rightHand ) {
			rightHand = null;
		}
		
		
		selectedPlayCard = null;
		activeMagicHand = null;
		
		UpdateDeckDisplay();
		
		StartCoroutine(CoCheckIfRoomIsComplete());
	}
	
	/// <summary>
	///  corutine that handles the Suicide magic
	/// </summary>
	IEnumerator CoSuicide() {
		// stop the player from skipping
		canSkip = false;
		
		// move the card to the highest layer
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		
		// play the cardPlay sound
		#region sound
		audioPlayer.PlaySounds(new string[]{"cardHoerniPlay1","cardHoerniPlay3"});
		#endregion		
		// move the card to be over the player button
		iTween.MoveTo(activeMagicHand, iTween.Hash("x",playerButton.transform.localPosition.x,"y", playerButton.transform.localPosition.y - 100f, "islocal", true, "time", 0.3f));

		
		yield return new WaitForSeconds(0.5f);
		
		CreateFloaterAtCard(activeMagicHand,LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType));
		
		// shake the magic cards (for effect)
		StartCoroutine(Shake(8f, 0.3f));
		
		// activate the special card (if there is one)
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		
		// play sound
		#region sound
		audioPlayer.PlaySound("ability/suicide");
		#endregion
		
		yield return new WaitForSeconds(0.5f);
		
		// Cards are hidden one at a time, with a 0.3s pause between each. Their colliders are
		// disabled only after they are hidden. This loop and the next only touch slots that are
		// not equal to empty.
		foreach( GameObject card in playCards ) {
			if( card != empty ) {
				card.GetComponent<cardData>().HideCard();
				
				yield return new WaitForSeconds(0.3f);
				
				// disable the collider			
				card.GetComponent<BoxCollider>().enabled = false;
			}
		}
		
		foreach( GameObject card in playCards ) {
			if( card != empty ) {
				#region sound
				audioPlayer.PlaySounds(new string[]{"cardHoerniPlay1","cardHoerniPlay2","cardHoerniPlay3","cardHoerniPlay4"});
				#endregion
				// move the card to deck
				GameObject target = deckButton;
				if( activeDealer == 1 ) {
					target = dealAnchorObj;
				}
				iTween.MoveTo(card, iTween.Hash("x", target.transform.position.x,"y", target.transform.position.y, "islocal", false, "easeType","easeOutQuad", "time", 0.3f));
				iTween.ScaleTo(card, iTween.Hash("x",0.5,"y",0.5, "islocal", true, "easeType","easeOutQuad", "time", 0.3f));
				
				yield return new WaitForSeconds(0.3f);
				// add it back to the deck
				deck.Add(GetCardCodeForCard(card));
				
				// take the card out of the play cards
				PlayCardsRemove(card);
				
				keeper.UpdateCardStack();
				
				PoolManager.Pools["Pool"].Despawn(card.transform, scalerObj.transform);
				
			}
		}
		
		GameObject[] slots = { slot0, slot1, slot2, slot3 };
		
		bool hasDrawnMonster = false;
		
		// Pause is blocked while monsters are dealt and turned back on right after all four slots
		// are handled.
		DisablePauseButton();
		
		// Each of the four slots gets a fresh scan of the deck. The previous draw has already been
		// removed, so the same monster is never placed twice. If no monsters remain, the slot
		// stays empty.
		for( int i = 0; i < slots.Length; i++ ) {
			List<string> monsterCards = new List<string>();
			List<int> monsterCardIndices = new List<int>();
			
			// check to see if we have any monsters left in the deck 
			for( int q = 0; q < deck.Count; q++ ) {
				string[] cardDetail = deck[q].Split('/');
				if( cardDetail[0] == "M" ) {
					monsterCards.Add(deck[q]);
					monsterCardIndices.Add(q);
				}
			}
			
			if( monsterCards.Count > 0 ) {
				keeper.PlayAnimation("draw");
				
				hasDrawnMonster = true;
				
				yield return new WaitForSeconds(0.2f);
				
				GameObject card = PoolManager.Pools["Pool"].Spawn("card").gameObject;
				card.transform.parent = tableObj.transform;
				GameObject target = deckButton;
				if( activeDealer == 1 ) {
					target = dealAnchorObj;
				}
				card.transform.position = target.transform.position;
				card.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
				card.transform.localPosition = new Vector3(card.transform.localPosition.x,card.transform.localPosition.y-70,-1);
				
				// pick a card
				int randomIndex = Random.Range(0,monsterCards.Count);
				string nextCard = monsterCards[randomIndex];
				// remove from the deck, so we don't use it again
				deck.RemoveAt(monsterCardIndices[randomIndex]);
				
				string[] cardDetails = nextCard.Split('/');
				string cardType = string.Empty;
				
				if( cardDetails.Length > 1 ) {
					cardType = cardDetails[0];
					if( cardType.Length > 1 ) {
						card.GetComponent<cardData>().specialParticle = true;
					}
				} else {
					card.GetComponent<cardData>().specialParticle = true;
				}
				card.GetComponent<cardData>().cardType = nextCard;
				
				card.GetComponent<cardData>().SetupCard();
				UpdateDeckDisplay();
				
				card.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
				// display back of card
				card.GetComponent<cardData>().DisplayBack();
				// put it into the slot
				playCards[ i ] = card;
				
				#region sound
				audioPlayer.PlaySounds(new string[]{"cardHoerniPlay1","cardHoerniPlay2","cardHoerniPlay3","cardHoerniPlay4"});
				#endregion
				
				// move the card into the slot
				keeper.UpdateCardStack();
				iTween.MoveTo(card, iTween.Hash("x", slots[i].transform.localPosition.x, "y", slots[i].transform.localPosition.y, "islocal", true, "easeType","easeOutQuad", "time", 0.3f));
				iTween.ScaleTo(card, iTween.Hash("x", 1, "y", 1, "z",1, "islocal", true, "easeType","easeOutQuad", "time", 0.3f));
				iTween.RotateTo(card, iTween.Hash("z", Random.Range(3,-3), "islocal", true, "easeType","easeOutQuad", "time", 0.3f));
				
				yield return new WaitForSeconds(0.3f);
				
				if( card.GetComponent<BoxCollider>() ) {
					card.GetComponent<BoxCollider>().enabled = true;
				} else {
					card.AddComponent<BoxCollider>();
				}
				
				card.GetComponent<cardData>().FlipVisible(slots[i]);
			}
		}
		
		EnablePauseButton();
		
		// disable the card from being tapped
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		
		PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		
		// remove the active magic "hand" from game
		if( activeMagicHand == leftHand ) {
			leftHand = null;
		} else if( activeMagicHand == rightHand ) {
			rightHand = null;
		}
		
		
		selectedPlayCard = null;
		activeMagicHand = null;
		
		UpdateDeckDisplay();
		
		// If at least one monster was dealt, this counts as a new room. The room counter goes up
		// and tapping is reopened here, and the room-complete check is skipped. If no monster was
		// dealt, the room is checked as usual.
		if( !hasDrawnMonster ) {
			StartCoroutine(CoCheckIfRoomIsComplete());
		} else {
			resetDamageTaken = true;
			canTap = true;
			room++;
		}
	}
	
	/// <summary>
	///  corutine that handles the Bleed magic
	/// </summary>
	IEnumerator CoBleed() {
		// stop the player from skipping
		canSkip = false;
		
		// move the card to the highest layer
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		
		// play the cardPlay sound
		#region sound
		audioPlayer.PlaySounds(new string[]{"cardHoerniPlay1","cardHoerniPlay3"});
		#endregion		
		// move the card to be over the player button
		iTween.MoveTo(activeMagicHand, iTween.Hash("x",playerButton.transform.localPosition.x,"y", playerButton.transform.localPosition.y - 100f, "islocal", true, "time", 0.3f));

		yield return new WaitForSeconds(0.5f);
		
		CreateFloaterAtCard(playerCard,LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType));
		
		// shake the magic cards (for effect)
		StartCoroutine(Shake(8f, 0.3f));
		
		// activate the special card (if there is one)
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		
		yield return new WaitForSeconds(1f);
		
		#region sound
		audioPlayer.PlaySound("ability/bleed");
		#endregion
		
		// The quest flag is set only outside the custom and playtest modes, and only once. It
		// needs at least 15 damage taken this turn. Save is called right away so the flag is
		// stored even if the session ends.
		if( ObscuredPrefs.GetString("gameMode") != "custom" && ObscuredPrefs.GetString("gameMode") != "playtest" && !ObscuredPrefs.GetBool("dealerQuestTopDone1") && damageTakenThisTurn >= 15 ) {
			ObscuredPrefs.SetBool("dealerQuestTopDone1", true);
			ObscuredPrefs.Save();
			
			DisplayQuestBox(true, true, 1);
		}
		
		// The gold shown is equal to the damage taken this turn. For example, 12 damage gives
		// +$12. The change to gold itself is done by the moving coin floater.
		CreateFloaterAtCard(playerCard, "+$"+damageTakenThisTurn, 20);
		StartCoroutine(CreateMovingCoinFloater(damageTakenThisTurn, "playerCard"));
		
		UpdateMainDisplay();
		
		// disable the card from being tapped
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		
		PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		
		// remove the active magic "hand" from game
		if( activeMagicHand == leftHand ) {
			leftHand = null;
		} else if( activeMagicHand == rightHand ) {
			rightHand = null;
		}
		
		
		selectedPlayCard = null;
		activeMagicHand = null;
		
		UpdateDeckDisplay();
		
		StartCoroutine(CoCheckIfRoomIsComplete());
	}
	
	/// <summary>
	///  corutine that handles the Faith magic
	/// </summary>
	IEnumerator CoFaith() {
		// stop the player from skipping
		canSkip = false;
		
		// Pause is disabled for the whole multi-second draw sequence. It is disabled again below,
		// because a fast tap can turn it back on during the first yield. It is turned back on only
		// at the end.
		DisablePauseButton();
		
		// move the card to the highest layer
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		
		// play the cardPlay sound
		#region sound
		audioPlayer.PlaySounds(new string[]{"cardHoerniPlay1","cardHoerniPlay3"});
		#endregion		
		// move the card to be over the player button
		iTween.MoveTo(activeMagicHand, iTween.Hash("x",playerButton.transform.localPosition.x,"y", playerButton.transform.localPosition.y - 100f, "islocal", true, "time", 0.3f));

		yield return new WaitForSeconds(0.5f);
		
		CreateFloaterAtCard(activeMagicHand, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType)); 
		
		// shake the magic cards (for effect)
		StartCoroutine(Shake(8f, 0.3f));
		
		// activate the special card (if there is one)
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		
		// play sound
		#region sound
		audioPlayer.PlaySound("ability/faith");
		#endregion
		
		yield return new WaitForSeconds(0.5f);		
		// muss hier nochmal ausgeschaltet werden, falls schnell getappt wird	
		DisablePauseButton();
		// stop the player from tapping
		canTap = false;
		
		List<string> doubledCards = new List<string>();
		
		// The magic card's amount sets how many cards are drawn. The loop still runs that many
		// times after the deck empties, but each extra pass does nothing. An amount of zero draws
		// nothing and only consumes the card.
		for( int q = 0; q < activeMagicHand.GetComponent<cardData>().amount; q++ ) {
			if( deck.Count > 0 ) {
				keeper.PlayAnimation("draw");
				
				yield return new WaitForSeconds(0.2f);
				
				GameObject card = PoolManager.Pools["Pool"].Spawn("card").gameObject;
				card.transform.parent = tableObj.transform;
				// The dealer 1 layout deals from the deal anchor. Every other dealer deals from
				// the deck button. The same choice is made in Exchange and Suicide.
				if( activeDealer == 1 ) {
					card.transform.position = dealAnchorObj.transform.position;
				} else {
					card.transform.position = deckButton.transform.position;
				}
				card.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
				card.transform.localPosition = new Vector3(card.transform.localPosition.x,card.transform.localPosition.y-70,-1);
				card.GetComponent<cardData>().EnableShadow();
				
				// pick a card from the top of the deck
				string nextCard = deck[0];
				// remove from the deck, so we don't use it again
				deck.RemoveAt(0);
				
				string[] cardDetails = nextCard.Split('/');
				string cardType = string.Empty;
				
				cardData cardsData = card.GetComponent<cardData>();
				
				if( cardDetails.Length > 1 ) {
					cardType = cardDetails[0];
					if( cardType.Length > 1 ) {
						cardsData.specialParticle = true;
					}
				} else {
					cardsData.specialParticle = true;
				}
				cardsData.cardType = nextCard;
				
				cardsData.SetupCard();
				UpdateDeckDisplay();
				
				cardsData.MoveCardToLayer(GetNextHighestSortLayer());
				// display back of card
				cardsData.DisplayBack();

				#region sound
				// sound effect for dealer deck pickup				
				audioPlayer.PlaySounds(new string[]{"cardHoerniPlay1","cardHoerniPlay2","cardHoerniPlay3","cardHoerniPlay4"});
				// bone and rope sounds for dealer 2
				if( activeDealer == (int)Dealers.Raner ) {
					audioPlayer.PlaySounds(new string[]{"undeadRope0","undeadRope1","undeadRope2","undeadRope3"});
					audioPlayer.PlaySounds(new string[]{"undeadBone0","undeadBone1","undeadBone2","undeadBone3"});
				}
				#endregion
				
				// move the card to the middle of the table
				keeper.UpdateCardStack();
				iTween.RotateTo(card, iTween.Hash("z",Random.Range(3,-3) , "islocal", true, "easeType","easeOutQuad", "time", 0.3f));
				// The card is moved to the table centre with a random upward offset of 35–49.
				// Random.Range with ints leaves out the upper bound.
				iTween.MoveTo(card, iTween.Hash("x", 0 , "y", 0 + Random.Range(35, 50), "islocal", true, "easeType","easeOutCirc", "time", 0.5f));
				
				yield return new WaitForSeconds(0.5f);
				
				// flip the card face up
				cardsData.FlipVisible(card);
				
				yield return new WaitForSeconds(0.6f);
				
				// Only cards with a positive amount are doubled. maxAmount is raised to match, so
				// a card worth 4 comes back as 4/4 → 8/8, not 8 with a cap of 4.
				if( cardsData.amount > 0  ) {
					// double the card
					cardsData.amount *= 2;
					cardsData.maxAmount = cardsData.amount;
					
					// display the cards face value
					CreateFloaterAtCard(card, cardsData.amount.ToString());
					// shake the card for effect
					cardsData.Hit();
					// update the display
					cardsData.DisplayValues();
					// spawn particle
					StartCoroutine(CoSpawnSpecialCardParticleAtCard(cardsData.gameObject));
					
					yield return new WaitForSeconds(0.5f);
				}
				
				// add the card to the list of cards to re-add
				doubledCards.Add(GetCardCodeForCard(card));
				// remove the shadow
				cardsData.DisableShadow();
				// play another sound
				#region sound audioLib
				audioPlayer.PlaySounds(new string[]{"cardHoerniPlay1","cardHoerniPlay2","cardHoerniPlay3","cardHoerniPlay4"});
				#endregion
				// move the card into the discard pile
				cardsData.FadeOut(true);
				
				yield return new WaitForSeconds(0.3f);
				
				PoolManager.Pools["Pool"].Despawn(card.transform, scalerObj.transform);
			}
		}
		
		// put the drawn cards back on top of the deck
		for( int q = doubledCards.Count-1; q >= 0; q-- ) {
			// Walking doubledCards backwards while inserting at index 0 restores the draw order.
			// With draws A, B, C, C goes in first, then B, then A, so the deck starts A, B, C
			// again. A forward loop would reverse them.
			deck.Insert(0, doubledCards[q]);
		}
		
		// disable the card from being tapped
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		
		PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		
		// remove the active magic "hand" from game
		if( activeMagicHand == leftHand ) {
			leftHand = null;
		} else if( activeMagicHand == rightHand ) {
			rightHand = null;
		}
		
		
		selectedPlayCard = null;
		activeMagicHand = null;
		
		UpdateDeckDisplay();
		
		EnablePauseButton();
		
		StartCoroutine(CoCheckIfRoomIsComplete());
	}
	
	#endregion
}
