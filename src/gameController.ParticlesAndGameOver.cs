/*
 * Runs the end-of-game flow and the short pooled visual effects used during play. Each effect
 * coroutine spawns an instance from the "Pool" pool, parents it to a target or to tableObj, lifts
 * its sort order above the current highest, waits, then despawns it under scalerObj. GameOver
 * clears the saved-state flag, starts the achievement check, disables taps and then starts
 * CoGameOver. CoGameOver records statistics and quest counters, fades and clears the cards,
 * unloads animation assets, can show an unlock menu and wait for it, and finally builds the result
 * menu for the current game mode. The achievement check is asynchronous: each callback subscribes
 * the next step and unsubscribes itself, so handlers do not stack up across games.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using PathologicalGames;
using pumpkin.display;
using pumpkin.swf;


public partial class gameController : MonoBehaviour
{					
				
	/// <summary>
	/// Chooses the clip's frame label from three cases. The player button always gets
	/// "attackMonster". Any other target gets "attackMonster" only while displayMonsterAttackFx is
	/// set, and "attack" otherwise. The nested clip is then restarted from frame 1, so a reused
	/// pooled instance plays from its start.
	/// </summary>
	IEnumerator CreateAttackParticleAt(GameObject target)
	{	
		GameObject hit = PoolManager.Pools["Pool"].Spawn("specialFX").gameObject;
		// The effect is parented to the target so it follows it, and its scale is reset to one so
		// it does not inherit a size from an earlier use.
		hit.transform.parent = target.transform;
		hit.transform.localScale = new Vector3(1,1,1);
		hit.transform.position = target.transform.position;
		
		MovieClip clip = hit.GetComponent<MovieClipBehaviour>().movieClip;
		
		if (target == playerButton)
		{
			clip.gotoAndStop("attackMonster");
			MovieClip attack = clip.getChildByName<MovieClip>("attackMonster");
			attack.gotoAndPlay(1);
		}
		else if (displayMonsterAttackFx)
		{
			clip.gotoAndStop("attackMonster");
			MovieClip attack = clip.getChildByName<MovieClip>("attackMonster");
			attack.gotoAndPlay(1);
			// The flag is consumed here, so it affects only the next non-player hit. The hit after
			// that falls back to the "attack" label.
			displayMonsterAttackFx = false;
		}
		else
		{
			clip.gotoAndStop("attack");
			MovieClip attack = clip.getChildByName<MovieClip>("attack");
			attack.gotoAndPlay(1);
		}
		
		// The order is placed 10 above the highest current layer so the effect draws over the
		// cards. UpdateOrder is called after the value is set so that the new order takes effect.
		hit.GetComponent<SortingLayerExposed>().order = GetNextHighestSortLayer() + 10;	
		hit.GetComponent<SortingLayerExposed>().UpdateOrder();	
		
		yield return new WaitForSeconds(1f);
		
		// Despawning under scalerObj detaches the instance from the target, so it no longer moves
		// with it.
		PoolManager.Pools["Pool"].Despawn(hit.transform, scalerObj.transform);		
	}

	/// <summary>
	/// The whole effect takes about 0.6 s: 0.3 s of animation and growth, then a 0.3 s fade to
	/// transparent, then despawn.
	/// </summary>
	IEnumerator CreateBlockParticleAt(GameObject target)
	{	
		GameObject blockFx = PoolManager.Pools["Pool"].Spawn("blockFx").gameObject;
		blockFx.transform.parent = target.transform;
		blockFx.transform.localScale = new Vector3(1,1,1);
		// Alpha is set back to 1 because the last use of this pooled sprite faded it to 0 before
		// despawn. Without this reset, a reused instance would stay invisible.
		blockFx.GetComponent<tk2dSprite>().color = new Color(1,1,1,1);	
		// The effect is centred on the target and one unit closer on z. Reparenting to tableObj on
		// the next step keeps that world position, so the effect stays where the target was
		// instead of following it.
		blockFx.transform.localPosition = new Vector3(0,0,-1);
			
		blockFx.transform.parent = tableObj.transform;
		blockFx.GetComponent<tk2dSprite>().SortingOrder = GetNextHighestSortLayer() + 10;
		blockFx.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
		// Grows to 1.1 of local scale over 2 s. The despawn at 0.6 s comes before the tween would
		// finish.
		iTween.ScaleTo(blockFx, iTween.Hash("x", 1.1f, "y", 1.1f, "islocal", true, "easeType", "easeOutQuad", "time", 2f));
		
		yield return new WaitForSeconds(0.3f);
		
		tk2dSprite sprite = blockFx.GetComponent<tk2dSprite>();
		
		// The fade changes only alpha and keeps the sprite's current rgb. It lasts 0.3 s, matching
		// the wait before despawn.
		Holoville.HOTween.HOTween.To(sprite, 0.3f, new Holoville.HOTween.TweenParms().Prop("color", new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f)));
		
		yield return new WaitForSeconds(0.3f);
		
		PoolManager.Pools["Pool"].Despawn(blockFx.transform, scalerObj.transform);				
	}
	
	/// <summary>
	/// The potion effect copies the target's localPosition into tableObj's space. It lands on the
	/// target only when the target's parent uses the same coordinates as tableObj. It sorts 12
	/// above the highest layer and is returned to the pool after 2 s.
	/// </summary>
	IEnumerator CreatePotionParticleAt(GameObject target)
	{
		GameObject part = PoolManager.Pools["Pool"].Spawn("potionParticleRetina").gameObject;
		part.transform.parent = tableObj.transform;
		part.transform.localScale = new Vector3(1,1,1);
		part.transform.localPosition = target.transform.localPosition;
		part.GetComponent<SortingLayerExposed>().order = GetNextHighestSortLayer() + 12;	
		part.GetComponent<SortingLayerExposed>().UpdateOrder();
		
		yield return new WaitForSeconds(2f);
		PoolManager.Pools["Pool"].Despawn(part.transform, scalerObj.transform);		
	}
	
	/// <summary>
	/// Same steps and timing as the potion effect, using the coin prefab.
	/// </summary>
	IEnumerator CreateCoinParticleAt(GameObject target)
	{
		GameObject part = PoolManager.Pools["Pool"].Spawn("coinParticleRetina").gameObject;
		part.transform.parent = tableObj.transform;
		part.transform.localScale = new Vector3(1,1,1);
		part.transform.localPosition = target.transform.localPosition;
		part.GetComponent<SortingLayerExposed>().order = GetNextHighestSortLayer() + 12;	
		part.GetComponent<SortingLayerExposed>().UpdateOrder();
		
		yield return new WaitForSeconds(2f);
		PoolManager.Pools["Pool"].Despawn(part.transform, scalerObj.transform);		
	}
	
	
	
	/// <summary>
	/// Plays the special effect and sound, then fades the card with FadeOut(false) and records it
	/// as removed right away, before any wait. Only the particle's despawn is delayed by 2 s.
	/// </summary>
	IEnumerator ActivateSpecialCard(GameObject target)
	{
		GameObject part = PoolManager.Pools["Pool"].Spawn("specialParticle").gameObject;
		part.transform.parent = tableObj.transform;
		part.transform.localScale = new Vector3(1,1,1);
		part.transform.localPosition = target.transform.localPosition;
		part.GetComponent<SortingLayerExposed>().order = GetNextHighestSortLayer() + 12;
		part.GetComponent<SortingLayerExposed>().UpdateOrder();
		audioPlayer.PlaySound("magic");		
		
		target.GetComponent<cardData>().FadeOut(false);
		AddCardToRemovedCards(target);
		
		yield return new WaitForSeconds(2f);
		PoolManager.Pools["Pool"].Despawn(part.transform, scalerObj.transform);		
	}
	
	/// <summary>
	/// Same effect, sound and timing as ActivateSpecialCard, but the card itself is left untouched.
	/// </summary>
	IEnumerator CoSpawnSpecialCardParticleAtCard(GameObject target)
	{
		GameObject part = PoolManager.Pools["Pool"].Spawn("specialParticle").gameObject;
		part.transform.parent = tableObj.transform;
		part.transform.localScale = new Vector3(1,1,1);
		part.transform.localPosition = target.transform.localPosition;
		part.GetComponent<SortingLayerExposed>().order = GetNextHighestSortLayer() + 12;
		part.GetComponent<SortingLayerExposed>().UpdateOrder();
		audioPlayer.PlaySound("magic");		
		
		yield return new WaitForSeconds(2f);
		PoolManager.Pools["Pool"].Despawn(part.transform, scalerObj.transform);		
	}
	
	IEnumerator CoGameOver(string result)
	{
		// Only the exact string "win" counts as a win. Every other value of result is treated as a
		// loss.
		bool isWin = false;
		
		if (result == "win")
		{
			isWin = true;
		}
		
		// Statistics are recorded before the first yield, so they are written even if the
		// coroutine is stopped during the later waits.
		statisticTracker.UpdateStatistic(ObscuredPrefs.GetString("gameMode"), isWin);
		
		// stop flame particles
		if (activeDealer == 1 && !ObscuredPrefs.GetBool("energySave"))
		{			
			foreach (Transform child in GameObject.Find("alchiFlameParticles").transform)
			{
				// An emission rate of zero stops new flame particles, while particles already
				// alive finish their lifetime.
				child.gameObject.GetComponent<ParticleSystem>().emissionRate = 0;
			}
			
			foreach (Transform child in GameObject.Find("alchiFlameRight").transform)
			{
				child.gameObject.GetComponent<ParticleSystem>().emissionRate = 0;
			}
			
			foreach (Transform child in GameObject.Find("alchiFlameLeft").transform)
			{
				child.gameObject.GetComponent<ParticleSystem>().emissionRate = 0;
			}
		}
		
		//gold quest + 100
		if (ObscuredPrefs.GetString("gameMode") != "custom" && ObscuredPrefs.GetString("gameMode") != "playtest")
		{
			// The gold threshold is strict: gold 100 does not count, gold 101 does. A win with
			// gold 121 raises both this counter and the 120 counter.
			if (gold > 100 && isWin)
			{
				ObscuredPrefs.SetInt("gamesWonOver100", ObscuredPrefs.GetInt("gamesWonOver100") + 1);
				ObscuredPrefs.Save();			
			}
		
			// This check runs after every game, not only after a counting win. The Done flag is
			// saved before the box is shown, so each quest box appears once when its counter first
			// reaches 10.
			if (!ObscuredPrefs.GetBool("dealerQuestBottomDone1") && ObscuredPrefs.GetInt("gamesWonOver100") >= 10)
			{
				ObscuredPrefs.SetBool("dealerQuestBottomDone1", true);
				ObscuredPrefs.Save();
				DisplayQuestBox(true, false, 1);	
			}		
		}	
		
		//gold quest + 120
		if (ObscuredPrefs.GetString("gameMode") != "custom" && ObscuredPrefs.GetString("gameMode") != "playtest")
		{
			if (gold > 120 && isWin)
			{
				ObscuredPrefs.SetInt("gamesWonOver120", ObscuredPrefs.GetInt("gamesWonOver120") + 1);
				ObscuredPrefs.Save();			
			}
		
			if (!ObscuredPrefs.GetBool("dealerQuestBottomDone2") && ObscuredPrefs.GetInt("gamesWonOver120") >= 10)
			{
				ObscuredPrefs.SetBool("dealerQuestBottomDone2", true);
				ObscuredPrefs.Save();
				DisplayQuestBox(true, false, 2);	
			}		
		}	
			
		//ability card quest
		if (ObscuredPrefs.GetString("gameMode") != "custom" && ObscuredPrefs.GetString("gameMode") != "playtest")
		{
			// Any win in which abilityCardUsed stayed false adds to this counter.
			if(!abilityCardUsed && isWin)
			{
				ObscuredPrefs.SetInt("gamesWonWithoutAbility", ObscuredPrefs.GetInt("gamesWonWithoutAbility") + 1);
				ObscuredPrefs.Save();		
			}
			
			if (!ObscuredPrefs.GetBool("avatarQuestBottomDone1") && ObscuredPrefs.GetInt("gamesWonWithoutAbility") >= 10)
			{
				ObscuredPrefs.SetBool("avatarQuestBottomDone1", true);
				ObscuredPrefs.Save();
				DisplayQuestBox(false, false, 1);	
			}	
		}
			
	
		//life quest
		if (ObscuredPrefs.GetString("gameMode") != "custom" && ObscuredPrefs.GetString("gameMode") != "playtest")
		{
			// Health must be above 20, so a win with exactly 20 health does not count.
			if(isWin && health > 20)
			{
				ObscuredPrefs.SetInt("gamesWonWithMoreThan20Life", ObscuredPrefs.GetInt("gamesWonWithMoreThan20Life") + 1);
				ObscuredPrefs.Save();		
			}
			
			if (!ObscuredPrefs.GetBool("avatarQuestBottomDone3") && ObscuredPrefs.GetInt("gamesWonWithMoreThan20Life") >= 10)
			{
				ObscuredPrefs.SetBool("avatarQuestBottomDone3", true);
				ObscuredPrefs.Save();
				DisplayQuestBox(false, false, 3);	
			}		
		}
	
		
		// Order of the teardown: 1 s pause, fade the player card, 0.3 s for the fade, then destroy
		// it.
		yield return new WaitForSeconds(1f);
		
		if (playerCard)
		{
			playerCard.GetComponent<playerCardController>().FadeOut();
		}
		
		yield return new WaitForSeconds(0.3f);
				
		DestroyImmediate(playerCard);
		
		
		// The card list is captured once and used by both loops. Cards fade 0.1 s apart, so 12
		// cards take 1.2 s, followed by 0.2 s before all of them are despawned together.
		GameObject[] cards = GameObject.FindGameObjectsWithTag("card");
		
		foreach (GameObject card in cards)
		{
			card.GetComponent<cardData>().FadeOut(true);
			yield return new WaitForSeconds(0.1f);
		}
		
		yield return new WaitForSeconds(0.2f);
		
		foreach (GameObject card in cards)
		{
			PoolManager.Pools["Pool"].Despawn(card.transform, scalerObj.transform);
		}
		
		// Removes any leftover collection card instances, found by their clone names.
		if (GameObject.Find("collectionCardSpecial(Clone)"))
		{
			Destroy(GameObject.Find("collectionCardSpecial(Clone)"));
		}
		
		if (GameObject.Find("collectionCardSpecial2(Clone)"))
		{
			Destroy(GameObject.Find("collectionCardSpecial2(Clone)"));
		}
		
		if (GameObject.Find("collectionCards(Clone)"))
		{
			Destroy(GameObject.Find("collectionCards(Clone)"));
		}
		
		//unload caching
		int activeAvatar = ObscuredPrefs.GetInt("activeAvatar");
		// unlockedAvatars is a comma-separated list where "1" at an index marks that avatar as
		// unlocked. With "1,0,1" and activeAvatar 1, the entry is "0", so avatar0.swf is unloaded
		// instead of avatar1.swf.
		List<string> unlockedAvatars = ObscuredPrefs.GetString("unlockedAvatars").Split(',').ToList();
	
		if (unlockedAvatars[activeAvatar] != "1")
		{
			activeAvatar = 0;
		}
		
		// The animation files are unloaded first. Then the coroutine waits before
		// Resources.UnloadUnusedAssets and the garbage collection, so the released clips can be
		// reclaimed.
		MovieClipPlayer.unloadSwf("_Animations/smokePuff.swf");
		MovieClipPlayer.unloadSwf("_Animations/specialFx.swf");
		MovieClipPlayer.unloadSwf("_Animations/playerDie_02.swf");
		MovieClipPlayer.unloadSwf("_Animations/avatar"+activeAvatar+".swf");
		
		yield return new WaitForSeconds(0.2f);
		
		Resources.UnloadUnusedAssets();
		
		yield return new WaitForSeconds(0.1f);
		
		System.GC.Collect();
		
		// The keeper reacts to the player's result: "evilstare" after a player win and "joy" after
		// a loss.
		if (result == "win")
		{
			keeper.PlayAnimation("evilstare");
		}
		else
		{
			keeper.PlayAnimation("joy");
		}
		
		// Energy-save mode skips this extra one-second pause.
		if (!ObscuredPrefs.GetBool("energySave"))
		{
			yield return new WaitForSeconds(1f);
		}	
		
		//android unlock
		
		ObscuredPrefs.SetInt("androidUnlockCounter", ObscuredPrefs.GetInt("androidUnlockCounter") + 1);
		// The counter goes up at the end of every game, whatever the result or mode. While
		// androidIsUnlocked is false, the menu appears when the counter reaches 5 and the counter
		// resets to 0. That means it appears every fifth game: 4 → 5 shows the menu and resets to
		// 0.
		ObscuredPrefs.Save();
		
		if (!ObscuredPrefs.GetBool("androidIsUnlocked") && ObscuredPrefs.GetInt("androidUnlockCounter") >= 5)
		{
			ObscuredPrefs.SetInt("androidUnlockCounter", 0);
			ObscuredPrefs.Save();
			
			GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");

			foreach (GameObject button in buttons)
			{
				// Button colliders are disabled so nothing behind the menu reacts to taps. They
				// are not re-enabled in this method.
				button.GetComponent<BoxCollider>().enabled = false;
			}
			
			GameObject androidUnlockMenu = Instantiate(Resources.Load("androidUnlockInfoMenu")) as GameObject;
			androidUnlockMenu.transform.parent = scalerObj.transform;
			androidUnlockMenu.transform.localScale = new Vector3(1,1,1);
			androidUnlockMenu.transform.localPosition = new Vector3(0,1900,1);
			androidUnlockMenu.GetComponent<androidUnlockInfoMenuController>().Setup();
			
			// Waits one frame at a time until the menu object is destroyed, because a destroyed
			// Unity object compares as false. The result menu is not built until then.
			while (androidUnlockMenu)
			{
				yield return null;	
			}
		}
		
		// The defaults apply to any mode other than daily, playtest and custom. Those three modes
		// each swap in their own prefab and parent the menu under "Scaler".
		string menuPrefab = "resultMenu";
		string parentName = "Layout";
		
		if (ObscuredPrefs.GetString("gameMode") == "daily")
		{
			menuPrefab = "dailyResultMenu";
			parentName = "Scaler";
		}
		
		if (ObscuredPrefs.GetString("gameMode") == "playtest")
		{
			menuPrefab = "playtestMenu";
			parentName = "Scaler";
		}
		
		if (ObscuredPrefs.GetString("gameMode") == "custom")
		{
			menuPrefab = "customResultMenu";
			parentName = "Scaler";
		}
		
		GameObject resultMenu = Instantiate(Resources.Load(menuPrefab)) as GameObject;
		resultMenu.transform.parent = GameObject.Find(parentName).transform;
		resultMenu.transform.localScale = new Vector3(1,1,1);
		// Whatever prefab was loaded, the instance gets the same object name.
		resultMenu.name = "resultMenu";
		
		// Each controller gets its fields before StartResult is called. Daily passes
		// dailySpecialCardsUsed, while playtest and custom pass specialCardsList. The default path
		// gets only the result and a fixed position.
		if (ObscuredPrefs.GetString("gameMode") == "daily")
		{
			resultMenu.GetComponent<dailyResultController>().result = result;
			resultMenu.GetComponent<dailyResultController>().finalScore = gold;
			resultMenu.GetComponent<dailyResultController>().specialCardsUsed = dailySpecialCardsUsed.ToArray(); 
			resultMenu.GetComponent<dailyResultController>().StartResult();	
		}
		else if (ObscuredPrefs.GetString("gameMode") == "playtest")
		{
			resultMenu.GetComponent<playtestMenuController>().result = result;
			resultMenu.GetComponent<playtestMenuController>().finalScore = gold;
			resultMenu.GetComponent<playtestMenuController>().specialCardsUsed = specialCardsList.ToArray();
			resultMenu.GetComponent<playtestMenuController>().StartResult();				
		}
		else if (ObscuredPrefs.GetString("gameMode") == "custom")
		{
			resultMenu.GetComponent<customResultController>().result = result;
			resultMenu.GetComponent<customResultController>().finalScore = gold;
			resultMenu.GetComponent<customResultController>().specialCardsUsed = specialCardsList.ToArray();
			resultMenu.GetComponent<customResultController>().StartResult();				
		}
		else
		{
			resultMenu.transform.localPosition = new Vector3(0,1030,0);
			resultMenu.GetComponent<resultController>().result = result;
			resultMenu.GetComponent<resultController>().StartResult();
		}	
					
	}
	
	/// <summary>
	/// Does anything only on a win. The isAmazon pref picks which service is asked. Each branch
	/// only starts a request, and the unlocking happens later in the callbacks.
	/// </summary>
	void CheckAchievements(string result)
	{
		if (result == "win")
		{	
			if (ObscuredPrefs.GetBool("isAmazon"))
			{
				if (AGSClient.IsServiceReady())
				{
					AGSPlayerClient.RequestLocalPlayerCompleted += OnRequestLocalPlayerComplete;
					AGSPlayerClient.RequestLocalPlayer(0);
				}	
			}
			else
			{
				if (!ObscuredPrefs.GetBool("hasLoggedOut") && GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) 
				{
					GooglePlayManager.ActionAchievementsLoaded += OnAchivmentsLoaded;
					SA_Singleton<GooglePlayManager>.instance.LoadAchievements();
				}
			}
			
			ObscuredPrefs.Save();
		}
	}
	
	/// <summary>
	/// First step of the AGS chain. The handler removes itself, and if there is no error it
	/// requests the achievements of the returned player.
	/// </summary>
	void OnRequestLocalPlayerComplete (AGSRequestPlayerResponse result) 
	{
		AGSPlayerClient.RequestLocalPlayerCompleted -= OnRequestLocalPlayerComplete;

		if (!result.IsError()) 
		{
			AGSAchievementsClient.RequestAchievementsForPlayerCompleted += OnRequestAchievementsForPlayerCompleted;
			AGSAchievementsClient.RequestAchievementsForPlayer(result.player.playerId, 0);
		}
	}
	
	/// <summary>
	/// Each achievement in the response is compared with every id, and any that is still locked and
	/// whose condition holds is set to 100 percent progress. The conditions read gold, health and
	/// abilityCardUsed when the callback runs. With gold 95 and health 2, victory, win80 and close
	/// are completed, and win100 is not.
	/// </summary>
	void OnRequestAchievementsForPlayerCompleted (AGSRequestAchievementsForPlayerResponse result) 
	{
		AGSAchievementsClient.RequestAchievementsForPlayerCompleted -= OnRequestAchievementsForPlayerCompleted;
		
		string victory = "victory"; 
		string win80 = "win80"; 
		string win100 = "win100"; 
		string easy = "easy"; 
		string close = "close"; 
		string pure = "pure"; 
		
		if (!result.IsError()) 
		{
			foreach (AGSAchievement achievement in result.achievements)
			{
				if (achievement.id == victory && !achievement.isUnlocked)
				{
					AGSAchievementsClient.UpdateAchievementProgress(victory, 100.0f, 0);
				}

				if (achievement.id == win80 && !achievement.isUnlocked && gold >= 80)
				{
					AGSAchievementsClient.UpdateAchievementProgress(win80, 100.0f, 0);
				}

				if (achievement.id == win100 && !achievement.isUnlocked && gold >= 100)
				{
					AGSAchievementsClient.UpdateAchievementProgress(win100, 100.0f, 0);
				}

				if (achievement.id == easy && !achievement.isUnlocked && health >= 13)
				{
					AGSAchievementsClient.UpdateAchievementProgress(easy, 100.0f, 0);
				}

				if (achievement.id == close && !achievement.isUnlocked && health <= 3)
				{
					AGSAchievementsClient.UpdateAchievementProgress(close, 100.0f, 0);
				}

				if (achievement.id == pure && !achievement.isUnlocked && !abilityCardUsed)
				{
					AGSAchievementsClient.UpdateAchievementProgress(pure, 100.0f, 0);
				}
			}
		}
	}
	
	/// <summary>
	/// Uses the same conditions as the AGS handler, applied to the achievements that Google Play
	/// has loaded. An achievement is unlocked only when it is not already unlocked.
	/// </summary>
	void OnAchivmentsLoaded(GooglePlayResult result)
	{
		GooglePlayManager.ActionAchievementsLoaded -= OnAchivmentsLoaded;
		
	    string victory = "ACHIEVEMENT_ID_VICTORY"; 
		string win80 = "ACHIEVEMENT_ID_WIN80"; 
		string win100 = "ACHIEVEMENT_ID_WIN100"; 
		string easy = "ACHIEVEMENT_ID_EASY"; 
		string close = "ACHIEVEMENT_ID_CLOSE"; 
		string pure = "ACHIEVEMENT_ID_PURE";  
		
		if (result.isSuccess) 
		{
			foreach(string achievementId in SA_Singleton<GooglePlayManager>.instance.achievements.Keys) 
			{
				GPAchievement achievement = SA_Singleton<GooglePlayManager>.instance.GetAchievement(achievementId);

				if (achievement.id == victory && achievement.state != GPAchievementState.STATE_UNLOCKED) 
				{
					SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById(victory);
				}
				
				if (achievement.id == win80 && gold >= 80 && achievement.state != GPAchievementState.STATE_UNLOCKED) 
				{
					SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById(win80);
				}
				
				if (achievement.id == win100 && gold >= 100 && achievement.state != GPAchievementState.STATE_UNLOCKED) 
				{
					SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById(win100);
				}
				
				if (achievement.id == easy && health >= 13 && achievement.state != GPAchievementState.STATE_UNLOCKED) 
				{
					SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById(easy);
				}
				
				if (achievement.id == close && health <= 3 && achievement.state != GPAchievementState.STATE_UNLOCKED) 
				{
					SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById(close);
				}
				
				if (achievement.id == pure && !abilityCardUsed && achievement.state != GPAchievementState.STATE_UNLOCKED) 
				{
					SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById(pure);
				}
			}
		} 
	}
	
		
	void GameOver(string result)
	{	
		//RESET
		ObscuredPrefs.SetBool("gameStateSaved" + ObscuredPrefs.GetString("gameMode"), false);
		ObscuredPrefs.Save();
			
		CheckAchievements(result);
		
		// Taps, the pause button and every slot collider are disabled before the coroutine starts,
		// so no input is handled while the game-over sequence runs.
		canTap = false;
			
		pauseBtnObj.GetComponent<BoxCollider>().enabled = false;
		// The pause button slides to (475, 310) in local space over 0.5 s.
		iTween.MoveTo(pauseBtnObj, iTween.Hash("x", 475, "y", 310, "islocal", true, "easeType", iTween.EaseType.easeInBack, "time", 0.5f));
		
		GameObject[] taggedSlots = GameObject.FindGameObjectsWithTag("slot");
		
		foreach (GameObject taggedSlot in taggedSlots)
		{					
			taggedSlot.GetComponent<BoxCollider>().enabled = false;
		}
		
		StartCoroutine(CoGameOver(result));
	}
	
	public void RestartGame()
	{
		// Starts CoRestartGame as a coroutine on this component.
		StartCoroutine(CoRestartGame());
	}
}
