// The tutorial: Play on a first start runs the scripted game step by step (taps, drags onto the
// hands, the backpack and the shop, a long press), and its end starts a normal game.
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	// The tutorial's bubble now.
	string Bubble()
	{
		return Texts("tutorialBubble/text: ").SingleOrDefault();
	}

	[Fact]
	public void PlayOnAFirstStartWalksTheTutorialToItsEndAndANormalGame()
	{
		Boot();
		Run("tap Play", "wait 1");
		Assert.Equal("Welcome to the dungeon! / Get through the whole deck alive to win. / Tap to continue.", Bubble());
		// the shuffle, the deck count, then the hero is dealt
		Run("tap table", "wait 1", "tap table", "tap table");
		Assert.Equal("This is you, the hero. / The top number is your health, / the lower one the gold you carry.", Bubble());
		// the hands, the backpack, the room; then the first room is dealt
		Run("tap table", "tap table", "tap table", "tap table", "tap table", "tap table", "tap table", "tap table");
		Assert.Equal("Drag the sword into your left hand.", Bubble());

		// a drop elsewhere sends the sword back to its place, and the step waits for the right one
		GameObject sword = Host.Find("@slot0");
		Run("drag @slot0 playerRightHandButton");
		Assert.Equal(sword, Host.Find("@slot0"));
		Assert.Equal("Drag the sword into your left hand.", Bubble());

		Run("drag @slot0 playerLeftHandButton", "drag @slot1 playerRightHandButton", "drag @slot3 playerEquipHandButton");
		Assert.Equal(sword, Host.Find("@playerLeftHandButton"));
		// the next room: the sword kills a monster, the shield blocks one, the potion heals, the coins pay
		Run("tap table", "tap table", "wait 1", "tap table", "drag @playerLeftHandButton @slot0", "wait 1",
			"tap table", "drag @slot1 playerRightHandButton", "wait 1", "drag @playerEquipHandButton playerRightHandButton",
			"drag @slot2 playerLeftHandButton");
		Assert.Equal("Gold is your score, / and it buys new ability cards in the shop.", Bubble());
		// the room after it is skipped; three of the next room's cards are sold to the shop
		Run("tap table", "tap table", "wait 1", "tap table", "tap table", "tap table", "tap table", "wait 2", "tap table", "tap table",
			"drag @slot0 discard", "drag @slot1 discard", "drag @slot3 discard", "tap table", "tap table");
		Assert.Equal("Touch and hold the ability card / to read what it does.", Bubble());

		// only a long press passes this step
		Run("tap table");
		Assert.Equal("Touch and hold the ability card / to read what it does.", Bubble());
		Run("hold @slot2", "wait 1", "drag @slot2 playerLeftHandButton", "drag @playerLeftHandButton @slot0", "wait 2", "tap table", "tap table");
		Assert.Equal("Clear the whole deck to win. / Good luck! / Tap to start your first game.", Bubble());

		Run("tap table", "wait 8");
		Assert.Null(Bubble());
		Assert.Equal("normal", ObscuredPrefs.GetString("gameMode"));
		Assert.True(ObscuredPrefs.GetBool("tutrialDone"));
		Assert.True(new[] { "@slot0", "@slot1", "@slot2", "@slot3" }.All(slot => Host.Find(slot) != null));
		Assert.Empty(Engine.Errors);
	}
}
