// The rules the decks and the card unlocks rest on: how a deck is mixed, and when an ability
// card can be unlocked.
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Xunit;

public class DeckRulesTests : GameTest
{
	[Fact]
	public void MixPutsOneMixedCardAfterEachRunOfTheDeck()
	{
		string[] deck = { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j" };
		string[] mixed = deck.Mix(new[] { "X", "Y" }).ToArray();
		// 10 cards and 2 to mix: every 6th place holds the next mixed card
		Assert.Equal(new[] { "a", "b", "c", "d", "e", "X", "f", "g", "h", "i", "j", "Y" }, mixed);
		// more cards to mix than the deck holds, or none, still gives every card once
		Assert.Equal(new[] { "X", "Y", "Z", "a", "b" }, new[] { "a", "b" }.Mix(new[] { "X", "Y", "Z" }).ToArray());
		Assert.Equal(new[] { "a", "b" }, new[] { "a", "b" }.Mix(new string[0]).ToArray());
	}

	[Fact]
	public void MixSpecialSpreadsTheShorterListFromTheFirstPlace()
	{
		string[] longer = { "a", "b", "c", "d", "e", "f" };
		string[] shorter = { "X", "Y" };
		string[] expected = { "X", "a", "b", "c", "Y", "d", "e", "f" };
		Assert.Equal(expected, longer.MixSpecial(shorter).ToArray());
		Assert.Equal(expected, shorter.MixSpecial(longer).ToArray());
	}

	static void Unlocked(int locked, int wins, int gold)
	{
		ObscuredPrefs.SetString("specialCardUnlocked", string.Join(",", Enumerable.Range(0, 40).Select(i => i == locked ? "0" : "1")));
		ObscuredPrefs.SetInt("totalWins", wins);
		ObscuredPrefs.SetInt("totalGold", gold);
	}

	[Fact]
	public void AnAbilityCardCanBeUnlockedByWinsOrGoldOnly()
	{
		Unlocked(-1, 99, 9999);
		Assert.False(checkCardUnlockAvailable.CheckIfCardUnlockAvailable());
		Unlocked(6, 1, 9999);
		Assert.False(checkCardUnlockAvailable.CheckIfCardUnlockAvailable());
		Unlocked(6, 2, 0);
		Assert.True(checkCardUnlockAvailable.CheckIfCardUnlockAvailable());
		Unlocked(8, 0, 124);
		Assert.False(checkCardUnlockAvailable.CheckIfCardUnlockAvailable());
		Unlocked(8, 0, 125);
		Assert.True(checkCardUnlockAvailable.CheckIfCardUnlockAvailable());
	}
}
