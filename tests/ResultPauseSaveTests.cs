// The end of a run (the result book), the pause menu, and a run left mid-way and resumed, each
// started from the main menu; the deck is arranged before the first room is dealt.
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using pumpkin.display;
using UnityEngine;
using Xunit;

public class ResultPauseSaveTests : GameTest
{
	// A player past the tutorial, with these saved prefs, taps `button`; the cards are dealt first.
	void Start(object[] prefs, string button, params string[] cards)
	{
		BootWith(false, new object[] { "tutrialDone", button != "Play" }.Concat(prefs).ToArray());
		Run("tap " + button);
		if (cards.Length > 0) Deal(cards);
	}

	void Normal(object[] prefs, params string[] cards) { Start(prefs, "Normal", cards); }

	// A player of many games, with sound and music on, the first dealer and avatar, and the first
	// `cards` ability cards (the saved prefs, with these besides).
	static object[] Veteran(int cards, params object[] prefs)
	{
		return new object[] { "specialCardUnlocked", Cards(cards), "unlockedDealers", "1,0,0", "unlockedAvatars", "1,0,0,0", "sound", true, "music", true }.Concat(prefs).ToArray();
	}

	static object[] AllCardsUnlocked(params object[] prefs) { return Veteran(40, prefs); }

	static bool Unlocked(string achievement) { return GooglePlayManager.instance.GetAchievement("ACHIEVEMENT_ID_" + achievement).state == GPAchievementState.STATE_UNLOCKED; }

	// Sells three swords of 10, takes the coin of 10 in the next room and sells three more: a win with 70 gold.
	void WinWith70Gold(params object[] prefs)
	{
		Normal(prefs, "S/10", "S/10", "S/10", "D/10", "S/10", "S/10", "S/10");
		Run("drag @slot0 discard", "drag @slot1 discard", "drag @slot2 discard", "wait 1");
		Run("drag @slot0 discard", "drag @slot1 discard", "drag @slot2 discard", "drag @slot3 playerButton", "wait 6");
	}

	[Fact]
	public void AWinShowsItsGoldBonusAndTotalsUnlocksAchievementsSharesAndRetries()
	{
		AndroidRateUsPopUp.answer = AndroidDialogResult.REMIND;
		WinWith70Gold("totalGold", 10, "rateCounter", 29);
		string screen = Screen();
		Assert.Contains("resultMenu/score: You won with 70 gold / Bonus: 32 gold / Unlock every ability card / to start a streak.", screen);
		Assert.Contains("resultMenu/totalGoldText: ^1$^0^2112^0", screen);
		Assert.Contains("resultMenu/playerItem/scoreText: $70", screen);
		Assert.Contains("gamecenterPopup(Clone)/highscoreText: New high score!", screen);
		Assert.Contains("gamecenterPopup(Clone)/goldText: ^1$^0^270 gold^0", screen);
		Assert.Equal(1, ObscuredPrefs.GetInt("totalWins"));
		Assert.StartsWith("2070", ObscuredPrefs.GetString("highscorenormal"));
		Assert.True(ObscuredPrefs.GetBool("lastHighscoreSynchedAndroidnormal"));
		// won unhurt, without an ability card, with less than 80 gold
		Assert.True(Unlocked("VICTORY") && Unlocked("EASY") && Unlocked("PURE"));
		Assert.False(Unlocked("WIN80") || Unlocked("CLOSE"));
		// the 30th game asks for a rating; "later" asks again 30 games on
		Assert.Contains("Android rate pop-up: Rate the game", Log.ToString());
		Assert.Equal(0, ObscuredPrefs.GetInt("rateCounter"));
		Assert.False(ObscuredPrefs.GetBool("hasRated"));

		Run("tap btnTweet");
		Assert.Matches("I survived and collected 70 gold .* \\(image 1024x512\\)", Log.ToString());
		Run("tap btnRetry", "wait 7");
		screen = Screen();
		Assert.DoesNotContain("resultMenu", screen);
		Assert.Contains("textMainDisplay: 45", screen);
		Assert.Contains("playerCard/numberGold: 0", screen);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ADeathShowsTheCardsLeftEndsTheStreakListsTheBestRunsAndQuits()
	{
		Normal(AllCardsUnlocked("streakScore", 100, "streak", 2, "highscorenormal", "2070000001002003004"), "M/10", "M/9", "D/2", "D/3", "H/2", "H/3");
		Run("drag @slot0 playerButton", "drag @slot1 playerButton", "wait 10");
		string screen = Screen();
		Assert.Contains("resultMenu/score: You died. Cards left: 2 / Streak: 100 in 2 games", screen);
		Assert.Contains("gamecenterPopup(Clone)/highscoreText: New best streak!", screen);
		Assert.Contains("gamecenterPopup(Clone)/goldText: ^1$^0^2100 in 2 games^0", screen);
		Assert.Equal(new[] { 0, 0, 100, 0 }, new[] { "streakScore", "streak", "streakHighscore", "totalWins" }.Select(k => ObscuredPrefs.GetInt(k)));
		// the earlier win is listed; this run joins the list below it
		Assert.Contains("Content/resultItem(Clone)/scoreText: $70", screen);
		Assert.Equal("H", Sprite("resultItem(Clone)/icon"));
		Assert.Equal(specialCardTypes.cardTypes[4], Sprite("resultItem(Clone)/cardIcon4"));
		Assert.Equal("M", Sprite("playerItem/icon"));
		Assert.StartsWith("2070000001002003004,1000", ObscuredPrefs.GetString("highscorenormal"));

		Run("tap btnQuit", "wait 1");
		Assert.StartsWith("scene: StartScene", Screen());
		Assert.False(ObscuredPrefs.GetBool("startAnimation"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AWinWithEveryCardUnlockedExtendsTheStreakAndCompletesItsQuests()
	{
		// (the player's answer to the rate pop-up is the host's setting)
		AndroidRateUsPopUp.answer = AndroidDialogResult.RATED;
		Normal(AllCardsUnlocked("streakScore", 495, "streak", 4, "gamesWonWithoutAbility", 9, "rateCounter", 29), "D/5");
		// the quest of ten wins without an ability card, then the streak's quest in the result
		Run("drag @slot0 playerButton");
		Assert.Contains("questBox(Clone)/text: Win 10/10 games / without playing an ability card.", Screen());
		Run("wait 3");
		string screen = Screen();
		Assert.Contains("resultMenu/score: You won with 5 gold / Streak: 500 in 5 games", screen);
		Assert.Contains("questBox(Clone)/text: Reach a streak score of 500 / in normal mode.", screen);
		Assert.True(ObscuredPrefs.GetBool("avatarQuestBottomDone2") && ObscuredPrefs.GetBool("avatarQuestBottomDone1"));
		Assert.Equal("500000005", ObscuredPrefs.GetString("androidLastStreakHighscore"));
		Assert.True(ObscuredPrefs.GetBool("androidLastStreakHighscoreSynched"));
		Run("wait 2");
		Assert.True(ObscuredPrefs.GetBool("hasRated"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PauseSwitchesSoundAndMusicClosesRestartsAndQuits()
	{
		Normal(AllCardsUnlocked(), "M/2", "S/3", "C/4", "H/5", "D/2");
		MovieClip bat = GameObject.Find("btnPause").GetComponent<MovieClipBehaviour>().movieClip;
		Assert.Equal("pause", bat.getChildByName<MovieClip>("batIdle").getChildByName<MovieClip>("icon").currentLabel);
		Run("tap btnPause");
		Assert.Equal("active", bat.currentLabel);
		Assert.True(GameObject.Find("pauseMenu/streakInfo").activeSelf);
		Run("tap pauseMenu/btnSound");
		Assert.Contains("pauseMenu/btnSound/text: Sound: Off", Screen());
		Assert.Equal(0f, GameObject.Find("SoundManager").GetComponent<SoundManager>().masterVolume);
		Run("tap pauseMenu/btnSound", "tap pauseMenu/btnMusic");
		Assert.Equal(1f, GameObject.Find("SoundManager").GetComponent<SoundManager>().masterVolume);
		Assert.Contains("pauseMenu/btnMusic/text: Music: Off", Screen());
		Assert.Equal(0f, Volume("MusicGame"), 3);
		Assert.False(ObscuredPrefs.GetBool("music"));

		Run("tap pauseMenu/btnClose");
		Assert.DoesNotContain("pauseMenu", Screen());
		Assert.Equal("idle", bat.currentLabel);
		Assert.True(gc.canTap);
		Run("drag @slot1 playerLeftHandButton", "tap btnPause", "tap pauseMenu/btnRestart", "wait 7");
		string screen = Screen();
		Assert.DoesNotContain("pauseMenu", screen);
		Assert.Contains("textMainDisplay: 45", screen);
		Assert.Null(On("playerLeftHandButton"));
		Assert.Equal(1, ObscuredPrefs.GetInt("normalGamesLost"));
		Run("tap btnPause", "tap pauseMenu/btnQuit", "wait 1");
		Assert.StartsWith("scene: StartScene", Screen());
		Assert.Equal(2, ObscuredPrefs.GetInt("normalGamesLost"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheTutorialsPauseMenuOffersNoRestart()
	{
		Start(new object[0], "Play");
		Run("wait 1", "key escape", "tap pauseMenu/btnRestart");
		Assert.Contains("pauseMenu/topText: Paused", Screen());
		Assert.Equal(0.3f, GameObject.Find("pauseMenu/btnRestart/text").GetComponent<tk2dTextMesh>().color.a, 3);
		Assert.Null(GameObject.Find("pauseMenu/streakInfo"));
		Assert.Equal(0, ObscuredPrefs.GetInt("totalGamesPlayed"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ANormalRunLeftMidwayResumesWithItsCardsHandsGoldHealthAndAbilities()
	{
		Normal(new object[] { "streak", 3 }, "revive", "M/2", "D/3", "S/5", "trap", "M/9", "C/4", "H/2", "D/4", "M/3");
		Run("drag @slot0 playerLeftHandButton", "drag @playerLeftHandButton playerButton", "drag @slot1 playerButton", "drag @slot2 playerButton",
			"wait 1", "drag @slot0 playerLeftHandButton", "drag @playerLeftHandButton @slot1", "drag @slot2 playerRightHandButton",
			"wait 1", "drag @slot3 playerEquipHandButton", "wait 1", "drag @playerEquipHandButton discard");
		Assert.Contains("\"streak\":\"3\"", ObscuredPrefs.GetString("gameStatenormal"));

		// the app is closed and started again
		Boot();
		Run("tap Normal", "wait 1");
		gc = Host.Find("GameController").GetComponent<gameController>();
		Assert.Equal(new[] { null, "C/4", null, "H/2", "M/9", "D/4", null },
			new[] { "playerLeftHandButton", "playerRightHandButton", "playerEquipHandButton", "slot0", "slot1", "slot2", "slot3" }.Select(On));
		Assert.Equal("11/13", Text("playerCard/numberTop"));
		// the gold of the sword sold last, whose coins landed after the room's save
		Assert.Equal("8", Text("playerCard/numberGold"));
		Assert.Equal(new[] { "M/3" }, gc.deck);
		Assert.Equal("statusrevive", Sprite("playerCard/revive"));
		// the trapped monster still does not hold the room: one more card taken deals the next
		Run("drag @slot2 discard", "wait 1");
		Assert.Equal("M/3", On("slot2"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AConstructedRunResumesOnceTheFullGameIsOwned()
	{
		BootWith(false, Veteran(9, "tutrialDone", true));
		BuyFullGame();
		Run("tap btnConstructed", "wait 1");
		Run(Enumerable.Range(1, 5).Select(i => "drag constructedCard(Clone)#" + i + " slot").ToArray());
		Run("tap playButton");
		Deal("S/3", "M/4", "C/2", "H/5", "D/6", "M/7");
		Run("drag @slot0 playerLeftHandButton", "drag @slot2 playerRightHandButton");

		Boot();
		Run("tap btnConstructed", "wait 1");
		gc = Host.Find("GameController").GetComponent<gameController>();
		Assert.Equal("constructed", ObscuredPrefs.GetString("gameMode"));
		Assert.Equal(new[] { "S/3", "C/2", "M/4", "H/5" }, new[] { "playerLeftHandButton", "playerRightHandButton", "slot1", "slot3" }.Select(On));
		Assert.Equal(new[] { "D/6", "M/7" }, gc.deck);
		Assert.Equal(new[] { 0, 1, 2, 3, 4 }, gc.specialCardsList);
		Assert.Empty(Engine.Errors);
	}
}
