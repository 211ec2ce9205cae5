/*
 * Resolves a selected card dropped on a hand slot, the equip slot or the hero, and runs the trap,
 * sap and feast effects of a held card against a table card. The methods share fields:
 * selectedPlayCard is the card in play, leftHand, rightHand and equip hold placed cards, and
 * activeMagicHand is the held card an effect uses. health, canSkip, canTap and canPlacesCard track
 * the turn. A refused drop sets canTap, and usually canPlacesCard, back to true. Most accepted
 * moves take the card off the table with PlayCardsRemove and end by starting
 * CoCheckIfRoomIsComplete or, on a fatal hit, CoPlayerDeath. These coroutines read the shared
 * fields again after each wait, so those fields must not change while one is running.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using PathologicalGames;

public partial class gameController : MonoBehaviour {

	/// <summary>
	/// Resolves a drop of selectedPlayCard on the left or right hand slot named by pos. A card
	/// whose type is not "M" is only placed in an empty hand. An "M" card is only played against an
	/// occupied hand: a "C" or "tamed" card absorbs it, an "S" card hands it to the sword attack,
	/// and any other held type refuses it.
	/// </summary>
	IEnumerator CoCheckPlayerHand(GameObject slotTapedOn, string pos)
	{	
		GameObject slot = null;
		GameObject hand = null;
		// Snapshot of the table taken before any PlayCardsRemove call, so the Contains checks
		// below still tell whether the card came from the table. Only such a card clears canSkip.
		var playCardList = playCards.ToList();
		
		// pos picks both the slot to animate to and the card already held there. Only "left" and
		// "right" are matched.
		switch(pos)
		{
		case "left":
			slot = playerLeftHandButton;
			hand = leftHand;
			break;
		case "right":
			slot = playerRightHandButton;
			hand = rightHand;
			break;
		}
		
		// With no selection, or a selection without cardData, the final else only re-enables
		// tapping.
		if(selectedPlayCard != null && selectedPlayCard.GetComponent<cardData>())
		{		
			if(selectedPlayCard.GetComponent<cardData>().cardType != "M")
			{
				// && binds tighter than ||, so this reads as "the chosen hand is already
				// occupied". A card is never stacked on a held one; the drop is refused and the
				// player may tap and place again.
				if(pos == "left" && leftHand != null || pos == "right" && rightHand != null)
				{
					canTap = true;
					canPlacesCard = true;
				}
				else
				{
					// Every type branch below takes the card off the table, records it in the
					// chosen hand field, animates it to the slot, clears equip if the card came
					// from there, drops the selection and checks the room. They differ in sound,
					// in the z of -1 given to some cards, and in whether the card is used up on
					// arrival.
					if(selectedPlayCard.GetComponent<cardData>().cardType == "C")
					{
						if(playCardList.Contains(selectedPlayCard))
						{
							canSkip = false;
						}
						
						UpdateDeckDisplay();
						PlayCardsRemove(selectedPlayCard);
						
						switch(pos)
						{
						case "left":
							leftHand = selectedPlayCard;
							break;
						case "right":
							rightHand = selectedPlayCard;
							break;
						}
						
						StartCoroutine(MoveCardToSlot(selectedPlayCard, slot));
						
						// A card taken from the equip slot leaves that slot free for CoCheckEquip.
						if(selectedPlayCard == equip)
							equip = null;
						
						selectedPlayCard = null;
						
						yield return new WaitForSeconds(0.2f);
						// play sound
						audioPlayer.PlaySound("equipShield");
						
						StartCoroutine(CoCheckIfRoomIsComplete());
						
					}
					else if(selectedPlayCard.GetComponent<cardData>().cardType == "S")
					{
						if(playCardList.Contains(selectedPlayCard))
						{
							canSkip = false;
						}
						
						PlayCardsRemove(selectedPlayCard);
						audioPlayer.PlaySounds(new string[] {"equipSword1","equipSword2","equipSword3"});
						UpdateDeckDisplay();
												
						selectedPlayCard.transform.localPosition = new Vector3(selectedPlayCard.transform.localPosition.x, 
                                selectedPlayCard.transform.localPosition.y, 
                                -1f);
									
						switch(pos)
						{
						case "left":
							leftHand = selectedPlayCard;
							break;
						case "right":
							rightHand = selectedPlayCard;
							break;
						}
						
						StartCoroutine(MoveCardToSlot(selectedPlayCard, slot));
						
						if(selectedPlayCard == equip)
							equip = null;
						
						selectedPlayCard = null;
						
						yield return new WaitForSeconds(0.2f);
						
						StartCoroutine(CoCheckIfRoomIsComplete());
					}
					else if(selectedPlayCard.GetComponent<cardData>().cardType == "D")
					{
						if(playCardList.Contains(selectedPlayCard))
						{
							canSkip = false;
						}
						
						PlayCardsRemove(selectedPlayCard);
						UpdateDeckDisplay();
						
						switch(pos)
						{
						case "left":
							leftHand = selectedPlayCard;
							break;
						case "right":
							rightHand = selectedPlayCard;
							break;
						}
						
						StartCoroutine(MoveCardToSlot(selectedPlayCard, slot));
						// Unlike the "C" and "S" branches, selectedPlayCard is still set across
						// this wait, because the cashing below reads it.
						yield return new WaitForSeconds(0.2f);
						
						audioPlayer.PlaySound("equipCoin");
						selectedPlayCard.GetComponent<cardData>().DeactivateCard();
						
						// The playedCardsToRemove check keeps the floaters and the zeroing from
						// running a second time for a card already cashed.
						if(!playedCardsToRemove.Contains(selectedPlayCard))
						{
							// Example: an amount of 3 shows "$+3" at the card. The amount is then
							// set to 0 and redrawn, so the coin stays in the hand as an empty
							// card.
							CreateFloaterAtCard(selectedPlayCard, "$+"+selectedPlayCard.GetComponent<cardData>().amount);
							StartCoroutine(CreateCoinParticleAt(selectedPlayCard));
							
							
							// The floater's source name follows the hand; any pos other than
							// "right" uses "leftHand".
							if(pos == "right")
							{
								StartCoroutine(CreateMovingCoinFloater(selectedPlayCard.GetComponent<cardData>().amount, "rightHand"));
							}else
							{
								StartCoroutine(CreateMovingCoinFloater(selectedPlayCard.GetComponent<cardData>().amount, "leftHand"));
							}
							selectedPlayCard.GetComponent<cardData>().amount = 0;
							selectedPlayCard.GetComponent<cardData>().DisplayValues();
							playedCardsToRemove.Add(selectedPlayCard);
						}
							
						if(selectedPlayCard == equip)
							equip = null;
						
						selectedPlayCard = null;
						UpdateMainDisplay();
						
						StartCoroutine(CoCheckIfRoomIsComplete());
					}
					else if(selectedPlayCard.GetComponent<cardData>().cardType == "H")
					{
						if(playCardList.Contains(selectedPlayCard))
						{
							canSkip = false;
						}
						
						PlayCardsRemove(selectedPlayCard);
						UpdateDeckDisplay();
						
						switch(pos)
						{
						case "left":
							leftHand = selectedPlayCard;
							break;
						case "right":
							rightHand = selectedPlayCard;
							break;
						}
						
						StartCoroutine(MoveCardToSlot(selectedPlayCard, slot));
						yield return new WaitForSeconds(0.2f);
						// The number floats over the player card, while the particles play at the
						// slot.
						CreateFloaterAtCard(playerCard, "+"+selectedPlayCard.GetComponent<cardData>().amount);
						StartCoroutine(CreatePotionParticleAt(slot));
						audioPlayer.PlaySound("equipPotion");
						selectedPlayCard.GetComponent<cardData>().DeactivateCard();
						// CheckPlayerHp receives the uncapped sum, and health is capped at
						// maxHealth below. Example: health 8, amount 5 and maxHealth 10 give
						// CheckPlayerHp(8, 13), then health 10 because 13 >= 10.
						playerCard.GetComponent<playerCardController>().CheckPlayerHp(health, health + selectedPlayCard.GetComponent<cardData>().amount);
						
						if(health + selectedPlayCard.GetComponent<cardData>().amount >= maxHealth)
						{
							health = maxHealth;
						}else
						{
							health += selectedPlayCard.GetComponent<cardData>().amount;
						}
						
						// The spent potion is zeroed and queued in playedCardsToRemove, so it
						// stays in the hand showing 0.
						selectedPlayCard.GetComponent<cardData>().amount = 0;
						selectedPlayCard.GetComponent<cardData>().DisplayValues();
						playedCardsToRemove.Add(selectedPlayCard);
						
						if(selectedPlayCard == equip)
							equip = null;
						
						selectedPlayCard = null;
						
						UpdateMainDisplay();
						
						StartCoroutine(CoCheckIfRoomIsComplete());
					}
					else
					{
						// Any other type is placed with z -1 and no sound or effect on arrival.
						if(playCardList.Contains(selectedPlayCard))
						{
							canSkip = false;
						}
						
						PlayCardsRemove(selectedPlayCard);
						UpdateDeckDisplay();
						
						selectedPlayCard.transform.localPosition = new Vector3(selectedPlayCard.transform.localPosition.x, 
                                selectedPlayCard.transform.localPosition.y, 
                                -1f);
						switch(pos)
						{
						case "left":
							leftHand = selectedPlayCard;
							break;
						case "right":
							rightHand = selectedPlayCard;
							break;
						}
						
						StartCoroutine(MoveCardToSlot(selectedPlayCard, slot));
						
						yield return new WaitForSeconds(0.2f);
						
						if(selectedPlayCard == equip)
							equip = null;
						
						selectedPlayCard = null;
						UpdateMainDisplay();
						
						StartCoroutine(CoCheckIfRoomIsComplete());
					}
				}
			}
			else if(selectedPlayCard.GetComponent<cardData>().cardType == "M")
			{
				// An "M" card needs a target, so a drop on an empty hand is refused.
				if(pos == "left" && leftHand == null || pos == "right" && rightHand == null)
				{
					canTap = true;
					canPlacesCard = true;
				}
				else
				{
					// A "C" or "tamed" hand absorbs the "M" card. The three amount cases below
					// decide what is left of the held card and how much reaches the player.
					if(hand.GetComponent<cardData>().cardType == "C" || hand.GetComponent<cardData>().cardType == "tamed")
					{
						if(playCardList.Contains(selectedPlayCard))
						{
							canSkip = false;
						}
						
						UpdateDeckDisplay();
						// Raised to the top sort layer so the moving card draws over the held one.
						selectedPlayCard.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
						
						// shift the magic card backwards	
						iTween.MoveTo(selectedPlayCard, iTween.Hash(
												"x", slot.transform.localPosition.x, 
												"y", slot.transform.localPosition.y-100f, 
												"islocal", true,
												"easeType", "easeOutQuad",
												"time", 0.2f));
						
						yield return new WaitForSeconds(0.2f);
						
						// The "M" card fades and is listed in removed cards before the comparison.
						// Its amount is still read below, and each of the three cases despawns it.
						selectedPlayCard.GetComponent<cardData>().FadeOut(false);
						AddCardToRemovedCards(selectedPlayCard);
						
						yield return new WaitForSeconds(0.3f);
						
						// check amount //
						
						// MAGIC CARD AMOUNT IS LOWER THAN SHIELD AMOUNT
						if(selectedPlayCard.GetComponent<cardData>().amount < hand.GetComponent<cardData>().amount)
						{
							if(hand.GetComponent<cardData>().cardType == "tamed")
							{
								audioPlayer.PlaySound("monsterHit2");
							}else
							{
								audioPlayer.PlaySound("shieldHit0");
							}
							
							StartCoroutine(Shake(8f, 0.3f));
							StartCoroutine(CreateBlockParticleAt(hand));
							
							// take away amount on shield
							hand.GetComponent<cardData>().Hit();
							yield return new WaitForSeconds(0.3f);
							CreateFloaterAtCard(hand, "-"+selectedPlayCard.GetComponent<cardData>().amount);
							
							// Example: an "M" amount of 2 against a held amount of 5 leaves the
							// held card at 3. It stays in the hand and no damage reaches the
							// player.
							hand.GetComponent<cardData>().amount -= selectedPlayCard.GetComponent<cardData>().amount;
							hand.GetComponent<cardData>().DisplayValues();
							
							PlayCardsRemove(selectedPlayCard);
							
							PoolManager.Pools["Pool"].Despawn(selectedPlayCard.transform, scalerObj.transform);
				
							if(selectedPlayCard == equip)
								equip = null;
							
							selectedPlayCard = null;
							
							StartCoroutine(CoCheckIfRoomIsComplete());
						}
						// MAGIC CARD ATTACK EQUALS THE SHIELD DEFENSE
						else if(selectedPlayCard.GetComponent<cardData>().amount == hand.GetComponent<cardData>().amount)
						{
							if(hand.GetComponent<cardData>().cardType == "tamed")
							{
								audioPlayer.PlaySound("monsterHit2");
							}else
							{
								audioPlayer.PlaySound("shieldBreak");
							}
							
							StartCoroutine(Shake(8f, 0.3f));
							StartCoroutine(CreateBlockParticleAt(hand));
							
							// take away amount on shield
							hand.GetComponent<cardData>().Hit();
							yield return new WaitForSeconds(0.3f);
							CreateFloaterAtCard(hand, "-"+selectedPlayCard.GetComponent<cardData>().amount);
							hand.GetComponent<cardData>().amount -= selectedPlayCard.GetComponent<cardData>().amount;
							hand.GetComponent<cardData>().DisplayValues();
							
							PlayCardsRemove(selectedPlayCard);
							
							PoolManager.Pools["Pool"].Despawn(selectedPlayCard.transform, scalerObj.transform);
							
							if(selectedPlayCard == equip)
								equip = null;
							
							selectedPlayCard = null;
							
							yield return new WaitForSeconds(0.3f);
							
							hand.GetComponent<cardData>().FadeOut(true);
							AddCardToRemovedCards(hand);
							
							yield return new WaitForSeconds(0.3f);
														
							PoolManager.Pools["Pool"].Despawn(hand.transform, scalerObj.transform);
							
							// Losing a held card spends one bash charge, if there is one. The icon
							// goes at zero, and both hand button colliders are enabled again
							// whenever a charge is spent.
							if(bashActive > 0)
							{
								bashActive -= 1;
								
								if(bashActive == 0)
									RemoveStatusIcon("bash");
								
								playerLeftHandButton.GetComponent<BoxCollider>().enabled = true;
								playerRightHandButton.GetComponent<BoxCollider>().enabled = true;
							}
							
							switch(pos)
							{
							case "left":
								leftHand = null;
								break;
							case "right":
								rightHand = null;
								break;
							}
							
							StartCoroutine(CoCheckIfRoomIsComplete());
						}
						// MAGIC CARD ATTACK IS GREATER THAN THE SHIELD DEFENSE
						else if(selectedPlayCard.GetComponent<cardData>().amount > hand.GetComponent<cardData>().amount)
						{
							// Overflow past the held card. Example: an "M" amount of 5 against a
							// held 3 gives damageLeft 2. The floater then shows 5 - 2 = 3, the
							// held card drops to 0 and health falls by 2.
							int damageLeft = selectedPlayCard.GetComponent<cardData>().amount - hand.GetComponent<cardData>().amount;
							
							if(hand.GetComponent<cardData>().cardType == "tamed")
							{
								audioPlayer.PlaySound("monsterHit2");
							}else
							{
								audioPlayer.PlaySound("shieldBreak");
							}
							
							StartCoroutine(Shake(8f, 0.3f));
							StartCoroutine(CreateBlockParticleAt(hand));
							
							// take away amount on shield
							hand.GetComponent<cardData>().Hit();
							yield return new WaitForSeconds(0.3f);
							CreateFloaterAtCard(hand, "-"+(selectedPlayCard.GetComponent<cardData>().amount - damageLeft));
							
							hand.GetComponent<cardData>().amount = 0;
							hand.GetComponent<cardData>().DisplayValues();
							
							// The unclamped new value goes to CheckPlayerHp; the clamp at 0
							// follows.
							playerCard.GetComponent<playerCardController>().CheckPlayerHp(health, health - damageLeft);
							
							health -= damageLeft;
							
							if(health < 0)
								health = 0;
							
							// resetDamageTaken marks the first hit since it was last set: that hit
							// replaces damageTakenThisTurn, and later hits add to it. Example:
							// hits of 2 then 3 leave 5.
							if(resetDamageTaken)
							{
								damageTakenThisTurn = damageLeft;
								resetDamageTaken = false;
							}else
							{
								damageTakenThisTurn += damageLeft;
							}
							
							StartCoroutine(Shake(8f, 0.3f));
							
							CreateFloaterAtCard(playerCard, "-"+(damageLeft));
							StartCoroutine(CreateAttackParticleAt(playerButton));
							// The sound name is built from this prefix, giving "playerHit" or
							// "androidHit".
							string player = "player";
							if(playerCard.GetComponent<playerCardController>().isAndroid)
							{
								player = "android";
							}
							audioPlayer.PlaySound(player+"Hit");
							audioPlayer.PlaySounds(new string[] {"swordHit1","swordHit2","swordHit3"});
							iTween.PunchScale(playerCard, iTween.Hash("x", -0.4f, "y", -0.4f, "z", -0.4f, "time",1f));
							UpdateMainDisplay();
							
							PlayCardsRemove(selectedPlayCard);
							
							PoolManager.Pools["Pool"].Despawn(selectedPlayCard.transform, scalerObj.transform);
				
							yield return new WaitForSeconds(0.1f);
							
							hand.GetComponent<cardData>().FadeOut(true);
							AddCardToRemovedCards(hand);
														
							yield return new WaitForSeconds(0.3f);
														
							PoolManager.Pools["Pool"].Despawn(hand.transform, scalerObj.transform);
							
							if(selectedPlayCard == equip)
								equip = null;
							
							selectedPlayCard = null;
							
							if(bashActive > 0)
							{
								bashActive -= 1;
								
								if(bashActive == 0)
									RemoveStatusIcon("bash");
									
								playerLeftHandButton.GetComponent<BoxCollider>().enabled = true;
								playerRightHandButton.GetComponent<BoxCollider>().enabled = true;
							}
							
							switch(pos)
							{
							case "left":
								leftHand = null;
								break;
							case "right":
								rightHand = null;
								break;
							}
							
							// At 0 health, one revive charge lets play go on at 1 health and the
							// icon goes when the last charge is used. With no charge left,
							// CoPlayerDeath runs instead of the room check.
							if(health <= 0)
							{
								if(reviveActive > 0)
								{
									CreateFloaterAtCard(playerCard, "Revived");
									health = 1;
									playerCard.GetComponent<playerCardController>().CheckPlayerHp(1, 1);
									reviveActive--;
									
									if(reviveActive == 0)
										RemoveStatusIcon("revive");
									
									UpdateMainDisplay();
									
									yield return new WaitForSeconds(0.3f);
									StartCoroutine(CoCheckIfRoomIsComplete());
								}else
								{
									StartCoroutine(CoPlayerDeath());
								}
							}else
							{
								StartCoroutine(CoCheckIfRoomIsComplete());
							}
						}
						
					}else if(hand.GetComponent<cardData>().cardType == "S")
					{
						// The "M" card is not resolved here. The held "S" card is recorded in
						// activeSwordHand and CoAttackMonsterWithSword carries on, with
						// selectedPlayCard still set.
						if(playCardList.Contains(selectedPlayCard))
						{
							canSkip = false;
						}
						
						switch(pos)
						{
						case "left":
							activeSwordHand = leftHand;
							break;
						case "right":
							activeSwordHand = rightHand;
							break;
						}
						StartCoroutine(CoAttackMonsterWithSword());
					}else
					{
						// Any other held type refuses the "M" card. Only canTap is restored here,
						// not canPlacesCard.
						canTap = true;
					}
				}
			}
		}else
		{
			canTap = true;
		}
	}
		
	/// <summary>
	/// Puts selectedPlayCard into the equip slot when that slot is empty and the card is not of
	/// type "M"; every other case only re-enables tapping and placing. A type "D" card is cashed on
	/// arrival and stays in equip with amount 0.
	/// </summary>
	IEnumerator CoCheckEquip()
	{
		if(equip == null)
		{
			if(selectedPlayCard)
			{
				if(selectedPlayCard.GetComponent<cardData>())
				{
					if(selectedPlayCard.GetComponent<cardData>().cardType != "M")
					{
						
						// Type "D" cards keep their z; all others get z -1.
						if(selectedPlayCard.GetComponent<cardData>().cardType != "D")
						{
							selectedPlayCard.transform.localPosition = new Vector3(selectedPlayCard.transform.localPosition.x, 
                                selectedPlayCard.transform.localPosition.y, 
                                -1f);
						}
						// Unlike the hand drops, canSkip is cleared whether or not the card came
						// from the table.
						canSkip = false;
						PlayCardsRemove(selectedPlayCard);
						
						selectedPlayCard.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
						
						// shift the card backwards	
						iTween.MoveTo(selectedPlayCard, iTween.Hash(
												"x", playerEquipHandButton.transform.localPosition.x, 
												"y", playerEquipHandButton.transform.localPosition.y, 
												"islocal", true,
												"easeType", "easeOutQuad",
												"time", 0.3f));
						
						yield return new WaitForSeconds(0.3f);
						
						audioPlayer.PlaySounds(new string[] {"backpack1","backpack2","backpack3"});
						// Cashing mirrors the hand drop of a type "D" card, with "equip" as the
						// floater source. Here it runs without a playedCardsToRemove check.
						if(selectedPlayCard.GetComponent<cardData>().cardType == "D")
						{
							playedCardsToRemove.Add(selectedPlayCard);
							selectedPlayCard.GetComponent<cardData>().DeactivateCard();
							CreateFloaterAtCard(selectedPlayCard, "$+"+selectedPlayCard.GetComponent<cardData>().amount);
							
							audioPlayer.PlaySound("equipCoin");
							StartCoroutine(CreateMovingCoinFloater(selectedPlayCard.GetComponent<cardData>().amount, "equip"));
							
							StartCoroutine(CreateCoinParticleAt(selectedPlayCard));
							
							selectedPlayCard.GetComponent<cardData>().amount = 0;
							selectedPlayCard.GetComponent<cardData>().DisplayValues();
						}
						
						// equip is only set after the wait, so it stays null while the card moves.
						equip = selectedPlayCard;
						selectedPlayCard = null;
						
						UpdateDeckDisplay();						
						
						StartCoroutine(CoCheckIfRoomIsComplete());
					}else
					{
						canTap = true;
						canPlacesCard = true;
					}			
				}else
				{
					canTap = true;
					canPlacesCard = true;
				}
			}else
			{
				canTap = true;
				canPlacesCard = true;
			}
		}else
		{
			canTap = true;
			canPlacesCard = true;
		}
	}
	
	/// <summary>
	/// Plays the held activeMagicHand card on the table card selectedPlayCard, and both must be set
	/// before this starts. The held card moves onto the target, shows its localized type name and
	/// is despawned. The target is hit and has Trap applied, and the hand that held the card is
	/// cleared.
	/// </summary>
	IEnumerator CoTrap()
	{
		canSkip = false;
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		audioPlayer.PlaySounds(new string[] {"cardRaldaroPlay1", "cardRaldaroPlay3"});
		
		// shift the magic card backwards	
		iTween.MoveTo(activeMagicHand, iTween.Hash(
												"x", selectedPlayCard.transform.localPosition.x, 
												"y", selectedPlayCard.transform.localPosition.y-100f, 
												"islocal", true,
												"easeType", "easeOutQuad",
												"time", 0.3f));
		
		yield return new WaitForSeconds(0.3f);
		
		// create floater that shows trap //
		string floaterText = LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType);
		CreateFloaterAtCard(selectedPlayCard, floaterText);
		
		// shake and activate
		StartCoroutine(Shake(8f, 0.3f));
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		
		// hit card
		selectedPlayCard.GetComponent<cardData>().Hit();
		audioPlayer.PlaySound("ability/trap");
		
		// disabled collider
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		
		yield return new WaitForSeconds(0.3f);
		
		// The held card is despawned before the hand field is cleared, and the reference
		// comparison below still matches it.
		PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		audioPlayer.PlaySounds(new string[] {"cardRaldaroPlay1", "cardRaldaroPlay3"});
		
		selectedPlayCard.GetComponent<cardData>().Trap();
		selectedPlayCard.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		
		// remove the held magic
		if(activeMagicHand == leftHand)
		{
			leftHand = null;
		}else if(activeMagicHand == rightHand)
		{
			rightHand = null;
		}
		
		selectedPlayCard = null;
		activeMagicHand = null;
		
		UpdateDeckDisplay();
		
		StartCoroutine(CoCheckIfRoomIsComplete());
	}
	
	/// <summary>
	/// Opens as CoTrap does, then returns the target to the deck. Its card code is added to deck,
	/// and it is hidden and loses its collider. It moves toward the deck marker while shrinking to
	/// half scale, then is taken off the table and despawned.
	/// </summary>
	IEnumerator CoSap()
	{
		canSkip = false;
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		audioPlayer.PlaySounds(new string[] {"cardRaldaroPlay1", "cardRaldaroPlay3"});
		
		// shift the magic card backwards	
		iTween.MoveTo(activeMagicHand, iTween.Hash(
												"x", selectedPlayCard.transform.localPosition.x, 
												"y", selectedPlayCard.transform.localPosition.y-100f, 
												"islocal", true,
												"easeType", "easeOutQuad",
												"time", 0.3f));
		
		yield return new WaitForSeconds(0.3f);
		
		// create floater that shows the card type //
		string floaterText = LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType);
		CreateFloaterAtCard(selectedPlayCard, floaterText);
		
		// shake and activate
		StartCoroutine(Shake(8f, 0.3f));
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		
		// hit card
		selectedPlayCard.GetComponent<cardData>().Hit();
		audioPlayer.PlaySound("ability/sap");
		
		// disabled collider
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		
		yield return new WaitForSeconds(0.3f);
		
		PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		audioPlayer.PlaySounds(new string[] {"cardRaldaroPlay1", "cardRaldaroPlay3"});
		
		if(!selectedPlayCard.GetComponent<cardData>().specialCard)
		{			
			deck.Add(GetCardCodeForCard(selectedPlayCard));
		}else
		{
			deck.Add(GetCardCodeForCard(selectedPlayCard));
		}
		
		selectedPlayCard.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		selectedPlayCard.GetComponent<cardData>().HideCard();
		// With its collider off, the card can no longer be tapped while it flies to the deck.
		selectedPlayCard.GetComponent<BoxCollider>().enabled = false;
		
		yield return new WaitForSeconds(0.5f);
		
		// shift card to bottom right deck/side button
		
		GameObject target = deckButton;
		// With activeDealer 1 the card flies to dealAnchorObj instead of deckButton. Unlike the
		// other moves here, this one uses world positions (islocal false).
		if(activeDealer == 1)
		{
			target = dealAnchorObj;
		}
		iTween.MoveTo(selectedPlayCard, iTween.Hash(
												"x", 	target.transform.position.x, 
												"y", 	target.transform.position.y, 
												"islocal", false,
												"easeType", "easeOutQuad",
												"time", 0.3f));
		
		iTween.ScaleTo(selectedPlayCard, iTween.Hash(
											"x", 0.5f,
											"y", 0.5f,
											"islocal", true,
												"easeType", "easeOutQuad",
												"time", 0.3f));
		
		yield return new WaitForSeconds(0.3f);
		
		PlayCardsRemove(selectedPlayCard);
		// keeper.UpdateCardStack runs after deck has grown and the card has left the table.
		keeper.UpdateCardStack();
		
		PoolManager.Pools["Pool"].Despawn(selectedPlayCard.transform, scalerObj.transform);
		
		// remove the held magic
		if(activeMagicHand == leftHand)
		{
			leftHand = null;
		}else if(activeMagicHand == rightHand)
		{
			rightHand = null;
		}
		
		selectedPlayCard = null;
		activeMagicHand = null;
		
		UpdateDeckDisplay();
		
		StartCoroutine(CoCheckIfRoomIsComplete());
	}
	
	/// <summary>
	/// Opens as CoTrap does, then drains the target's table neighbours into it. Their amounts are
	/// summed into the target's amount and maxAmount. The neighbours are faded, taken off the table
	/// and despawned.
	/// </summary>
	IEnumerator CoFeast()
	{
		canSkip = false;
		activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		audioPlayer.PlaySounds(new string[] {"cardRaldaroPlay1", "cardRaldaroPlay3"});
		
		// shift the magic card backwards	
		iTween.MoveTo(activeMagicHand, iTween.Hash(
												"x", selectedPlayCard.transform.localPosition.x, 
												"y", selectedPlayCard.transform.localPosition.y-100f, 
												"islocal", true,
												"easeType", "easeOutQuad",
												"time", 0.3f));
		
		yield return new WaitForSeconds(0.3f);
		
		// create floater that shows the card type //
		string floaterText = LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData>().cardType);
		CreateFloaterAtCard(selectedPlayCard, floaterText);
		
		// shake and activate
		StartCoroutine(Shake(8f, 0.3f));
		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		
		// hit card
		selectedPlayCard.GetComponent<cardData>().Hit();
		audioPlayer.PlaySound("ability/feast");
		
		// disabled collider
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		
		yield return new WaitForSeconds(0.3f);
		
		PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);
		audioPlayer.PlaySounds(new string[] {"cardRaldaroPlay1", "cardRaldaroPlay3"});
		
		yield return new WaitForSeconds(0.5f);
		
		// find cards left and right
		GameObject cardLeft = null;
		GameObject cardRight = null;
		
		int combinedValue = 0;
		// Finds the target's index in playCards. A neighbour counts only if its index is inside
		// the array and the slot does not hold the empty object.
		for(int i=0; i<playCards.Length; i++)
		{
			if(playCards[i] == selectedPlayCard)
			{
				if(i-1 >= 0 && playCards[i-1] != empty)
				{
					cardLeft = playCards[i-1];
				}
				
				if(i+1 < playCards.Length && playCards[i+1] != empty)
				{
					cardRight = playCards[i+1];
				}
			}
		}
		
		// With no neighbour the effect misses, but the held card has already been used up above.
		if(cardLeft == null && cardRight == null)
		{
			CreateFloaterAtCard(activeMagicHand, LanguageManager.GetText("game.missed"));
		}else
		{
			GameObject[] targets = new GameObject[] {cardLeft, cardRight};
					
			foreach(GameObject target in targets)
			{
				if(target != null)
				{
					// A special neighbour adds its amount only when it is positive, while a
					// regular neighbour adds its amount as it is. Example: a regular left at 3 and
					// a special right at 0 give combinedValue 3, so the target gets amount and
					// maxAmount 3.
					if(target.GetComponent<cardData>().specialCard)
					{						
						// check amount
						if(target.GetComponent<cardData>().amount > 0)
						{							
							combinedValue += target.GetComponent<cardData>().amount;
							CreateFloaterAtCard(target, "-"+target.GetComponent<cardData>().amount);							
						}
						
						target.GetComponent<cardData>().Hit();
					
						target.GetComponent<cardData>().amount = 0;
						target.GetComponent<cardData>().DisplayValues();
					}else
					{
						target.GetComponent<cardData>().Hit();
					
						combinedValue += target.GetComponent<cardData>().amount;
						CreateFloaterAtCard(target, "-"+target.GetComponent<cardData>().amount);
					
						target.GetComponent<cardData>().amount = 0;
						target.GetComponent<cardData>().DisplayValues();
					}
				}
			}
			
			yield return new WaitForSeconds(0.3f);
			
			// hit card
			selectedPlayCard.GetComponent<cardData>().Hit();
			
			CreateFloaterAtCard(selectedPlayCard, combinedValue.ToString());
			
			// add value of cards to magic card
			selectedPlayCard.GetComponent<cardData>().amount = combinedValue;
			selectedPlayCard.GetComponent<cardData>().maxAmount = combinedValue;			
			
			selectedPlayCard.GetComponent<cardData>().DisplayValues();
			
			// remove previous cards
			foreach(GameObject target in targets)
			{
				if(target != null)
				{
					PlayCardsRemove(target);
					AddCardToRemovedCards(target);
					
					target.GetComponent<cardData>().FadeOut(true);
				}
			}
			
			yield return new WaitForSeconds(0.8f);
			
			foreach(GameObject target in targets)
			{				
				if(target != null)
					PoolManager.Pools["Pool"].Despawn(target.transform, scalerObj.transform);
			}
		}
		
		// remove the held magic
		if(activeMagicHand == leftHand)
		{
			leftHand = null;
		}else if(activeMagicHand == rightHand)
		{
			rightHand = null;
		}
		
		selectedPlayCard = null;
		activeMagicHand = null;
		
		UpdateDeckDisplay();
		
		StartCoroutine(CoCheckIfRoomIsComplete());
	}
	
	/// <summary>
	/// A monster (selectedPlayCard) dropped on the hero hits the player for its amount, the way the
	/// overflow past a shield does in CoCheckPlayerHand. A reflect charge turns the hit back on the
	/// monster instead: the player takes nothing and one charge is spent. Either way the monster is
	/// used up. Running out of health spends a revive charge or ends the run.
	/// </summary>
	IEnumerator CoCheckPlayer()
	{
		// Only a monster taken from the table clears canSkip, as in CoCheckPlayerHand.
		var playCardList = playCards.ToList();
		
		if(playCardList.Contains(selectedPlayCard))
		{
			canSkip = false;
		}
		
		UpdateDeckDisplay();
		selectedPlayCard.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
		
		// shift the monster onto the player
		iTween.MoveTo(selectedPlayCard, iTween.Hash(
								"x", playerButton.transform.localPosition.x, 
								"y", playerButton.transform.localPosition.y-100f, 
								"islocal", true,
								"easeType", "easeOutQuad",
								"time", 0.2f));
		
		yield return new WaitForSeconds(0.2f);
		
		selectedPlayCard.GetComponent<cardData>().FadeOut(false);
		AddCardToRemovedCards(selectedPlayCard);
		
		yield return new WaitForSeconds(0.3f);
		
		// damage is read from the monster's current amount after the fade. A reflect charge leaves
		// it unused.
		int damage = selectedPlayCard.GetComponent<cardData>().amount;
		
		if(reflectActive > 0)
		{
			// The reflect charge takes the hit. The icon goes when the last charge is spent.
			reflectActive--;
			
			if(reflectActive == 0)
				RemoveStatusIcon("reflect");
			
			audioPlayer.PlaySound("shieldHit0");
			StartCoroutine(Shake(8f, 0.3f));
			StartCoroutine(CreateBlockParticleAt(playerButton));
			CreateFloaterAtCard(playerCard, LanguageManager.GetText("cardtype.reflect"));
			
			selectedPlayCard.GetComponent<cardData>().Hit();
			audioPlayer.PlaySounds(new string[] {"monsterHit1","monsterHit2"});
		}else
		{
			// CheckPlayerHp takes the unclamped value, before health is clamped at 0.
			playerCard.GetComponent<playerCardController>().CheckPlayerHp(health, health - damage);
			
			health -= damage;
			
			if(health < 0)
				health = 0;
			
			if(resetDamageTaken)
			{
				damageTakenThisTurn = damage;
				resetDamageTaken = false;
			}else
			{
				damageTakenThisTurn += damage;
			}
			
			StartCoroutine(Shake(8f, 0.3f));
			
			CreateFloaterAtCard(playerCard, "-"+damage);
			StartCoroutine(CreateAttackParticleAt(playerButton));
			string player = "player";
			if(playerCard.GetComponent<playerCardController>().isAndroid)
			{
				player = "android";
			}
			audioPlayer.PlaySound(player+"Hit");
			audioPlayer.PlaySounds(new string[] {"swordHit1","swordHit2","swordHit3"});
			iTween.PunchScale(playerCard, iTween.Hash("x", -0.4f, "y", -0.4f, "z", -0.4f, "time",1f));
			UpdateMainDisplay();
		}
		
		yield return new WaitForSeconds(0.3f);
		
		// The monster is taken off the table and despawned whether or not reflect took the hit.
		PlayCardsRemove(selectedPlayCard);
		
		PoolManager.Pools["Pool"].Despawn(selectedPlayCard.transform, scalerObj.transform);
		
		// A monster can also be held (after a morph) or sit in the backpack (after a steal).
		if(selectedPlayCard == leftHand)
			leftHand = null;
		else if(selectedPlayCard == rightHand)
			rightHand = null;
		else if(selectedPlayCard == equip)
			equip = null;
		
		selectedPlayCard = null;
		
		// Health at 0 spends one revive charge, sets health to 1 and calls CheckPlayerHp(1, 1);
		// the icon goes with the last charge. Without a charge, CoPlayerDeath runs and the room
		// check is skipped.
		if(health <= 0)
		{
			if(reviveActive > 0)
			{
				CreateFloaterAtCard(playerCard, "Revived");
				health = 1;
				playerCard.GetComponent<playerCardController>().CheckPlayerHp(1, 1);
				reviveActive--;
				
				if(reviveActive == 0)
					RemoveStatusIcon("revive");
				
				UpdateMainDisplay();
				
				yield return new WaitForSeconds(0.3f);
				StartCoroutine(CoCheckIfRoomIsComplete());
			}else
			{
				StartCoroutine(CoPlayerDeath());
			}
		}else
		{
			StartCoroutine(CoCheckIfRoomIsComplete());
		}
	}
	
	/// <summary>
	/// A potion or coin dropped on the hero goes into the first empty hand, left before right, and
	/// CoCheckPlayerHand drinks or cashes it there. A card already held, or both hands full, sends
	/// it back to where it was picked up (orgX, orgY).
	/// </summary>
	IEnumerator CoCheckIfHandsAreEmpty(GameObject card, float orgX, float orgY)
	{
		// The same conditions as a drop on an empty hand button.
		if(card == leftHand || card == rightHand)
		{
			// A card already held goes back to orgX, orgY.
			StartCoroutine(MoveCardToOrgPosition(card, orgX, orgY));
		}
		else if(leftHand == null)
		{
			audioPlayer.PlaySounds(new string[] {"cardHoerniPlay1","cardHoerniPlay3"});
			UpdateDeckDisplay();
			// CoCheckPlayerHand places selectedPlayCard, not card, so the two are expected to be
			// the same object.
			StartCoroutine(CoCheckPlayerHand(playerLeftHandButton, "left"));
		}
		else if(rightHand == null)
		{
			audioPlayer.PlaySounds(new string[] {"cardHoerniPlay1","cardHoerniPlay3"});
			UpdateDeckDisplay();
			StartCoroutine(CoCheckPlayerHand(playerRightHandButton, "right"));
		}
		else
		{
			StartCoroutine(MoveCardToOrgPosition(card, orgX, orgY));
		}
		
		// An iterator needs at least one yield. The real work runs in the coroutines started
		// above.
		yield return new WaitForSeconds(0.01f);
	}
}
