// The trophy screen's leaderboards, the settings menu with its statistics, the back key, the
// sound and music settings, and the Amazon build of these.
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class TrophySettingsTests : GameTest
{
	const string Row = "scrollList/Content/";

	// A player past the tutorial, named Bob, with what earlier runs left (these saved prefs); then the game starts.
	void BootPlayer(bool amazon = false, params object[] prefs)
	{
		BootWith(amazon, new object[] { "tutrialDone", true, "username", "Bob" }.Concat(prefs).ToArray());
	}

	[Fact]
	public void TheTrophyScreenListsTheWonRunsOnItsSixBoards()
	{
		// with every ability card unlocked a win also starts a streak
		BootPlayer(false, "specialCardUnlocked", Cards(40));
		PlayAWonRun();
		Run("tap btnQuit", "tap Trophy");
		string screen = Screen();
		Assert.Contains(Row + "TrophyListItemFriends(Clone)/userRank: 1", screen);
		Assert.Contains(Row + "TrophyListItemFriends(Clone)/userGold: 3", screen);
		Assert.Contains(Row + "TrophyListItemFriends(Clone)/userName: Player", screen);
		Assert.Equal(specialCardTypes.cardTypes[gc.specialCardsList[0]], Sprite("TrophyListItemFriends(Clone)/cardIcon1"));
		Assert.Equal(specialCardTypes.cardTypes[gc.specialCardsList[4]], Sprite("TrophyListItemFriends(Clone)/cardIcon5"));
		Assert.NotNull(GameObject.Find("TrophyListItemFriends(Clone)/userImg/SpriteFromTexture"));

		// a swipe right at the first board, or down, stays; each swipe left shows the next board
		Run("drag dragArea gcButton", "drag dragArea dailyButton");
		Assert.Contains("TrophyListItemFriends(Clone)/userRank: 1", Screen());
		string[] boards = { "TrophyListItemStreak(Clone)/userGold: $3 in 1 game", "errorText: No scores yet.",
			"TrophyListItem(Clone)/userGold: 3", "TrophyListItemStreak(Clone)/userRank: 1", "errorText: No scores yet." };
		foreach (string board in boards)
		{
			Run("drag dragArea closeButton");
			Assert.Contains(board, Screen());
		}
		Assert.Equal(Color.white, GameObject.Find("trophyGlass5(Clone)/banner/text").GetComponent<tk2dTextMesh>().color);

		Run("tap gcButton", "tap dailyButton");
		Assert.Contains("Google Play achievements: ACHIEVEMENT_ID_VICTORY STATE_UNLOCKED", Log.ToString());
		Assert.Contains("dailyHighscoreMenu/topText: Daily Dungeon", Screen());
		Run("tap dailyHighscoreMenu/button", "tap closeButton");
		Assert.StartsWith("scene: StartScene", Screen());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SignedOutOrNamelessPlayersGetNoBoardsAchievementsOrDailyWinners()
	{
		BootPlayer(false, "username", "");
		GooglePlayConnection.State = GPConnectionState.STATE_DISCONNECTED;
		Run("tap Trophy");
		Assert.Contains("errorText: Sign in to see the leaderboards.", Screen());
		Assert.Null(GameObject.Find("gcButton"));
		Assert.Null(GameObject.Find("dailyButton"));
		Assert.Null(GameObject.Find("gameCircleLogo"));

		// no username: the settings offer no renaming
		Run("tap closeButton", "tap btnSettings");
		Assert.Null(GameObject.Find("btnUsername"));
		Assert.Equal(0f, GameObject.Find("btnEnergy").transform.localPosition.x);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SettingsSwitchSoundMusicAndEnergySavingDeleteTheSaveRenameAndReplayTheTutorial()
	{
		BootPlayer(false, "gameStateSavednormal", true, "streakScore", 40);
		Run("tap btnSettings", "tap btnSound", "tap btnMusic", "tap btnEnergy", "tap btnDeleteSave");
		string screen = Screen();
		Assert.Contains("settingsMenu/btnSound/text: Sound: Off", screen);
		Assert.Contains("settingsMenu/btnMusic/text: Music: Off", screen);
		Assert.Contains("settingsMenu/btnEnergy/text: Energy Saving: On", screen);
		Assert.False(ObscuredPrefs.GetBool("sound") || ObscuredPrefs.GetBool("music"));
		Assert.True(ObscuredPrefs.GetBool("energySave"));
		Assert.Equal(30, Application.targetFrameRate);
		Assert.False(ObscuredPrefs.GetBool("gameStateSavednormal"));
		Assert.Equal(0, ObscuredPrefs.GetInt("streakScore"));

		Run("tap btnUsername");
		Assert.Contains("usernameMenu(Clone)/TextInput/pretext: Bob", Screen());
		Run("type TextInput Al ice!", "tap usernameMenu(Clone)/button", "tap btnClose");
		Assert.Equal("Alice", ObscuredPrefs.GetString("username"));
		Assert.DoesNotContain("settingsMenu", Screen());
		Assert.True(GameObject.Find("UI/btnSettings").GetComponent<BoxCollider>().enabled);
		// a name without a letter or digit keeps the old one
		Run("tap btnSettings", "tap btnUsername", "type TextInput !?", "tap usernameMenu(Clone)/button", "tap btnClose");
		Assert.Equal("Alice", ObscuredPrefs.GetString("username"));

		Run("tap btnSettings", "tap btnTutorial");
		Assert.Equal("tutorial", ObscuredPrefs.GetString("gameMode"));
		Assert.StartsWith("scene: GameScene", Screen());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void StatisticsShowTheGamesPlayedWonAndLostPerMode()
	{
		BootPlayer();
		PlayAWonRun();
		// a won run, and one given up from the pause menu
		Run("tap btnQuit", "wait 1", "tap Normal", "wait 1", "key escape", "tap pauseMenu/btnQuit", "wait 1");
		// other runs as the game records them
		statisticTracker.UpdateStatistic("daily", false);
		statisticTracker.UpdateStatistic("tutorial", true);
		Run("tap btnSettings", "tap btnStatistic");
		string screen = Screen();
		Assert.Contains("statisticMenu/gamesPlayed: All games: 4 (2/2)", screen);
		Assert.Contains("statisticMenu/normalPlayed: Normal: 2 (1/1)", screen);
		Assert.Contains("statisticMenu/normalRatio: Won/lost %: 50/50", screen);
		Assert.Contains("statisticMenu/constructedRatio: Won/lost %: 0/0", screen);
		Assert.Contains("statisticMenu/dailyPlayed: Daily: 1 (0/1)", screen);
		Run("tap statisticMenu/btnClose");
		Assert.DoesNotContain("statisticMenu", Screen());
		Assert.True(GameObject.Find("btnSettings").GetComponent<BoxCollider>().enabled);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheBackKeyClosesTheOpenMenuOrGoesBackASceneOrQuits()
	{
		// a player who has the constructed mode and the dungeon builder
		BootPlayer(false, "totalWins", 20, "specialCardUnlocked", Cards(8));
		Run("tap btnSettings", "key escape");
		Assert.DoesNotContain("settingsMenu", Screen());
		Run("tap btnSettings", "tap btnStatistic", "key escape");
		Assert.DoesNotContain("statisticMenu", Screen());

		Run("tap Trophy", "tap dailyButton", "key escape");
		Assert.StartsWith("scene: TrophyScene", Screen());
		Assert.DoesNotContain("dailyHighscoreMenu", Screen());
		// (a key or tap in the 0.6 s after a scene has loaded stops the next load: mainController)
		foreach (string scene in new[] { "Trophy", "Quests", "Collection", "btnConstructed", "btnDungeonBuilder" })
		{
			if (scene != "Trophy") Run("wait 1", "tap " + scene);
			Run("wait 1", "key escape");
			Assert.StartsWith("scene: StartScene", Screen());
		}

		// at the table the key opens and closes the pause menu, and leaves the result book
		Run("wait 1", "tap Normal", "wait 1", "key escape");
		Assert.Contains("pauseMenu/topText: Paused", Screen());
		Run("key escape");
		Assert.DoesNotContain("pauseMenu", Screen());
		Run("key escape", "tap pauseMenu/btnQuit", "wait 1");
		Assert.StartsWith("scene: StartScene", Screen());
		PlayAWonRun();
		Run("key escape", "wait 1");
		Assert.StartsWith("scene: StartScene", Screen());
		Run("key escape");
		Assert.True(Engine.QuitRequested);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void EffectsAndMusicFollowTheSoundAndMusicSettings()
	{
		BootPlayer();
		// the first start plays the intro's music
		AudioSource intro = GameObject.Find("Intro").GetComponent<AudioSource>(), tavern = GameObject.Find("TaverneAtmo").GetComponent<AudioSource>();
		Assert.Equal(1f, intro.volume);
		Run("tap btnSettings", "tap btnMusic", "tap btnSound", "tap btnClose");
		Assert.Equal(0f, intro.volume);
		Assert.Contains("(sound menuAppear)", Log.ToString());
		Log.GetStringBuilder().Clear();
		Run("tap Trophy");
		Assert.DoesNotContain("(sound", Log.ToString());
		// music stays off in the next scene; the sound toggle turns the effects back on
		Assert.Equal(0f, tavern.volume);
		Run("tap closeButton", "tap soundToggle", "tap btnSettings");
		Assert.Contains("(sound menuAppear)", Log.ToString());
		Run("tap btnMusic");
		Assert.Equal(1.0, tavern.volume, 3);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheAmazonBuildUsesGameCircleAndItsOwnSettingsMenu()
	{
		BootPlayer(true, "specialCardUnlocked", Cards(40));
		Assert.Null(GameObject.Find("AndroidStoreManager"));
		PlayAWonRun();
		Run("tap btnQuit", "tap Trophy", "tap gcButton");
		Assert.Contains(Row + "TrophyListItemFriends(Clone)/userGold: 3", Screen());
		Assert.Equal(specialCardTypes.cardTypes[gc.specialCardsList[1]], Sprite("TrophyListItemFriends(Clone)/cardIcon2"));
		Assert.NotNull(GameObject.Find("TrophyListItemFriends(Clone)/userImg/SpriteFromTexture"));
		Assert.Contains("GameCircle achievements: victory", Log.ToString());
		Assert.NotNull(GameObject.Find("gameCircleLogo"));
		Run("drag dragArea closeButton");
		Assert.Contains(Row + "TrophyListItemStreak(Clone)/userGold: $3 in 1 game", Screen());

		Run("tap closeButton", "tap btnSettings", "tap btnUsername", "type TextInput Ö !", "tap usernameMenu(Clone)/button", "tap btnMoreGames");
		Assert.Equal("Bob", ObscuredPrefs.GetString("username"));
		Assert.Contains("OpenURL: http://www.gamestudio.example/games/", Log.ToString());
		Run("key escape");
		Assert.DoesNotContain("settingsMenu", Screen());
		Assert.Empty(Engine.Errors);
	}
}
