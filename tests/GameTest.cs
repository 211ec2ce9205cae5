// The tests' helper: each test boots the game from a fresh world, its own prefs file and a fresh
// game server, through the example's host, as a player starts it.
using System;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly StringWriter Output = new StringWriter();
	/// <summary>The game's log (Engine.Log) of this test.</summary>
	protected readonly StringWriter Log = new StringWriter();
	protected readonly Host Host;
	protected readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "test-" + Guid.NewGuid().ToString("N") + ".prefs");
	/// <summary>The controller of the run that Deal dealt.</summary>
	protected gameController gc;

	protected GameTest()
	{
		// a fresh world on this test's prefs file, for the prefs a test writes before the game starts
		Engine.Reset(1);
		Engine.PrefsPath = PrefsPath;
		Engine.Log = Log;
		GameServer.Reset();
		Host = new Host(Output);
	}

	protected void Boot(bool amazon = false, int seed = 1)
	{
		Host.Boot(PrefsPath, amazon, seed);
	}

	/// <summary>A player's saved progress (key, value pairs: a bool, an int or a string), then the game starts.</summary>
	protected void BootWith(bool amazon, params object[] prefs)
	{
		for (int i = 0; i < prefs.Length; i += 2)
			if (prefs[i + 1] is bool) ObscuredPrefs.SetBool((string)prefs[i], (bool)prefs[i + 1]);
			else if (prefs[i + 1] is int) ObscuredPrefs.SetInt((string)prefs[i], (int)prefs[i + 1]);
			else ObscuredPrefs.SetString((string)prefs[i], (string)prefs[i + 1]);
		Boot(amazon);
	}

	/// <summary>The 40 ability cards' unlock pref with the first `unlocked` of them unlocked.</summary>
	protected static string Cards(int unlocked) { return string.Join(",", Enumerable.Range(0, 40).Select(i => i < unlocked ? "1" : "0")); }

	/// <summary>The player's Google account owns the full game from now on (the game learns it by its own restore).</summary>
	protected static void OwnFullGame() { AndroidInAppPurchaseManager.SetOwnedForTest(androidStoreManager.UNLOCK); }

	/// <summary>The full game bought (already owned on the account) through the offer that the quests open; back at the main menu.</summary>
	protected void BuyFullGame()
	{
		OwnFullGame();
		Run("tap Quests", "wait 1", "tap unlockButton", "tap closeButton", "wait 1");
		Assert.True(ObscuredPrefs.GetBool("androidIsUnlocked"));
	}

	/// <summary>The run just started gets these cards as its deck before the first room is dealt; gives the size of the deck it had.</summary>
	protected int Deal(params string[] cards)
	{
		gc = Host.Find("GameController").GetComponent<gameController>();
		int size = gc.deck.Count;
		gc.deck.Clear();
		gc.deck.AddRange(cards);
		Run("wait 5");
		return size;
	}

	/// <summary>A normal run from the main menu, dealt a sword, a monster, a coin and a potion, that the player wins
	/// with 3 gold; it ends at the result book. Gives the size of the deck the game dealt.</summary>
	protected int PlayAWonRun()
	{
		Run("tap Normal");
		int size = Deal("S/4", "M/4", "D/3", "H/2");
		Run("drag @slot0 playerLeftHandButton", "drag @slot1 @playerLeftHandButton", "wait 1", "drag @slot2 playerButton",
			"drag @slot3 playerButton", "wait 4");
		return size;
	}

	/// <summary>The card lying on a slot, a hand or the backpack, as "type/value".</summary>
	protected string On(string spot)
	{
		GameObject card = Host.Find("@" + spot);
		return card == null ? null : card.GetComponent<cardData>().cardType + "/" + card.GetComponent<cardData>().amount;
	}

	protected static string Text(string path) { return GameObject.Find(path).GetComponent<tk2dTextMesh>().text; }

	protected static string Sprite(string path) { return GameObject.Find(path).GetComponent<tk2dSprite>().spriteName; }

	protected static float Volume(string track) { return GameObject.Find(track).GetComponent<AudioSource>().volume; }

	/// <summary>Runs the commands and gives what they printed.</summary>
	protected string Run(params string[] commands)
	{
		int start = Output.ToString().Length;
		foreach (string command in commands) Host.Execute(command);
		return Output.ToString().Substring(start);
	}

	protected string Screen() { return Host.Screen(); }

	/// <summary>The texts that the screen's lines containing `part` show, in the screen's order.</summary>
	protected string[] Texts(string part)
	{
		return Screen().Replace("\r", "").Split('\n').Where(l => l.Contains(part)).Select(l => l.Substring(l.IndexOf(": ") + 2)).ToArray();
	}

	public void Dispose()
	{
		File.Delete(PrefsPath);
	}
}
