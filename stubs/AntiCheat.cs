// Stands in for CodeStage's Anti-Cheat Toolkit: ObscuredPrefs keeps its values through the
// engine's PlayerPrefs, in plain values (a bool as the int 0 or 1); the encryption that the
// toolkit adds is not needed here. Only the calls the scripts make.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		public static string GetString(string key) { return PlayerPrefs.GetString(key, ""); }
		public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
		public static int GetInt(string key) { return PlayerPrefs.GetInt(key, 0); }
		public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
		public static bool GetBool(string key) { return PlayerPrefs.GetInt(key, 0) == 1; }
		public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
		public static void Save() { PlayerPrefs.Save(); }
	}
}
