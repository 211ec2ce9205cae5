/*
 * Keeps persistent game counters in ObscuredPrefs. Each call adds one to the total played, to
 * either the total won or lost, and to per-type counters, then saves.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class statisticTracker
{
	public statisticTracker() 
	{
	}
	
	public static void UpdateStatistic(string type, bool isWin)
	{
		// Per-type keys are built by prefixing type, so type "x" updates xGamesPlayed and then
		// xGamesWon or xGamesLost.
		ObscuredPrefs.SetInt("totalGamesPlayed", ObscuredPrefs.GetInt("totalGamesPlayed") + 1);

		if (isWin)
		{
			ObscuredPrefs.SetInt("totalGamesWon", ObscuredPrefs.GetInt("totalGamesWon") + 1);
			ObscuredPrefs.SetInt(type + "GamesPlayed", ObscuredPrefs.GetInt(type + "GamesPlayed") + 1);
			ObscuredPrefs.SetInt(type + "GamesWon", ObscuredPrefs.GetInt(type + "GamesWon") + 1);
		}
		else
		{
			ObscuredPrefs.SetInt("totalGamesLost", ObscuredPrefs.GetInt("totalGamesLost") + 1);
			ObscuredPrefs.SetInt(type + "GamesPlayed", ObscuredPrefs.GetInt(type + "GamesPlayed") + 1);
			ObscuredPrefs.SetInt(type + "GamesLost", ObscuredPrefs.GetInt(type + "GamesLost") + 1);
		}

		ObscuredPrefs.Save();
	}
}
