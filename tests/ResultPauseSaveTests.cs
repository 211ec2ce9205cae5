// The result book, the pause menu, and a run left mid-way and resumed, from the main menu.
using System;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class ResultPauseSaveTests : GameTest
{
	readonly StringWriter log = new StringWriter();
	gameController gc;

	// A player past the tutorial, with the prefs `arrange` sets, taps Normal; the cards are dealt first.
	void Normal(Action arrange, params string[] cards)
	{
		Engine.Reset(1);
		Engine.PrefsPath = PrefsPath;
		ObscuredPrefs.SetBool("tutrialDone", true);
		if (arrange != null) arrange();
		Boot();
		Engine.Log = log;
		Run("tap Normal");
		gc = Host.Find("GameController").GetComponent<gameController>();
		gc.deck.Clear();
		gc.deck.AddRange(cards);
		Run("wait 5");
	}

	[Fact]
	public void Explore()
	{
		Normal(null, "S/10", "S/10", "S/10", "D/10", "S/10", "S/10", "S/10");
		Run("drag @slot0 discard", "drag @slot1 discard", "drag @slot2 discard", "wait 1");
		Console.WriteLine(Screen());
		Run("drag @slot0 discard", "drag @slot1 discard", "drag @slot2 discard", "drag @slot3 playerButton", "wait 8");
		Console.WriteLine(Screen());
		Run("tap btnTweet", "wait 1");
		Console.WriteLine(log.ToString());
		Console.WriteLine(string.Join("\n", Engine.Errors));
	}
}
