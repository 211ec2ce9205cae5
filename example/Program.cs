// The start: boots the game headless and reads the player's commands, one a line, from a file
// named on the command line or from standard input. Options: --amazon (the Amazon build),
// --prefs FILE (default game.prefs here), --seed N (the engine's random seed), --message DATE TEXT
// (the game server's announcement: a date the player has not seen shows the text once), --rate
// RATED|REMIND|DECLINED (the player's answer to the rate pop-up; REMIND unless given).
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string prefs = "game.prefs", script = null;
		bool amazon = false;
		int? seed = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--amazon") amazon = true;
			else if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
			else if (args[i] == "--seed" && i + 1 < args.Length) seed = int.Parse(args[++i]);
			else if (args[i] == "--rate" && i + 1 < args.Length) AndroidRateUsPopUp.answer = (AndroidDialogResult)Enum.Parse(typeof(AndroidDialogResult), args[++i]);
			else if (args[i] == "--message" && i + 2 < args.Length) { GameServer.MessageDate = args[++i]; GameServer.Message = args[++i]; }
			else script = args[i];
		}
		Engine.Log = Console.Error;
		Host host = new Host(Console.Out);
		host.Boot(Path.GetFullPath(prefs), amazon, seed);
		TextReader input = script == null ? Console.In : new StreamReader(script);
		string line;
		while ((line = input.ReadLine()) != null)
			if (!host.Execute(line)) break;
		GameServer.Stop();
		return 0;
	}
}
