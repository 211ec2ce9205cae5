// The daily dungeon (Daily on the main menu, from 10 wins) against the game server's stand-in:
// today's deck, once a day, the video offer without the full game, the daily result, and today's
// winners on the trophy screen.
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class DailyTests : GameTest
{
	/// <summary>
	/// Path prefix of the name prompt's objects; it is joined to a child name such as TextInput or
	/// button in taps, and it also starts the prompt's lines in the screen dump.
	/// </summary>
	const string Prompt = "usernameMenu(Clone)/";

	// A player past the tutorial with 10 wins and these saved prefs; the server's clock at `now`.
	void BootPlayer(DateTime now, params object[] prefs)
	{
		GameServer.Now = now;
		// The fixed prefs come first and the caller's pairs are appended, so each test only adds
		// what it varies. The leading false is the flag the Amazon test in the menu tests sets to
		// true.
		BootWith(false, new object[] { "tutrialDone", true, "totalWins", 10 }.Concat(prefs).ToArray());
	}

	string FirstDaily()
	{
		// Opens the daily, answers the name prompt with "Ann Lee!" (stored as AnnLee, which the
		// lost-daily test relies on), confirms, and waits 5 s for the server round trips before
		// returning the screen.
		return Run("tap btnDaily", "type " + Prompt + "TextInput Ann Lee!", "tap " + Prompt + "button", "wait 5", "show");
	}

	// A request to the server's daily pages, as a client sends it.
	static string Server(string page, string query)
	{
		// Goes to the same daily pages the game calls, so a test can seed other players' results
		// beforehand and read back what the game sent.
		return new WWW("http://server/Daily/" + page + ".php?" + query).text;
	}

	[Fact]
	public void TheFirstDailyAsksANameThenPlaysTodaysDeckFromTheServer()
	{
		// the name prompt was left unanswered yesterday: today's deck is played all the same
		BootPlayer(new DateTime(2026, 4, 6, 12, 0, 0), "fixedDailyTime", new DateTime(2026, 4, 5, 18, 0, 0).ToString());
		// With the full game bought no video offer comes in between, so the deck starts straight
		// after the name.
		BuyFullGame();
		Assert.Contains(Prompt + "text: Enter your name / for the online scores:", Run("tap btnDaily", "show"));
		// nothing typed, or no letter or digit: the prompt stays and no ID is asked for
		Run("tap " + Prompt + "button", "type " + Prompt + "TextInput _ !", "tap " + Prompt + "button");
		// Both keys are joined, so the empty result means neither a name nor an ID was stored.
		Assert.Equal("", ObscuredPrefs.GetString("username") + ObscuredPrefs.GetString("ID"));
		Run("type " + Prompt + "TextInput Ann Lee_Zö 7!", "tap " + Prompt + "button", "wait 5");
		// Only ASCII letters and digits are kept: spaces, the underscore, the ö and the bang are
		// dropped, which turns "Ann Lee_Zö 7!" into AnnLeeZ7.
		Assert.Equal("AnnLeeZ7", ObscuredPrefs.GetString("username"));
		// The first player registered on a fresh server gets ID 1, which the lost-daily test
		// queries.
		Assert.Equal("1", ObscuredPrefs.GetString("ID"));
		// that day's deck, decrypted: 49 cards, the first room dealt, 45 left
		Assert.StartsWith("champion,4D,8D,3M,", ObscuredPrefs.GetString("dailyDeck"));
		string screen = Screen();
		Assert.Contains("scene: GameScene", screen);
		Assert.Contains("card(Clone)/nameText: Champion", screen);
		Assert.Contains("textMainDisplay: 45", screen);
		Assert.Equal("daily", ObscuredPrefs.GetString("gameMode"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheDailyIsPlayedOnceADayAndNeedsTheServer()
	{
		BootPlayer(new DateTime(2026, 4, 6, 20, 30, 15), "username", "Ann", "ID", "5",
			"fixedDailyTime", new DateTime(2026, 4, 6, 9, 0, 0).ToString(), "hasDoneDailyDeck", true);
		string screen = Run("tap btnDaily", "show");
		Assert.Contains("dailyErrorMenu/text: You have played today's dungeon. / The next one starts in:", screen);
		// 20:30:15 plus 3h 29m 44s reaches 23:59:59, so the countdown runs to the end of the
		// server's day.
		Assert.Contains("dailyErrorMenu/timeText: 3h 29m 44s", screen);
		Assert.DoesNotContain("dailyErrorMenu", Run("tap dailyErrorMenu/button", "show"));

		// A closed local port makes every request fail, which the game reports as no connection.
		Engine.ServerAddress = "http://127.0.0.1:1";
		screen = Run("tap btnDaily", "show");
		Assert.Contains("dailyErrorMenu/text: No internet connection. / Please try again later.", screen);
		// Offline the game cannot tell whether the daily was played, so no countdown is shown.
		Assert.DoesNotContain("timeText", screen);
		Assert.DoesNotContain("dailyErrorMenu", Run("tap dailyErrorMenu/button", "show"));
		// back online the same day: still played
		Engine.ServerAddress = GameServer.Address;
		// The played flag survives the failed attempt, so the same countdown returns.
		Assert.Contains("dailyErrorMenu/timeText: 3h 29m 44s", Run("tap btnDaily", "show"));

		// the next day's deck, offered for a video
		GameServer.Now = new DateTime(2026, 4, 7, 8, 0, 0);
		// The error menu left open above is closed first. Without the full game the new day's deck
		// is offered for a video rather than started.
		Assert.Contains("dailyAdsMenu(Clone)/buttonText: Watch video", Run("tap dailyErrorMenu/button", "tap btnDaily", "show"));
		// Opening the daily again moves the stored day to the server's new date.
		Assert.Equal(new DateTime(2026, 4, 7), Convert.ToDateTime(ObscuredPrefs.GetString("fixedDailyTime")).Date);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WithoutTheFullGameAVideoStartsTheDeck()
	{
		BootPlayer(new DateTime(2026, 4, 6, 12, 0, 0));
		Assert.Contains("dailyAdsMenu(Clone)/descText: Watch a video / to play today's dungeon.", FirstDaily());
		Assert.DoesNotContain("dailyAdsMenu", Run("tap dailyAdsMenu(Clone)/closeBtn", "show"));
		// Closing the offer re-enables the Daily button's collider, so the menu can be tapped
		// again.
		Assert.True(Host.Find("btnDaily").GetComponent<BoxCollider>().enabled);

		Run("tap btnDaily", "tap dailyAdsMenu(Clone)/okBtn", "wait 5");
		// The rewarded video must finish before the deck is fetched and the day is marked as done.
		Assert.Contains("Chartboost: rewarded video played", Log.ToString());
		Assert.StartsWith("champion,4D,8D,3M,", ObscuredPrefs.GetString("dailyDeck"));
		Assert.True(ObscuredPrefs.GetBool("hasDoneDailyDeck"));
		Assert.Contains("card(Clone)/nameText: Champion", Screen());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AWonDailyAddsTheGoldAndAWinAndShowsTheDaysRank()
	{
		BootPlayer(new DateTime(2026, 4, 6, 12, 0, 0));
		BuyFullGame();
		FirstDaily();
		// the champion into the left hand, 8 gold taken, the champion played: the run is won
		string screen = Run("drag @slot0 playerLeftHandButton", "drag @slot2 playerButton", "drag @playerLeftHandButton playerButton", "wait 5", "show");
		// The title shows the server's day as day/month/year.
		Assert.Contains("dailyResultMenu/topText: Daily Dungeon - 06/04/2026", screen);
		// A won run's score is the gold collected, here the 8 picked up in the first room.
		Assert.Contains("content/dailyResultListItem(Clone)/userScore: 8", screen);
		// The player is the only entry for that day, so the rank is 1.
		Assert.Contains("dailyResultMenu/userScoreItem/userRank: 1", screen);
		Assert.Equal(new[] { "potionMorph", "killingBlow", "reflect", "feast", "champion" },
			Enumerable.Range(0, 5).Select(i => Sprite("cardIcon" + i)));
		// Gold goes from 0 to 8 and wins from 10 to 11, as in a normal won game.
		Assert.Equal(8, ObscuredPrefs.GetInt("totalGold"));
		Assert.Equal(11, ObscuredPrefs.GetInt("totalWins"));

		Run("tap dailyResultMenu/buttonTweet");
		// The tweet carries the gold in its text and attaches a 1024x512 image.
		Assert.Matches("I survived todays Daily Dungeon and collected 8 gold .* \\(image 1024x512\\)", Log.ToString());
		Assert.Contains("StartController/textGold: $8", Run("tap dailyResultMenu/button", "show"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ALostDailyShowsTheCardsLeftAndSendsTheLoss()
	{
		BootPlayer(new DateTime(2026, 12, 14, 12, 0, 0));
		// Another player's win on the same day, so the result list has something to show.
		Server("insertDailyDeckHighscore", "id=99&username=Bob&score=30&date=2026-12-14&result=win");
		FirstDaily();
		// the first room's 8 and 6 monsters fought bare-handed: 13 health is not enough
		string screen = Run("tap dailyAdsMenu(Clone)/okBtn", "wait 5", "drag @slot0 playerButton", "drag @slot2 playerButton", "wait 8", "show");
		// Cards left is still 45, the count after the first room was dealt, since the player died
		// in that room.
		Assert.Contains("dailyResultMenu/stateText: You died. Cards left: 45", screen);
		Assert.Contains("content/dailyResultListItem(Clone)/userName: Bob", screen);
		// The list holds only the day's winners, so the player who lost does not appear.
		Assert.DoesNotContain("AnnLee", screen);
		// Sharing is offered only for a won run.
		Assert.DoesNotContain("Share", screen);
		// The loss reaches the server under the player's ID 1 with the result spelled "loose".
		Assert.Contains("\"result\":\"loose\"", Server("getDailyDeckUserScore", "id=1&year=2026&month=12&day=14"));
		Assert.Equal(10, ObscuredPrefs.GetInt("totalWins"));
		Assert.Equal(0, ObscuredPrefs.GetInt("totalGold"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheTrophyScreenShowsTodaysWinnersAndTheOwnRankOrState()
	{
		// The ID matches the id=7 rows seeded below, so those rows count as the player's own.
		BootPlayer(new DateTime(2026, 4, 6, 12, 0, 0), "username", "Ann", "ID", "7");
		Server("insertDailyDeckHighscore", "id=99&username=Bob&score=30&date=2026-4-6&result=win");
		Server("insertDailyDeckHighscore", "id=7&username=Ann&score=12&date=2026-4-6&result=win");
		Server("insertDailyDeckHighscore", "id=98&username=Cid&score=50&date=2026-4-6&result=loose");
		string screen = Run("tap Trophy", "tap dailyButton", "wait 2", "show");
		Assert.Contains("dailyHighscoreMenu/timeText: 06/04/2026", screen);
		// Cid's higher score is a loss and is left out. The winners are ranked by score, highest
		// first, and each row reads rank, score, name.
		Assert.Equal(new[] { "1", "30", "Bob", "2", "12", "Ann" }, Texts("dailyResultListItem"));
		// The player's own rank comes from their win's place among the winners.
		Assert.Contains("dailyHighscoreMenu/userRank: 2", screen);
		Assert.DoesNotContain("dailyHighscoreMenu", Run("tap dailyHighscoreMenu/button", "show"));

		GameServer.Now = new DateTime(2026, 4, 7, 12, 0, 0);
		Server("insertDailyDeckHighscore", "id=99&username=Bob&score=20&date=2026-4-7&result=win");
		// A new server day holds only Bob's win, so the player's state line replaces a rank.
		Assert.Contains("dailyHighscoreMenu/stateText: You have not played today's dungeon yet.", Run("tap dailyButton", "wait 2", "show"));

		GameServer.Now = new DateTime(2026, 4, 8, 12, 0, 0);
		Server("insertDailyDeckHighscore", "id=7&username=Ann&score=3&date=2026-4-8&result=loose");
		screen = Run("tap dailyHighscoreMenu/button", "tap dailyButton", "wait 2", "show");
		Assert.Contains("dailyHighscoreMenu/stateText: You died in today's dungeon.", screen);
		// The player's only result that day is a loss and nobody has won, so both the state line
		// and the empty-list message show.
		Assert.Contains("dailyHighscoreMenu/errorText: No one has won today's dungeon yet.", screen);

		Engine.ServerAddress = "http://127.0.0.1:1";
		Assert.Contains("dailyErrorMenu(Clone)/text: No internet connection. / Please try again later.", Run("tap dailyHighscoreMenu/button", "tap dailyButton", "show"));
		// Closing the error leaves no daily screen or popup behind.
		Assert.DoesNotContain("daily", Run("tap dailyErrorMenu(Clone)/button", "show"));
		Assert.Empty(Engine.Errors);
	}
}
