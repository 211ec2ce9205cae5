// Builds scenes and prefabs from compact tables of placeholder objects, as the engine's loader
// would build them from the missing scene files. One object a line, indented under its parent:
//   name [#tag] [!] [pos=x,y,z] [+Component ...] [Component.member=value ...]
// A name may hold spaces ("Anchor (UpperCenter)"). "!" leaves the object inactive. A value "@name" or "@a/b" is an object of the same table
// (a component of it where the member's type asks for one), "$name" a prefab of Resources,
// "a,b,c" fills a list or an array; anything else is converted to the member's type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Build makes the tree in one pass over the lines and then runs the queued member assignments,
/// which FindType, Set, Convert and Find resolve. Each call has its own lists, so '@' names are
/// looked up only among the objects of that call.
/// </summary>
public static class SceneTable
{
	static readonly Assembly[] assemblies = { typeof(GameObject).Assembly, typeof(mainController).Assembly };

	public static GameObject Build(string table)
	{
		// Each entry pairs an indent width with the object opened at it, and the last entry is the
		// nearest possible parent.
		List<KeyValuePair<int, GameObject>> stack = new List<KeyValuePair<int, GameObject>>();
		List<GameObject> built = new List<GameObject>();
		List<Action> settings = new List<Action>();
		List<GameObject> inactive = new List<GameObject>();
		foreach (string raw in table.Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			if (line.Trim().Length == 0 || line.Trim().StartsWith("//")) continue;
			int indent = line.Length - line.TrimStart().Length;
			string[] tokens = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// The name ends at the first token that starts with '#', '!' or '+' or that holds '='.
			// So 'Anchor (UpperCenter)' gives 2 words and 'carpet pos=0,1900' gives 1.
			int words = 1;
			while (words < tokens.Length && "#!+".IndexOf(tokens[words][0]) < 0 && !tokens[words].Contains("=")) words++;
			GameObject go = new GameObject(string.Join(" ", tokens, 0, words));
			while (stack.Count > 0 && stack[stack.Count - 1].Key >= indent) stack.RemoveAt(stack.Count - 1);
			// Popping every entry at the same or a deeper indent leaves the nearest shallower line
			// as the parent. SetParent is called with false, which keeps local values, so pos= is
			// relative to that parent.
			if (stack.Count > 0) go.transform.SetParent(stack[stack.Count - 1].Value.transform, false);
			stack.Add(new KeyValuePair<int, GameObject>(indent, go));
			// built keeps table order, so the first line's object is the returned root and Find
			// takes the first match.
			built.Add(go);
			foreach (string token in tokens.Skip(words))
			{
				if (token == "!") inactive.Add(go);
				else if (token.StartsWith("#")) go.tag = token.Substring(1);
				else if (token.StartsWith("+")) go.AddComponent(FindType(token.Substring(1)));
				else if (token.StartsWith("pos="))
				{
					// A missing z becomes 0, so 'pos=0,-400' gives (0, -400, 0).
					float[] v = token.Substring(4).Split(',').Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
					go.transform.localPosition = new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0f);
				}
				else
				{
					int eq = token.IndexOf('='), dot = token.IndexOf('.');
					if (eq < 0 || dot < 0 || dot > eq) throw new FormatException("bad token '" + token + "' in line: " + line);
					GameObject target = go;
					string type = token.Substring(0, dot), member = token.Substring(dot + 1, eq - dot - 1), value = token.Substring(eq + 1);
					// The component is looked up only when the action runs, so a '+' token later
					// on the same line still supplies it.
					settings.Add(() => Set(target.GetComponent(FindType(type)), member, value, built));
				}
			}
		}
		foreach (Action set in settings) set();
		foreach (GameObject go in inactive) go.SetActive(false);
		return built.Count > 0 ? built[0] : null;
	}

	public static Type FindType(string name)
	{
		foreach (Assembly a in assemblies)
		{
			// A type matches by its short or its full name, and GetTypes runs again on every
			// lookup.
			Type t = a.GetTypes().FirstOrDefault(x => x.Name == name || x.FullName == name);
			if (t != null) return t;
		}
		throw new ArgumentException("no component type " + name);
	}

	static void Set(Component component, string member, string value, List<GameObject> built)
	{
		Type owner = component.GetType();
		// Fields of any visibility are tried first, and a public property is used only when no
		// field has that name.
		FieldInfo field = owner.GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		PropertyInfo property = field == null ? owner.GetProperty(member) : null;
		if (field == null && property == null) throw new ArgumentException(owner.Name + " has no member " + member);
		Type type = field != null ? field.FieldType : property.PropertyType;
		object converted = Convert(type, value, built);
		if (field != null) field.SetValue(component, converted);
		else property.SetValue(component, converted, null);
	}

	static object Convert(Type type, string value, List<GameObject> built)
	{
		// Arrays and List<T> split the value on commas and convert each item to the element type.
		// An empty value gives an empty collection.
		if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
		{
			Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
			object[] items = value.Length == 0 ? new object[0] : value.Split(',').Select(v => Convert(element, v, built)).ToArray();
			if (type.IsArray)
			{
				Array array = Array.CreateInstance(element, items.Length);
				for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
				return array;
			}
			IList list = (IList)Activator.CreateInstance(type);
			foreach (object item in items) list.Add(item);
			return list;
		}
		if (value.StartsWith("@") || value.StartsWith("$"))
		{
			GameObject go = value.StartsWith("$") ? (GameObject)Resources.Load(value.Substring(1)) : Find(value.Substring(1), built);
			if (go == null) throw new ArgumentException("no object " + value);
			// Any other member type gets go.GetComponent(type), so an '@name' value fills a
			// component-typed field with that object's component.
			if (type == typeof(GameObject) || type == typeof(UnityEngine.Object)) return go;
			return go.GetComponent(type);
		}
		if (type == typeof(string)) return value;
		if (type.IsEnum) return Enum.Parse(type, value);
		return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}

	static GameObject Find(string path, List<GameObject> built)
	{
		string[] parts = path.Split('/');
		foreach (GameObject go in built)
		{
			Transform t = go.transform;
			bool match = go.name == parts[parts.Length - 1];
			// Each earlier path part must name the next parent up. 'monsterCard/minusButton'
			// therefore skips the minusButton under playerCard, because that button's parent has a
			// different name.
			for (int i = parts.Length - 2; i >= 0 && match; i--)
			{
				t = t.parent;
				match = t != null && t.name == parts[i];
			}
			if (match) return go;
		}
		return null;
	}
}
