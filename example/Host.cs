// The host's part of the engine: boots the game as the engine would (the boot scene, whose
// mainController loads StartScene), steps the frames, delivers the player's taps, drags, long
// presses, keys and typing, and shows the screen as text. The game server's stand-in runs beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class Host
{
	public const float SettleSeconds = 2f;
	readonly TextWriter output;
	GameObject held;

	public Host(TextWriter output) { this.output = output; }

	/// <summary>A fresh world on this prefs file, the server started, the boot scene loaded.</summary>
	public void Boot(string prefsPath, bool amazon = false, int? seed = null)
	{
		Engine.Reset(seed);
		Engine.PrefsPath = prefsPath;
		Engine.SceneBuilder = Scenes.Builder;
		Engine.PrefabProvider = Scenes.Prefab;
		Engine.ServerAddress = GameServer.Start();
		// the platform the game was built for
		ObscuredPrefs.SetBool("isAmazon", amazon);
		Engine.LoadFirstScene("Boot");
		Settle();
	}

	public void Settle() { Engine.Run(SettleSeconds); }

	/// <summary>Runs one command line; false once the game has quit.</summary>
	public bool Execute(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return true;
		int errors = Engine.Errors.Count;
		if (held != null && words[0] != "show" && words[0] != "prefs")
		{
			// the finger of the last long press is lifted
			FingerGestures.SimulateFingerUp(held);
			held = null;
			Settle();
		}
		switch (words[0] + "/" + words.Length)
		{
		case "tap/2": Tap(words[1]); break;
		case "drag/3": Drag(words[1], words[2]); break;
		case "hold/2": Hold(words[1]); break;
		case "key/2":
			if (words[1] == "escape") Engine.PressKey(KeyCode.Escape);
			else output.WriteLine("unknown key: " + words[1]);
			break;
		case "type/3": Type(words[1], words[2]); break;
		case "type/2": Type(words[1], ""); break;
		case "wait/2":
			float seconds;
			if (float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)) Engine.Run(seconds);
			else output.WriteLine("not a number of seconds: " + words[1]);
			break;
		case "show/1": output.Write(Screen()); break;
		case "prefs/1": output.Write(File.Exists(Engine.PrefsPath) ? File.ReadAllText(Engine.PrefsPath) : ""); break;
		case "quit/1": return false;
		default: output.WriteLine("unknown command: " + line.Trim()); return true;
		}
		if (words[0] != "show" && words[0] != "prefs" && words[0] != "wait") Settle();
		foreach (string error in Engine.Errors.Skip(errors)) output.WriteLine("error: " + error.Split('\n')[0]);
		return !Engine.QuitRequested;
	}

	/// <summary>An active object by name or path; "name#2" is the second of that name; "@name" is the card lying on that object.</summary>
	public GameObject Find(string name)
	{
		GameObject found;
		if (name.StartsWith("@"))
		{
			GameObject spot = Find(name.Substring(1));
			found = spot == null ? null : GameObject.FindGameObjectsWithTag("card").Where(c => c != spot)
				.OrderBy(c => Vector2.Distance(c.transform.position, spot.transform.position))
				.FirstOrDefault(c => Vector2.Distance(c.transform.position, spot.transform.position) < 60f);
		}
		else if (name.Contains("#"))
		{
			string[] parts = name.Split('#');
			int index;
			GameObject[] all = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == parts[0]).ToArray();
			found = int.TryParse(parts[1], out index) && index >= 1 && index <= all.Length ? all[index - 1] : null;
		}
		else found = GameObject.Find(name);
		if (found == null) output.WriteLine("no active object: " + name);
		return found;
	}

	void Tap(string name)
	{
		GameObject target = Find(name);
		if (target == null) return;
		FingerGestures.SimulateTap(target);
		tk2dUIItem item = target.GetComponent<tk2dUIItem>();
		if (item != null && target) item.SimulateClick();
	}

	void Drag(string from, string to)
	{
		GameObject a = Find(from), b = Find(to);
		if (a != null && b != null) FingerGestures.SimulateDrag(a, b);
	}

	void Hold(string name)
	{
		held = Find(name);
		if (held != null) FingerGestures.SimulateLongPress(held);
	}

	void Type(string name, string text)
	{
		GameObject target = Find(name);
		if (target == null) return;
		tk2dUITextInput input = target.GetComponent<tk2dUITextInput>();
		if (input == null) output.WriteLine("no text input: " + name);
		else input.Text = text;
	}

	/// <summary>The screen as text: the scene, each card's picture, then every shown text mesh's text by object path.</summary>
	public string Screen()
	{
		StringBuilder sb = new StringBuilder();
		GameObject scene = GameObject.FindGameObjectWithTag("scene");
		sb.AppendLine("scene: " + (scene == null ? "-" : scene.name));
		foreach (GameObject card in GameObject.FindGameObjectsWithTag("card"))
		{
			tk2dSprite sprite = card.GetComponent<tk2dSprite>();
			if (sprite != null) sb.AppendLine(Path(card.transform) + " [" + sprite.spriteName + "]");
		}
		foreach (tk2dTextMesh mesh in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>())
		{
			if (string.IsNullOrEmpty(mesh.text) || mesh.color.a <= 0f) continue;
			sb.AppendLine(Path(mesh.transform) + ": " + mesh.text.Replace("\n", " / "));
		}
		return sb.ToString();
	}

	public static string Path(Transform t)
	{
		string path = t.name;
		for (Transform p = t.parent; p != null; p = p.parent) path = p.name + "/" + path;
		return path;
	}
}
