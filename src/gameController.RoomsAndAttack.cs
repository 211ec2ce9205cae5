using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using PathologicalGames;
using UnityEngine.SceneManagement;

public partial class gameController : MonoBehaviour {

	/// <summary>
	/// Runs after every card resolves. It only acts when canGoToNextRoom is set; it clears canTap
	/// and, on every path except the final win, sets it back or hands off to CoDealCards.
	/// </summary>
	IEnumerator CoCheckIfRoomIsComplete () {

		// Saves on every check in "normal" and "constructed" modes only, so other modes never
		// write a save here.
		if (ObscuredPrefs.GetString ("gameMode") == "normal" || ObscuredPrefs.GetString ("gameMode") == "constructed") {SaveGameState ();}

		if (canGoToNextRoom) {
			canTap = false;

			bool playCardsEmpty = true;

			// Trapped cards and empty slots do not count as remaining cards, so a room holding
			// only trapped cards counts as cleared.
			foreach (GameObject card in playCards) {
				if (card != empty && !card.GetComponent<cardData> ().isTrapped) {
					playCardsEmpty = false;		
				}
			}

			//DEAL WITH VICTORY CONDITION
			if (deck.Count == 0 && playCardsEmpty) {
				yield return new WaitForSeconds (0.3f);

				if (equip != null) {
					if (equip.GetComponent<cardData> ().cardType == "S" || equip.GetComponent<cardData> ().cardType == "C" || equip.GetComponent<cardData> ().cardType == "H" || equip.GetComponent<cardData> ().cardType == "tamed" || equip.GetComponent<cardData> ().cardType == "poisened") {
						equip.GetComponent<cardData> ().DeactivateCard ();
						// The floater text and coin count use the amount before it is zeroed
						// below. For example, a shield worth 7 shows "$+7" and spawns 7 moving
						// coins.
						CreateFloaterAtCard (equip, "$+" + equip.GetComponent<cardData> ().amount);

						audioPlayer.PlaySound ("equipCoin");
						StartCoroutine (CreateMovingCoinFloater (equip.GetComponent<cardData> ().amount, "equip"));
						StartCoroutine (CreateCoinParticleAt (equip));

						equip.GetComponent<cardData> ().amount = 0;
						equip.GetComponent<cardData> ().DisplayValues ();
					}
				}

				yield return new WaitForSeconds(0.5f);

				// Each card's hand, equip slot and collider are cleared before the 0.4 s wait, so
				// no tap can land on a card that is fading out. It is despawned only after the
				// wait, so the fade can finish.
				foreach (GameObject card in playedCardsToRemove) {
					card.GetComponent<cardData>().MoveCardToLayer (GetNextHighestSortLayer ());
					audioPlayer.PlaySounds (new string[]{"cardHoerniPlay1", "cardHoerniPlay2", "cardHoerniPlay3", "cardHoerniPlay4"});

					card.GetComponent<BoxCollider> ().enabled = false;

					if (card == leftHand) {
						leftHand = null;
					} else if (card == rightHand) {
						rightHand = null;
					} else if (card == equip) {equip = null;}

					card.GetComponent<cardData> ().MoveCardToLayer (GetNextHighestSortLayer ());
					card.GetComponent<cardData> ().FadeOut (true);
					AddCardToRemovedCards (card);			
					yield return new WaitForSeconds (0.4f);
					PoolManager.Pools["Pool"].Despawn (card.transform, scalerObj.transform);
				}

				// The list is cleared after the loop because removing entries during the foreach
				// would throw.
				playedCardsToRemove.Clear ();
				GameOver ("win");
			}

			//DEAL WITH NO SKIP / BATTLE SITUATION ON LAST ROOM
			if (deck.Count == 0 && playCardsEmpty == false) {
				canTap = true;
			}

			//GO TO NEW ROOM
			else if (deck.Count >= 1) {
				int cardsLeft = 0;

				foreach (GameObject card in playCards) {
					if (card != empty && !card.GetComponent<cardData> ().isTrapped) {
						cardsLeft++;
					}
				}

				if (cardsLeft < 2) {
					yield return new WaitForSeconds (0.3f);

					foreach (GameObject card in playedCardsToRemove) {
						card.GetComponent<cardData>().MoveCardToLayer (GetNextHighestSortLayer ());
						audioPlayer.PlaySounds (new string[]{"cardHoerniPlay1", "cardHoerniPlay2", "cardHoerniPlay3", "cardHoerniPlay4"});

						card.GetComponent<BoxCollider> ().enabled = false;

						if (card == leftHand) {
							leftHand = null;
						} else if (card == rightHand) {
							rightHand = null;
						} else if (card == equip) {equip = null;}

						card.GetComponent<cardData> ().MoveCardToLayer (GetNextHighestSortLayer ());
						card.GetComponent<cardData> ().FadeOut (true);
						AddCardToRemovedCards (card);			
						yield return new WaitForSeconds (0.4f);
						PoolManager.Pools["Pool"].Despawn (card.transform, scalerObj.transform);
					}

					playedCardsToRemove.Clear ();

					// Set before room++ and dealing, so damage tracking resets for the new room.
					resetDamageTaken = true;

					room++;
					UpdateMainDisplay ();	

					// Runs as its own coroutine. canTap stays false here, so CoDealCards is
					// expected to give input back.
					StartCoroutine (CoDealCards ());

				} else {
					canTap = true;
				}
			}
		}
	}

	/// <summary>
	/// Sells or discards the selected card into the shop. It only acts if the card is in the play
	/// row or is the equip. Monster cards ("M") are accepted only from the equip slot; any other
	/// monster tap just returns input.
	/// </summary>
	IEnumerator CoCheckDiscard () {
		bool isInPlayRow = false;

		foreach (GameObject card in playCards) {
			if (card == selectedPlayCard) {
				isInPlayRow = true;
			}
		}

		if (isInPlayRow || selectedPlayCard == equip) {
			if (selectedPlayCard.GetComponent<cardData> ().cardType == "M") {
				if (selectedPlayCard == equip) {
					// This is nested inside selectedPlayCard == equip, so this inner check never
					// passes and canSkip is left as it was here.
					if (selectedPlayCard != equip) {
						canSkip = false;
					}
					UpdateDeckDisplay ();

					selectedPlayCard.GetComponent<cardData> ().MoveCardToLayer (GetNextHighestSortLayer ());
					PlayCardsRemove (selectedPlayCard);

					selectedPlayCard.GetComponent<cardData> ().HideCard ();
					selectedPlayCard.GetComponent<BoxCollider> ().enabled = false;

					// The collider is disabled and the card hidden before the tween, so it cannot
					// be tapped again while it flies to the discard pile.
					iTween.MoveTo (selectedPlayCard, iTween.Hash ("x", discard.transform.position.x, "y", discard.transform.position.y, "time", 0.3f));
					yield return new WaitForSeconds (0.5f);

					// Special cards and "D" cards give no coins and only show a text floater. All
					// other cards pay out their amount as coins.
					if (selectedPlayCard.GetComponent<cardData> ().specialCard) {
						CreateFloaterAtCard (selectedPlayCard, LanguageManager.GetText ("game.discard"), true);
					} else if (selectedPlayCard.GetComponent<cardData> ().cardType == "D") {
						CreateFloaterAtCard (selectedPlayCard, LanguageManager.GetText ("game.thanks"), true);
					} else {
						StartCoroutine (CreateMovingCoinFloater (selectedPlayCard.GetComponent<cardData> ().amount, "shop"));
						CreateFloaterAtCard (selectedPlayCard, "$+" + selectedPlayCard.GetComponent<cardData> ().amount, true);
						StartCoroutine (CreateCoinParticleAt (selectedPlayCard));
					}

					shopbox.PlayAnimation ("eat");
					audioPlayer.PlaySound ("shopBox");
					selectedPlayCard.GetComponent<cardData> ().FadeOut (false);
					AddCardToRemovedCards (selectedPlayCard);
					AddCardToSoldCards (selectedPlayCard);

					yield return new WaitForSeconds (0.3f);
					// Despawn happens before the equip reference is cleared. The comparison below
					// still works because pooled objects are not destroyed.
					PoolManager.Pools["Pool"].Despawn (selectedPlayCard.transform, scalerObj.transform);

					// Selling the equip also drops it from playedCardsToRemove, so the room-clear
					// pass never despawns it a second time.
					if (selectedPlayCard == equip) {
						playedCardsToRemove.Remove (equip);
						equip = null;
					}

					selectedPlayCard = null;	
					UpdateMainDisplay ();
					StartCoroutine (CoCheckIfRoomIsComplete ());

				} else {
					canTap = true;
				}

			} else {
				// Selling a card from the play row uses up the room's skip; selling the equip does
				// not.
				if (selectedPlayCard != equip) {
					canSkip = false;
				}

				UpdateDeckDisplay ();

				selectedPlayCard.GetComponent<cardData> ().MoveCardToLayer (GetNextHighestSortLayer ());
				PlayCardsRemove (selectedPlayCard);

				selectedPlayCard.GetComponent<cardData> ().HideCard ();
				selectedPlayCard.GetComponent<BoxCollider> ().enabled = false;

				iTween.MoveTo (selectedPlayCard, iTween.Hash ("x", discard.transform.position.x, "y", discard.transform.position.y, "time", 0.3f));

				// In the tutorial, highlight children are returned to the pool separately, so they
				// are not carried along with the card when it is despawned.
				if (ObscuredPrefs.GetString ("gameMode") == "tutorial") {
					foreach (Transform child in selectedPlayCard.transform.Cast<Transform>().ToList()) {
						if (child.tag == "highlight") {
							PoolManager.Pools["Pool"].Despawn (child, scalerObj.transform);
						}
					}
				}

				yield return new WaitForSeconds (0.5f);

				if (selectedPlayCard.GetComponent<cardData> ().specialCard) {
					CreateFloaterAtCard (selectedPlayCard, LanguageManager.GetText ("game.discard"), true);
				} else if (selectedPlayCard.GetComponent<cardData> ().cardType == "D") {
					CreateFloaterAtCard (selectedPlayCard, LanguageManager.GetText ("game.thanks"), true);
				} else {
					StartCoroutine (CreateMovingCoinFloater (selectedPlayCard.GetComponent<cardData> ().amount, "shop"));
					CreateFloaterAtCard (selectedPlayCard, "$+" + selectedPlayCard.GetComponent<cardData> ().amount, true);
					StartCoroutine (CreateCoinParticleAt (selectedPlayCard));
				}

				shopbox.PlayAnimation ("eat");
				audioPlayer.PlaySound ("shopBox");
				selectedPlayCard.GetComponent<cardData> ().FadeOut (false);
				AddCardToRemovedCards (selectedPlayCard);
				AddCardToSoldCards (selectedPlayCard);

				yield return new WaitForSeconds (0.3f);
				PoolManager.Pools["Pool"].Despawn (selectedPlayCard.transform, scalerObj.transform);

				if (selectedPlayCard == equip) {
					playedCardsToRemove.Remove (equip);
					equip = null;
				}

				selectedPlayCard = null;	
				UpdateMainDisplay ();
				StartCoroutine (CoCheckIfRoomIsComplete ());
			}

		} else {
			canTap = true;
		}
	}

	/// <summary>
	/// Spawns one coin per point of amount, so an amount of 0 spawns none. Each coin starts at a
	/// random point near its source: ±50 around the discard pile by default, or ±77 x and ±100 y
	/// around the named slot. The source string is also passed to each coin's controller.
	/// </summary>
	IEnumerator CreateMovingCoinFloater (int amount, string source) {
		for (var i = 0; i < amount; i++) {
			GameObject coinFloater = PoolManager.Pools ["Pool"].Spawn ("coinParticleMove").gameObject;

			// Skips this coin if the pool returned no object.
			if (coinFloater != null) {
				coinFloater.transform.parent = scalerObj.transform;

				float xPos = Random.Range (discard.transform.position.x - 50, discard.transform.position.x + 50);
				float yPos = Random.Range (discard.transform.position.y - 50, discard.transform.position.y + 50);

					switch (source) {
					case ("leftHand"):
						xPos = Random.Range (playerLeftHandButton.transform.position.x - 77, playerLeftHandButton.transform.position.x + 77);
						yPos = Random.Range (playerLeftHandButton.transform.position.y - 100, playerLeftHandButton.transform.position.y + 100);
						break;

					case ("rightHand"):
						xPos = Random.Range (playerRightHandButton.transform.position.x - 77, playerRightHandButton.transform.position.x + 77);
						yPos = Random.Range (playerRightHandButton.transform.position.y - 100, playerRightHandButton.transform.position.y + 100);
						break;

					case ("equip"):
						xPos = Random.Range (playerEquipHandButton.transform.position.x - 77, playerEquipHandButton.transform.position.x + 77);
						yPos = Random.Range (playerEquipHandButton.transform.position.y - 100, playerEquipHandButton.transform.position.y + 100);
						break;

					case ("playerCard"):
						xPos = Random.Range (playerCard.transform.position.x - 77, playerCard.transform.position.x + 77);
						yPos = Random.Range (playerCard.transform.position.y - 100, playerCard.transform.position.y + 100);
						break;

				}

				coinFloater.transform.position = new Vector2 (xPos, yPos);
				coinFloater.transform.localScale = new Vector3(1f,1f,1f);

				coinFloater.GetComponent<coinParticleController> ().obj = source;
				coinFloater.GetComponent<coinParticleController> ().StartMove ();
			}
		}

		yield return new WaitForSeconds (0.01f);
	}

	/// <summary>
	/// Spawns amount hearts around the player card. It uses Instantiate rather than the pool, so
	/// these are new objects each time.
	/// </summary>
	IEnumerator CreateMovingHeartFloater (int amount) {
		for (var i = 0; i < amount; i++) {
			GameObject floater = Instantiate (Resources.Load ("heartParticleMove")) as GameObject;
			floater.transform.parent = scalerObj.transform;

			float xPos = Random.Range (playerCard.transform.position.x - 77, playerCard.transform.position.x + 77);
			float yPos = Random.Range (playerCard.transform.position.y - 100, playerCard.transform.position.y + 100);

			floater.transform.position = new Vector3 (xPos, yPos, -1.0f);
			floater.transform.localScale = new Vector3(1f,1f,1f);
			floater.GetComponent<heartParticleController> ().StartMove ();

		}
		yield return new WaitForSeconds (0.01f);
	}

	/// <summary>
	/// Brings the monster to the given local position, then lays the sword 100 units below it, then
	/// hands off to the attack coroutine. It sets the shared activeSwordHand and selectedPlayCard
	/// fields that the attack reads.
	/// </summary>
	IEnumerator MoveSwordOnMonster (GameObject monster, GameObject sword, float orgX, float orgY) {
		 		
		audioPlayer.PlaySounds (new string[]{"cardHoerniPlay1", "cardHoerniPlay3"});
		UpdateDeckDisplay ();

		//MOVE MONSTER TO PLAYER CARD	
		iTween.MoveTo (monster, iTween.Hash ("x", orgX, "y", orgY, "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));
		yield return new WaitForSeconds (0.4f);

		//MOVE SWORD TO MONSTER
		sword.GetComponent<cardData> ().MoveCardToLayer (GetNextHighestSortLayer ());
		audioPlayer.PlaySounds (new string[]{"cardHoerniPlay1", "cardHoerniPlay3"});

		iTween.MoveTo (sword, iTween.Hash ("x", orgX, "y", orgY  - 100, "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));
		yield return new WaitForSeconds (0.3f);

		activeSwordHand = sword;
		selectedPlayCard = monster;	

		StartCoroutine (CoAttackMonsterWithSword ());
	}
		
	/// <summary>
	/// Resolves one weapon hit on selectedPlayCard. Types "S" and "tamed" deal damage; "C" blocks
	/// and loses 5 per use. Any other type skips both branches and only ticks frenzy.
	/// </summary>
	IEnumerator CoAttackMonsterWithSword () {
		UpdateDeckDisplay ();

		//HIT
		activeSwordHand.GetComponent<cardData> ().MoveCardToLayer (GetNextHighestSortLayer ());
		audioPlayer.PlaySounds (new string[]{"cardHoerniPlay1", "cardHoerniPlay3"});
 		iTween.MoveTo (activeSwordHand, iTween.Hash ("x", selectedPlayCard.transform.localPosition.x, "y", selectedPlayCard.transform.localPosition.y - 100, "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));
		yield return new WaitForSeconds (0.3f);

		//FADE OUT SWORD AND TAKE AWAY POINTS
		if (activeSwordHand.GetComponent<cardData> ().cardType == "S" || activeSwordHand.GetComponent<cardData> ().cardType == "tamed") {
			if (frenzyActive == 0) {
			// While frenzy is active the sword is not faded, because it returns to the hand
			// instead of being used up.
			activeSwordHand.GetComponent<cardData> ().FadeOut (false);}
			yield return new WaitForSeconds (0.3f);
			CreateFloaterAtCard (selectedPlayCard, "-" + activeSwordHand.GetComponent<cardData> ().amount);
			// Shake time is amount/10, capped at 0.6 s, with strength amount + 5. For example,
			// amount 4 gives 0.4 s at strength 9, and amount 9 gives 0.6 s.
			float duration = activeSwordHand.GetComponent<cardData> ().amount;
			duration /= 10;
			if (duration > 0.6f) {duration = 0.6f;}
			StartCoroutine (Shake (activeSwordHand.GetComponent<cardData> ().amount + 5, duration));
			if (activeSwordHand.GetComponent<cardData> ().cardType != "tamed") {
				audioPlayer.PlaySounds (new string[]{"swordHit1", "swordHit2", "swordHit3"});
				StartCoroutine (CreateAttackParticleAt (selectedPlayCard));
			} else {
				displayMonsterAttackFx = true;
				StartCoroutine (CreateAttackParticleAt (selectedPlayCard));
			}
			selectedPlayCard.GetComponent<cardData> ().Hit ();
			audioPlayer.PlaySounds (new string[]{"monsterHit1", "monsterHit2"});

			// Ties kill the monster. Any kill uses up the room's skip.
			if (activeSwordHand.GetComponent<cardData> ().amount >= selectedPlayCard.GetComponent<cardData> ().amount) {
				canSkip = false;
				audioPlayer.PlaySound ("monsterDie");
				selectedPlayCard.GetComponent<cardData> ().amount = 0;
				selectedPlayCard.GetComponent<cardData> ().DisplayValues ();

				if (frenzyActive > 0) {
					audioPlayer.PlaySounds (new string[]{"cardHoerniPlay1", "cardHoerniPlay3"});

					if (activeSwordHand == leftHand) {
						iTween.MoveTo (activeSwordHand, iTween.Hash ("x", playerLeftHandButton.transform.localPosition.x, "y", playerLeftHandButton.transform.localPosition.y, "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));
					} else if (activeSwordHand == rightHand) {
						iTween.MoveTo (activeSwordHand, iTween.Hash ("x", playerRightHandButton.transform.localPosition.x, "y", playerRightHandButton.transform.localPosition.y, "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));
					}

					yield return new WaitForSeconds (0.4f);
					activeSwordHand.transform.localPosition = new Vector3 (activeSwordHand.transform.localPosition.x, activeSwordHand.transform.localPosition.y, -1);
				} else {
					AddCardToRemovedCards (activeSwordHand);

					// A hit that is not from the left hand is treated as the right hand, so
					// activeSwordHand must be one of the two.
					if (activeSwordHand == leftHand) {
						leftHand = null;
					} else {
						rightHand = null;
					}

					PoolManager.Pools["Pool"].Despawn (activeSwordHand.transform, scalerObj.transform);
				}

				yield return new WaitForSeconds (0.5f);

				selectedPlayCard.GetComponent<cardData> ().FadeOut (true);
				AddCardToRemovedCards (selectedPlayCard);
				PlayCardsRemove (selectedPlayCard);

				yield return new WaitForSeconds (0.3f);
				PoolManager.Pools["Pool"].Despawn (selectedPlayCard.transform, scalerObj.transform);
				selectedPlayCard = null;

				//MONSTER SURVIVED
			} else {
				// A surviving monster keeps the rest of its value. For example, 10 - 4 leaves 6.
				selectedPlayCard.GetComponent<cardData> ().amount = selectedPlayCard.GetComponent<cardData> ().amount - activeSwordHand.GetComponent<cardData> ().amount;
				selectedPlayCard.GetComponent<cardData> ().DisplayValues ();

				yield return new WaitForSeconds (0.5f);
				if (frenzyActive > 0) {
					audioPlayer.PlaySounds (new string[]{"cardHoerniPlay1", "cardHoerniPlay3"});

					if (activeSwordHand == leftHand) {
						iTween.MoveTo (activeSwordHand, iTween.Hash ("x", playerLeftHandButton.transform.localPosition.x, "y", playerLeftHandButton.transform.localPosition.y, "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));
					} else if (activeSwordHand == rightHand) {
						iTween.MoveTo (activeSwordHand, iTween.Hash ("x", playerRightHandButton.transform.localPosition.x, "y", playerRightHandButton.transform.localPosition.y, "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));
					}

					yield return new WaitForSeconds (0.4f);

					activeSwordHand.transform.localPosition = new Vector3 (activeSwordHand.transform.localPosition.x, activeSwordHand.transform.localPosition.y, -1);
				} else {
					AddCardToRemovedCards (activeSwordHand);

					if (activeSwordHand == leftHand) {
						leftHand = null;
					} else {
						rightHand = null;
					}

					PoolManager.Pools["Pool"].Despawn (activeSwordHand.transform, scalerObj.transform);
				}
			}


		} //SHIELD LOGIC STARTS HERE
		else if (activeSwordHand.GetComponent<cardData> ().cardType == "C") {
			CreateFloaterAtCard (selectedPlayCard, "-" + activeSwordHand.GetComponent<cardData> ().amount);
			float duration = activeSwordHand.GetComponent<cardData> ().amount;
			duration /= 10;
			if (duration > 0.6f) {duration = 0.6f;}
			StartCoroutine (Shake (activeSwordHand.GetComponent<cardData> ().amount + 5, duration));
			StartCoroutine (CreateBlockParticleAt (selectedPlayCard));
			audioPlayer.PlaySound ("shieldHit0");
			selectedPlayCard.GetComponent<cardData> ().Hit ();
			audioPlayer.PlaySounds (new string[]{"monsterHit1", "monsterHit2"});

			yield return new WaitForSeconds (0.5f);

			if (activeSwordHand.GetComponent<cardData> ().amount >= selectedPlayCard.GetComponent<cardData> ().amount) {
				canSkip = false;
				audioPlayer.PlaySound ("monsterDie");
				selectedPlayCard.GetComponent<cardData> ().amount = 0;
				selectedPlayCard.GetComponent<cardData> ().DisplayValues ();

				if (frenzyActive > 0) {
					audioPlayer.PlaySounds (new string[]{"cardHoerniPlay1", "cardHoerniPlay3"});

					if (activeSwordHand == leftHand) {
						iTween.MoveTo (activeSwordHand, iTween.Hash ("x", playerLeftHandButton.transform.localPosition.x, "y", playerLeftHandButton.transform.localPosition.y, "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));
					} else if (activeSwordHand == rightHand) {
						iTween.MoveTo (activeSwordHand, iTween.Hash ("x", playerRightHandButton.transform.localPosition.x, "y", playerRightHandButton.transform.localPosition.y, "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));
					}

					yield return new WaitForSeconds (0.4f);

					activeSwordHand.transform.localPosition = new Vector3 (activeSwordHand.transform.localPosition.x, activeSwordHand.transform.localPosition.y, -1);
				} else if (activeSwordHand.GetComponent<cardData> ().amount - 5 > 0) {
					audioPlayer.PlaySounds (new string[]{"cardHoerniPlay1", "cardHoerniPlay3"});

					if (activeSwordHand == leftHand) {
						iTween.MoveTo (activeSwordHand, iTween.Hash ("x", playerLeftHandButton.transform.localPosition.x, "y", playerLeftHandButton.transform.localPosition.y, "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));
					} else if (activeSwordHand == rightHand) {
						iTween.MoveTo (activeSwordHand, iTween.Hash ("x", playerRightHandButton.transform.localPosition.x, "y", playerRightHandButton.transform.localPosition.y, "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));
					}	

					yield return new WaitForSeconds (0.4f);
					activeSwordHand.transform.localPosition = new Vector3 (activeSwordHand.transform.localPosition.x, activeSwordHand.transform.localPosition.y, -1);

					activeSwordHand.GetComponent<cardData> ().amount = activeSwordHand.GetComponent<cardData> ().amount - 5;
					activeSwordHand.GetComponent<cardData> ().DisplayValues ();
					CreateFloaterAtCard (activeSwordHand, "-5");

				} else {
					CreateFloaterAtCard (activeSwordHand, "-5");

					activeSwordHand.GetComponent<cardData> ().amount = 0;
					activeSwordHand.GetComponent<cardData> ().DisplayValues ();
					activeSwordHand.GetComponent<cardData> ().FadeOut (true);
					AddCardToRemovedCards (activeSwordHand);

					yield return new WaitForSeconds (0.3f);

					// Breaking a shield uses one bash charge and turns that hand slot's collider
					// back on. The icon is removed when the charges reach 0.
					if (bashActive > 0) {
						bashActive -= 1;
						if (bashActive == 0) {RemoveStatusIcon ("bash");}

						if (activeSwordHand == leftHand) {
							playerLeftHandButton.GetComponent<BoxCollider> ().enabled = true;
						} else {
							playerRightHandButton.GetComponent<BoxCollider> ().enabled = true;
						}
											
					}

					if (activeSwordHand == leftHand) {
						leftHand = null;
					} else {
						rightHand = null;
					}

					PoolManager.Pools["Pool"].Despawn (activeSwordHand.transform, scalerObj.transform);
				}

				yield return new WaitForSeconds (0.5f);

				selectedPlayCard.GetComponent<cardData> ().FadeOut (true);
				AddCardToRemovedCards (selectedPlayCard);
				PlayCardsRemove (selectedPlayCard);

				yield return new WaitForSeconds (0.3f);

				PoolManager.Pools["Pool"].Despawn (selectedPlayCard.transform, scalerObj.transform);
				selectedPlayCard = null;

				//MONSTER SURVIVED
			} else {
				selectedPlayCard.GetComponent<cardData> ().amount = selectedPlayCard.GetComponent<cardData> ().amount - activeSwordHand.GetComponent<cardData> ().amount;
				selectedPlayCard.GetComponent<cardData> ().DisplayValues ();

				if (frenzyActive > 0) {
					audioPlayer.PlaySounds (new string[]{"cardHoerniPlay1", "cardHoerniPlay3"});

					if (activeSwordHand == leftHand) {
						iTween.MoveTo (activeSwordHand, iTween.Hash ("x", playerLeftHandButton.transform.localPosition.x, "y", playerLeftHandButton.transform.localPosition.y, "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));
					} else if (activeSwordHand == rightHand) {
						iTween.MoveTo (activeSwordHand, iTween.Hash ("x", playerRightHandButton.transform.localPosition.x, "y", playerRightHandButton.transform.localPosition.y, "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));
					}

					yield return new WaitForSeconds (0.4f);

					activeSwordHand.transform.localPosition = new Vector3 (activeSwordHand.transform.localPosition.x, activeSwordHand.transform.localPosition.y, -1);

				} else if (activeSwordHand.GetComponent<cardData> ().amount - 5 > 0) {
					audioPlayer.PlaySounds (new string[]{"cardHoerniPlay1", "cardHoerniPlay3"});

					if (activeSwordHand == leftHand) {
						iTween.MoveTo (activeSwordHand, iTween.Hash ("x", playerLeftHandButton.transform.localPosition.x, "y", playerLeftHandButton.transform.localPosition.y, "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));
					} else if (activeSwordHand == rightHand) {
						iTween.MoveTo (activeSwordHand, iTween.Hash ("x", playerRightHandButton.transform.localPosition.x, "y", playerRightHandButton.transform.localPosition.y, "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));
					}	
					yield return new WaitForSeconds (0.4f);

					CreateFloaterAtCard (activeSwordHand, "-5");

					activeSwordHand.GetComponent<cardData> ().amount = activeSwordHand.GetComponent<cardData> ().amount - 5;
					activeSwordHand.GetComponent<cardData> ().DisplayValues ();

					activeSwordHand.transform.localPosition = new Vector3 (activeSwordHand.transform.localPosition.x, activeSwordHand.transform.localPosition.y, -1);

				} else {
					CreateFloaterAtCard (activeSwordHand, "-5");

					activeSwordHand.GetComponent<cardData> ().amount = 0;
					activeSwordHand.GetComponent<cardData> ().DisplayValues ();
					activeSwordHand.GetComponent<cardData> ().FadeOut (true);
					AddCardToRemovedCards (activeSwordHand);

					yield return new WaitForSeconds (0.3f);

					if (bashActive > 0) {
						bashActive -= 1;
						if (bashActive == 0) {RemoveStatusIcon ("bash");}

						if (activeSwordHand == leftHand) {
							playerLeftHandButton.GetComponent<BoxCollider> ().enabled = true;
						} else {
							playerRightHandButton.GetComponent<BoxCollider> ().enabled = true;
						}

					}

					if (activeSwordHand == leftHand) {
						leftHand = null;
					} else {
						rightHand = null;
					}

					PoolManager.Pools["Pool"].Despawn (activeSwordHand.transform, scalerObj.transform);
				}
			}
		}
		// Frenzy goes down once per attack, whatever the result, after the weapon has been
		// handled.
		if (frenzyActive > 0) {
			frenzyActive--;
			if (frenzyActive == 0) {RemoveStatusIcon ("frenzy");}
		}

		selectedPlayCard = null;
		activeSwordHand = null;
		// The shared fields are cleared before the room check, so the next attack starts from
		// null.
		StartCoroutine (CoCheckIfRoomIsComplete ());


	}

	/// <summary>
	/// Deals the top of the deck (deck[0]) into every empty table slot, in slot order; cards left
	/// from the last room stay where they are. It stops early when the deck runs out, and the win
	/// check stays with CoCheckIfRoomIsComplete. The first deal of a run also brings in the hero
	/// card, the pause button and the deck banner, and the first shuffle plays before any card.
	/// Input comes back at the end.
	/// </summary>
	IEnumerator CoDealCards () {
		canTap = false;
		// Pause is blocked while the cards are dealt, as in CoSuicide, and turned back on at the end.
		DisablePauseButton ();

		//FIRST DEAL: HERO CARD AND PAUSE BUTTON COME IN
		if (firstDeal) {
			firstDeal = false;

			// The hero card rises from below the table (see Start) to its place over playerButton,
			// where CreateGameState puts it directly when a saved run is resumed.
			playerCard.GetComponent<playerCardController> ().MoveToLayer (4);
			iTween.MoveTo (playerCard, iTween.Hash ("x", playerButton.transform.localPosition.x, "y", playerButton.transform.localPosition.y, "islocal", true, "easeType", "easeOutQuad", "time", 0.5f));
			iTween.RotateTo (playerCard, iTween.Hash ("z", 0, "islocal", true, "easeType", "easeOutQuad", "time", 0.5f));

			// The same slide-in as CreateGameState; the collider is turned on at the end.
			iTween.MoveTo (pauseBtnObj, iTween.Hash ("x", 475, "y", 8, "islocal", true, "easeType", "easeOutBounce", "time", 1f));

			yield return new WaitForSeconds (0.5f);
		}

		// The deck banner opens once per scene. The tutorial keeps it closed until step 23, which
		// opens it the same way.
		if (!banderoleOpen && ObscuredPrefs.GetString ("gameMode") != "tutorial") {
			GameObject.Find ("deckAnim").GetComponent<tk2dSpriteAnimator> ().Play ("open");
			banderoleOpen = true;
			iTween.MoveTo (GameObject.Find ("maskAnim"), iTween.Hash ("x", -168, "y", -164, "islocal", true, "easeType", "easeInQuad", "time", .9f));

			yield return new WaitForSeconds (.9f);
			Destroy (GameObject.Find ("maskAnim"));
		}

		//FIRST SHUFFLE
		// The tutorial plays its shuffle at step 1 and clears the flag there; a resumed run clears
		// it in CreateGameState.
		if (firstShuffle) {
			firstShuffle = false;
			keeper.PlayAnimation ("shuffleStart");
			if (activeDealer == 1 && !ObscuredPrefs.GetBool ("energySave")) {
				audioPlayer.PlaySound ("alchiShuffle");
			} else {
				audioPlayer.PlaySound ("hoerniShuffle");
			}
			yield return new WaitForSeconds (1.5f);
			keeper.PlayAnimation ("idle");
		}

		// The tutorial's deal at step 2 only brings the hero in and shows the step 3 bubble about him
		// (0.6 s after the last bubble began to fade, as NextTutorialStep waits), which step 3 takes
		// away; its first room is dealt at step 7, after the hands, the backpack and the four slots
		// have been shown empty (steps 3 to 6).
		if (ObscuredPrefs.GetString ("gameMode") == "tutorial" && tutorialStep == 2) {
			yield return new WaitForSeconds (.1f);
			CreateTutorialBubble (LanguageManager.GetText ("tutorial.step3"), 0, -212);
			GA.API.Design.NewEvent ("tutorial:Step3");
			tutorialStep = 3;
			canAdvancedTutorial = true;
		} else {
			GameObject[] slots = {slot0, slot1, slot2, slot3};

			for (int i = 0; i < slots.Length; i++) {
				if (playCards [i] == empty && deck.Count > 0) {
					keeper.PlayAnimation ("draw");

					yield return new WaitForSeconds (0.1f);

					GameObject card = PoolManager.Pools ["Pool"].Spawn ("card").gameObject;
					card.transform.parent = tableObj.transform;
					GameObject target = deckButton;
					if (activeDealer == 1) {
						target = dealAnchorObj;
					}
					card.transform.position = target.transform.position;
					card.transform.localScale = new Vector3 (0.3f, 0.3f, 0.3f);
					card.transform.localPosition = new Vector3 (card.transform.localPosition.x, card.transform.localPosition.y - 70, -1);

					// The top card leaves the deck.
					string nextCard = deck [0];
					deck.RemoveAt (0);

					string[] cardDetails = nextCard.Split ('/');
					cardData cD = card.GetComponent<cardData> ();

					// Same special-card rule as the other draws (CoExchange, CoSuicide, CoFaith).
					if (cardDetails.Length > 1) {
						if (cardDetails [0].Length > 1) {
							cD.specialParticle = true;
						}
					} else {
						cD.specialParticle = true;
					}
					cD.cardType = nextCard;

					cD.SetupCard ();
					// A dealt headhunt card shows the current kill count, as CreateGameState does.
					if (cD.cardType == "headhunt") {
						cD.UpdateHeadHuntAmount ();
					}
					UpdateDeckDisplay ();

					cD.MoveCardToLayer (GetNextHighestSortLayer ());
					cD.DisplayBack ();
					playCards [i] = card;

					audioPlayer.PlaySounds (new string[]{"cardHoerniPlay1", "cardHoerniPlay2", "cardHoerniPlay3", "cardHoerniPlay4"});
					if (activeDealer == (int)Dealers.Raner) {
						audioPlayer.PlaySounds (new string[]{"undeadRope0", "undeadRope1", "undeadRope2", "undeadRope3"});
						audioPlayer.PlaySounds (new string[]{"undeadBone0", "undeadBone1", "undeadBone2", "undeadBone3"});
					}

					keeper.UpdateCardStack ();
					iTween.MoveTo (card, iTween.Hash ("x", slots [i].transform.localPosition.x, "y", slots [i].transform.localPosition.y, "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));
					iTween.ScaleTo (card, iTween.Hash ("x", 1, "y", 1, "z", 1, "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));
					iTween.RotateTo (card, iTween.Hash ("z", Random.Range (3, -3), "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));

					yield return new WaitForSeconds (0.3f);

					if (card.GetComponent<BoxCollider> ()) {
						card.GetComponent<BoxCollider> ().enabled = true;
					} else {
						card.AddComponent<BoxCollider> ();
					}

					cD.FlipVisible (slots [i]);
				}
			}
		}

		// A new room may be skipped again. As in CreateGameState, a room with an empty slot (the
		// deck ran out) cannot be skipped.
		canSkip = true;
		foreach (GameObject card in playCards) {
			if (card == empty) {
				canSkip = false;
			}
		}

		UpdateDeckDisplay ();
		keeper.UpdateCardStack ();
		EnablePauseButton ();
		canTap = true;
	}

	/// <summary>
	/// Skips the room on the table (the deck button, tapped while canSkip; tutorial step 26). The
	/// skip costs redrawCost health, the cost shown on the deck banner ("%-" + redrawCost), and
	/// each skip raises the next one by redrawRaise. The room's cards go back under the deck (the
	/// end of the list, deals take deck[0]) as CoVanish returns them, then a new room is dealt.
	/// Running out of health on the cost ends the run unless a revive charge is left.
	/// </summary>
	IEnumerator CoSkipRoom () {
		canTap = false;
		canSkip = false;
		DisablePauseButton ();

		//PAY THE SKIP WITH HEALTH
		int cost = redrawCost;

		playerCard.GetComponent<playerCardController> ().CheckPlayerHp (health, health - cost);
		health -= cost;
		if (health < 0) {health = 0;}

		CreateFloaterAtCard (playerCard, "-" + cost);
		StartCoroutine (Shake (8f, 0.3f));
		string player = "player";
		if (playerCard.GetComponent<playerCardController> ().isAndroid) {
			player = "android";
		}
		audioPlayer.PlaySound (player + "Hit");
		iTween.PunchScale (playerCard, iTween.Hash ("x", -0.4f, "y", -0.4f, "z", -0.4f, "time", 1f));
		UpdateMainDisplay ();

		// The next skip costs more.
		redrawCost += redrawRaise;
		UpdateDeckDisplay ();

		yield return new WaitForSeconds (0.3f);

		if (health <= 0) {
			if (reviveActive > 0) {
				CreateFloaterAtCard (playerCard, "Revived");
				health = 1;
				playerCard.GetComponent<playerCardController> ().CheckPlayerHp (1, 1);
				reviveActive--;
				if (reviveActive == 0) {RemoveStatusIcon ("revive");}
				UpdateMainDisplay ();

				yield return new WaitForSeconds (0.3f);
			} else {
				StartCoroutine (CoPlayerDeath ());
				yield break;
			}
		}

		//HIDE THE ROOM
		// All cards turn at once, so that in the tutorial the skip and the new room fit in the 4 s
		// that step 26 waits before its next bubble.
		foreach (GameObject card in playCards) {
			if (card != empty) {
				card.GetComponent<cardData> ().HideCard ();
				card.GetComponent<BoxCollider> ().enabled = false;
			}
		}

		yield return new WaitForSeconds (0.3f);

		//ROOM GOES BACK UNDER THE DECK
		foreach (GameObject card in playCards) {
			if (card != empty) {
				audioPlayer.PlaySounds (new string[]{"cardHoerniPlay1", "cardHoerniPlay2", "cardHoerniPlay3", "cardHoerniPlay4"});

				GameObject target = deckButton;
				if (activeDealer == 1) {
					target = dealAnchorObj;
				}
				iTween.MoveTo (card, iTween.Hash ("x", target.transform.position.x, "y", target.transform.position.y, "islocal", false, "easeType", "easeOutQuad", "time", 0.3f));
				iTween.ScaleTo (card, iTween.Hash ("x", .5, "y", .5, "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));

				yield return new WaitForSeconds (0.3f);

				deck.Add (GetCardCodeForCard (card));

				// PlayCardsRemove only swaps in the empty placeholder, so the foreach is not
				// disturbed.
				PlayCardsRemove (card);
				keeper.UpdateCardStack ();
				UpdateDeckDisplay ();

				PoolManager.Pools["Pool"].Despawn (card.transform, scalerObj.transform);
			}
		}

		StartCoroutine (CoDealCards ());
	}
}
