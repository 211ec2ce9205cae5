// The tests' helper: each test boots the game from a fresh world, its own prefs file and a fresh
// game server, through the example's host, as a player starts it.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly StringWriter Output = new StringWriter();
	protected readonly Host Host;
	protected readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "test-" + Guid.NewGuid().ToString("N") + ".prefs");

	protected GameTest()
	{
		Engine.Log = TextWriter.Null;
		GameServer.Reset();
		Host = new Host(Output);
	}

	protected void Boot(bool amazon = false, int seed = 1)
	{
		Host.Boot(PrefsPath, amazon, seed);
	}

	/// <summary>Runs the commands and gives what they printed.</summary>
	protected string Run(params string[] commands)
	{
		int start = Output.ToString().Length;
		foreach (string command in commands) Host.Execute(command);
		return Output.ToString().Substring(start);
	}

	protected string Screen() { return Host.Screen(); }

	public void Dispose()
	{
		File.Delete(PrefsPath);
	}
}
