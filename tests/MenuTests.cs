// The main menu (startController): the intro and its music, the modes as progress unlocks them,
// the locked popups, the scene loads behind the loading banner, the server's announcement and the
// leaderboard sync.
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// The scaler sits at y 0 during the intro and at 568 once it has slid to the menu.
	/// </summary>
	static float ScalerY() { return GameObject.Find("StartScene/Scaler").transform.position.y; }

	[Fact]
	public void AFirstStartSlidesToTheMenuAndTheIntroMusicGivesWayToTheTavern()
	{
		Boot();
		Assert.Equal(0f, ScalerY());
		Assert.Equal(1f, Volume("Intro"));
		Assert.Equal(0f, Volume("TaverneAtmo"));
		// Nine seconds covers the whole slide from the intro to the menu.
		Run("wait 9");
		Assert.Equal(568f, ScalerY());
		Assert.Null(GameObject.Find("ShadowScaler"));
		// The long wait lets the intro track fade out fully and the tavern ambience fade in.
		Run("wait 58");
		// the first check of the server's announcement, after the slide, only keeps its date
		Assert.Equal("0", ObscuredPrefs.GetString("lastCheckedTime"));
		Assert.Equal(0f, Volume("Intro"));
		Assert.Equal(1f, Volume("TaverneAtmo"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ATapSkipsTheIntro()
	{
		Boot();
		// A tap half a second in jumps straight to the end state of the slide, the music and the
		// announcement check.
		Run("tap tavern", "wait 0.5");
		Assert.Equal(568f, ScalerY());
		Assert.Null(GameObject.Find("ShadowScaler"));
		Assert.Equal(0f, Volume("Intro"));
		Assert.Equal(1f, Volume("TaverneAtmo"));
		Assert.Equal("0", ObscuredPrefs.GetString("lastCheckedTime"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ModesUnlockAtTheirThresholdsAndTheLockedOnesSayHow()
	{
		// 9 wins, 7 ability cards (2 past the 5 start cards), no gold, music off
		BootWith(false, "tutrialDone", true, "totalWins", 9, "specialCardUnlocked", Cards(7));
		// Locked buttons show progress toward their goal: 2/3 counts the ability cards beyond the
		// 5 start cards, and 9/10 and 9/20 count wins. Play is absent because the tutorial is
		// done, and every label appears again in its shadow.
		Assert.Equal("scene: StartScene\n"
			+ "StartScene/Scaler/Normal: Normal\nStartScene/Scaler/btnConstructedLocked: 2/3\n"
			+ "StartScene/Scaler/Collection: Shop\nStartScene/Scaler/Trophy: Scores\nStartScene/Scaler/Quests: Quests\n"
			+ "StartScene/Scaler/btnDailyLocked: 9/10\nStartScene/Scaler/btnDungeonBuilderLocked: 9/20\n"
			+ "StartScene/StartController/textGold: $0\nStartScene/StartController/textGoldShadow: $0\n"
			+ "StartScene/Scaler/Normal/shadow: Normal\nStartScene/Scaler/btnConstructedLocked/shadow: 2/3\n"
			+ "StartScene/Scaler/Collection/shadow: Shop\nStartScene/Scaler/Trophy/shadow: Scores\n"
			+ "StartScene/Scaler/btnDailyLocked/shadow: 9/10\nStartScene/Scaler/btnDungeonBuilderLocked/shadow: 9/20\n"
			+ "StartScene/Scaler/Quests/shadow: Quests\n", Screen().Replace("\r", ""));
		// the eighth card is free at 3 wins: the key tells of it
		Assert.NotNull(GameObject.Find("unlockKeyIcon"));
		// Music is off, so the tavern ambience stays silent.
		Assert.Equal(0f, Volume("TaverneAtmo"));

		// the popup blocks the menu under it until it is closed
		string popup = "StartScene/Scaler/lockedMenu(Clone)/descText: ";
		// The second tap hits the daily's locked button under the open popup and must do nothing;
		// the next line confirms the popup text did not change.
		Assert.Contains(popup + "Unlock 3 ability cards in the shop / to play constructed mode.", Run("tap btnConstructedLocked", "tap btnDailyLocked", "show"));
		Assert.DoesNotContain("Win 10", Screen());
		Assert.Contains(popup + "Win 10 games / to unlock the daily dungeon.", Run("tap closeButton", "tap btnDailyLocked", "show"));
		Assert.Contains(popup + "Win 20 games / to unlock the dungeon builder.", Run("tap closeButton", "tap btnDungeonBuilderLocked", "show"));
		Run("tap closeButton");
		Assert.DoesNotContain("lockedMenu", Screen());

		// 10 wins and the eighth card; 124 gold buys no card yet
		ObscuredPrefs.SetInt("totalWins", 10);
		ObscuredPrefs.SetInt("totalGold", 124);
		ObscuredPrefs.SetString("specialCardUnlocked", Cards(8));
		string menu = Run("tap Quests", "wait 1", "key escape", "show");
		Assert.Contains("StartScene/Scaler/btnConstructed: Constructed\n", menu.Replace("\r", ""));
		Assert.NotNull(GameObject.Find("btnDaily"));
		Assert.Contains("StartScene/Scaler/btnDungeonBuilderLocked: 10/20\n", menu.Replace("\r", ""));
		Assert.Contains("StartScene/StartController/textGold: $124\n", menu.Replace("\r", ""));
		// 124 gold is one short of a card, so the key icon goes away.
		Assert.Null(GameObject.Find("unlockKeyIcon"));

		// 20 wins, and 125 gold buys the ninth card
		ObscuredPrefs.SetInt("totalWins", 20);
		ObscuredPrefs.SetInt("totalGold", 125);
		// The wait lets the previous load's last 0.6 s pass before a new scene is requested.
		Assert.Contains("StartScene/Scaler/btnDungeonBuilder: Dungeons\n", Run("wait 1", "tap Quests", "wait 1", "key escape", "show").Replace("\r", ""));
		// 125 gold is enough for the ninth card, so the key icon returns.
		Assert.NotNull(GameObject.Find("unlockKeyIcon"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void EachModeButtonLoadsItsSceneBehindTheLoadingBannerWithATip()
	{
		BootWith(false, "tutrialDone", true, "totalWins", 20, "specialCardUnlocked", Cards(8), "music", true);
		Assert.Equal(1f, Volume("TaverneAtmo"), 3);

		// the player's tap without the settle: the banner is down and the old scene gone
		Host.Find("Collection").GetComponent<tk2dUIItem>().SimulateClick();
		// 1.1 s into the load the old scene has been unloaded and the banner covers the screen,
		// but the new scene has not arrived.
		Engine.Run(1.1f);
		string loading = Screen().Replace("\r", "");
		Assert.StartsWith("scene: -\ntk2dCameraMain/Anchor (UpperCenter)/ScalerMain/loadOverlayBanner(Clone)/loadText: ", loading);
		// The banner text is split off at its first ": " and must be one of the 13 localized tips,
		// with line breaks written as " / " as the screen dump prints them.
		Assert.Contains(loading.Split('\n')[1].Split(new[] { ": " }, 2, System.StringSplitOptions.None)[1],
			Enumerable.Range(0, 13).Select(i => LanguageManager.GetText("loadtext" + i).Replace("\n", " / ")));
		Run("wait 1");
		Assert.Null(GameObject.Find("loadOverlayBanner(Clone)"));
		Assert.StartsWith("scene: ShopScene", Screen());

		// each scene is left by the back key (after the loader's last 0.6 s)
		foreach (string pair in new[] { "Trophy TrophyScene", "Quests QuestScene", "btnConstructed ConstructedScene", "btnDungeonBuilder BuilderSelectionScene", "Normal GameScene" })
		{
			string[] p = pair.Split(' ');
			Assert.StartsWith("scene: StartScene", Run("wait 1", "key escape", "show"));
			Assert.StartsWith("scene: " + p[1], Run("wait 1", "tap " + p[0], "show"));
			// The builder scene mutes both the tavern ambience and the game music.
			if (p[1] == "BuilderSelectionScene") Assert.Equal(0f, Volume("TaverneAtmo") + Volume("MusicGame"), 3);
		}
		// Normal comes last in the loop, so its mode is the one left stored.
		Assert.Equal("normal", ObscuredPrefs.GetString("gameMode"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ALoadStartedJustAfterTheLastOneEndedStillArrives()
	{
		BootWith(false, "tutrialDone", true);
		// The back key is pressed before the Quests load has settled, so a second load starts
		// right as the first ends and must still bring back the menu.
		Assert.StartsWith("scene: StartScene", Run("tap Quests", "key escape", "wait 1", "show"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheServersAnnouncementShowsOncePerNewDateAndNotWhenEmpty()
	{
		GameServer.MessageDate = "2";
		GameServer.Message = "Double gold this weekend!";
		BootWith(false, "tutrialDone", true, "specialCardUnlocked", Cards(5), "lastCheckedTime", "1");
		// The message's date is newer than the stored one, so the popup appears, and the tap on
		// Normal lands on it instead of starting a game.
		Assert.Contains("StartScene/Scaler/messageMenu(Clone)/messageText: Double gold this weekend!", Run("tap Normal", "show"));
		// After closing, the menu is still there, so the blocked tap did not start a load.
		Assert.StartsWith("scene: StartScene", Run("tap closeButton", "show"));
		// The date is stored once the popup is shown, so returning to the menu does not show it
		// again.
		Assert.DoesNotContain("messageMenu", Run("tap Quests", "wait 1", "key escape", "show"));

		GameServer.MessageDate = "3";
		GameServer.Message = "empty";
		Assert.DoesNotContain("messageMenu", Run("wait 1", "tap Quests", "wait 1", "key escape", "show"));
		// The text "empty" is not shown, but its date is still stored so the check does not
		// repeat.
		Assert.Equal("3", ObscuredPrefs.GetString("lastCheckedTime"));
		Assert.Empty(Engine.Errors);
	}

	// scores as resultController packs them: a win, the gold, the five ability cards' ids
	const string Won250 = "2250000001002003004", Won90 = "2090005006007008009";

	static long Best(string leaderboard)
	{
		// Reads the rank-1 all-time global score, which is the one score the sync submitted.
		return GooglePlayManager.instance.GetLeaderBoard(leaderboard).GetScore(1, GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).LongScore;
	}

	[Fact]
	public void ScoresLeftUnsyncedAreSubmittedFromTheMenuOnceThePlayerHasSignedIn()
	{
		BootWith(false, "tutrialDone", true, "specialCardUnlocked", Cards(5),
			"lastHighscoreAndroidnormal", Won250, "lastHighscoreAndroidconstructed", Won90, "androidLastStreakHighscore", "4");
		// Before any sign-in nothing is submitted, so the leaderboard does not exist yet.
		Assert.Null(GooglePlayManager.instance.GetLeaderBoard("YOUR_NORMAL_LEADERBOARD_ID"));

		ObscuredPrefs.SetBool("playerAuthBefore", true);
		// Going to Quests and back rebuilds the menu, which runs the sync now that the sign-in
		// flag is set.
		Run("tap Quests", "wait 1", "key escape");
		Assert.Equal(long.Parse(Won250), Best("YOUR_NORMAL_LEADERBOARD_ID"));
		Assert.Equal(long.Parse(Won90), Best("YOUR_CONSTRUCTED_LEADERBOARD_ID"));
		Assert.Equal(4, Best("YOUR_STREAK_LEADERBOARD_ID"));
		// Each score that was submitted gets its own synced flag.
		Assert.True(ObscuredPrefs.GetBool("lastHighscoreSynchedAndroidnormal") && ObscuredPrefs.GetBool("lastHighscoreSynchedAndroidconstructed") && ObscuredPrefs.GetBool("androidLastStreakHighscoreSynched"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheSyncSubmitsOneScoreAtATimeAndMarksOnlyTheOnesItSent()
	{
		BootWith(false, "tutrialDone", true, "specialCardUnlocked", Cards(5), "playerAuthBefore", true,
			"lastHighscoreAndroidnormal", Won250, "androidLastStreakHighscore", "4");
		// With the sign-in flag present at boot, the sync already runs on the first menu.
		Assert.Equal(long.Parse(Won250), Best("YOUR_NORMAL_LEADERBOARD_ID"));
		Assert.Equal(4, Best("YOUR_STREAK_LEADERBOARD_ID"));
		Assert.True(ObscuredPrefs.GetBool("lastHighscoreSynchedAndroidnormal") && ObscuredPrefs.GetBool("androidLastStreakHighscoreSynched"));
		// no constructed score was stored, so none was sent
		Assert.False(ObscuredPrefs.GetBool("lastHighscoreSynchedAndroidconstructed"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void OnAmazonTheSyncWaitsForGameCircleToStart()
	{
		BootWith(true, "tutrialDone", true, "specialCardUnlocked", Cards(5), "playerAuthBefore", true,
			"amazonLastHighscorenormal", Won250, "amazonLastHighscoreconstructed", Won90, "amazonLastStreakHighscore", "4");
		// The Amazon sync waits until GameCircle reports ready, then submits all three stored
		// scores and sets their flags.
		Assert.True(AGSClient.IsServiceReady());
		Assert.True(ObscuredPrefs.GetBool("amazonLastHighscoreSynchednormal") && ObscuredPrefs.GetBool("amazonLastHighscoreSynchedconstructed") && ObscuredPrefs.GetBool("amazonLastStreakHighscoreSynched"));
		Assert.Empty(Engine.Errors);
	}
}
