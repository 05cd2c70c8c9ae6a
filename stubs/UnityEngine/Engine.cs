// Stand-in for the game engine's host (UnityEngine runtime): scene/prefab registry and the frame loop that calls the scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class InvokeEntry { public MonoBehaviour owner; public string method; public float due, repeat; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
		internal static int assetMode, suspend;
		static readonly List<string> sceneNames = new List<string>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		internal static string pendingLevel;
		internal static bool quitting;

		/// <summary>Every line logged through Debug, in order ("Error: ..." / "Warning: ..." prefixes for those kinds).</summary>
		public static readonly List<string> Log = new List<string>();
		public static event Action<LogType, string> Logged;
		public static bool QuitRequested { get { return quitting; } }

		internal static void Write(LogType type, string text)
		{
			string line = type == LogType.Log ? text : type + ": " + text;
			Log.Add(line);
			Console.WriteLine(line);
			Logged?.Invoke(type, text);
		}

		public static void RegisterScene(string name, Action build) { if (!scenes.ContainsKey(name)) sceneNames.Add(name); scenes[name] = build; }
		public static void RegisterPrefab(string name, Func<GameObject> build) { prefabs[name] = build; prefabCache.Remove(name); }
		internal static int SceneIndex(string name) { return sceneNames.IndexOf(name); }
		internal static string SceneName(int index) { return index >= 0 && index < sceneNames.Count ? sceneNames[index] : null; }

		// the prefab template (built once, kept out of the scene)
		internal static GameObject Prefab(string name)
		{
			if (prefabCache.TryGetValue(name, out var go)) return go;
			if (!prefabs.TryGetValue(name, out var build)) return null;
			assetMode++;
			try { go = build(); } finally { assetMode--; }
			return prefabCache[name] = go;
		}

		/// <summary>Runs frames until Application.Quit (or maxFrames frames when above 0).</summary>
		public static void Run(int maxFrames = 0)
		{
			for (int n = 0; !quitting && (maxFrames <= 0 || n < maxFrames); n++) RunFrame();
		}

		public static void RunFrame()
		{
			if (pendingLevel != null) LoadPending();
			Time.Advance();
			StartPending();
			var live = Live().ToList();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Broadcast(live, "FixedUpdate");
			}
			foreach (var c in live.OfType<IFrameTick>()) if (Runs((Component)c)) c.FrameTick();
			Broadcast(live, "Update");
			foreach (var e in invokes.Where(e => e.due <= Time.time + 1e-5f).ToList())
			{
				if (!invokes.Contains(e)) continue;
				if (e.repeat >= 0) e.due += Math.Max(e.repeat, 0.0001f); else invokes.Remove(e);
				if (!e.owner.destroyed) CallMessage(e.owner, e.method, null, true);
			}
			Resume(c => !(c.wait is WaitForEndOfFrame) && c.resumeFrame <= Time.frameCount && Time.time + 1e-5f >= c.resumeTime && Ready(c.wait));
			Broadcast(live, "LateUpdate");
			Resume(c => c.wait is WaitForEndOfFrame);
			foreach (var d in pendingDestroy.Where(p => p.Value <= Time.time + 1e-5f).ToList()) { pendingDestroy.Remove(d); DestroyNow(d.Key); }
			Input.EndFrame();
			if (quitting) { foreach (var b in objects.ToList().SelectMany(g => g.components).ToList()) if (b is MonoBehaviour && !b.destroyed && b.awoken) Call(b, "OnApplicationQuit"); PlayerPrefs.Save(); }
			else if (pendingLevel != null) LoadPending();
		}

		static IEnumerable<Component> Live() { return objects.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToList()); }
		static bool Runs(Component c) { return !c.destroyed && c.awoken && c.go.activeInHierarchy && (!(c is Behaviour b) || b.isEnabled); }

		static void StartPending()
		{
			for (int pass = 0; pass < 100; pass++)
			{
				unstarted.RemoveAll(b => b.started || b.destroyed);
				var todo = unstarted.Where(Runs).ToList();
				if (todo.Count == 0) return;
				foreach (var b in todo)
				{
					if (b.started || !Runs(b)) continue;
					b.started = true;
					if (Call(b, "Start") is IEnumerator r) StartRoutine(b, r, "Start");
				}
			}
		}

		static void Broadcast(List<Component> live, string message)
		{
			foreach (var c in live) if (c is MonoBehaviour b && b.started && Runs(b)) Call(b, message);
		}

		// ---- messages by reflection (private methods of the script and its bases included)
		internal static MethodInfo[] FindMethods(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found)) return found;
			var list = new List<MethodInfo>();
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
			return methods[(type, name)] = list.ToArray();
		}
		internal static MethodInfo FindMethod(Type type, string name) { return FindMethods(type, name).FirstOrDefault(); }

		internal static object Call(Component c, string name) { return CallMessage(c, name, null, false); }

		internal static object CallMessage(Component c, string name, object arg, bool requireReceiver)
		{
			var all = FindMethods(c.GetType(), name);
			if (all.Length == 0 && !requireReceiver) return null;
			var m = arg == null ? all.FirstOrDefault(x => x.GetParameters().Length == 0) ?? all.FirstOrDefault()
				: all.FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) ?? all.FirstOrDefault(x => x.GetParameters().Length == 0) ?? all.FirstOrDefault();
			if (m == null)
			{
				if (requireReceiver) Debug.LogError("Trying to Invoke method: " + c.GetType().Name + "." + name + " couldn't be called.");
				return null;
			}
			var ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try { return m.Invoke(c, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		internal static Type FindType(string name)
		{
			if (types.TryGetValue(name, out var t)) return t;
			t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
				.Where(x => x.Name == name && typeof(Component).IsAssignableFrom(x)).OrderBy(x => x.Namespace != null).FirstOrDefault();
			return types[name] = t;
		}

		// ---- activation
		internal static void Wake(Component c)
		{
			if (suspend > 0 || c.destroyed) return;
			if (!c.awoken) { c.awoken = c.waking = true; if (c is MonoBehaviour m) unstarted.Add(m); Call(c, "Awake"); c.waking = false; }
			if (!c.destroyed && c.go.activeInHierarchy && (!(c is Behaviour b) || b.isEnabled)) Call(c, "OnEnable");
		}

		// wakes every not yet awoken component in active objects under root
		internal static void WakeTree(GameObject root)
		{
			foreach (var g in root.Tree(false).ToList())
				if (g.activeInHierarchy) foreach (var c in g.components.ToList()) if (!c.awoken) Wake(c);
		}

		internal static void ActiveChanged(GameObject g, bool nowActive, bool recurse = true)
		{
			foreach (var c in g.components.ToList())
			{
				if (nowActive) { if (g.activeInHierarchy) Wake(c); }
				else
				{
					if (c.awoken && (!(c is Behaviour b) || b.isEnabled)) Call(c, "OnDisable");
					if (c is MonoBehaviour m) StopRoutines(m, r => true);
				}
			}
			if (recurse) foreach (var t in g.transform.children.ToList()) if (t.gameObject.selfActive) ActiveChanged(t.gameObject, nowActive);
		}

		// ---- destruction
		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (var t in go.transform.children.ToList()) DestroyNow(t.gameObject);
				bool act = go.activeInHierarchy;
				foreach (var c in go.components.ToList()) Dispose(c, act);
				go.transform.SetParentRaw(null);
				objects.Remove(go);
				go.destroyed = true;
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c) { Dispose(c, c.go.activeInHierarchy); c.go.components.Remove(c); }
			else obj.destroyed = true;
		}

		static void Dispose(Component c, bool active)
		{
			if (c.awoken && active && (!(c is Behaviour b) || b.isEnabled)) Call(c, "OnDisable");
			if (c.awoken) Call(c, "OnDestroy");
			if (c is MonoBehaviour m) { StopRoutines(m, r => true); invokes.RemoveAll(e => e.owner == (object)m); }
			c.destroyed = true;
		}

		// ---- coroutines
		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, methodName = name };
			routines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopRoutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in routines.Where(c => c.owner == (object)owner && which(c)).ToList()) { c.done = true; routines.Remove(c); }
		}

		static void Step(Coroutine co)
		{
			object y;
			try
			{
				if (!co.routine.MoveNext()) { co.done = true; routines.Remove(co); return; }
				y = co.routine.Current;
			}
			catch (Exception e) { Debug.LogException(e); co.done = true; routines.Remove(co); return; }
			if (y is IEnumerator nested) y = StartRoutine(co.owner, nested, null);
			co.wait = y;
			co.resumeFrame = Time.frameCount + 1;
			co.resumeTime = y is WaitForSeconds w ? Time.time + w.seconds : 0f;
		}

		static bool Ready(object wait)
		{
			if (wait is Coroutine c) return c.done;
			if (wait is IYieldWait w) return !w.KeepWaiting;
			return true;
		}

		static void Resume(Func<Coroutine, bool> due)
		{
			foreach (var co in routines.ToList())
			{
				if (co.done || !routines.Contains(co)) continue;
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; routines.Remove(co); continue; }
				if (due(co)) Step(co);
			}
		}

		// ---- levels
		static void LoadPending()
		{
			string name = pendingLevel;
			pendingLevel = null;
			if (!scenes.TryGetValue(name, out var build)) { Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings."); return; }
			foreach (var g in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) DestroyNow(g);
			pendingDestroy.RemoveAll(p => p.Key.destroyed);
			bool first = Application.loadedLevelName == "";
			Application.loadedLevelName = name;
			Time.levelStart = Time.time;
			suspend++;
			try { build(); } finally { suspend--; }
			foreach (var g in objects.Where(g => g.transform.parent == null).ToList()) WakeTree(g);
			if (!first) foreach (var b in objects.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
				if (Runs(b) && FindMethod(b.GetType(), "OnLevelWasLoaded") != null) CallMessage(b, "OnLevelWasLoaded", SceneIndex(name), false);
		}

		/// <summary>Destroys every object (their OnDisable and OnDestroy run) and clears time, input, prefs, log, random state, screen, fog and pending work (for tests).</summary>
		public static void Reset()
		{
			foreach (var g in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(g);
			objects.Clear(); pendingDestroy.Clear(); invokes.Clear(); routines.Clear(); unstarted.Clear(); prefabCache.Clear();
			pendingLevel = null; quitting = false; assetMode = suspend = 0;
			Application.loadedLevelName = "";
			Time.Reset(); Input.Reset(); PlayerPrefs.Reload(); Log.Clear();
			Random.seed = 1; Screen.SetResolution(1280, 720, false); Screen.lockCursor = false;
			RenderSettings.fog = false; RenderSettings.fogColor = new Color(0.5f, 0.5f, 0.5f, 1f); RenderSettings.fogMode = FogMode.ExponentialSquared;
		}
	}
}
