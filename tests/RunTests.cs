// A normal dungeon run on the game table, started from the main menu, and the rules of the
// cards where they branch. The deck is shuffled with an unseeded System.Random, so each test
// puts the cards it needs on top of the deck before the first room is dealt.
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class RunTests : GameTest
{
	// A player who has begun the tutorial once taps Normal; the given cards are dealt first.
	void Normal(params string[] cards)
	{
		BootWith(false, "tutrialDone", true);
		Run("tap Normal");
		Assert.Equal(49, Deal(cards));
	}

	static string Hp() { return Text("playerCard/numberTop"); }

	static string Gold() { return Text("playerCard/numberGold"); }

	[Fact]
	public void ANormalRunFromTheMenuEndsInTheResultBook()
	{
		BootWith(false, "tutrialDone", true);
		Assert.Equal(49, PlayAWonRun());
		Assert.Contains("resultMenu/score: You won with 3 gold", Screen());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AMonsterOnTheHeroHurtsHimUnlessReflectedAndKillsHimAtZero()
	{
		Normal("reflect", "M/5", "M/10", "M/9");
		Run("drag @slot0 playerLeftHandButton", "drag @playerLeftHandButton playerButton");
		Assert.NotNull(GameObject.Find("playerCard/reflect"));
		Run("drag @slot1 playerButton");
		Assert.Equal("13/13", Hp());
		Assert.Null(GameObject.Find("playerCard/reflect"));
		Run("drag @slot2 playerButton");
		Assert.Equal("3/13", Hp());
		Run("drag @slot3 playerButton", "wait 6");
		Assert.Contains("resultMenu/score: You died", Screen());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ASwordInEitherHandHitsAMonsterOnTheTableOrInTheBackpack()
	{
		Normal("S/3", "steal", "S/5", "M/7", "M/9", "C/4", "H/2");
		Run("drag @slot0 playerLeftHandButton", "drag @playerLeftHandButton @slot3");
		Assert.Equal("M/4", On("slot3"));
		Assert.Null(On("playerLeftHandButton"));
		// steal puts the top card of the deck, M/9, into the backpack
		Run("drag @slot1 playerLeftHandButton", "drag @playerLeftHandButton playerButton");
		Assert.Equal("M/9", On("playerEquipHandButton"));
		Run("drag @slot2 playerRightHandButton", "drag @playerRightHandButton @playerEquipHandButton");
		Assert.Equal("M/4", On("playerEquipHandButton"));
		// a shield without bash does not attack: it goes back to its hand
		Run("drag @slot0 playerRightHandButton", "drag @playerRightHandButton @playerEquipHandButton");
		Assert.Equal("M/4", On("playerEquipHandButton"));
		Assert.Equal("C/4", On("playerRightHandButton"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AShieldInHandBlocksAMonsterAndBreaksOnABiggerOne()
	{
		Normal("C/6", "M/4", "M/5", "M/8");
		Run("drag @slot1 playerLeftHandButton");
		Assert.Equal("M/4", On("slot1"));
		Assert.Null(On("playerLeftHandButton"));
		Run("drag @slot0 playerRightHandButton", "drag @slot1 playerRightHandButton");
		Assert.Equal("C/2", On("playerRightHandButton"));
		Assert.Equal("13/13", Hp());
		Run("drag @slot2 playerRightHandButton");
		Assert.Null(On("playerRightHandButton"));
		Assert.Equal("10/13", Hp());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PotionsHealCoinsPayAndTheShopBuysWhatIsNoMonster()
	{
		Normal("M/5", "H/3", "D/4", "S/6", "H/9", "M/2", "sap", "M/3");
		Run("drag @slot0 playerButton", "drag @slot3 discard");
		Assert.Equal("6", Gold());
		// the room is down to one card: the next one is dealt around it
		Run("drag @slot1 playerButton", "wait 1");
		Assert.Equal("11/13", Hp());
		Run("drag @slot2 playerButton");
		Assert.Equal("10", Gold());
		// a potion heals no further than the maximum
		Run("drag @slot0 playerRightHandButton");
		Assert.Equal("13/13", Hp());
		Run("drag @slot1 discard");
		Assert.Equal("M/2", On("slot1"));
		Run("drag @slot3 discard");
		Assert.Null(On("slot3"));
		Assert.Equal("10", Gold());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SkippingARoomCostsHealthAndIsRefusedOnceACardWasTaken()
	{
		Normal("M/2", "S/3", "C/4", "H/5", "D/2", "D/3", "D/4", "D/5");
		Run("tap deckButton", "wait 2");
		Assert.Equal("8/13", Hp());
		Assert.Equal("%-7", Text("textDeck"));
		Assert.Equal(new[] { "M/2", "S/3", "C/4", "H/5" }, gc.deck.ToArray());
		Run("drag @slot0 playerButton", "tap deckButton");
		Assert.Equal("8/13", Hp());
		Assert.Equal("D/3", On("slot1"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AbilityCardsActOnTheHeroACardInHandOrACardOfTheRoom()
	{
		Normal("stab", "sap", "buff", "M/5", "S/4", "M/9", "H/2", "M/3", "D/2", "D/3", "D/4");
		// a long press shows what the card does
		GameObject.Find("GameController").SendMessage("OnLongPress", new LongPressGesture { Selection = Host.Find("@slot0"), State = GestureRecognitionState.Ended });
		Engine.Run(1f);
		Assert.Contains("tooltip/text: Drag onto your hero: / stabs a random monster", Screen());
		// a second press while the first tooltip fades shows a new one, and letting go removes both
		GameObject stab = Host.Find("@slot0");
		FingerGestures.SimulateFingerUp(stab);
		Engine.Run(0.2f);
		GameObject.Find("GameController").SendMessage("OnLongPress", new LongPressGesture { Selection = stab, State = GestureRecognitionState.Ended });
		Engine.Run(1f);
		Assert.Contains("tooltip/text: Drag onto your hero", Screen());
		FingerGestures.SimulateFingerUp(stab);
		Engine.Run(1f);
		Assert.Null(GameObject.Find("tooltip"));
		// stab hits the room's one monster for 5
		Run("drag @slot0 playerLeftHandButton", "drag @playerLeftHandButton playerButton", "wait 2");
		Assert.Null(On("slot3"));
		// buff raises the sword in the other hand by 3
		Run("drag @slot2 playerLeftHandButton", "drag @slot0 playerRightHandButton", "drag @playerLeftHandButton @playerRightHandButton");
		Assert.Equal("S/7", On("playerRightHandButton"));
		// sap sends a card of the room to the bottom of the deck
		Run("drag @slot1 playerLeftHandButton", "drag @playerLeftHandButton @slot2", "wait 2");
		Assert.Equal(new[] { "D/4", "M/9" }, gc.deck.ToArray());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ABuffOnAnAbilityCardWithoutValueGoesBackToItsHand()
	{
		Normal("buff", "sap", "M/2", "sap", "M/3", "M/4", "M/5", "M/6");
		Run("drag @slot1 playerLeftHandButton", "drag @slot0 playerRightHandButton", "drag @playerRightHandButton @playerLeftHandButton");
		Assert.Equal("buff/3", On("playerRightHandButton"));
		Run("drag @playerRightHandButton @slot3");
		Assert.Equal("buff/3", On("playerRightHandButton"));
		Assert.True(gc.canTap);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ChaosDealsTheHealthAndTheRoomsValuesOutAgain()
	{
		ObscuredPrefs.SetBool("tutrialDone", true);
		Boot(false, 2);
		Run("tap Normal");
		Deal("chaos", "M/5", "S/2", "C/7", "M/6", "M/2", "M/3", "M/4");
		Run("drag @slot0 playerLeftHandButton", "drag @playerLeftHandButton playerButton", "wait 3");
		// this run's draw leaves the hero his own health
		Assert.Equal("13/13", Hp());
		Assert.Equal(new[] { "M/2", "S/7", "C/5" }, new[] { On("slot1"), On("slot2"), On("slot3") });
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AfterDoomTheEmptiedHandsTakeCardsAgain()
	{
		Normal("doom", "S/3", "C/4", "H/2", "S/5", "M/3", "M/2", "D/4", "M/9");
		Run("drag @slot1 playerLeftHandButton", "drag @slot0 playerRightHandButton", "drag @playerRightHandButton playerButton", "wait 3");
		Assert.Equal("1/13", Hp());
		Run("drag @slot0 playerLeftHandButton");
		Assert.Equal("S/5", On("playerLeftHandButton"));
		Assert.Empty(Engine.Errors);
	}
}
