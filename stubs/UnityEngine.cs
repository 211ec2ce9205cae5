// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): a headless world that
// really runs the game's scripts. Objects, components and their messages, coroutines, the frame
// loop at a fixed step, transforms and math, PlayerPrefs in a file, scenes and Resources through
// the host, placeholders for the missing scene content, input, WWW and Ping through the network
// setting. Nothing is drawn or played. Written from the scripts' calls; the host is example/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	/// <summary>The host's side of the engine: settings, the world, the frame loop.</summary>
	public static class Engine
	{
		public static float FrameTime = 1f / 30f;
		/// <summary>Gives the builder of a named scene, or null for a name the host does not know.</summary>
		public static Func<string, Action> SceneBuilder;
		/// <summary>Builds the host's prefab (asset) of a name, or gives null.</summary>
		public static Func<string, GameObject> PrefabProvider;
		/// <summary>The game server's address on this machine ("http://127.0.0.1:port"); null: no network.</summary>
		public static string ServerAddress;
		public static string PrefsPath = "prefs.txt";
		public static string ResourcesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
		public static int ScreenWidth = 640, ScreenHeight = 1136;
		public static TextWriter Log = Console.Out;
		public static readonly List<string> Errors = new List<string>();
		public static bool QuitRequested;
		/// <summary>Raised by Reset, so that the plugins' stand-ins forget the last world's state.</summary>
		public static event Action WorldReset;

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<KeyValuePair<float, Object>> timedDestroys = new List<KeyValuePair<float, Object>>();
		internal static List<Action> nextFrame = new List<Action>();
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static int deferring, building;
		internal static List<GameObject> created;

		/// <summary>A fresh world: no objects, time 0, prefs read again from PrefsPath.</summary>
		public static void Reset(int? seed = null)
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear(); behaviours.Clear(); pendingStart.Clear(); coroutines.Clear(); invokes.Clear();
			destroyQueue.Clear(); timedDestroys.Clear(); nextFrame.Clear(); assets.Clear(); keys.Clear();
			created = null; deferring = 0; building = 0; Errors.Clear(); QuitRequested = false;
			Time.time = 0f; Time.deltaTime = 0f; Time.timeScale = 1f; Time.frameCount = 0;
			PlayerPrefs.cache = null;
			Random.InitState(seed ?? Environment.TickCount);
			if (WorldReset != null) WorldReset();
		}

		/// <summary>Builds a scene at once, as the engine loads the first scene.</summary>
		public static bool LoadFirstScene(string name)
		{
			Action build = SceneBuilder == null ? null : SceneBuilder(name);
			if (build == null) return false;
			BuildScene(build);
			return true;
		}

		public static void PressKey(KeyCode key) { keys.Add(key); }

		/// <summary>Runs a plugin's callback at the start of the next frame, as a device's answer arrives.</summary>
		internal static void Later(Action callback) { nextFrame.Add(callback); }

		public static void Run(float seconds)
		{
			int frames = Mathf.CeilToInt(seconds / FrameTime - 0.001f);
			for (int i = 0; i < frames && !QuitRequested; i++) Step();
		}

		/// <summary>One frame: Start, FixedUpdate, Update, coroutines and invokes, LateUpdate, end of frame.</summary>
		public static void Step()
		{
			Time.frameCount++;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.unscaledTime += FrameTime;
			List<Action> actions = nextFrame; nextFrame = new List<Action>();
			foreach (Action a in actions) Guard(a);
			foreach (MonoBehaviour mb in pendingStart.ToArray())
			{
				if (mb.destroyed || mb.started) { pendingStart.Remove(mb); continue; }
				if (!mb.isActiveAndEnabled) continue;
				mb.started = true; pendingStart.Remove(mb);
				Message(mb, "Start", null);
			}
			// FixedUpdate runs exactly once per frame, right before Update. Unity instead runs it
			// zero or more times per frame on its own fixed timestep. So a script that counts
			// FixedUpdate calls sees one per Step here.
			Broadcast("FixedUpdate");
			Broadcast("Update");
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.Ready()) c.Step();
			foreach (InvokeEntry e in invokes.ToArray())
			{
				if (e.owner.destroyed) { invokes.Remove(e); continue; }
				if (Time.time < e.due || !e.owner.isActiveAndEnabled) continue;
				if (e.rate > 0f) e.due += e.rate; else invokes.Remove(e);
				Message(e.owner, e.method, null);
			}
			Broadcast("LateUpdate");
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.wait is WaitForEndOfFrame) c.Step();
			coroutines.RemoveAll(c => c.done);
			foreach (KeyValuePair<float, Object> t in timedDestroys.ToArray())
				if (Time.time >= t.Key) { timedDestroys.Remove(t); destroyQueue.Add(t.Value); }
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0]; destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
			keys.Clear();
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Message(mb, message, null);
		}

		internal static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Report(e); }
		}

		internal static void Report(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Errors.Add(e.ToString());
			Log.WriteLine("Exception: " + e);
		}

		static readonly Dictionary<(Type, string, bool), MethodInfo> methodCache = new Dictionary<(Type, string, bool), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, bool withArg)
		{
			(Type, string, bool) key = (type, name, withArg);
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				MethodInfo[] ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
				found = ms.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? ms.FirstOrDefault();
			}
			methodCache[key] = found;
			return found;
		}

		/// <summary>Calls a message method by name; a method that gives an IEnumerator runs as a coroutine.</summary>
		internal static bool Message(MonoBehaviour mb, string name, object arg, bool withArg = false)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, withArg);
			if (m == null) return false;
			try
			{
				object[] args = m.GetParameters().Length == 1 ? new object[] { arg } : new object[0];
				object result = m.Invoke(mb, args);
				if (result is IEnumerator && !mb.destroyed) mb.StartCoroutine((IEnumerator)result);
			}
			catch (Exception e) { Report(e); }
			return true;
		}

		internal static void BuildScene(Action build)
		{
			List<GameObject> made = Build(build);
			foreach (GameObject go in made) if (go.transform.parent == null) RefreshActivation(go);
		}

		/// <summary>Runs a host builder: its objects are placeholders, and the game's unset public fields are filled.</summary>
		internal static List<GameObject> Build(Action build)
		{
			List<GameObject> outer = created;
			created = new List<GameObject>();
			deferring++; building++;
			try { build(); }
			finally
			{
				building--;
				foreach (GameObject go in created.ToArray())
					foreach (Component c in go.components.ToArray()) FillUnsetFields(c);
				deferring--;
			}
			List<GameObject> made = created;
			created = outer;
			if (outer != null) outer.AddRange(made);
			return made;
		}

		internal static bool IsEngineType(Type t) { return t.Assembly == typeof(Engine).Assembly; }

		/// <summary>What the engine's loader gives a public field that the missing scene data would have set.</summary>
		static void FillUnsetFields(Component c)
		{
			if (IsEngineType(c.GetType())) return;
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.IsInitOnly || f.IsNotSerialized || f.GetValue(c) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(c, "");
				else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
				else if (t == typeof(GameObject) || ((t == typeof(Transform) || typeof(Component).IsAssignableFrom(t)) && IsEngineType(t) && !t.IsAbstract))
				{
					building++;
					GameObject child = new GameObject(f.Name);
					building--;
					child.transform.SetParent(c.transform, false);
					if (t == typeof(GameObject)) f.SetValue(c, child);
					else f.SetValue(c, child.GetComponent(t));
				}
			}
		}

		/// <summary>Brings the activation messages of a subtree up to date (Awake, OnEnable, OnDisable).</summary>
		internal static void RefreshActivation(GameObject go)
		{
			if (deferring > 0 || go.destroyed || go.isAsset) return;
			bool now = go.activeInHierarchy;
			if (now != go.wasActive)
			{
				go.wasActive = now;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null) continue;
					if (now) Activate(mb);
					else
					{
						if (mb.awoken && mb.enabled) Message(mb, "OnDisable", null);
						mb.StopAllCoroutines();
					}
					if (go.destroyed || go.wasActive != now) return;
				}
			}
			foreach (Transform child in go.transform.children.ToArray()) RefreshActivation(child.gameObject);
		}

		internal static void Activate(MonoBehaviour mb)
		{
			if (mb.destroyed) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Message(mb, "Awake", null);
				if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			}
			if (mb.enabled) Message(mb, "OnEnable", null);
			if (!mb.started && !pendingStart.Contains(mb)) pendingStart.Add(mb);
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.destroyed = true;
				go.transform.destroyed = true;
				objects.Remove(go);
				return;
			}
			Component comp = o as Component;
			if (comp != null)
			{
				if (comp is Transform) return;
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null)
				{
					if (mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy) Message(mb, "OnDisable", null);
					if (mb.awoken) Message(mb, "OnDestroy", null);
					mb.StopAllCoroutines();
					behaviours.Remove(mb);
					pendingStart.Remove(mb);
					invokes.RemoveAll(e => e.owner == mb);
				}
				comp.gameObject.components.Remove(comp);
				comp.gameObject.removed.Add(comp.GetType());
			}
			o.destroyed = true;
		}

		internal static Object LoadAsset(string path)
		{
			Object asset;
			if (assets.TryGetValue(path, out asset) && asset != null) return asset;
			asset = null;
			if (PrefabProvider != null)
			{
				GameObject prefab = null;
				List<GameObject> made = Build(() => { prefab = PrefabProvider(path); });
				foreach (GameObject go in made) { go.isAsset = true; objects.Remove(go); }
				if (created != null) created.RemoveAll(made.Contains);
				asset = prefab;
			}
			if (asset == null && path.StartsWith("sound/")) asset = new AudioClip { name = Path.GetFileName(path) };
			if (asset == null && Directory.Exists(Path.GetDirectoryName(Path.Combine(ResourcesPath, path))))
			{
				string file = Directory.GetFiles(Path.GetDirectoryName(Path.Combine(ResourcesPath, path)), Path.GetFileName(path) + ".*").FirstOrDefault();
				if (file != null) asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			}
			if (asset != null) assets[path] = asset;
			return asset;
		}

		/// <summary>The URL with its scheme, host and port replaced by the server setting.</summary>
		internal static string Redirect(string url)
		{
			int scheme = url.IndexOf("://", StringComparison.Ordinal);
			int slash = scheme < 0 ? -1 : url.IndexOf('/', scheme + 3);
			string rest = slash < 0 ? "/" : url.Substring(slash);
			return ServerAddress == null ? null : ServerAddress.TrimEnd('/') + rest;
		}
	}

	internal class InvokeEntry
	{
		public MonoBehaviour owner; public string method; public float due, rate;
	}

	public class Object
	{
		internal bool destroyed;
		string objectName = "";
		static int nextId = 1;
		readonly int id = nextId++;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object other) { return other == null ? destroyed : ReferenceEquals(this, other); }
		public override int GetHashCode() { return id; }

		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (Dead(a) || Dead(b)) return Dead(a) && Dead(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj) { if (obj != null && !Engine.destroyQueue.Contains(obj)) Engine.destroyQueue.Add(obj); }
		public static void Destroy(Object obj, float t)
		{
			if (obj != null) Engine.timedDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
		}
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		public static Object Instantiate(Object original) { return Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }

		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<Object, Object>(), original.GetType(), typeof(Object));
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			Engine.deferring++;
			GameObject clone;
			try
			{
				clone = CloneTree(source, null, map);
				foreach (KeyValuePair<Object, Object> pair in map.ToArray())
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyComponent((Component)pair.Key, (Component)pair.Value, map);
			}
			finally { Engine.deferring--; }
			clone.name = source.name + "(Clone)";
			clone.transform.localPosition = position ?? source.transform.position;
			clone.transform.localRotation = rotation ?? source.transform.rotation;
			Engine.RefreshActivation(clone);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.placeholder = source.placeholder;
			go.removed.UnionWith(source.removed);
			go.tag = source.tag;
			go.layer = source.layer;
			go.activeFlag = source.activeFlag;
			map[source] = go;
			map[source.transform] = go.transform;
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
				if (!(c is Transform)) map[c] = go.AddComponent(c.GetType());
			foreach (Transform child in source.transform.children) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyComponent(Component from, Component to, Dictionary<Object, Object> map)
		{
			Type stop = from is MonoBehaviour ? typeof(MonoBehaviour) : from is Behaviour ? typeof(Behaviour) : typeof(Component);
			CopyFields(from, to, map, from.GetType(), stop);
			if (from is Behaviour) ((Behaviour)to).enabledFlag = ((Behaviour)from).enabledFlag;
		}

		/// <summary>Copies what the engine serializes: the game's public fields, a stand-in's own fields too.</summary>
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, Type type, Type stop)
		{
			bool own = !Engine.IsEngineType(type);
			for (Type t = type; t != null && t != stop; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || (own && !f.IsPublic)) continue;
					object value = f.GetValue(from);
					if (value == null) { f.SetValue(to, null); continue; }
					object copy;
					if (Serialized(f.FieldType, value, map, out copy)) f.SetValue(to, copy);
				}
			}
		}

		static bool Serialized(Type type, object value, Dictionary<Object, Object> map, out object copy)
		{
			copy = value;
			if (value is Object)
			{
				Object mapped;
				if (map.TryGetValue((Object)value, out mapped)) copy = mapped;
				return true;
			}
			if (type.IsValueType || value is string) return true;
			if (type.IsArray)
			{
				Array a = (Array)value;
				Array b = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { object e; Serialized(type.GetElementType(), a.GetValue(i), map, out e); b.SetValue(e, i); }
				copy = b;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) { object e; Serialized(type.GetGenericArguments()[0], item, map, out e); list.Add(e); }
				copy = list;
				return true;
			}
			return false;
		}

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true, wasActive, placeholder, isAsset, keep;
		// components the scripts destroyed: the missing art no longer carries them
		internal readonly HashSet<Type> removed = new HashSet<Type>();
		readonly Transform trans;
		string tagName = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			placeholder = Engine.building > 0;
			trans = new Transform();
			trans.go = this;
			components.Add(trans);
			Engine.objects.Add(this);
			if (Engine.created != null) Engine.created.Add(this);
			wasActive = Engine.deferring == 0;
			foreach (Type t in types) AddComponent(t);
		}

		public Transform transform { get { return trans; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get { return tagName; } set { tagName = value; } }
		public int layer { get; set; }
		public bool CompareTag(string t) { return tagName == t; }
		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy
		{
			get { return !isAsset && !destroyed && activeFlag && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			activeFlag = value;
			Engine.RefreshActivation(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return trans;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Engine.behaviours.Add(mb);
				if (wasActive && Engine.deferring == 0) Engine.Activate(mb);
			}
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		/// <summary>
		/// Unity gives null for a component the object lacks. Here, on a placeholder, a missing
		/// engine-assembly component is added and returned instead. Only a type recorded in
		/// removed, because the scripts destroyed it, still gives null.
		/// </summary>
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			// the missing art would have carried the engine's and plugins' components
			if (placeholder && typeof(Component).IsAssignableFrom(type) && Engine.IsEngineType(type) && !type.IsAbstract && !removed.Contains(type))
				return AddComponent(type);
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in components) if (c.GetType().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(trans, found, includeInactive);
			return found.ToArray();
		}
		static void Collect<T>(Transform t, List<T> found, bool includeInactive)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			found.AddRange(t.gameObject.components.OfType<T>());
			foreach (Transform child in t.children) Collect(child, found, includeInactive);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
					received |= Engine.Message(mb, methodName, value, value != null);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Engine.Log.WriteLine("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.objects)
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--)
				{
					t = t.parent;
					match = t != null && t.name == parts[i];
				}
				if (match && (!name.StartsWith("/") || t.parent == null)) return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.objects.Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) { return go.tag == t; }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb == null || !mb.awoken || destroyed || !go.activeInHierarchy) return;
				if (value) Engine.Activate(mb);
				else Engine.Message(mb, "OnDisable", null);
			}
		}
		public bool isActiveAndEnabled { get { return enabledFlag && !destroyed && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Start(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value != null);
			if (m == null) { Engine.Log.WriteLine("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			object[] args = m.GetParameters().Length == 1 ? new object[] { value } : new object[0];
			return Start((IEnumerator)m.Invoke(this, args), methodName);
		}

		Coroutine Start(IEnumerator routine, string methodName)
		{
			if (!gameObject.activeInHierarchy)
			{
				Engine.Log.WriteLine("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = this, routine = routine, methodName = methodName };
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.coroutines) if (c.owner == this && c.methodName == methodName) c.Stop();
		}
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in Engine.coroutines) if (c.owner == this && c.routine == routine) c.Stop();
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.coroutines) if (c.owner == this) c.Stop();
		}

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add(new InvokeEntry { owner = this, method = methodName, due = Time.time + time, rate = repeatRate });
		}
		public void CancelInvoke() { Engine.invokes.RemoveAll(e => e.owner == this); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(e => e.owner == this && e.method == methodName); }
		public bool IsInvoking(string methodName) { return Engine.invokes.Any(e => e.owner == this && e.method == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal object wait;
		internal float until;
		internal int frame;
		readonly List<Coroutine> waiters = new List<Coroutine>();

		internal void Stop() { done = true; }

		internal bool Ready()
		{
			if (owner.destroyed || !owner.gameObject.activeInHierarchy) { done = true; return false; }
			if (wait is WaitForSeconds) return Time.frameCount > frame && Time.time >= until - 0.00001f;
			if (wait is WaitForEndOfFrame) return false;
			if (wait is Coroutine) return ((Coroutine)wait).done;
			if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
			if (wait is WWW) return ((WWW)wait).isDone;
			return Time.frameCount > frame;
		}

		internal void Step()
		{
			if (done) return;
			try
			{
				if (!routine.MoveNext()) { Finish(); return; }
			}
			catch (Exception e)
			{
				Engine.Report(e);
				Finish();
				return;
			}
			wait = routine.Current;
			frame = Time.frameCount;
			if (wait is WaitForSeconds) until = Time.time + ((WaitForSeconds)wait).seconds;
			else if (wait is IEnumerator)
			{
				Coroutine child = new Coroutine { owner = owner, routine = (IEnumerator)wait };
				Engine.coroutines.Add(child);
				wait = child;
				child.Step();
			}
			if (wait is Coroutine && !((Coroutine)wait).done) ((Coroutine)wait).waiters.Add(this);
		}

		void Finish()
		{
			done = true;
			foreach (Coroutine w in waiters.ToArray())
				if (!w.done && w.wait == this && !w.owner.destroyed) w.Step();
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone { get { return done; } }
		/// <summary>
		/// Progress here is either 0.9 or 1, with no values in between, unlike Unity, where it
		/// grows while the scene loads.
		/// </summary>
		public float progress { get { return done ? 1f : 0.9f; } }
		/// <summary>
		/// Nothing here reads this flag, so a scene loaded with LoadLevelAdditiveAsync is built and
		/// done on the next frame even when the flag is false. Unity instead holds such a load at
		/// 0.9 without finishing.
		/// </summary>
		public bool allowSceneActivation = true;
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 lossyScale { get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); } }
		public Vector3 position
		{
			get { return parentTransform == null ? localPos : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPos); }
			set
			{
				if (parentTransform == null) { localPos = value; return; }
				Vector3 s = parentTransform.lossyScale, d = value - parentTransform.position;
				localPos = new Vector3(s.x == 0f ? 0f : d.x / s.x, s.y == 0f ? 0f : d.y / s.y, s.z == 0f ? 0f : d.z / s.z);
			}
		}
		public Quaternion rotation
		{
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
		public void SetParent(Transform newParent) { SetParent(newParent, true); }
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null)
			{
				newParent.children.Add(this);
				if (newParent.gameObject.isAsset) { gameObject.isAsset = true; Engine.objects.Remove(gameObject); }
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = parentTransform == null ? Vector3.one : parentTransform.lossyScale;
				localScl = new Vector3(ps.x == 0f ? 0f : scale.x / ps.x, ps.y == 0f ? 0f : scale.y / ps.y, ps.z == 0f ? 0f : scale.z / ps.z);
			}
			Engine.RefreshActivation(gameObject);
		}
		public Transform root { get { Transform t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public bool IsChildOf(Transform other)
		{
			for (Transform t = this; t != null; t = t.parentTransform) if (t == other) return true;
			return false;
		}
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		/// <summary>A child by name or path; on a placeholder a missing child is made blank, as its art would hold it.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = t.children.FirstOrDefault(c => c.name == part);
				// Unity's Transform.Find gives null for a child that does not exist. Here a
				// placeholder gets a new empty child of that name for each missing path part. That
				// child is then found again by later calls.
				if (next == null && t.gameObject.placeholder)
				{
					Engine.building++;
					try { next = new GameObject(part).transform; }
					finally { Engine.building--; }
					next.SetParent(t, false);
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public void Translate(Vector3 translation) { position += translation; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 eulers) { localRot = localRot * Quaternion.Euler(eulers); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; }
		public static int frameCount { get; internal set; }
		public static float unscaledTime { get; internal set; }
		/// <summary>
		/// This is the simulated unscaled time, advanced by FrameTime per Step, not the wall clock
		/// as in Unity. Real seconds spent in Step or in blocking calls such as WWW never show
		/// here.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		/// <summary>
		/// This is read-only and equals FrameTime here. Unity lets scripts set fixedDeltaTime, and
		/// there it sets a timestep separate from the frame time.
		/// </summary>
		public static float fixedDeltaTime { get { return Engine.FrameTime; } }
		static Time() { timeScale = 1f; }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Log.WriteLine(message); }
		/// <summary>
		/// Warnings and errors go to the same writer as Log, with no severity mark. Unlike
		/// exceptions passed to Engine.Report, they are not added to Engine.Errors.
		/// </summary>
		public static void LogWarning(object message) { Engine.Log.WriteLine(message); }
		public static void LogError(object message) { Engine.Log.WriteLine(message); }
	}

	public static class Random
	{
		static System.Random rng = new System.Random();
		public static void InitState(int seed) { rng = new System.Random(seed); }
		public static int seed { set { InitState(value); } }
		public static float value { get { return (float)rng.NextDouble(); } }
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			return min < max ? rng.Next(min, max) : max + 1 + rng.Next(0, min - max);
		}
		/// <summary>
		/// The result is in [min, max), because NextDouble never gives 1, so max itself is never
		/// returned. Unity's float Range includes max.
		/// </summary>
		public static float Range(float min, float max) { return min + (max - min) * (float)rng.NextDouble(); }
	}

	public static class Mathf
	{
		public const float PI = 3.14159274f;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Epsilon = float.Epsilon;
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int f) { return Math.Abs(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return Clamp(v, 0f, 1f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Asin(float f) { return (float)Math.Asin(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static bool Approximately(float a, float b) { return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f); }
		public static float Repeat(float t, float length) { return Clamp(t - Floor(t / length) * length, 0f, length); }
		public static float PingPong(float t, float length) { t = Repeat(t, length * 2f); return length - Abs(t - length); }
		public static float MoveTowards(float current, float target, float maxDelta)
		{
			return Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;
		}
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 one { get { return new Vector2(1f, 1f); } }
		public float magnitude { get { return Mathf.Sqrt(x * x + y * y); } }
		public float sqrMagnitude { get { return x * x + y * y; } }
		public Vector2 normalized { get { float m = magnitude; return m > 1E-05f ? this / m : zero; } }
		public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
		public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector2 && this == (Vector2)o; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2; }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public float magnitude { get { return Mathf.Sqrt(x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public Vector3 normalized { get { float m = magnitude; return m > 1E-05f ? this / m : zero; } }
		public float this[int i]
		{
			get { return i == 0 ? x : i == 1 ? y : z; }
			set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
		}
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDelta)
		{
			Vector3 d = target - current;
			float m = d.magnitude;
			return m <= maxDelta || m == 0f ? target : current + d / m * maxDelta;
		}
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2; }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Vector4
	{
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		/// <summary>Rotates about z, then x, then y, as the engine does.</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, 1) * AngleAxis(x, 0) * AngleAxis(z, 2);
		}
		public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }
		static Quaternion AngleAxis(float degrees, int axis)
		{
			float h = degrees * Mathf.Deg2Rad * 0.5f, s = Mathf.Sin(h);
			return new Quaternion(axis == 0 ? s : 0f, axis == 1 ? s : 0f, axis == 2 ? s : 0f, Mathf.Cos(h));
		}
		public Vector3 eulerAngles
		{
			get
			{
				float sinX = 2f * (w * x - y * z);
				float ex = Math.Abs(sinX) >= 1f ? Mathf.PI / 2f * Math.Sign(sinX) : Mathf.Asin(sinX);
				float ey = Mathf.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y));
				float ez = Mathf.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z));
				return new Vector3(Deg(ex), Deg(ey), Deg(ez));
			}
			set { this = Euler(value); }
		}
		static float Deg(float rad) { float d = rad * Mathf.Rad2Deg; return d < 0f ? d + 360f : d; }
		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) { return Slerp(a, b, t); }
		/// <summary>
		/// This interpolates the components linearly and then normalizes, which is the behaviour of
		/// Unity's Lerp, not its Slerp. The in-between rotations of a turn therefore differ from
		/// Unity's Slerp, even though both ends match.
		/// </summary>
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			if (dot < 0f) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); dot = -dot; }
			Quaternion r = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
			float m = Mathf.Sqrt(r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w);
			return new Quaternion(r.x / m, r.y / m, r.z / m, r.w / m);
		}
		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0f) * Inverse(q);
			return new Vector3(r.x, r.y, r.z);
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color grey { get { return gray; } }
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
		public static Color operator +(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
		public static Color operator -(Color a, Color b) { return new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a); }
		public static Color operator *(Color a, float d) { return new Color(a.r * d, a.g * d, a.b * d, a.a * d); }
		public static bool operator ==(Color a, Color b) { return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a; }
		public static bool operator !=(Color a, Color b) { return !(a == b); }
		public override bool Equals(object o) { return o is Color && this == (Color)o; }
		public override int GetHashCode() { return r.GetHashCode() ^ g.GetHashCode() << 2 ^ b.GetHashCode() >> 2 ^ a.GetHashCode() >> 1; }
		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
		public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color32(Color c)
		{
			return new Color32((byte)Math.Round(Mathf.Clamp01(c.r) * 255f), (byte)Math.Round(Mathf.Clamp01(c.g) * 255f),
				(byte)Math.Round(Mathf.Clamp01(c.b) * 255f), (byte)Math.Round(Mathf.Clamp01(c.a) * 255f));
		}
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Bounds
	{
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
	}

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

	public static class Input
	{
		/// <summary>
		/// GetKeyUp and GetKeyDown both read the same set. That set is filled by Engine.PressKey
		/// and cleared at the end of every Step. So a pressed key reports down and up in the same
		/// frame, unlike Unity, where the release comes in a later frame.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return Engine.keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return Engine.keys.Contains(key); }
	}

	public static class Screen
	{
		public static int width { get { return Engine.ScreenWidth; } }
		public static int height { get { return Engine.ScreenHeight; } }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English = 10 }

	public static class Application
	{
		/// <summary>
		/// The stored value is never read here. The frame step is Engine.FrameTime, whatever a
		/// script sets, unlike Unity, which tries to run at this rate.
		/// </summary>
		public static int targetFrameRate { get; set; }
		/// <summary>
		/// This is a fixed value whatever the network, unlike Unity, which reports the device's
		/// state. Whether the server answers is decided by Engine.ServerAddress in WWW and Ping.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		/// <summary>
		/// This is always English here, unlike Unity, which reports the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		/// <summary>
		/// This only writes the URL to the log, unlike Unity, which opens it in the system's
		/// browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		/// <summary>
		/// The world is not shut down here. Setting QuitRequested only stops Engine.Run before its
		/// next frame, and Step keeps working if the host calls it.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }

		/// <summary>Next frame: every object not kept by DontDestroyOnLoad goes, then the scene is built.</summary>
		public static void LoadLevel(string name)
		{
			Action build = Engine.SceneBuilder == null ? null : Engine.SceneBuilder(name);
			if (build == null) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return; }
			Engine.nextFrame.Add(() =>
			{
				foreach (GameObject go in Engine.objects.ToArray())
					if (go.transform.parent == null && !go.keep) Engine.DestroyNow(go);
				Engine.BuildScene(build);
			});
		}

		/// <summary>The scene's objects are built on the next frame, when the operation is done.</summary>
		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			Action build = Engine.SceneBuilder == null ? null : Engine.SceneBuilder(name);
			if (build == null) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return null; }
			AsyncOperation op = new AsyncOperation();
			Engine.nextFrame.Add(() => { Engine.BuildScene(build); op.done = true; });
			return op;
		}
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> cache;

		static Dictionary<string, object> Prefs()
		{
			if (cache != null) return cache;
			cache = new Dictionary<string, object>();
			if (File.Exists(Engine.PrefsPath))
				foreach (string line in File.ReadAllLines(Engine.PrefsPath))
				{
					string[] p = line.Split(new[] { '\t' }, 3);
					if (p.Length < 3) continue;
					string v = p[2].Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
					cache[p[0]] = p[1] == "i" ? (object)int.Parse(v) : p[1] == "f" ? (object)float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : v;
				}
			return cache;
		}

		/// <summary>
		/// Every set or delete rewrites the whole file at once. Unity keeps changes in memory and
		/// writes them on Save or at quit, so here no change is lost when the host ends without
		/// Save.
		/// </summary>
		static void Set(string key, object value) { Prefs()[key] = value; Save(); }
		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Prefs().TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static bool HasKey(string key) { return Prefs().ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs().Remove(key); Save(); }
		public static void DeleteAll() { Prefs().Clear(); Save(); }

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Prefs())
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float ? ((float)kv.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString();
				sb.Append(kv.Key).Append('\t').Append(type).Append('\t')
					.Append(v.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t")).Append('\n');
			}
			File.WriteAllText(Engine.PrefsPath, sb.ToString());
		}
	}

	public static class Resources
	{
		public static Object Load(string path) { return Engine.LoadAsset(path); }
		public static Object Load(string path, Type type)
		{
			Object asset = Engine.LoadAsset(path);
			if (asset is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)asset).GetComponent(type);
			return type.IsInstanceOfType(asset) ? asset : null;
		}
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		/// <summary>
		/// This frees nothing and gives an operation that is already done, so a coroutine yielding
		/// on it resumes in the next frame. Loaded assets stay cached in Engine.assets until
		/// Engine.Reset.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() { data = new byte[0]; }
		internal TextAsset(byte[] data) { this.data = data; }
		public string text { get { return Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { return data; } }
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// The length is always 0 here, unlike Unity, which gives the clip's length in seconds.
		/// </summary>
		public float length { get { return 0f; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		/// <summary>
		/// playOnAwake is never acted on, so isPlaying stays false until Play is called. Once Play
		/// is called, isPlaying stays true until Stop or Pause, since no clip ever ends. In Unity,
		/// a source with playOnAwake starts on its own and stops when a non-looping clip ends.
		/// </summary>
		public bool loop, mute, playOnAwake = true;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		// A sound effect is heard as a line of the log.
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) Debug.Log("(sound " + clip.name + ")"); }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public bool orthographic = true;
		/// <summary>
		/// Any Camera in an active object qualifies, whatever its tag or enabled state. Unity gives
		/// the first enabled camera tagged MainCamera, or null.
		/// </summary>
		public static Camera main { get { return FindObjectOfType<Camera>(); } }
		/// <summary>Screen and world map one to one.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;
	}

	public class Shader : Object
	{
		/// <summary>
		/// This always gives a new shader, even for a name that exists nowhere, unlike Unity, which
		/// gives null for an unknown shader.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Material material = new Material();
		public Material sharedMaterial { get { return material; } set { material = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		public bool enableEmission = true;
		public bool loop = true, playOnAwake = true;
		bool playing = true;
		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		/// <summary>
		/// The body is empty and no particles exist here. IsAlive follows only Play and Stop, while
		/// in Unity it stays true after Stop until the emitted particles die.
		/// </summary>
		public void Clear() { }
		public bool IsAlive() { return playing; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public sealed class ExecuteInEditMode : Attribute { }

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

	public static class Handheld
	{
		/// <summary>
		/// The body is empty here, so the style is ignored. Only the log lines of Start and Stop
		/// show the indicator.
		/// </summary>
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { Debug.Log("(activity indicator on)"); }
		public static void StopActivityIndicator() { Debug.Log("(activity indicator off)"); }
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, Repaint = 7, Layout = 8 }

	public class Event
	{
		public EventType type = EventType.Layout;
		/// <summary>
		/// Every read makes a new event whose type is Layout. Unity gives the event being
		/// processed. So a check for MouseDown or MouseUp never succeeds here.
		/// </summary>
		public static Event current { get { return new Event(); } }
	}

	public static class GUI
	{
		/// <summary>
		/// This gives the text back unchanged, since no typing reaches it, unlike Unity, which
		/// draws a field and returns what the user typed.
		/// </summary>
		public static string TextField(Rect position, string text) { return text; }
	}

	public static class Graphics
	{
		/// <summary>Draws nothing: the stand-in has no screen.</summary>
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color) { }
	}

	/// <summary>An HTTP GET to the game server's address (see Engine.ServerAddress), made at once.</summary>
	public class WWW : IDisposable
	{
		public string url { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }

		public WWW(string url)
		{
			this.url = url;
			string target = Engine.Redirect(url);
			bytes = new byte[0];
			if (target == null) { error = "Cannot connect to destination host"; return; }
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(target);
				// The request is synchronous: the constructor blocks the calling script for up to
				// 10000 ms. Unity's WWW runs in the background, so here isDone is already true on
				// the first check.
				request.Timeout = 10000;
				request.Proxy = null;
				request.KeepAlive = false;
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse()) bytes = Read(response);
			}
			catch (WebException e)
			{
				HttpWebResponse response = e.Response as HttpWebResponse;
				if (response == null) { error = "Cannot connect to destination host"; return; }
				error = (int)response.StatusCode + " " + response.StatusDescription;
				bytes = Read(response);
			}
		}

		static byte[] Read(HttpWebResponse response)
		{
			using (Stream s = response.GetResponseStream())
			using (MemoryStream m = new MemoryStream())
			{
				s.CopyTo(m);
				return m.ToArray();
			}
		}

		/// <summary>The image's size from a PNG header; 8x8 where the body is no image, as the engine gives.</summary>
		public Texture2D texture
		{
			get
			{
				byte[] b = bytes;
				if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
					return new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
				return new Texture2D(8, 8);
			}
		}

		public void Dispose() { }
	}

	/// <summary>Pings the game server named by the network setting, never the address in the code.</summary>
	public sealed class Ping
	{
		readonly bool reached;
		readonly int frame;

		public Ping(string address)
		{
			frame = Time.frameCount;
			if (Engine.ServerAddress == null) return;
			try
			{
				Uri server = new Uri(Engine.ServerAddress);
				// This connects a TCP socket to the server's host and port, blocking the caller,
				// and ignores the address argument. Unity sends an ICMP echo to the given address.
				// A refused or unreachable connection leaves isDone false forever and time at -1.
				using (TcpClient client = new TcpClient()) { client.Connect(server.Host, server.Port); reached = true; }
			}
			catch (SocketException) { }
		}

		public bool isDone { get { return reached && Time.frameCount > frame; } }
		/// <summary>The engine's milliseconds from the ping's creation to the frame after the reply.</summary>
		public int time { get { return isDone ? Mathf.RoundToInt(Engine.FrameTime * Time.timeScale * 1000f) : -1; } }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Application.LoadLevel(sceneName); }
	}
}
