/*
 * Plays out ten ability cards as coroutines on the game controller, each started with
 * activeMagicHand already set and, for trade, sacrifice and killing blow, with selectedPlayCard as
 * the target. Each one slides the ability card 100 units below its target, starts
 * ActivateSpecialCard, and then applies its effect to cards in playCards, to the equipped hands or
 * to a status counter. Every routine ends the same way: it despawns the ability card, clears the
 * hand slot that held it, nulls both selections, runs UpdateDeckDisplay and starts
 * CoCheckIfRoomIsComplete. The bashActive counter that bash raises changes which hands frenzy
 * accepts as weapons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using PathologicalGames;

public partial class gameController : MonoBehaviour
{
	/// <summary>
	/// Sells selectedPlayCard for 10 coins and uses up the trade card, then clears every slot that
	/// referenced either card.
	/// </summary>
	IEnumerator CoTrade ()
	{
		// canSkip is cleared only when the sold card is still among playCards; selling a card that
		// is not there leaves canSkip as it was.
		if (playCards.ToList().Contains(selectedPlayCard))
		{
			canSkip = false;
		}

		activeMagicHand.GetComponent<cardData> ().MoveCardToLayer (GetNextHighestSortLayer ());
		audioPlayer.PlaySounds ("cardHoerniPlay1", "cardHoerniPlay3");
		// islocal makes the tween use local coordinates, so the card stops 100 units below the
		// target's local position. The .3 s wait matches the tween time, so the effects below
		// start once the card arrives.
		iTween.MoveTo (activeMagicHand, iTween.Hash ("x", selectedPlayCard.transform.localPosition.x, "y", selectedPlayCard.transform.localPosition.y - 100, "islocal", true, "time", .3f));
		yield return new WaitForSeconds (.3f);

		CreateFloaterAtCard (selectedPlayCard, LanguageManager.GetText("game.trade"));
		// Shake, ActivateSpecialCard and the trade sound are started without waiting, so they all
		// overlap the following .3 s pause.
		StartCoroutine (Shake (8f, .3f));

		StartCoroutine(ActivateSpecialCard(activeMagicHand));

		audioPlayer.PlaySound ("ability/trade");

		yield return new WaitForSeconds (.3f);

		// Discard Card
		audioPlayer.PlaySounds ("cardHoerniPlay1", "cardHoerniPlay3");
		selectedPlayCard.GetComponent<cardData> ().MoveCardToLayer (GetNextHighestSortLayer ());
        // The sold card flies to the discard pile in world coordinates, unlike the local-space
        // move above. The .6 s wait outlasts the .5 s tween, so the card is hidden only after it
        // lands.
        iTween.MoveTo (selectedPlayCard, iTween.Hash ("x", discard.transform.position.x, "y", discard.transform.position.y, "easeType", "easeOutQuad", "time", .5f));


		yield return new WaitForSeconds (.6f);

		selectedPlayCard.GetComponent<cardData> ().HideCard ();

		yield return new WaitForSeconds (.5f);

   		selectedPlayCard.GetComponent<cardData> ().FadeOut (true);

		// Remove From PlayedCard Array
		AddCardToRemovedCards(selectedPlayCard);

		PlayCardsRemove (selectedPlayCard);

		AddCardToSoldCards(selectedPlayCard);

		// Stop Clear from removing card
		if(selectedPlayCard == leftHand || selectedPlayCard == rightHand || selectedPlayCard == equip)
		{
			if(playedCardsToRemove.Contains(selectedPlayCard))
			{
				playedCardsToRemove.Remove (selectedPlayCard);
			}
		}

		// The +10 floater, the coin stream, the particles and the sound all start without waiting,
		// so they play together during the .3 s pause below.
		CreateFloaterAtCard (selectedPlayCard, "$+10", true);

		shopbox.PlayAnimation ("eat");

		StartCoroutine (CreateMovingCoinFloater (10, "shop"));
		StartCoroutine (CreateCoinParticleAt (selectedPlayCard));

		audioPlayer.PlaySound ("shopBox");


        yield return new WaitForSeconds (.3f);

		// The hand and equip slots are cleared only after the sale animations. The three checks
		// are independent, so a card referenced in more than one slot is cleared from each of
		// them.
		if (selectedPlayCard == equip)
		{
			equip = null;
		}

		if (selectedPlayCard == leftHand)
		{
			leftHand = null;
		}

		if (selectedPlayCard == rightHand)
		{
			rightHand = null;
		}

		// Clears the slot that held the trade card. A slot already nulled above compares unequal
		// here, because activeMagicHand still holds its reference.
		if (activeMagicHand == leftHand) 
		{
			leftHand = null;
		} 
		else if (activeMagicHand == rightHand) 
		{
			rightHand = null;
		}



		// Both cards go back to the pool under scalerObj rather than being destroyed, so the
		// references are nulled right after to keep the pooled objects from being reached through
		// stale fields.
		PoolManager.Pools ["Pool"].Despawn (selectedPlayCard.transform, scalerObj.transform);
		PoolManager.Pools ["Pool"].Despawn (activeMagicHand.transform, scalerObj.transform);

		selectedPlayCard = null;
		activeMagicHand = null;

		UpdateDeckDisplay ();

		// The room check is started rather than yielded, so this coroutine ends while that check
		// runs on.
		StartCoroutine (CoCheckIfRoomIsComplete ());

    }

	/// <summary>
	/// Adds one charge to reviveActive and spends the card. The status icon is added only on the
	/// step from 0 to 1, so a second revive raises the count without adding a duplicate icon.
	/// </summary>
	IEnumerator CoRevive ()
	{
		activeMagicHand.GetComponent<cardData> ().MoveCardToLayer (GetNextHighestSortLayer ());
		audioPlayer.PlaySounds ("cardHoerniPlay1", "cardHoerniPlay3");
		iTween.MoveTo (activeMagicHand, iTween.Hash ("x", playerButton.transform.localPosition.x, "y", playerButton.transform.localPosition.y - 100, "islocal", true, "time", .3f));
		yield return new WaitForSeconds (.3f);

		// The floater shows the localized card-type name, looked up as "cardtype." followed by the
		// card's type code.
		CreateFloaterAtCard (activeMagicHand, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData> ().cardType));
		StartCoroutine (Shake (8f, .3f));
		StartCoroutine(ActivateSpecialCard(activeMagicHand));

		reviveActive = reviveActive + 1;

		if (reviveActive == 1) {
			AddStatusIcon ("revive");
		}

		yield return new WaitForSeconds (.5f);

		// Here the card is despawned before its hand slot is cleared, with .3 s in between. The
		// slot comparison below still matches, because activeMagicHand keeps its reference until
		// it is nulled.
		PoolManager.Pools ["Pool"].Despawn (activeMagicHand.transform, scalerObj.transform);
		yield return new WaitForSeconds (.3f);

		if (activeMagicHand == leftHand) 
		{
			leftHand = null;
		} 
		else if (activeMagicHand == rightHand) 
		{
			rightHand = null;
		}

		selectedPlayCard = null;
		activeMagicHand = null;

		UpdateDeckDisplay ();

		StartCoroutine (CoCheckIfRoomIsComplete ());
    }

   

    /// <summary>
    /// Strikes one to three different random monsters for the swipe card's amount, one after
    /// another.
    /// </summary>
    IEnumerator CoSwipe ()
    {
		activeMagicHand.GetComponent<cardData> ().MoveCardToLayer (GetNextHighestSortLayer ());

		audioPlayer.PlaySounds ("cardHoerniPlay1", "cardHoerniPlay3");

        iTween.MoveTo(activeMagicHand, iTween.Hash("x", playerButton.transform.localPosition.x, "y", playerButton.transform.localPosition.y - 100,"islocal",true,"time",.3f));
		yield return new WaitForSeconds (.5f);

		CreateFloaterAtCard (activeMagicHand, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData> ().cardType));

		StartCoroutine(ActivateSpecialCard(activeMagicHand));


		yield return new WaitForSeconds (.5f);
  		
		// Only cards of type M become candidates. With fewer candidates than the roll, there are
		// simply fewer hits: two monsters and a roll of 3 hit both, and the third pass finds the
		// list empty.
		List<GameObject> playCardsAvailabe = new List<GameObject> ();
		List<GameObject> cardsToAttackSelected = new List<GameObject> ();

		// Get Available Cards
		foreach (GameObject card in playCards) 
		{
			if (card != empty) 
			{
				if (card.GetComponent<cardData> ().cardType == "M") 
				{
					playCardsAvailabe.Add (card);
				}
			}
		}

		// Random.Range with int bounds excludes the upper bound, so targetCount is 1, 2 or 3.
		int targetCount =  UnityEngine.Random.Range(1,4);

		switch (targetCount) 
		{
		case 1:
			
			if (playCardsAvailabe.Count > 0) 
			{
				// A single pick needs no removal from the candidate list.
				cardsToAttackSelected.Add (playCardsAvailabe [Random.Range (0, playCardsAvailabe.Count)]);
			}

			break;
		case 2:
			for (int d = 0; d < 2; d++) 
			{
				if (playCardsAvailabe.Count > 0) 
				{
					// Removing each pick keeps the picks distinct, and each Random.Range call uses
					// the shrinking count.
					int  rand = Random.Range (0, playCardsAvailabe.Count);
					cardsToAttackSelected.Add (playCardsAvailabe [rand]);
					playCardsAvailabe.Remove (playCardsAvailabe [rand]);
				}
			}
            break;
		case 3:
			for (int d = 0; d < 3; d++) 
			{
				if (playCardsAvailabe.Count > 0) 
				{
					int  rand = Random.Range (0, playCardsAvailabe.Count);
					cardsToAttackSelected.Add (playCardsAvailabe [rand]);
					playCardsAvailabe.Remove (playCardsAvailabe [rand]);
				}
			}
			break;
		}

		// The yields inside this loop pause between targets, so the hits resolve in sequence,
		// about .5 s to 1 s each.
		foreach (GameObject card in cardsToAttackSelected) 
		{
			if (card != empty) 
			{
				CreateFloaterAtCard (card, "-" + activeMagicHand.GetComponent<cardData>().amount);
				audioPlayer.PlaySound ("ability/swipe");
				StartCoroutine (Shake (8f, .3f));
				card.GetComponent<cardData> ().Hit ();

				StartCoroutine (CreateAttackParticleAt (card));

				// Ordinary monsters compare amounts: a swipe of 5 against a monster of 5 kills it,
				// and a swipe of 3 against 7 leaves 4. A monster flagged specialCard skips the
				// comparison and is always removed.
				if(!card.GetComponent<cardData>().specialCard)
                {
					if(activeMagicHand.GetComponent<cardData>().amount >= card.GetComponent<cardData>().amount)
                    {
                        canSkip = false;
                        card.GetComponent<cardData>().amount = 0;
						card.GetComponent<cardData>().DisplayValues();
						yield return new WaitForSeconds(.5f);
                        card.GetComponent<cardData>().FadeOut(true);

                        AddCardToRemovedCards(card);
                        // The collider is turned off right after the card is queued for removal,
                        // so the card gets no collider input while it fades.
                        card.GetComponent<BoxCollider>().enabled  = false; 

						PlayCardsRemove (card);

						yield return new WaitForSeconds(.5f);
                        // The ability card's collider is switched off on each kill and again after
                        // the loop, so it ends up off whether or not anything died.
                        activeMagicHand.GetComponent<BoxCollider>().enabled = false;
						
						PoolManager.Pools ["Pool"].Despawn (card.transform, scalerObj.transform);
					}
                    else
                    {
                        card.GetComponent<cardData>().amount -= activeMagicHand.GetComponent<cardData>().amount;
						card.GetComponent<cardData>().DisplayValues();
						yield return new WaitForSeconds(.5f);
                    }
				}
                else
                {
                    canSkip = false;
                    yield return new WaitForSeconds(.5f);
                    card.GetComponent<cardData>().FadeOut(true);

                    AddCardToRemovedCards(card);
                    card.GetComponent<BoxCollider>().enabled = false;

					PlayCardsRemove (card);

					yield return new WaitForSeconds(.5f);
					
					PoolManager.Pools ["Pool"].Despawn (card.transform, scalerObj.transform);
				}

			}
		}
		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		yield return new WaitForSeconds (.5f);
		PoolManager.Pools ["Pool"].Despawn (activeMagicHand.transform, scalerObj.transform);

		if (activeMagicHand == leftHand) 
		{
			leftHand = null;
		} 
		else if (activeMagicHand == rightHand) 
		{
			rightHand = null;
		}

		selectedPlayCard = null;
		activeMagicHand = null;

		UpdateDeckDisplay ();

		StartCoroutine (CoCheckIfRoomIsComplete ());
    }

	/// <summary>
	/// Adds a reflect charge. canTap and reflectActive both change before the first yield, so the
	/// charge counts from the frame the coroutine starts; nothing in this coroutine sets canTap
	/// back.
	/// </summary>
	IEnumerator CoReflect()
	{
		canTap = false;
		reflectActive = reflectActive + 1;

		activeMagicHand.GetComponent<cardData> ().MoveCardToLayer (GetNextHighestSortLayer ());
		audioPlayer.PlaySounds ("cardHoerniPlay1", "cardHoerniPlay3");  
		iTween.MoveTo (activeMagicHand, iTween.Hash ("x", playerButton.transform.localPosition.x, "y", playerButton.transform.localPosition.y - 100, "islocal", true, "time", .3f));
		yield return new WaitForSeconds (.5f);

		CreateFloaterAtCard (activeMagicHand, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData> ().cardType));

		StartCoroutine(ActivateSpecialCard(activeMagicHand));

		// The icon is added only on the first charge, as with revive.
		if (reflectActive == 1) {
			AddStatusIcon ("reflect");
		}

		yield return new WaitForSeconds (.5f);
		// The collider is turned off before the last wait, so the card takes no collider input
		// during its final .5 s before it despawns.
		activeMagicHand.GetComponent<BoxCollider>().enabled  = false;
		yield return new WaitForSeconds (.5f);
		PoolManager.Pools ["Pool"].Despawn (activeMagicHand.transform, scalerObj.transform);

		if (activeMagicHand == leftHand) 
		{
			leftHand = null;
		} 
		else if (activeMagicHand == rightHand) 
		{
			rightHand = null;
		}

		selectedPlayCard = null;
		activeMagicHand = null;

		UpdateDeckDisplay ();

		StartCoroutine (CoCheckIfRoomIsComplete ());
	}

	/// <summary>
	/// Grants a frenzy charge only when a hand holds a weapon: a type S card, or a type C card
	/// while bashActive is above zero. If both hands qualify, each shows a floater, but
	/// frenzyActive still rises by only one.
	/// </summary>
	IEnumerator CoFrenzy()
	{
		activeMagicHand.GetComponent<cardData> ().MoveCardToLayer (GetNextHighestSortLayer ());

		audioPlayer.PlaySounds ("cardHoerniPlay1", "cardHoerniPlay3");
		iTween.MoveTo (activeMagicHand, iTween.Hash ("x", playerButton.transform.localPosition.x, "y", playerButton.transform.localPosition.y - 100, "islocal", true, "time", .3f));
		yield return new WaitForSeconds (.5f);

		StartCoroutine(ActivateSpecialCard(activeMagicHand));

		bool weaponEquiped = false;

		// if (leftHand) uses Unity's object truth test, which is false for a null or destroyed
		// GameObject.
		if (leftHand) {
			if (leftHand.GetComponent<cardData> ().cardType == "S" || (leftHand.GetComponent<cardData> ().cardType == "C" && bashActive > 0)) {
				weaponEquiped = true;

				CreateFloaterAtCard (leftHand, LanguageManager.GetText ("cardtype." + activeMagicHand.GetComponent<cardData> ().cardType));
				audioPlayer.PlaySound ("ability/frenzy");
			}
		}
		if (rightHand) 
		{
			if (rightHand.GetComponent<cardData> ().cardType == "S" || (rightHand.GetComponent<cardData> ().cardType == "C" && bashActive > 0)) 
			{
				weaponEquiped = true;

				CreateFloaterAtCard (rightHand, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData> ().cardType));
				audioPlayer.PlaySound ("ability/frenzy");
			}
		}

		if (weaponEquiped) 
		{
			frenzyActive = frenzyActive + 1;

			if (frenzyActive == 1) {
				AddStatusIcon ("frenzy");
			}
				
		} else {
			// With no weapon, the card is still spent and the counter is left unchanged.
			CreateFloaterAtCard (activeMagicHand, LanguageManager.GetText("game.noweapon"));
		}

		yield return new WaitForSeconds (.5f);
		activeMagicHand.GetComponent<BoxCollider>().enabled  = false;
		yield return new WaitForSeconds (.5f);
		PoolManager.Pools ["Pool"].Despawn (activeMagicHand.transform, scalerObj.transform);

		if (activeMagicHand == leftHand) 
		{
			leftHand = null;
		} 
		else if (activeMagicHand == rightHand) 
		{
			rightHand = null;
		}

		selectedPlayCard = null;
		activeMagicHand = null;

		UpdateDeckDisplay ();

		StartCoroutine (CoCheckIfRoomIsComplete ());
	}

	/// <summary>
	/// Adds a bash charge when either hand holds a type C card. It brings that card forward to z -1
	/// and turns off the collider on that hand's button.
	/// </summary>
	IEnumerator CoBash()
	{
		activeMagicHand.GetComponent<cardData> ().MoveCardToLayer (GetNextHighestSortLayer ());
		audioPlayer.PlaySounds ("cardHoerniPlay1", "cardHoerniPlay3");
		iTween.MoveTo (activeMagicHand, iTween.Hash ("x", playerButton.transform.localPosition.x, "y", playerButton.transform.localPosition.y - 100, "islocal", true, "time", .3f));
		yield return new WaitForSeconds (.3f);

		StartCoroutine(ActivateSpecialCard(activeMagicHand));

		bool shieldEquipped = false;
		string handOfShield = "";

		if ( leftHand && leftHand.GetComponent<cardData> ().cardType == "C")
		{
			shieldEquipped = true;
			CreateFloaterAtCard (leftHand, LanguageManager.GetText ("cardtype." + activeMagicHand.GetComponent<cardData> ().cardType));
			audioPlayer.PlaySound ("ability/bash");
			handOfShield = "left";
			leftHand.transform.localPosition = new Vector3(leftHand.transform.localPosition.x,leftHand.transform.localPosition.y,-1);
		} 
		// The right-hand check runs after the left one. With shields in both hands, handOfShield
		// ends as right and only playerRightHandButton loses its collider, while both cards move
		// to z -1 and bashActive still rises by one.
		if ( rightHand && rightHand.GetComponent<cardData> ().cardType == "C") 
		{
			shieldEquipped = true;
			CreateFloaterAtCard (rightHand, LanguageManager.GetText ("cardtype." + activeMagicHand.GetComponent<cardData> ().cardType));
			audioPlayer.PlaySound ("ability/bash");
			rightHand.transform.localPosition = new Vector3 (rightHand.transform.localPosition.x, rightHand.transform.localPosition.y, -1);
			handOfShield = "right";
		}

		if (shieldEquipped) 
		{
			// A bashActive above zero also lets frenzy treat a type C card as a weapon.
			bashActive = bashActive + 1;

			if (bashActive == 1) 
			{
				AddStatusIcon ("bash");
			}

			// An empty handOfShield never reaches here, because shieldEquipped is only set together
			// with a hand.
			if (handOfShield == "left") {
				playerLeftHandButton.GetComponent<BoxCollider> ().enabled = false;
			} else {
				playerRightHandButton.GetComponent<BoxCollider> ().enabled = false;
			}

		} else {
			CreateFloaterAtCard (activeMagicHand, LanguageManager.GetText("game.noshield"));
		}

		activeMagicHand.GetComponent<BoxCollider>().enabled  = false;
		yield return new WaitForSeconds (.3f);
		PoolManager.Pools ["Pool"].Despawn (activeMagicHand.transform, scalerObj.transform);

		if (activeMagicHand == leftHand) 
		{
			leftHand = null;
		} 
		else if (activeMagicHand == rightHand) 
		{
			rightHand = null;
		}

		selectedPlayCard = null;
		activeMagicHand = null;

		UpdateDeckDisplay ();

		StartCoroutine (CoCheckIfRoomIsComplete ());
	}



	/// <summary>
	/// Removes one or two random cards of any type from the table outright, with no amount check.
	/// canSkip is cleared at the start, so it is cleared even when nothing is hit.
	/// </summary>
	IEnumerator CoDeadlyShot()
	{
		canSkip = false;
		activeMagicHand.GetComponent<cardData> ().MoveCardToLayer (GetNextHighestSortLayer ());
		audioPlayer.PlaySounds ("cardHoerniPlay1", "cardHoerniPlay3");
		iTween.MoveTo (activeMagicHand, iTween.Hash ("x", playerButton.transform.localPosition.x, "y", playerButton.transform.localPosition.y - 100, "islocal", true, "time", .3f));
		yield return new WaitForSeconds (.5f);

		StartCoroutine(ActivateSpecialCard(activeMagicHand));

		CreateFloaterAtCard (activeMagicHand, LanguageManager.GetText("game.aiming") + "...");

		yield return new WaitForSeconds (.3f);

		// Every non-empty card is a target, unlike swipe and stab, which take only type M.
		List<GameObject> targets = new List<GameObject>();

		// discover all the cards in play
		foreach (GameObject card in playCards) 
		{
			if (card != empty) 
			{
				targets.Add (card);
			}
		}

		if (targets.Count > 0) 
		{
		 

			if (targets.Count > 1) 
			{

				// target1 is taken out of the list before target2 is drawn, so the two picks
				// always differ.
				GameObject target1 = targets [Random.Range (0, targets.Count)];
				targets.Remove (target1);
				GameObject target2 = targets [Random.Range (0, targets.Count)];
				List<GameObject> selectedTargets = new List<GameObject> ();
				selectedTargets.Add (target1);
				selectedTargets.Add (target2);
				

				// Random.Range(1, 101) gives 1 to 100, so values 1 to 49 drop one card of the
				// pair. That is about a 49% chance of one removal and a 51% chance of two.
				if (Random.Range (1, 101) < 50) 
				{
					selectedTargets.RemoveAt (Random.Range (0, selectedTargets.Count));
				}

				audioPlayer.PlaySound ("ability/deadlyShot");
				yield return new WaitForSeconds (1);
				// The pair is handled in three passes (hit, fade and removal, then despawn), so
				// both cards animate together rather than one after the other.
				foreach (GameObject nextTarget in selectedTargets) 
				{
					
					CreateFloaterAtCard (nextTarget, LanguageManager.GetText("game.remove"));
					StartCoroutine (CreateAttackParticleAt (nextTarget));		
					nextTarget.GetComponent<cardData> ().Hit ();
				}
				StartCoroutine (Shake (8f, .3f));
				yield return new WaitForSeconds (.3f);
				foreach (GameObject nextTarget in selectedTargets) 
				{
					nextTarget.GetComponent<BoxCollider>().enabled  = false;
					nextTarget.GetComponent<cardData> ().FadeOut (true);
					AddCardToRemovedCards (nextTarget);

					PlayCardsRemove (nextTarget);
				}
				yield return new WaitForSeconds (.3f);
				foreach (GameObject nextTarget in selectedTargets) 
				{
					PoolManager.Pools ["Pool"].Despawn (nextTarget.transform, scalerObj.transform);
				}

			} 
			else 
			{
				// With a single target, this pick always returns that card.
				GameObject target = targets [Random.Range (0, targets.Count)];

				audioPlayer.PlaySound ("ability/deadlyShot");
				yield return new WaitForSeconds (1);
				CreateFloaterAtCard (target, LanguageManager.GetText ("game.remove"));
				StartCoroutine (CreateAttackParticleAt (target));
				StartCoroutine (Shake (8f, .3f));
				target.GetComponent<cardData> ().Hit ();
				yield return new WaitForSeconds (.5f);
				target.GetComponent<BoxCollider>().enabled  = false;
				target.GetComponent<cardData> ().FadeOut (true);
				AddCardToRemovedCards (target);

				PlayCardsRemove (target);
				yield return new WaitForSeconds (.5f);
				PoolManager.Pools ["Pool"].Despawn (target.transform, scalerObj.transform);
			}
		} 
		else 
		{
			CreateFloaterAtCard (activeMagicHand, "No Target...");
			yield return new WaitForSeconds (.5f);
		}
		activeMagicHand.GetComponent<BoxCollider>().enabled  = false;
		yield return new WaitForSeconds (.5f);
		PoolManager.Pools ["Pool"].Despawn (activeMagicHand.transform, scalerObj.transform);

		if (activeMagicHand == leftHand) 
		{
			leftHand = null;
		} 
		else if (activeMagicHand == rightHand) 
		{
			rightHand = null;
		}

		selectedPlayCard = null;
		activeMagicHand = null;

		UpdateDeckDisplay ();

		StartCoroutine (CoCheckIfRoomIsComplete ());
	}

	/// <summary>
	/// Deals damage equal to the health the player is missing, read before any yield so that health
	/// changes during the animation do not alter it. For example, maxHealth 20 and health 13 give
	/// 7: a target of 7 dies, and a target of 10 is left at 3.
	/// </summary>
	IEnumerator CoSacrifice()
	{
		int sacrificeDamage = maxHealth - health;

		activeMagicHand.GetComponent<cardData> ().MoveCardToLayer (GetNextHighestSortLayer ());
		audioPlayer.PlaySounds ("cardHoerniPlay1", "cardHoerniPlay3");
		iTween.MoveTo (activeMagicHand, iTween.Hash ("x", selectedPlayCard.transform.localPosition.x, "y", selectedPlayCard.transform.localPosition.y - 100, "islocal", true, "time", .3f));
		yield return new WaitForSeconds (.5f);

		StartCoroutine(ActivateSpecialCard(activeMagicHand));
		// A tie kills, as with sword and stab.
		if (sacrificeDamage >= selectedPlayCard.GetComponent<cardData> ().amount) 
		{
			canSkip = false;
			CreateFloaterAtCard (selectedPlayCard, "-"+sacrificeDamage);
			audioPlayer.PlaySounds ("swordHit1", "swordHit2", "swordHit3");
			StartCoroutine (Shake (8f, .3f));
			selectedPlayCard.GetComponent<cardData> ().Hit ();
			audioPlayer.PlaySound ("ability/sacrifice");
			StartCoroutine (CreateAttackParticleAt (selectedPlayCard));
			selectedPlayCard.GetComponent<cardData> ().amount = 0;
			selectedPlayCard.GetComponent <cardData> ().DisplayValues ();
			yield return new WaitForSeconds (.5f);
			selectedPlayCard.GetComponent<BoxCollider>().enabled  = false;
			selectedPlayCard.GetComponent<cardData> ().FadeOut (true);
			AddCardToRemovedCards (selectedPlayCard);

			PlayCardsRemove (selectedPlayCard);
			yield return new WaitForSeconds (.3f);
			PoolManager.Pools ["Pool"].Despawn (selectedPlayCard.transform, scalerObj.transform);
			selectedPlayCard = null;
		} 
		else 
		{
			// At full health the damage is 0, so the floater reads missed and the subtraction
			// below leaves amount unchanged.
			if (sacrificeDamage > 0) 
			{
				CreateFloaterAtCard (selectedPlayCard, "-"+sacrificeDamage);
				audioPlayer.PlaySounds ("swordHit1", "swordHit2", "swordHit3");
				StartCoroutine (Shake (8f, .3f));
				selectedPlayCard.GetComponent<cardData> ().Hit ();
				audioPlayer.PlaySound ("ability/sacrifice");
				StartCoroutine (CreateAttackParticleAt (selectedPlayCard));
			} 
			else 
			{
				CreateFloaterAtCard (selectedPlayCard, LanguageManager.GetText("game.missed"));
			}
			selectedPlayCard.GetComponent<cardData> ().amount = selectedPlayCard.GetComponent<cardData> ().amount - sacrificeDamage;
			selectedPlayCard.GetComponent <cardData> ().DisplayValues ();

			yield return new WaitForSeconds (.5f);
		}
		yield return new WaitForSeconds (.5f);
		PoolManager.Pools ["Pool"].Despawn (activeMagicHand.transform, scalerObj.transform);

		if (activeMagicHand == leftHand) 
		{
			leftHand = null;
		} 
		else if (activeMagicHand == rightHand) 
		{
			rightHand = null;
		}

		selectedPlayCard = null;
		activeMagicHand = null;

		UpdateDeckDisplay ();

		StartCoroutine (CoCheckIfRoomIsComplete ());
	}

	/// <summary>
	/// Finishes off a wounded card and spends the ability card. canSkip is cleared before the
	/// check, so a miss clears it too.
	/// </summary>
	IEnumerator CoKillingBlow()
	{
		canSkip = false;
		activeMagicHand.GetComponent<cardData> ().MoveCardToLayer (GetNextHighestSortLayer ());
		audioPlayer.PlaySounds ("cardHoerniPlay1", "cardHoerniPlay3");
		iTween.MoveTo (activeMagicHand, iTween.Hash ("x", selectedPlayCard.transform.localPosition.x, "y", selectedPlayCard.transform.localPosition.y - 100, "islocal", true, "time", .3f));

		yield return new WaitForSeconds (.5f);

		StartCoroutine(ActivateSpecialCard(activeMagicHand));

		// A card is removed only when amount is below maxAmount. For example, maxAmount 8 and
		// amount 5 shows -5 and removes the card, while a card still at 8 gets a missed floater
		// and keeps its value.
		if (selectedPlayCard.GetComponent<cardData> ().amount < selectedPlayCard.GetComponent<cardData> ().maxAmount) 
		{
			CreateFloaterAtCard (selectedPlayCard, "-"+selectedPlayCard.GetComponent<cardData> ().amount);
			audioPlayer.PlaySound ("ability/killingBlow");
			StartCoroutine (Shake (8f, .3f));
			selectedPlayCard.GetComponent<cardData> ().Hit ();
			StartCoroutine (CreateAttackParticleAt (selectedPlayCard));
			selectedPlayCard.GetComponent<cardData> ().amount = 0;
			selectedPlayCard.GetComponent <cardData> ().DisplayValues ();
			yield return new WaitForSeconds (.5f);
			selectedPlayCard.GetComponent<BoxCollider>().enabled  = false;
			selectedPlayCard.GetComponent<cardData> ().FadeOut (true);
			AddCardToRemovedCards (selectedPlayCard);
			PlayCardsRemove (selectedPlayCard);
			yield return new WaitForSeconds (.5f);
			PoolManager.Pools ["Pool"].Despawn (selectedPlayCard.transform, scalerObj.transform);
			selectedPlayCard = null;
		} 
		else 
		{
			CreateFloaterAtCard (selectedPlayCard, LanguageManager.GetText("game.missed"));
		}

		activeMagicHand.GetComponent<BoxCollider>().enabled  = false;
		yield return new WaitForSeconds (.5f);
		PoolManager.Pools ["Pool"].Despawn (activeMagicHand.transform, scalerObj.transform);

		if (activeMagicHand == leftHand) 
		{
			leftHand = null;
		} 
		else if (activeMagicHand == rightHand) 
		{
			rightHand = null;
		}

		selectedPlayCard = null;
		activeMagicHand = null;

		UpdateDeckDisplay ();

		StartCoroutine (CoCheckIfRoomIsComplete ());
	}

	/// <summary>
	/// Stab is cast on the player like swipe, but strikes a single random monster on the table for
	/// the stab card's amount: the monster dies when the amount is at least its own value,
	/// otherwise it keeps the rest. With no monster on the table it misses.
	/// </summary>
	IEnumerator CoStab ()
	{
		activeMagicHand.GetComponent<cardData> ().MoveCardToLayer (GetNextHighestSortLayer ());
		audioPlayer.PlaySounds (new string[]{"cardHoerniPlay1", "cardHoerniPlay3"});
		iTween.MoveTo (activeMagicHand, iTween.Hash ("x", playerButton.transform.localPosition.x, "y", playerButton.transform.localPosition.y - 100, "islocal", true, "time", .3f));
		yield return new WaitForSeconds (.5f);

		CreateFloaterAtCard (activeMagicHand, LanguageManager.GetText("cardtype."+activeMagicHand.GetComponent<cardData> ().cardType));

		StartCoroutine(ActivateSpecialCard(activeMagicHand));

		yield return new WaitForSeconds (.5f);

		List<GameObject> monsters = new List<GameObject> ();

		foreach (GameObject card in playCards) 
		{
			// The empty check short-circuits, so cardType is read only from cards other than the
			// placeholder.
			if (card != empty && card.GetComponent<cardData> ().cardType == "M") 
			{
				monsters.Add (card);
			}
		}

		if (monsters.Count > 0) 
		{
			// Picks one monster uniformly and reads the stab card's amount once into damage.
			// Unlike swipe, specialCard is not checked, so every monster goes through the
			// comparison below.
			GameObject card = monsters [Random.Range (0, monsters.Count)];
			int damage = activeMagicHand.GetComponent<cardData> ().amount;

			CreateFloaterAtCard (card, "-" + damage);
			audioPlayer.PlaySounds (new string[]{"swordHit1", "swordHit2", "swordHit3"});
			StartCoroutine (Shake (8f, .3f));
			card.GetComponent<cardData> ().Hit ();
			StartCoroutine (CreateAttackParticleAt (card));

			// The same kill rule as a sword: a tie kills.
			if (damage >= card.GetComponent<cardData> ().amount) 
			{
				// canSkip is cleared only on a kill; a wound or a miss leaves it as it was.
				canSkip = false;
				card.GetComponent<cardData> ().amount = 0;
				card.GetComponent<cardData> ().DisplayValues ();
				yield return new WaitForSeconds (.5f);
				card.GetComponent<cardData> ().FadeOut (true);

				AddCardToRemovedCards (card);
				card.GetComponent<BoxCollider> ().enabled = false;

				PlayCardsRemove (card);

				yield return new WaitForSeconds (.5f);
				PoolManager.Pools ["Pool"].Despawn (card.transform, scalerObj.transform);
			} 
			else 
			{
				// For example, a stab of 3 against a monster of 7 leaves 4.
				card.GetComponent<cardData> ().amount -= damage;
				card.GetComponent<cardData> ().DisplayValues ();
				yield return new WaitForSeconds (.5f);
			}
		} 
		else 
		{
			// With no monster on the table, the floater appears on the stab card itself, which is
			// still spent.
			CreateFloaterAtCard (activeMagicHand, LanguageManager.GetText("game.missed"));
			yield return new WaitForSeconds (.5f);
		}

		activeMagicHand.GetComponent<BoxCollider>().enabled = false;
		yield return new WaitForSeconds (.5f);
		PoolManager.Pools ["Pool"].Despawn (activeMagicHand.transform, scalerObj.transform);

		if (activeMagicHand == leftHand) 
		{
			leftHand = null;
		} 
		else if (activeMagicHand == rightHand) 
		{
			rightHand = null;
		}

		selectedPlayCard = null;
		activeMagicHand = null;

		UpdateDeckDisplay ();

		StartCoroutine (CoCheckIfRoomIsComplete ());
	}
}
