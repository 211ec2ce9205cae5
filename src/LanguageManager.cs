using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Every text on screen by its key. The texts come from the file in Resources/Languages that is
/// named like the language, one "key=text" a line; lines starting with # are comments, and a
/// literal \n in a text is a line break. English is loaded on the first GetText if no language
/// was loaded before.
/// </summary>
public static class LanguageManager
{
	private static Dictionary<string, string> texts;

	public static void LoadLanguageFile(Language language)
	{
		texts = new Dictionary<string, string>();

		TextAsset file = Resources.Load("Languages/" + language) as TextAsset;

		foreach(string fileLine in file.text.Split('\n'))
		{
			string line = fileLine.TrimEnd('\r');
			int split = line.IndexOf('=');

			if(line.StartsWith("#") || split < 0)
			{
				continue;
			}

			texts[line.Substring(0, split)] = line.Substring(split + 1).Replace("\\n", "\n");
		}
	}

	/// <summary>
	/// A key the file lacks gives the key itself, so the screen shows what is missing.
	/// </summary>
	public static string GetText(string key)
	{
		if(texts == null)
		{
			LoadLanguageFile(Language.English);
		}

		string text;
		if(texts.TryGetValue(key, out text))
		{
			return text;
		}
		return key;
	}
}
