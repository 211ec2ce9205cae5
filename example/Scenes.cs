// The scenes and prefabs that the engine would load from the missing scene files, as tables of
// placeholder objects (see SceneTable): each table is a const string of this class named like
// its scene or prefab. Prefabs whose content no script looks into are listed in the Blank...
// strings (one a file).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	static string Table(string name)
	{
		FieldInfo field = typeof(Scenes).GetField(name.Replace('/', '_'), BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
		return field == null ? null : (string)field.GetValue(null);
	}

	public static Action Builder(string name)
	{
		string table = Table(name);
		if (table == null) return null;
		return () => SceneTable.Build(table);
	}

	public static GameObject Prefab(string name)
	{
		string table = Table(name);
		if (table != null) return SceneTable.Build(table);
		foreach (FieldInfo blank in typeof(Scenes).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => f.Name.StartsWith("Blank")))
			if (((string)blank.GetValue(null)).Split(new[] { ' ', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries).Contains(name)) return new GameObject(name);
		return null;
	}
}
