/*
 * Runs the coroutines for ability cards that act on a chosen card. Each one takes the ability card
 * in activeMagicHand and tweens it to sit 100 units below the target in selectedPlayCard. It then
 * starts ActivateSpecialCard and changes the target's amount or cardType, or the player's health.
 * Afterwards it despawns the ability card into the "Pool" pool under scalerObj, clears whichever
 * of leftHand or rightHand held it, nulls selectedPlayCard and activeMagicHand, refreshes the deck
 * display and starts CoCheckIfRoomIsComplete. Both fields must be set before a coroutine starts,
 * because each one reads them in its opening steps. When the target sits in a hand or equip slot,
 * several coroutines settle it at once and queue it in playedCardsToRemove, pairing z 12 with
 * deactivation and z -1 with reactivation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;

public partial class gameController : MonoBehaviour {
	
	/// <summary>
	/// Trades the player's health with the target's amount. A player at 7 health facing a card with
	/// amount 20 ends at 20 health, and the card ends at 7 with maxAmount 7.
	/// </summary>
	IEnumerator CoBloodPact() {
		canSkip = false;
		// Raising the ability card to the next highest sort layer keeps it drawn above the target
		// while it tweens onto it; the 0.5 s wait outlasts the 0.3 s tween.
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		audioPlayer.PlaySounds(new string[] { "cardRaldaroPlay1", "cardRaldaroPlay3"});
		iTween.MoveTo(activeMagicHand, iTween.Hash("x", selectedPlayCard.transform.localPosition.x, "y", selectedPlayCard.transform.localPosition.y - 100, "islocal", true, "time", 0.3f));
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		// The floaters show the outcome before the values change: the target shows the player's
		// current health, and the player card shows the target's amount.
		CreateFloaterAtCard(selectedPlayCard, health.ToString(), 40);
		// The label is the localized text looked up by "cardtype." plus the ability card's own
		// type.
		CreateFloaterAtCard(selectedPlayCard, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType), -20);
		CreateFloaterAtCard(playerCard, selectedPlayCard.GetComponent<cardData>().amount.ToString());
		// Swap the player health and the monster health. If the monster was 20hp, it becomes 20 health.
		int newHealth = selectedPlayCard.GetComponent<cardData>().amount;
		// CheckPlayerHp gets old and new health while health still holds the old value, so this
		// call has to stay ahead of the reassignment of health further down.
		playerCard.GetComponent<playerCardController>().CheckPlayerHp(health, newHealth);
		selectedPlayCard.GetComponent<cardData>().amount = health; 
		// maxAmount is reset together with amount, so the card's cap matches the health it
		// received.
		selectedPlayCard.GetComponent<cardData>().maxAmount = health;
		selectedPlayCard.GetComponent<cardData>().DisplayValues();
		selectedPlayCard.GetComponent<cardData>().Hit();
		health = newHealth;
		playerCard.GetComponent<playerCardController>().Hit();
		UpdateDeckDisplay();
		UpdateMainDisplay();
		audioPlayer.PlaySound("ability/bloodpact");
		// With its collider disabled, the ability card stops registering hits during the half
		// second before it is despawned.
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		yield return new WaitForSeconds(0.5f);
		PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		// Only the slot that held the ability card is cleared; a target sitting in the other slot
		// keeps its place.
		if(activeMagicHand == leftHand) leftHand = null;
		else if(activeMagicHand == rightHand) rightHand = null;
		selectedPlayCard = null;
		activeMagicHand = null;
		UpdateDeckDisplay();
		StartCoroutine(CoCheckIfRoomIsComplete());	
	}
	
	/// <summary>
	/// Drains up to the ability card's amount from the target and heals the player by the amount
	/// drained, capped at maxHealth.
	/// </summary>
	IEnumerator CoLeech() {
		int leechDamage = activeMagicHand.GetComponent<cardData>().amount;
		bool removeCard = false;
		// The drain is capped at the target's amount, and reaching that cap marks the card for
		// removal and clears canSkip. Leech 5 against a card with 3 drains 3 and removes the card;
		// leech 2 against 3 leaves the card at 1.
		if(leechDamage >= selectedPlayCard.GetComponent<cardData>().amount) {
			leechDamage = selectedPlayCard.GetComponent<cardData>().amount;
			removeCard = true;
			canSkip = false;
		}
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		audioPlayer.PlaySounds(new string[] { "cardRaldaroPlay1", "cardRaldaroPlay3"});
		iTween.MoveTo(activeMagicHand, iTween.Hash("x", selectedPlayCard.transform.localPosition.x, "y", selectedPlayCard.transform.localPosition.y - 100, "islocal", true, "time", 0.3f));
		yield return new WaitForSeconds(0.3f);
		CreateFloaterAtCard(selectedPlayCard, "-" + leechDamage);
		// The screen shake and the special-card effect run as separate coroutines alongside the
		// rest of this one.
		StartCoroutine(Shake(8, 0.3f));
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		audioPlayer.PlaySound("ability/leech");
		selectedPlayCard.GetComponent<cardData>().amount -= leechDamage;
		selectedPlayCard.GetComponent<cardData>().DisplayValues();
		selectedPlayCard.GetComponent<cardData>().Hit();
		// At full health only the floater is shown and health is not touched. Otherwise
		// CheckPlayerHp sees the uncapped total before the clamp: health 18, max 20 and a drain of
		// 3 pass (18, 21), and health ends at 20.
		if (health == maxHealth){
			CreateFloaterAtCard(playerCard, "+" + leechDamage);
		} else {
			CreateFloaterAtCard(playerCard, "+" + leechDamage);
			playerCard.GetComponent<playerCardController>().CheckPlayerHp(health, health + leechDamage);
			health += leechDamage;
			if(health >= maxHealth) health = maxHealth;
		}
		UpdateMainDisplay();
		yield return new WaitForSeconds(0.5f);
		// A drained card is lifted to the top layer, has its collider disabled, fades out, is
		// recorded through AddCardToRemovedCards and PlayCardsRemove, and is despawned after 0.3
		// s.
		if(removeCard) {
			selectedPlayCard.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
			selectedPlayCard.GetComponent<BoxCollider>().enabled = false;
			selectedPlayCard.GetComponent<cardData>().FadeOut(true);
			AddCardToRemovedCards(selectedPlayCard);
			PlayCardsRemove(selectedPlayCard);
			yield return new WaitForSeconds(0.3f);
			PathologicalGames.PoolManager.Pools["Pool"].Despawn(selectedPlayCard.transform, scalerObj.transform);
			
			selectedPlayCard = null;
			
		}
		// The ability card waits another 0.5 s in either case, so removing the target adds 0.3 s
		// to the whole sequence.
		yield return new WaitForSeconds(0.5f);
		PathologicalGames.PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		if(activeMagicHand == leftHand) leftHand = null;
		else if(activeMagicHand == rightHand) rightHand = null;
		selectedPlayCard = null;
		activeMagicHand = null;
		UpdateDeckDisplay();
		StartCoroutine(CoCheckIfRoomIsComplete());
	}
	
	/// <summary>
	/// Turns the target into a "poisened/" card that keeps its current amount, so a card with
	/// amount 6 becomes "poisened/6" and is rebuilt by SetupCard. There is no wait after the
	/// effect, so the ability card is despawned in the same frame as the change.
	/// </summary>
	IEnumerator CoPoisen() {
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		audioPlayer.PlaySounds(new string[] { "cardRaldaroPlay1", "cardRaldaroPlay3"});
		iTween.MoveTo(activeMagicHand, iTween.Hash("x", selectedPlayCard.transform.localPosition.x, "y", selectedPlayCard.transform.localPosition.y - 100, "islocal", true, "time", 0.3f));
		yield return new WaitForSeconds(0.3f);
		CreateFloaterAtCard(selectedPlayCard, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType));
		StartCoroutine(Shake(8, 0.3f));
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		audioPlayer.PlaySound("ability/poisen");
		cardData selectedData = selectedPlayCard.GetComponent<cardData>();
		selectedData.Hit();
		selectedData.cardType = "poisened/" + selectedPlayCard.GetComponent<cardData>().amount;
		selectedData.SetupCard(string.Empty);
		
		// A poisoned card in a hand slot is brought back to z -1 and taken off
		// playedCardsToRemove, so it stays in play. Its top icon is repositioned, and DisplayEquip
		// is given the name of the slot it occupies.
		if(selectedPlayCard == leftHand || selectedPlayCard == rightHand) {
			selectedPlayCard.transform.localPosition = new Vector3(selectedPlayCard.transform.localPosition.x, selectedPlayCard.transform.localPosition.y, -1);
			if(playedCardsToRemove.Contains(selectedPlayCard)) playedCardsToRemove.Remove(selectedPlayCard);
			//Display the iconTop as equip
			selectedPlayCard.transform.FindChild("iconTop").transform.localPosition= new Vector3(-93, 167, 0);
			if(selectedPlayCard == leftHand) selectedPlayCard.GetComponent<cardData>().DisplayEquip("left");
			if(selectedPlayCard == rightHand) selectedPlayCard.GetComponent<cardData>().DisplayEquip("right");
		}
		
		PathologicalGames.PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		if(activeMagicHand == leftHand) leftHand = null;
		else if(activeMagicHand == rightHand) rightHand = null;
		selectedPlayCard = null;
		activeMagicHand = null;
		UpdateDeckDisplay();
		StartCoroutine(CoCheckIfRoomIsComplete());
		
	}
	
	/// <summary>
	/// Follows the CoPoisen flow, but the target becomes "tamed/" plus its amount, and a target in
	/// a hand slot gets no repositioning or unqueuing.
	/// </summary>
	IEnumerator CoTame() {
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		audioPlayer.PlaySounds(new string[] { "cardRaldaroPlay1", "cardRaldaroPlay3"});
		iTween.MoveTo(activeMagicHand, iTween.Hash("x", selectedPlayCard.transform.localPosition.x, "y", selectedPlayCard.transform.localPosition.y - 100, "islocal", true, "time", 0.3f));
		yield return new WaitForSeconds(0.3f);
		CreateFloaterAtCard(selectedPlayCard, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType));
		StartCoroutine(Shake(8, 0.3f));
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		audioPlayer.PlaySound("ability/tame");
		cardData selectedData = selectedPlayCard.GetComponent<cardData>();
		selectedData.Hit();
		selectedData.cardType = "tamed/" + selectedPlayCard.GetComponent<cardData>().amount;
		selectedData.SetupCard(string.Empty);
		PathologicalGames.PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		if(activeMagicHand == leftHand) leftHand = null;
		else if(activeMagicHand == rightHand) rightHand = null;
		selectedPlayCard = null;
		activeMagicHand = null;
		UpdateDeckDisplay();
		StartCoroutine(CoCheckIfRoomIsComplete());		
	}
	
	/// <summary>
	/// Turns the target into a potion "H/" card with a random value. Random.Range with int bounds
	/// excludes the upper bound, so the value runs from 1 to 10.
	/// </summary>
	IEnumerator CoPotionMorph() {
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		audioPlayer.PlaySounds(new string[] { "cardRaldaroPlay1", "cardRaldaroPlay3"});
		iTween.MoveTo(activeMagicHand, iTween.Hash("x", selectedPlayCard.transform.localPosition.x, "y", selectedPlayCard.transform.localPosition.y - 100, "islocal", true, "time", 0.3f));
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		selectedPlayCard.GetComponent<cardData>().Hit();
		audioPlayer.PlaySound("ability/potionMorph");
		CreateFloaterAtCard(selectedPlayCard, LanguageManager.GetText("game.potion")); 
		selectedPlayCard.GetComponent<cardData>().cardType = "H/" + Random.Range(1, 11);
		selectedPlayCard.GetComponent<cardData>().SetupCard(string.Empty);
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		yield return new WaitForSeconds(0.5f);
		PathologicalGames.PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		// A potion in a hand slot is drunk at once and always queued for removal. If SetupCard
		// left it a positive amount, the player heals by that amount up to maxHealth (health 15,
		// max 20 and a potion of 8 give 20), the amount drops to 0 and the card sinks to z 12.
		if(selectedPlayCard == leftHand || selectedPlayCard == rightHand) {
			selectedPlayCard.GetComponent<cardData>().DeactivateCard();
			if(selectedPlayCard.GetComponent<cardData>().amount > 0) {
				CreateFloaterAtCard(playerCard, "+" + selectedPlayCard.GetComponent<cardData>().amount);
				StartCoroutine(CreatePotionParticleAt(selectedPlayCard));
				selectedPlayCard.transform.localPosition = new Vector3(selectedPlayCard.transform.localPosition.x, selectedPlayCard.transform.localPosition.y, 12);
				audioPlayer.PlaySound("equipPotion");
				// CheckPlayerHp receives the uncapped sum before health is clamped and assigned.
				playerCard.GetComponent<playerCardController>().CheckPlayerHp(health, health + selectedPlayCard.GetComponent<cardData>().amount);
				if(health + selectedPlayCard.GetComponent<cardData>().amount >= maxHealth) health = maxHealth;
				else health += selectedPlayCard.GetComponent<cardData>().amount;
				selectedPlayCard.GetComponent<cardData>().amount = 0;
				selectedPlayCard.GetComponent<cardData>().DisplayValues();
				UpdateMainDisplay();
			}
			if(!playedCardsToRemove.Contains(selectedPlayCard)) playedCardsToRemove.Add(selectedPlayCard);
		}
		// In the equip slot the potion is not drunk. A zero amount retires the card like a spent
		// one; any other amount reactivates it at z -1 and takes it off the removal queue.
		if(selectedPlayCard == equip) {
			if(selectedPlayCard.GetComponent<cardData>().amount == 0) {
				selectedPlayCard.GetComponent<cardData>().DeactivateCard();
				selectedPlayCard.transform.localPosition = new Vector3(selectedPlayCard.transform.localPosition.x, selectedPlayCard.transform.localPosition.y, 12);
				if(!playedCardsToRemove.Contains(selectedPlayCard)) playedCardsToRemove.Add(selectedPlayCard);
			} else {
				selectedPlayCard.GetComponent<cardData>().ActivateCard();
				selectedPlayCard.transform.localPosition = new Vector3(selectedPlayCard.transform.localPosition.x, selectedPlayCard.transform.localPosition.y, -1);
				if(playedCardsToRemove.Contains(selectedPlayCard)) playedCardsToRemove.Remove(selectedPlayCard);
			}
		}
		
		if(activeMagicHand == leftHand) leftHand = null;
		else if(activeMagicHand == rightHand) rightHand = null;
		selectedPlayCard = null;
		activeMagicHand = null;
		UpdateDeckDisplay();
		StartCoroutine(CoCheckIfRoomIsComplete());	
	}
	
	/// <summary>
	/// Converts the target into a gold "D/" card whose value comes from its current amount, and
	/// cashes it in at once if it sits in a slot.
	/// </summary>
	IEnumerator CoMidas() {
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		audioPlayer.PlaySounds(new string[] { "cardRaldaroPlay1", "cardRaldaroPlay3"});
		iTween.MoveTo(activeMagicHand, iTween.Hash("x", selectedPlayCard.transform.localPosition.x, "y", selectedPlayCard.transform.localPosition.y - 100, "islocal", true, "time", 0.3f));
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		audioPlayer.PlaySound("ability/midas");
		CreateFloaterAtCard(selectedPlayCard, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType));
		// Type "M" halves the amount with integer division, so 7 becomes 3 before RoundToInt sees
		// it. A special card then has its amount doubled, so an "M" special at 7 ends at 6.
		if(selectedPlayCard.GetComponent<cardData>().cardType == "M") selectedPlayCard.GetComponent<cardData>().amount = Mathf.RoundToInt(selectedPlayCard.GetComponent<cardData>().amount / 2);
		if(selectedPlayCard.GetComponent<cardData>().specialCard) selectedPlayCard.GetComponent<cardData>().amount = selectedPlayCard.GetComponent<cardData>().amount * 2;
		// The type string is built from the adjusted amount before the special flag is cleared, so
		// the doubled value carries into the gold card.
		string cardType = "D/" + selectedPlayCard.GetComponent<cardData>().amount;
		if(selectedPlayCard.GetComponent<cardData>().specialCard) {
			selectedPlayCard.GetComponent<cardData>().specialCard = false;
			// The particle child is looked up by its clone name, and its emission is zeroed only
			// when that child exists.
			if(selectedPlayCard.transform.FindChild("specialCardParticle(Clone)")) selectedPlayCard.transform.FindChild("specialCardParticle(Clone)").gameObject.GetComponent<ParticleSystem>().emissionRate = 0;
		}
		selectedPlayCard.GetComponent<cardData>().cardType = cardType;
		selectedPlayCard.GetComponent<cardData>().SetupCard(string.Empty);
		selectedPlayCard.GetComponent<cardData>().Hit();
		StartCoroutine(CreateCoinParticleAt(selectedPlayCard));
		yield return new WaitForSeconds(0.5f);
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		yield return new WaitForSeconds(0.5f);
		PathologicalGames.PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		// Gold in the left, right or equip slot is cashed in right away. The card gets a floater
		// and a moving coin floater tagged with the slot's name, its amount is reset to 0, and it
		// is queued for removal.
		if(selectedPlayCard == leftHand || selectedPlayCard == rightHand || selectedPlayCard == equip) {
			selectedPlayCard.GetComponent<cardData>().DeactivateCard();
			selectedPlayCard.transform.localPosition = new Vector3(selectedPlayCard.transform.localPosition.x, selectedPlayCard.transform.localPosition.y, 12);
			CreateFloaterAtCard(selectedPlayCard, "$+" + selectedPlayCard.GetComponent<cardData>().amount);
			if(selectedPlayCard == leftHand) StartCoroutine(CreateMovingCoinFloater(selectedPlayCard.GetComponent<cardData>().amount, "leftHand"));
			else if(selectedPlayCard == rightHand)  StartCoroutine(CreateMovingCoinFloater(selectedPlayCard.GetComponent<cardData>().amount, "rightHand"));
			else if(selectedPlayCard == equip) StartCoroutine(CreateMovingCoinFloater(selectedPlayCard.GetComponent<cardData>().amount, "equip"));
			audioPlayer.PlaySound("equipCoin");
			StartCoroutine(CreateCoinParticleAt(selectedPlayCard));
			selectedPlayCard.GetComponent<cardData>().amount = 0;
			selectedPlayCard.GetComponent<cardData>().DisplayValues();
			if(!playedCardsToRemove.Contains(selectedPlayCard)) playedCardsToRemove.Add(selectedPlayCard);
		}
		if(activeMagicHand == leftHand) leftHand = null;
		else if(activeMagicHand == rightHand) rightHand = null;
		selectedPlayCard = null;
		activeMagicHand = null;
		UpdateDeckDisplay();
		StartCoroutine(CoCheckIfRoomIsComplete());	
	}
	
	/// <summary>
	/// Replaces the target with a random ability type, resetting amount and maxAmount to 0 before
	/// SetupCard rebuilds it.
	/// </summary>
	IEnumerator CoAbilityMorph() {
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		audioPlayer.PlaySounds(new string[] { "cardRaldaroPlay1", "cardRaldaroPlay3"});
		iTween.MoveTo(activeMagicHand, iTween.Hash("x", selectedPlayCard.transform.localPosition.x, "y", selectedPlayCard.transform.localPosition.y - 100, "islocal", true, "time", 0.3f));
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		audioPlayer.PlaySound("ability/portal");
		CreateFloaterAtCard(selectedPlayCard, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType)); 
		List<string> abilityCardsToPick = new List<string>();
		// Every entry except "abilityMorph" goes into the draw, so a card cannot become this same
		// ability. An entry listed more than once in cardTypes is proportionally more likely to be
		// picked.
		foreach(string card in specialCardTypes.cardTypes) if(card != "abilityMorph") abilityCardsToPick.Add(card);
		string newType = abilityCardsToPick[Random.Range(0, abilityCardsToPick.Count)];
		selectedPlayCard.GetComponent<cardData>().amount = 0;
		selectedPlayCard.GetComponent<cardData>().maxAmount = 0;	
		selectedPlayCard.GetComponent<cardData>().cardType = newType;
		selectedPlayCard.GetComponent<cardData>().SetupCard(string.Empty);
		selectedPlayCard.GetComponent<cardData>().Hit();
		// The card is revived in place with z -1, FadeIn and removal from playedCardsToRemove, so
		// even a spent slot card returns to play.
		selectedPlayCard.transform.localPosition = new Vector3(selectedPlayCard.transform.localPosition.x, selectedPlayCard.transform.localPosition.y, -1);
		selectedPlayCard.GetComponent<cardData>().FadeIn();
		if(playedCardsToRemove.Contains(selectedPlayCard)) playedCardsToRemove.Remove(selectedPlayCard);
		yield return new WaitForSeconds(0.5f);
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		PathologicalGames.PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		if(activeMagicHand == leftHand) leftHand = null;
		else if(activeMagicHand == rightHand) rightHand = null;
		selectedPlayCard = null;
		activeMagicHand = null;
		UpdateDeckDisplay();
		StartCoroutine(CoCheckIfRoomIsComplete());	
	}
	
	/// <summary>
	/// Rerolls the target as a random plain card from one of five suit letters and a value from 2
	/// to 10, giving 45 combinations with equal odds.
	/// </summary>
	IEnumerator CoMorph() {
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		audioPlayer.PlaySounds(new string[] { "cardRaldaroPlay1", "cardRaldaroPlay3"});
		iTween.MoveTo(activeMagicHand, iTween.Hash("x", selectedPlayCard.transform.localPosition.x, "y", selectedPlayCard.transform.localPosition.y - 100, "islocal", true, "time", 0.3f));
		yield return new WaitForSeconds(0.5f);
		
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		audioPlayer.PlaySound("ability/morph");
		CreateFloaterAtCard(selectedPlayCard, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType)); 
		string[] values = {"2", "3", "4", "5", "6", "7", "8", "9", "10"};
		string[] types = {"S", "C", "D", "H", "M"};
		
		selectedPlayCard.GetComponent<cardData>().cardType = types[Random.Range(0, types.Length)] + "/" + values[Random.Range(0, values.Length)];
		selectedPlayCard.GetComponent<cardData>().SetupCard(string.Empty);
		selectedPlayCard.GetComponent<cardData>().Hit();
		yield return new WaitForSeconds(0.5f);
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		PathologicalGames.PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);

		// For a target in a hand slot, the follow-up depends on the new type. "M" or "S" returns
		// to z -1 and is unqueued, "C" is only unqueued, "H" with a positive amount is drunk as in
		// CoPotionMorph, and "D" is cashed in as in CoMidas.
		if(selectedPlayCard == leftHand || selectedPlayCard == rightHand) {
			if(selectedPlayCard.GetComponent<cardData>().cardType == "M" || selectedPlayCard.GetComponent<cardData>().cardType == "S") {
				selectedPlayCard.transform.localPosition = new Vector3(selectedPlayCard.transform.localPosition.x, selectedPlayCard.transform.localPosition.y, -1);
				if(playedCardsToRemove.Contains(selectedPlayCard)) playedCardsToRemove.Remove(selectedPlayCard);
			}
			if(selectedPlayCard.GetComponent<cardData>().cardType == "C" && playedCardsToRemove.Contains(selectedPlayCard)) playedCardsToRemove.Remove(selectedPlayCard);
			if(selectedPlayCard.GetComponent<cardData>().amount > 0 && selectedPlayCard.GetComponent<cardData>().cardType == "H") {
				CreateFloaterAtCard(playerCard, "+" + selectedPlayCard.GetComponent<cardData>().amount);
				StartCoroutine(CreatePotionParticleAt(selectedPlayCard));
				audioPlayer.PlaySound("equipPotion");
				selectedPlayCard.GetComponent<cardData>().DeactivateCard();
				selectedPlayCard.transform.localPosition = new Vector3(selectedPlayCard.transform.localPosition.x, selectedPlayCard.transform.localPosition.y, 12);
				// As in the potion path, CheckPlayerHp sees the uncapped sum, and health is then
				// clamped to maxHealth.
				playerCard.GetComponent<playerCardController>().CheckPlayerHp(health, health + selectedPlayCard.GetComponent<cardData>().amount);
				if(health + selectedPlayCard.GetComponent<cardData>().amount >= maxHealth) health = maxHealth;
				else health += selectedPlayCard.GetComponent<cardData>().amount;
				selectedPlayCard.GetComponent<cardData>().amount = 0;
				selectedPlayCard.GetComponent<cardData>().DisplayValues();
				if(!playedCardsToRemove.Contains(selectedPlayCard)) playedCardsToRemove.Add(selectedPlayCard);
				UpdateMainDisplay();
			}
			// Only the two hand slots reach this branch, so the moving coin floater is tagged
			// leftHand or rightHand; a card in the equip slot is handled in the next block.
			if(selectedPlayCard.GetComponent<cardData>().cardType == "D") {
				selectedPlayCard.GetComponent<cardData>().DeactivateCard();
				selectedPlayCard.transform.localPosition = new Vector3(selectedPlayCard.transform.localPosition.x, selectedPlayCard.transform.localPosition.y, 12);
				CreateFloaterAtCard(selectedPlayCard, "$+" + selectedPlayCard.GetComponent<cardData>().amount);
				if(selectedPlayCard == leftHand) StartCoroutine(CreateMovingCoinFloater(selectedPlayCard.GetComponent<cardData>().amount, "leftHand"));
				else if(selectedPlayCard == rightHand) StartCoroutine(CreateMovingCoinFloater(selectedPlayCard.GetComponent<cardData>().amount, "rightHand"));
				audioPlayer.PlaySound("equipCoin");
				StartCoroutine(CreateCoinParticleAt(selectedPlayCard));
				selectedPlayCard.GetComponent<cardData>().amount = 0;
				selectedPlayCard.GetComponent<cardData>().DisplayValues();
				if(!playedCardsToRemove.Contains(selectedPlayCard)) playedCardsToRemove.Add(selectedPlayCard);
			}
		}
		// In the equip slot only a "D" result is acted on; any other type is left as SetupCard
		// built it.
		if(selectedPlayCard == equip && selectedPlayCard.GetComponent<cardData>().cardType == "D") {
			selectedPlayCard.GetComponent<cardData>().DeactivateCard();
			selectedPlayCard.transform.localPosition = new Vector3(selectedPlayCard.transform.localPosition.x, selectedPlayCard.transform.localPosition.y, 12);
			CreateFloaterAtCard(selectedPlayCard, "$+" + selectedPlayCard.GetComponent<cardData>().amount);
			audioPlayer.PlaySound("equipCoin");
			StartCoroutine(CreateCoinParticleAt(selectedPlayCard));
			StartCoroutine(CreateMovingCoinFloater(selectedPlayCard.GetComponent<cardData>().amount, "equip"));
			selectedPlayCard.GetComponent<cardData>().amount = 0;
			selectedPlayCard.GetComponent<cardData>().DisplayValues();
			if(!playedCardsToRemove.Contains(selectedPlayCard)) playedCardsToRemove.Add(selectedPlayCard);
		}
		if(activeMagicHand == leftHand) leftHand = null;
		else if(activeMagicHand == rightHand) rightHand = null;
		selectedPlayCard = null;
		activeMagicHand = null;
		UpdateDeckDisplay();
		StartCoroutine(CoCheckIfRoomIsComplete());	
	}
}
