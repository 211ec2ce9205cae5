// The start: the boot scene, the first start's prefs, and the main menu that a new player gets.
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	/// <summary>
	/// A new player sees only Play and the gold counter; the mode buttons stay hidden until the
	/// tutorial is done.
	/// </summary>
	const string NewPlayerMenu = "scene: StartScene\nStartScene/Scaler/Play: Play\n"
		+ "StartScene/StartController/textGold: $0\nStartScene/StartController/textGoldShadow: $0\n";

	[Fact]
	public void AFirstStartShowsPlayOnlyAndPlayStartsTheTutorial()
	{
		Boot();
		Assert.Equal(NewPlayerMenu, Screen().Replace("\r", ""));
		Assert.Empty(Engine.Errors);
		// A first start stores exactly the five start cards.
		Assert.Equal(Cards(5), ObscuredPrefs.GetString("specialCardUnlocked"));

		Run("tap Play");
		Assert.Equal("tutorial", ObscuredPrefs.GetString("gameMode"));
		// Play goes through the loader to GameScene in tutorial mode.
		Assert.Equal("GameScene", ObscuredPrefs.GetString("levelToLoad"));
	}

	[Fact]
	public void TappingAHiddenButtonChangesNothing()
	{
		Boot();
		string prefs = Run("prefs");
		// The tap reports the hidden object instead of clicking it.
		Assert.Equal("no active object: Normal\n", Run("tap Normal").Replace("\r", ""));
		Assert.Equal(NewPlayerMenu, Screen().Replace("\r", ""));
		// The prefs dump taken before the tap is unchanged, so the hidden button did nothing.
		Assert.Equal(prefs, Run("prefs"));
		Assert.Empty(Engine.Errors);
	}
}
