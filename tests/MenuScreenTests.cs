// The menus that the main menu opens: constructed mode, the shop, the quests, and the
// full-game offer in front of them (the store answers unpaid unless the test's account owns the
// product).
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class MenuScreenTests : GameTest
{
	// A player past the tutorial with this much gold and these wins, whose first `cards` ability
	// cards are unlocked and who has the first dealer and avatar, with these prefs besides; then the
	// game starts.
	void BootPlayer(int gold, int wins, int cards, bool amazon = false, params object[] prefs)
	{
		BootWith(amazon, new object[] { "tutrialDone", true, "totalGold", gold, "totalWins", wins, "specialCardUnlocked", Cards(cards),
			"unlockedDealers", "1,0,0", "unlockedAvatars", "1,0,0,0" }.Concat(prefs).ToArray());
	}

	// Swipes up the shop's list to the next card, `count` times.
	void Swipe(int count)
	{
		for (int shown = ObscuredPrefs.GetInt("activeItem") + 1, last = shown + count; shown < last; shown++)
			Run("drag collectionItem(Clone)#" + (shown + 1) + " collectionItem(Clone)#" + shown);
	}

	[Fact]
	public void ConstructedPicksFiveCardsAndPlaysThemOnceTheFullGameIsOwned()
	{
		BootPlayer(0, 3, 9);
		Run("tap btnConstructed", "wait 1");
		Assert.Contains("androidUnlockMenu/headerText: Constructed Mode", Screen());
		OwnFullGame();
		Run("tap androidUnlockMenu/unlockButton");
		Assert.True(ObscuredPrefs.GetBool("androidIsUnlocked"));

		// six cards dragged onto the slots: the sixth does not fit
		Run(Enumerable.Range(1, 6).Select(i => "drag constructedCard(Clone)#" + i + " slot").ToArray());
		Assert.Equal("0,1,2,3,4", ObscuredPrefs.GetString("specialCardsSelected"));
		Run("tap cardSlot1/closeButton", "hold constructedCard(Clone)#2");
		Assert.Contains("cardText: Drag onto your hero: / every card in the room / goes back into the deck.", Screen());
		// a picked card stays out of reach
		Run("drag constructedCard(Clone)#1 slot", "drag constructedCard(Clone)#7 slot");
		Assert.Equal("0,2,3,4,6", ObscuredPrefs.GetString("specialCardsSelected"));

		Run("tap playButton", "wait 1");
		Assert.Equal("constructed", ObscuredPrefs.GetString("gameMode"));
		gameController gc = Host.Find("GameController").GetComponent<gameController>();
		Assert.Equal(new[] { "exchange", "leech", "potionMorph", "sacrifice", "sap" }, gc.deck.Where(specialCardTypes.cardTypes.Contains).OrderBy(c => c, System.StringComparer.Ordinal));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheShopKeyUnlocksACardForWinsOrGoldAndCardsFromTenOnNeedTheFullGame()
	{
		BootPlayer(300, 1, 5);
		Run("tap Collection");
		Swipe(5);
		Assert.Contains("winRequirement/textCost: 1/1", Screen());
		Run("tap key", "wait 8");
		Swipe(1);
		Assert.Contains("winRequirement/textCost: 1/2", Screen());
		// not enough wins: the key does nothing
		Run("tap key");
		Swipe(2);
		Assert.Contains("coinRequrement/textCost: 125", Screen());
		Run("drag key collectionItem(Clone)#9", "wait 8");
		Swipe(1);
		Assert.Contains("totalGoldText: ^1$^0^2175^0", Screen());
		Assert.Equal("1,1,1,1,1,1,0,0,1,0", string.Join(",", ObscuredPrefs.GetString("specialCardUnlocked").Split(',').Take(10)));

		// card 10 costs 175: affordable, but it asks for the full game
		Swipe(1);
		Run("tap key");
		Assert.Contains("androidUnlockMenu/headerText: Ability Cards", Screen());
		Run("tap androidUnlockMenu/closeButton");
		ObscuredPrefs.SetInt("totalGold", 174);
		Run("tap closeButton", "tap Collection", "tap key");
		Assert.Contains("coinRequrement/textCost: 175", Screen());
		Assert.DoesNotContain("androidUnlockMenu", Screen());
		Assert.Equal(174, ObscuredPrefs.GetInt("totalGold"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void QuestsAskForTheFullGameThenUnlockADealerWhoseQuestsAreDone()
	{
		BootPlayer(0, 0, 5, false, "dealerQuestTopDone1", true, "dealerQuestBottomDone1", true, "gamesWonWithoutAbility", 3);
		Run("tap Quests", "wait 1");
		Assert.Contains("androidUnlockMenu/headerText: Quests", Screen());
		// the quests stay behind the offer
		Run("tap handR");
		Assert.Contains("dealerName: The Keeper", Screen());

		OwnFullGame();
		Run("tap androidUnlockMenu/unlockButton", "tap handR");
		Assert.Contains("dealerName: The Alchemist", Screen());
		Run("tap questBoxDealerButton", "wait 3", "drag avatarTouchArea avatarItem(Clone)#1");
		Assert.Equal("1,1,0", ObscuredPrefs.GetString("unlockedDealers"));
		Assert.Contains("questTextAvatarBottom: Win 3/10 games / without playing an ability card.", Screen());

		Run("tap avatarItem(Clone)#1");
		Assert.True(ObscuredPrefs.GetBool("androidActive"));
		Assert.Empty(Engine.Errors);
	}

	// The sorting order of the picture on the first avatar's Android card (6 in front, 3 behind).
	static int AndroidCardOrder()
	{
		return Object.FindObjectsOfType<tk2dSprite>().Single(s => s.name == "image" && s.spriteName == "android").SortingOrder;
	}

	[Fact]
	public void TheAndroidCardComesToTheFrontWhenChosenWhileAnotherAvatarIsActive()
	{
		BootPlayer(0, 0, 5, false, "unlockedAvatars", "1,1,0,0", "activeAvatar", 1);
		BuyFullGame();
		Run("tap Quests", "wait 1");
		Assert.Equal(3, AndroidCardOrder());
		Run("tap avatarItem(Clone)#1");
		Assert.True(ObscuredPrefs.GetBool("androidActive"));
		Assert.Equal(6, AndroidCardOrder());
		Run("tap avatarItem(Clone)#1");
		Assert.Equal(3, AndroidCardOrder());
		Assert.Empty(Engine.Errors);
	}

	// The fifth game of a player without the full game: two monsters of 10 on the 13 health hero.
	void LoseTheFifthGame()
	{
		ObscuredPrefs.SetInt("androidUnlockCounter", 4);
		Run("tap Normal");
		Deal("M/10", "M/10", "M/10", "M/10");
		Run("drag @slot0 playerButton", "drag @slot1 playerButton", "wait 7");
	}

	[Fact]
	public void TheOfferAfterEveryFifthGameAnswersUnpaidThenRestoresTheOwnedGame()
	{
		BootPlayer(0, 0, 5);
		LoseTheFifthGame();
		Assert.Contains("androidUnlockMenu/unlockButton/text: Unlock for 1.99 USD", Screen());
		Run("tap androidUnlockMenu/unlockButton");
		Assert.Contains("Purchase failed", Log.ToString());
		Assert.Contains("androidUnlockMenu/headerText: Full Game", Screen());

		OwnFullGame();
		Run("tap androidUnlockMenu/unlockButton");
		Assert.True(ObscuredPrefs.GetBool("androidIsUnlocked"));
		Assert.Contains("Purchase restored", Log.ToString());
		Assert.Contains("resultMenu/score: You died", Screen());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheBackKeyClosesTheOfferAfterTheFifthGameAndShowsTheResult()
	{
		BootPlayer(0, 0, 5);
		LoseTheFifthGame();
		Run("key escape");
		string screen = Screen();
		Assert.DoesNotContain("androidUnlockMenu", screen);
		Assert.DoesNotContain("pauseMenu", screen);
		Assert.Contains("resultMenu/score: You died", screen);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheAmazonBuildOffersTheFullGameWithoutAPriceAndRestoresItWhenOwned()
	{
		BootPlayer(0, 0, 5, true);
		Run("tap Quests", "wait 1");
		Assert.Contains("androidUnlockMenu/unlockButton/text: Unlock\n", Screen().Replace("\r", ""));
		Run("tap androidUnlockMenu/closeButton", "tap closeButton");

		amazonStoreManager store = Host.Find("AmazonStoreManager").GetComponent<amazonStoreManager>();
		SA_AmazonBillingManager.SetOwnedForTest((string)typeof(amazonStoreManager).GetField("UNLOCK", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(store));
		LoseTheFifthGame();
		Assert.Contains("androidUnlockMenu/unlockButton/text: Unlock\n", Screen().Replace("\r", ""));
		Run("tap androidUnlockMenu/unlockButton");
		Assert.True(ObscuredPrefs.GetBool("androidIsUnlocked"));
		Assert.Contains("Purchase restored", Log.ToString());
		Assert.Contains("resultMenu/score: You died", Screen());
		Assert.Empty(Engine.Errors);
	}
}
