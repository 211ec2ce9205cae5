// The dungeon builder and the online dungeons: the drafts, building a dungeon, its playtest, its
// upload, and the dungeons that other players uploaded (their list, a run and its result).
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test boots the game from saved prefs, drives it through Run's commands ("tap", "type",
/// "drag", "key", "wait"), then checks the lines of Screen, the Texts of named objects, the
/// ObscuredPrefs and the Log.
/// </summary>
public class BuilderTests : GameTest
{
	// A player with 20 wins who has five ability cards picked (the saved progress, with these prefs
	// besides); then the game starts and the player buys the full game.
	void BootPlayer(params object[] prefs)
	{
		// The prefs are name/value pairs, and the caller's pairs are appended after these
		// defaults.
		BootWith(false, new object[] { "tutrialDone", true, "totalWins", 20, "specialCardsSelected", "0,1,2,3,4" }.Concat(prefs).ToArray());
		BuyFullGame();
	}

	// A saved draft of monsters worth 2 and coins worth 1, as the builder saves it.
	static void SavedDraft(int id, int monsters, int coins, int health)
	{
		// A one-entry JSON array: row("D/1", 2) gives
		// [{"amount":"2","value":"0","cards":"D/1,D/1"}]; with n of 0 the cards read "empty".
		Func<string, int, string> row = (card, n) => "[{\"amount\":\"" + n + "\",\"value\":\"0\",\"cards\":\""
			+ (n == 0 ? "empty" : string.Join(",", Enumerable.Repeat(card, n))) + "\"}]";
		// The flag and the JSON share the id suffix, so SavedDraft(1, …) fills the second of the
		// three slots.
		ObscuredPrefs.SetBool("hasDraft" + id, true);
		// totalCards is the sum of both rows; the sword, shield and potion rows are empty and the
		// hero's health goes in the player entry.
		ObscuredPrefs.SetString("draftJson" + id, "{\"draft\":[{\"totalCards\":\"" + (monsters + coins) + "\",\"monsterCards\":" + row("M/2", monsters)
			+ ",\"swordCards\":" + row("", 0) + ",\"shieldCards\":" + row("", 0) + ",\"potionCards\":" + row("", 0)
			+ ",\"coinCards\":" + row("D/1", coins) + ",\"player\":[{\"health\":\"" + health + "\"}]}]}");
	}

	// Another player's upload of a dungeon or of a score, encrypted as the game sends it.
	static void Upload(string file, string info)
	{
		// The info travels encrypted with crypt.EncryptRJ256 in the query string.
		new WWW("http://www.dungeonhost.example/dungeons/" + file + "?info=" + crypt.EncryptRJ256(info));
	}

	// Eve's upload of a dungeon of 25 coins of 1 for a hero of 13.
	static void UploadDungeon(string name)
	{
		// Fields split by '#': the name, "Eve", five card groups joined by '-', of which the first
		// four are "empty" and the fifth holds 25 "D/1", then 13 and 25.
		Upload("uploadDungeon.php", name + "#Eve#empty-empty-empty-empty-" + string.Join(",", Enumerable.Repeat("D/1", 25)) + "#13#25");
	}

	// A server on this machine that takes each connection and closes it unanswered: the network fails.
	static string DeadServer()
	{
		// Port 0 has the system choose a free port, which is read back from LocalEndpoint.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		// A background thread, so its endless accept loop does not keep the process alive.
		new Thread(() => { while (true) listener.AcceptTcpClient().Close(); }) { IsBackground = true }.Start();
		return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	/// <summary>
	/// 64 drags to the discard pile, cycling slot0, slot1, slot2, slot3, slot0 and so on; that is
	/// more drags than the 25-card decks hold.
	/// </summary>
	static readonly string[] ClearTheDeck = Enumerable.Range(0, 64).Select(i => "drag @slot" + i % 4 + " discard").ToArray();
	/// <summary>
	/// Each of the four slots goes onto the hero, then three seconds pass for the fight's result.
	/// </summary>
	static readonly string[] MonstersOnTheHero = Enumerable.Range(0, 4).Select(i => "drag @slot" + i + " playerButton").Concat(new[] { "wait 3" }).ToArray();
	const string OpenFirstDraft = "tap draftButton";

	// A scene load takes a little longer than a command's 2 s: a load right after a load waits
	// a second first.
	void OpenDrafts() { Run("tap btnDungeonBuilder", "tap builderButton"); }

	// A player past the builder's tutorial playtests a saved first draft (as SavedDraft).
	void Playtest(int monsters, int coins, int health)
	{
		BootPlayer("hasDoneBuilderTutorial", true);
		SavedDraft(0, monsters, coins, health);
		OpenDrafts();
		// builderButton starts the playtest only for 25 to 100 cards, as the next tests show.
		Run(OpenFirstDraft, "wait 1", "tap builderButton", "wait 1", "tap playButton", "wait 3");
	}

	[Fact]
	public void DraftsShowThreeSlotsBehindTheCarpetAndOpenInTheBuilder()
	{
		BootPlayer("hasDoneBuilderTutorial", true);
		SavedDraft(1, 0, 30, 13);
		OpenDrafts();
		// Three texts per slot: name, card count and button label; the draft saved under id 1
		// shows as "Dungeon 2".
		Assert.Equal(new[] { "Empty slot", "0", "New", "Dungeon 2", "30", "Edit", "Empty slot", "0", "New" }, Texts("draftItem"));
		Run("tap closeBtnDraft");
		Assert.DoesNotContain("draftItem", Screen());
		// "#2" taps the second draftButton, which selects draft id 1.
		Run("tap builderButton", "tap draftButton#2");
		Assert.Equal(1, ObscuredPrefs.GetInt("draftID"));
		Assert.Contains("cardsText: Cards: 30", Screen());
		// the back key leads back to the drafts' scene
		Run("wait 1", "key escape", "wait 1");
		Assert.StartsWith("scene: BuilderSelectionScene", Screen());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void BuildingAddsCardsOfEachKindWithTheirValuesAndKeepsThemInTheDraft()
	{
		BootPlayer();
		OpenDrafts();
		Run(OpenFirstDraft, "wait 1");
		Assert.Contains("builderTutorialBubble(Clone)/text: Welcome to the dungeon builder!", Screen());
		// ten taps through the tutorial; its buttons stay off meanwhile
		Run("tap addMonsterButton", "tap UI", "tap UI", "tap UI", "tap UI", "tap UI", "tap UI", "tap UI", "tap UI", "tap UI");
		Assert.DoesNotContain("builderTutorialBubble", Screen());
		// Seven cards are added; removeButton takes one back, leaving 6. The monster row still
		// keeps one monster of 3 and the hero ends at 12 after one minus.
		Run("tap monsterCard/plusButton", "tap monsterCard/plusButton", "tap addMonsterButton", "tap addMonsterButton",
			"tap swordCard/plusButton", "tap addSwordButton", "tap addShieldButton", "tap addPotionButton", "tap addCoinButton", "tap addCoinButton",
			"tap playerCard/minusButton", "tap removeButton");
		// Only the builder's texts and the hero card's lines, so the same filter can be compared
		// after reopening.
		string[] built = Screen().Split('\n').Where(l => l.Contains("BuilderController/") || l.Contains("playerCard")).ToArray();
		Assert.Equal(new[] { "Cards: 6", "Hero", "Gold: 2", "Damage: 3", "Items: 4", "1", "3", "1", "2", "1", "1", "1", "1", "2", "2", "12" },
			built.Select(l => l.Substring(l.IndexOf(": ") + 2).Trim()).ToArray());
		Assert.Contains("\"monsterCards\":[{\"amount\":\"1\",\"value\":\"3\",\"cards\":\"M/3\"}],\"swordCards\":[{\"amount\":\"1\",\"value\":\"2\",\"cards\":\"S/2\"}]",
			ObscuredPrefs.GetString("draftJson0"));
		// Reopening the draft must show the very lines built above, so the build was saved.
		Run("tap closeBtn", "wait 1", "tap builderButton", OpenFirstDraft);
		Assert.Equal(built, Screen().Split('\n').Where(l => l.Contains("BuilderController/") || l.Contains("playerCard")).ToArray());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheMainButtonPlaytestsFrom25To100Cards()
	{
		BootPlayer("hasDoneBuilderTutorial", true);
		// 24 is one short of the minimum and 101 one past the maximum.
		SavedDraft(0, 0, 24, 13);
		SavedDraft(1, 0, 101, 13);
		OpenDrafts();
		Run(OpenFirstDraft, "tap builderButton");
		Assert.Contains("builderButton/text: Needs 25 cards", Screen());
		Run("tap addCoinButton");
		Assert.Contains("builderButton/text: Playtest", Screen());
		Run("tap removeButton");
		Assert.Contains("builderButton/text: Needs 25 cards", Screen());
		Run("tap closeBtn", "wait 1", "tap builderButton", "tap draftButton#2");
		Assert.Contains("builderButton/text: Max. 100 cards", Screen());
		// Removing one card from the 101 leaves 100, which is allowed, so this tap starts the
		// playtest.
		Run("tap removeButton", "tap builderButton");
		Assert.Equal("playtest", ObscuredPrefs.GetString("gameMode"));
		Assert.StartsWith("scene: ConstructedScene", Screen());
		// closing the card choice goes back to the builder, and loads nothing else
		Run("wait 1", "tap closeButton", "wait 2");
		Assert.StartsWith("scene: BuilderBuilderScene", Screen());
		Assert.Equal("BuilderBuilderScene", ObscuredPrefs.GetString("levelToLoad"));
	}

	[Fact]
	public void APlaytestThatClearsTheWholeDeckFinishesTheDraftForSharing()
	{
		// 25 coins against a hero of 13 with full health.
		Playtest(0, 25, 13);
		Assert.Contains("playerCard/numberTop: 13/13", Screen());
		// Discarding every card wins the playtest and marks the draft complete.
		Run(ClearTheDeck);
		Assert.Contains("playtestMenu/stateText: Your dungeon is finished. / You can share it now.", Screen());
		Assert.True(ObscuredPrefs.GetBool("isComplete0"));
		Run("tap btnDone");
		Assert.Contains("builderButton/text: Share", Screen());
		// any change asks for a new playtest
		Run("tap addCoinButton");
		Assert.Contains("builderButton/text: Playtest", Screen());
		Assert.False(ObscuredPrefs.GetBool("isComplete0"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ALostPlaytestOffersRetryAndEdit()
	{
		// 25 monsters worth 2 against a hero of 1, so the first monster on the hero loses the
		// playtest.
		Playtest(25, 1, 1);
		Run(MonstersOnTheHero);
		Assert.Contains("playtestMenu/stateText: Win the playtest / to finish your dungeon.", Screen());
		// The retry restarts with the hero back at full health, 1 of 1.
		Run("tap btnRetry", "wait 5");
		Assert.DoesNotContain("playtestMenu", Screen());
		Assert.Contains("playerCard/numberTop: 1/1", Screen());
		Run(MonstersOnTheHero);
		Run("tap btnEdit");
		Assert.Contains("builderButton/text: Playtest", Screen());
		Assert.False(ObscuredPrefs.GetBool("isComplete0"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SharingUploadsTheFinishedDungeonUnderCleanedNamesAndFreesTheDraft()
	{
		BootPlayer("hasDoneBuilderTutorial", true, "isComplete0", true);
		SavedDraft(0, 0, 25, 13);
		OpenDrafts();
		// Only the dungeon name is typed, so the creator name is still missing.
		Run(OpenFirstDraft, "tap builderButton", "type dungeonNameInput My  Dungeon!", "tap dungeonNameMenu(Clone)/button");
		// both names are needed
		Assert.DoesNotContain("uploadMenu", Screen());
		// an upload that the network fails keeps the draft
		string server = Engine.ServerAddress;
		// The dead server takes the upload's connection and closes it, so the upload fails; the
		// address is restored before the second try.
		Engine.ServerAddress = DeadServer();
		Run("type creatorNameInput Ann-Lee 2", "tap dungeonNameMenu(Clone)/button", "wait 2");
		Assert.Contains("uploadMenu(Clone)/statusText: The upload failed.", Screen());
		Assert.True(ObscuredPrefs.GetBool("hasDraft0"));
		Engine.ServerAddress = server;
		Run("tap uploadMenu(Clone)/button", "wait 1", "tap builderButton", "type dungeonNameInput My  Dungeon!", "type creatorNameInput Ann-Lee 2",
			"tap dungeonNameMenu(Clone)/button", "wait 2");
		Assert.Contains("uploadCompleteMenu(Clone)/idText: 1", Screen());
		Assert.False(ObscuredPrefs.GetBool("hasDraft0"));
		Run("tap tweetButton");
		Assert.Matches("Android share: .* - Check out my new Dungeon Deck for @.* with this ID: 1 \\(image 1024x512\\)", Log.ToString());
		Run("tap uploadCompleteMenu(Clone)/closeButton");
		string screen = Screen();
		// The double space in "My  Dungeon!" shrinks to one and the '!' goes; "Ann-Lee 2" loses
		// its hyphen.
		Assert.Contains("selectionItem(Clone)/nameText: My Dungeon\n", screen);
		Assert.Contains("selectionItem(Clone)/creatorText: AnnLee 2\n", screen);
		Assert.Contains("selectionItem(Clone)/cardText: 25\n", screen);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void OnlineDungeonsComeTenAtATimeAndPlayAsksForANameOnce()
	{
		BootPlayer();
		// Eleven uploads, Cave_1 to Cave_11; the list shows the underscore as a space.
		for (int i = 1; i <= 11; i++) UploadDungeon("Cave_" + i);
		Run("tap btnDungeonBuilder");
		string[] names = Texts("nameText");
		Assert.Equal(10, names.Length);
		// The first page holds 10, the latest upload first.
		Assert.Equal("Cave 11", names[0]);
		// The second page holds the one left, and with nothing more to load the "Load more" text
		// is gone.
		Run("tap loadButton");
		Assert.Equal(11, Texts("nameText").Length);
		Assert.DoesNotContain("Load more", Screen());

		// a name of symbols only is refused: the prompt stays and no ID is asked for
		Run("tap playButton", "type TextInput !!!", "tap usernameMenu(Clone)/button");
		Assert.StartsWith("scene: BuilderSelectionScene", Screen());
		Assert.NotNull(GameObject.Find("usernameMenu(Clone)"));
		Assert.Equal("", ObscuredPrefs.GetString("username") + ObscuredPrefs.GetString("ID"));
		// Spaces, the underscore and the '!' are removed, leaving "Bobthe3rd".
		Run("type TextInput Bob  the_3rd!", "tap usernameMenu(Clone)/button");
		Assert.StartsWith("scene: ConstructedScene", Screen());
		Assert.Equal("Bobthe3rd", ObscuredPrefs.GetString("username"));
		Assert.Equal("1", ObscuredPrefs.GetString("ID"));
		// With the name and ID saved, the second play opens the dungeon without the prompt.
		Run("wait 1", "tap closeButton", "wait 1", "tap playButton");
		Assert.StartsWith("scene: ConstructedScene", Screen());
		Assert.Equal("11/Cave 11/custom", ObscuredPrefs.GetString("dungeonID") + "/" + ObscuredPrefs.GetString("dungeonName") + "/" + ObscuredPrefs.GetString("gameMode"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheIDThatTheDailyDungeonGotIsKeptForTheOnlineDungeons()
	{
		BootPlayer();
		UploadDungeon("Cave");
		// The daily dungeon asks for the name, which gets ID "1"; then the run is quit.
		Run("tap btnDaily", "wait 2", "type TextInput Ann", "tap usernameMenu(Clone)/button", "wait 3", "key escape", "tap btnQuit", "wait 3");
		Assert.Equal("1", ObscuredPrefs.GetString("ID"));
		Run("tap btnDungeonBuilder", "tap playButton");
		Assert.StartsWith("scene: ConstructedScene", Screen());
		Assert.Equal("1", ObscuredPrefs.GetString("ID"));
	}

	[Fact]
	public void AnOnlineRunLostWithoutTheServerSaysTheScoresCouldNotLoad()
	{
		BootPlayer("hasID", true, "username", "Bob", "ID", "5");
		// 25 monsters of 9 against a hero of 1, so the run is lost at once.
		Upload("uploadDungeon.php", "Pit#Eve#empty-" + string.Join(",", Enumerable.Repeat("M/9", 25)) + "-empty-empty-empty#1#25");
		Run("tap btnDungeonBuilder", "wait 1", "tap playButton", "wait 1", "tap playButton", "wait 1");
		// Port 1 on this machine is switched in only after the run began, so it is the result's
		// score request that fails.
		Engine.ServerAddress = "http://127.0.0.1:1";
		Run(MonstersOnTheHero);
		Run("wait 3");
		Assert.Contains("customResultMenu/errorText: Scores could not be loaded.", Screen());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AnOnlineRunEndsInItsResultWithLikeHighScoresRetryAndClose()
	{
		BootPlayer("hasID", true, "username", "Bob", "ID", "5");
		UploadDungeon("Cave");
		// A score for the uploaded dungeon, which the result lists as Eve's $3.
		Upload("uploadScoreForDungeon.php", "1#9#Eve#3#5,6,7,8,9#new");
		Run("tap btnDungeonBuilder", "wait 1", "tap playButton", "wait 1", "tap playButton", "wait 1");
		Run(ClearTheDeck);
		string screen = Screen();
		Assert.Contains("customResultMenu/topText: Cave\n", screen);
		// Discarding collects no gold, so the win pays $0.
		Assert.Contains("customResultMenu/resultText: You won: $0\n", screen);
		// Eve's $3 ranks first and Bob's $0 second.
		Assert.Equal(new[] { "Eve", "$3", "1.", "Bob", "$0", "2." }, Texts("customScoreItem"));
		Run("tap btnLike", "tap btnTweet");
		Assert.Matches("Android share: .* - I survived and collected 0 gold in a Merchant Deck \\(1\\) for @.* \\(image 1024x512\\)", Log.ToString());
		// a retry that does not beat the score still lists the high scores
		Run("tap btnRetry", "wait 5");
		Run(ClearTheDeck);
		Assert.Contains("customScoreItem(Clone)/playerText: Bob", Screen());
		Assert.DoesNotContain("Loading scores", Screen());
		Run("tap btnClose");
		screen = Screen();
		// rateText follows the like, and playedText counts the run and its retry.
		Assert.Contains("selectionItem(Clone)/rateText: 1\n", screen);
		Assert.Contains("selectionItem(Clone)/playedText: 2\n", screen);
		Assert.Empty(Engine.Errors);
	}
}
