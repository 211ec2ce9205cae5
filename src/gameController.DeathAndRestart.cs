/*
 * Runs the player's death sequence and the restart for gameController, and provides a random
 * interleave helper. CoPlayerDeath clears the current mode's saved game flag and, in normal mode,
 * moves streak values to temp keys when no unlocked-card entry is "0". It then blocks input and
 * plays a timed card lift, tilt, shake, mask and skull sequence before calling GameOver("loose").
 * CoRestartGame fades and despawns the tagged cards and resets run state and UI to fixed starting
 * values. It then calls Start again to begin a new run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using PathologicalGames;

public partial class gameController : MonoBehaviour {

	/// <summary>
	/// Waits 1 + 0.4 + 0.5 + 0.4 + 1 = 3.3 s before GameOver, then 1 s more before the particles
	/// go.
	/// </summary>
	private IEnumerator CoPlayerDeath() {
		
		ObscuredPrefs.SetBool("gameStateSaved"+ObscuredPrefs.GetString("gameMode"), false);
		ObscuredPrefs.Save();

		if(ObscuredPrefs.GetString("gameMode") == "normal") {
			// An empty stored string splits into one empty entry, which is not "0", so the streak
			// is then reset.
			List<string> unlockedAbilityCards = ObscuredPrefs.GetString("specialCardUnlocked").Split(',').ToList();
			bool streakUnlocked = true;
			foreach(string item in unlockedAbilityCards){
				if(item == "0") {
					streakUnlocked = false;
				}
			}
			if(streakUnlocked) {
				// The values are copied to the Temp keys before being zeroed, so they can still be
				// read after the reset.
				ObscuredPrefs.SetInt ("streakScoreTemp", ObscuredPrefs.GetInt("streakScore"));
				ObscuredPrefs.SetInt ("streakTemp", ObscuredPrefs.GetInt("streak"));
				ObscuredPrefs.SetInt ("streakScore", 0);
				ObscuredPrefs.SetInt ("streak", 0);
				ObscuredPrefs.Save();
			}
		}

		// Input stays blocked for the rest of this sequence; CoRestartGame turns the pause
		// collider back on.
		canTap = false;
		pauseBtnObj.GetComponent<BoxCollider>().enabled = false;
		yield return new WaitForSeconds(1f);
		
		audioPlayer.PlaySound("playerDie");
		
		iTween.MoveTo(playerCard, iTween.Hash(
			"x", playerCard.transform.localPosition.x, 
			"y", playerCard.transform.localPosition.y + 50,
			"z", 1, 
			"islocal", true, 
			"easeType", iTween.EaseType.easeOutQuad, 
			"time", 300/1000f
		));
		
		// With int arguments the upper bound is exclusive, so rand is 1 or 2 and the tilt is +3 or
		// -3 degrees with even odds.
		int rand = UnityEngine.Random.Range(1, 3);
		int rotate = -3;
		if(rand == 1) {
			rotate = 3;
		}
		iTween.RotateTo(playerCard, iTween.Hash(
			"z", rotate,
			"islocal", true,
        	"easeType", iTween.EaseType.easeOutQuad, 
        	"time", 300/1000f
        ));
		iTween.ScaleTo(playerCard, iTween.Hash(
			"x", 1.05f,
			"y", 1.05f,
			"z", 1,
			"islocal", true,
        	"easeType", iTween.EaseType.easeOutBounce, 
        	"time", 300/1000f
        ));
		
		yield return new WaitForSeconds(400/1000f);
		
		StartCoroutine(this.Shake(8f, 1f));
		
		GameObject DeathMask = Instantiate(Resources.Load("playerDeathMask")) as GameObject;
		DeathMask.transform.parent = tableObj.transform;
		DeathMask.transform.localScale = new Vector3(1f,1f,1f);
		// The mask starts 200 units above the card and sweeps to 250 below it over 1 s.
		DeathMask.transform.localPosition = new Vector3(playerCard.transform.localPosition.x, playerCard.transform.localPosition.y + 200,1);
		
		GameObject deathParticles = DeathMask.transform.FindChild("DeathParticles").gameObject;
		
		deathParticles.transform.FindChild("glow").gameObject.SetActive(false);
		deathParticles.transform.FindChild("card").gameObject.SetActive(false);
		deathParticles.transform.FindChild("flames").gameObject.SetActive(false);
		
		iTween.MoveTo(DeathMask, iTween.Hash(
			"x", playerCard.transform.localPosition.x, 
			"y", playerCard.transform.localPosition.y - 250,
			"z", 1, 
			"islocal", true, 
			"easeType", iTween.EaseType.easeInOutQuad, 
			"time", 1f
		));

		yield return new WaitForSeconds(500/1000f);
		GameObject DeathAnim = Instantiate(Resources.Load("playerDeathSkullAnim")) as GameObject;
			DeathAnim.transform.parent = tableObj.transform;
			DeathAnim.transform.localScale = new Vector3(1f,1f,1f);
			DeathAnim.transform.position = new Vector3(playerCard.transform.position.x, playerCard.transform.position.y, 1);
		
		yield return new WaitForSeconds(400/1000f);
		
		// Moving the particles out from under DeathMask keeps them alive when the mask is
		// destroyed; zero emission lets live particles fade out.
		deathParticles.transform.parent = scalerObj.transform;
		foreach(Transform particle in deathParticles.transform) {
			particle.gameObject.GetComponent<ParticleSystem>().emissionRate = 0f;
		}
		
		yield return new WaitForSeconds(1f);
		Destroy(playerCard);
		Destroy(DeathAnim);
		Destroy(DeathMask);

		GameOver("loose");
		yield return new WaitForSeconds(1f);
		Destroy(deathParticles);
	}
	
	private IEnumerator CoRestartGame() {
		
		GameObject[] cards = GameObject.FindGameObjectsWithTag("card");
		
		// Cards fade in turn 0.1 s apart; the null checks cover cards destroyed during those
		// waits.
		if(cards.Length > 0) {
			foreach(GameObject card in cards) {
				if(card != null) {
					card.GetComponent<cardData>().FadeOut(true);
					yield return new WaitForSeconds(0.1f);
				}
			}
			
			yield return new WaitForSeconds(0.2f);

			foreach(GameObject card in cards) {
				if(card != null) {
					PoolManager.Pools["Pool"].Despawn(card.transform, scalerObj.transform);
				}
			}
		}
		
		if(playerCard) {
			playerCard.GetComponent<playerCardController>().FadeOut();
			yield return new WaitForSeconds(0.3f);
			Destroy(playerCard);
		}

		// Runs after the cards and player card are gone, so their assets can be freed.
		Resources.UnloadUnusedAssets();
		yield return new WaitForSeconds(0.5f);
		
		CheckTexturesLoaded.Show();
		keeper.PlayAnimation("drink");
		
		health = 13;
		maxHealth = 13;
		gold = 0;
		room = 1;
		redrawCost = 5;
		damageTakenThisTurn = 0;
		headhuntAmount = 0;
		resetDamageTaken = true;
		
		firstDeal = true;
		
		leftHand = null;
		rightHand = null;
		equip = null;
		abilityCardUsed = false;
		
		reviveActive = 0;
		frenzyActive = 0;
		bashActive = 0;
		reflectActive = 0;
		
		playerButton.GetComponent<BoxCollider>().enabled = true;
		playerLeftHandButton.GetComponent<BoxCollider>().enabled = true;
		playerRightHandButton.GetComponent<BoxCollider>().enabled = true;
		playerEquipHandButton.GetComponent<BoxCollider>().enabled = true;
		
		statusIcons.Clear();
		specialCardsList.Clear();
		playedCardsToRemove.Clear();
		killedMonsters.Clear();
		
		cardsRemoved.Clear();
		cardsSold.Clear();
		
		textMainDisplay.GetComponent<tk2dTextMesh>().text = "0";
		textMainDisplay.GetComponent<tk2dTextMesh>().Commit();
		UpdateStreakUI();
		pauseBtnObj.GetComponent<BoxCollider>().enabled = true;
		
		// With energySave set, the 4 s pause is skipped.
		if(!ObscuredPrefs.GetBool("energySave")) {
			yield return new WaitForSeconds(4f);
		}
		
		if(activeDealer != 1){
			keeper.PlayAnimation("gnomi_refill");
		}
		
		keeper.resetSchaum = true;
		
		// Calling Start directly deals a new run from the values reset above.
		Start();
	}


	/// <summary>
	/// Merges two sequences in random order while keeping each input's own order, e.g. [1,2] and
	/// [a,b] may give a,1,2,b but never 2 before 1. It is evaluated lazily, with a fresh
	/// System.Random for each call.
	/// </summary>
	public static IEnumerable<T> Shuffle<T>(IEnumerable<T> lista, IEnumerable<T> listb) {
		var ae = lista.GetEnumerator();
		var be = listb.GetEnumerator();
		System.Random random = new System.Random();

		bool moved;
		var aDone = false;
		var bDone = false;
		while (!aDone || !bDone)
		{
			moved = false;
			// B is tried first when a is finished or the coin flip is 0. If b is already
			// exhausted, the same pass falls through to a, so the loop ends only when both are
			// done.
			if (!bDone && (aDone || (random.Next(0, 2) == 0)))
			{
				bDone = !(moved = be.MoveNext());
				if (moved)
				{
					yield return be.Current;
				}
			}

			if (!moved && !aDone)
			{
				aDone = !(moved = ae.MoveNext());
				if (moved)
				{
					yield return ae.Current;
				}
			}
		}
	}
}
