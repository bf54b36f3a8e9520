// Stand-in for the Unity player loop: UnityStub.Engine is the host API that drives the UnityEngine stand-ins headless
// (frames on a simulated clock, Awake/Start/Update/OnDestroy, end-of-frame destroys, scene loads, by-name calls, logging).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStub
{
	public static class Engine
	{
		static string resourcesPath, persistentDataPath;
		public static string ResourcesPath { get { return resourcesPath ??= FindResources(); } set { resourcesPath = value; } }
		public static string PersistentDataPath
		{
			get { return persistentDataPath ??= Path.Combine(Path.GetTempPath(), "MandrakeKingdom"); }
			set { persistentDataPath = value; }
		}
		public static Action<string> LoadScene;
		public static Action<string> Log = Console.WriteLine;
		public static Dictionary<string, string> PrefabNames = new Dictionary<string, string>();
		// added: the packages of the apps installed on the device (the Android stand-in's IsAppInstalled)
		public static HashSet<string> InstalledApps = new HashSet<string>();
		// added: by prefab name, what the absent prefab gives a placeholder's clone (components a click must find, inspector values)
		public static Dictionary<string, Action<GameObject>> PrefabSetup = new Dictionary<string, Action<GameObject>>();
		public static bool QuitRequested { get; set; }
		// added: called after every PlayMaker Fsm.Event/SendEvent (fsm, event name), so a host can act for the absent FSM graphs
		public static Action<PlayMakerFSM, string> FsmEvent;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		internal static readonly List<Component> deferredFill = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<AsyncOperation> sceneOps = new List<AsyncOperation>();
		internal static int building, frameCount, httpInFlight;
		internal static bool drawn;		// the frame is drawn: its WaitForEndOfFrame coroutines run, the screen can be read
		internal static double now, realtime;
		internal static float deltaTime, timeScale = 1f;
		internal static string loadedLevel = "";
		static string pendingScene;

		public static List<GameObject> Roots { get { return objects.Where(g => g.transform.parent == null).ToList(); } }

		public static bool Busy
		{
			get
			{
				return System.Threading.Volatile.Read(ref httpInFlight) > 0 || pendingScene != null || destroyQueue.Count > 0 || coroutines.Any(c => c.Busy)
					|| behaviours.Any(b => b.awoken && !b.started && b.isActiveAndEnabled);
			}
		}

		public static float? NextTimer
		{
			get
			{
				var timers = coroutines.Where(c => !c.done && c.wait is WaitForSeconds).Select(c => Math.Max(0, c.resumeAt - now)).ToList();
				return timers.Count == 0 ? (float?)null : (float)timers.Min();
			}
		}

		public static void BeginScene() { building++; }

		public static void EndScene()
		{
			if (building > 1) { building--; return; }
			building = 1;   // placeholders made while filling are deferred into the same pass
			for (int i = 0; i < deferredFill.Count; i++) Serializer.Fill(deferredFill[i]);
			deferredFill.Clear();
			building = 0;
			FlushAwake();
		}

		/// <summary>
		/// Unlike Unity's player loop, a frame here runs only Start, Update and the coroutines:
		/// there is no FixedUpdate or LateUpdate, no OnEnable or OnDisable, and nothing is
		/// rendered.
		/// </summary>
		public static void Frame(float dt)
		{
			frameCount++;
			deltaTime = dt * timeScale;
			now += deltaTime;
			realtime += dt;
			foreach (var b in behaviours.ToArray())
				if (b.awoken && !b.started && !b.m_destroyed && b.isActiveAndEnabled) { b.started = true; Callback(b, "Start"); }
			foreach (var b in behaviours.ToArray())
				if (b.started && !b.m_destroyed && b.isActiveAndEnabled) Callback(b, "Update");
			foreach (var co in coroutines.ToArray())
				if (!co.done && co.Ready) co.Step();
			drawn = true;
			foreach (var co in coroutines.ToArray())
				if (!co.done && co.wait is WaitForEndOfFrame) co.Step();
			drawn = false;
			EndOfFrame();
		}

		// added: sends OnApplicationPause(paused) to every awake, active behaviour (the app going to / back from background)
		public static void Pause(bool paused)
		{
			foreach (var b in behaviours.ToArray())
				if (b.awoken && !b.m_destroyed && b.gameObject.activeInHierarchy) Send(b, "OnApplicationPause", paused);
		}

		public static void Reset()
		{
			foreach (var g in objects) { g.m_destroyed = true; foreach (var c in g.comps) c.m_destroyed = true; }
			objects.Clear(); behaviours.Clear(); pendingAwake.Clear(); deferredFill.Clear(); coroutines.Clear();
			destroyQueue.Clear(); sceneOps.Clear();
			building = frameCount = 0;
			now = realtime = 0; deltaTime = 0; timeScale = 1f;
			pendingScene = null; loadedLevel = ""; QuitRequested = false;
			PlayerPrefs.Forget();
		}

		static string FindResources()
		{
			foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (File.Exists(Path.Combine(d.FullName, "Assembly-CSharp.csproj"))) return Path.Combine(d.FullName, "001_Assets", "Resources");
			return Path.Combine(Directory.GetCurrentDirectory(), "001_Assets", "Resources");
		}

		// ---- lifecycle ----

		internal static void Added(Component c)
		{
			if (c.gameObject.asset) return;
			if (c is MonoBehaviour b) { behaviours.Add(b); pendingAwake.Add(b); }
			// filled as one pass (with the placeholders its filling adds) before any Awake, as a prefab is whole when it wakes
			BeginScene();
			deferredFill.Add(c);
			EndScene();
		}

		internal static void FlushAwake()
		{
			while (building == 0)
			{
				var ready = pendingAwake.Where(b => !b.m_destroyed && b.gameObject.activeInHierarchy).ToList();
				if (ready.Count == 0) break;
				pendingAwake.RemoveAll(ready.Contains);
				foreach (var b in ready)
					if (!b.m_destroyed) { b.awoken = true; Callback(b, "Awake"); }
			}
		}

		// coroutines die with their behaviour, and when its object goes inactive
		internal static void PruneCoroutines()
		{
			foreach (var co in coroutines.ToArray())
				if (co.owner.m_destroyed || !co.owner.gameObject.activeInHierarchy) co.Finish();
		}

		internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }

		internal static AsyncOperation QueueScene(string name)
		{
			pendingScene = name;
			var op = new AsyncOperation();
			sceneOps.Add(op);
			return op;
		}

		static void EndOfFrame()
		{
			FlushDestroys();
			if (pendingScene == null) return;
			var name = pendingScene;
			pendingScene = null;
			foreach (var root in Roots) if (!root.dontDestroy) DestroyNow(root);
			FlushDestroys();
			loadedLevel = name;
			BeginScene();
			try
			{
				if (LoadScene != null) LoadScene(name); else Write("[engine] no LoadScene handler for scene " + name);
			}
			catch (Exception e) { LogException(e); }
			EndScene();
			foreach (var op in sceneOps) op.done = true;
			sceneOps.Clear();
		}

		static void FlushDestroys()
		{
			for (int guard = 0; destroyQueue.Count > 0 && guard < 100; guard++)
			{
				var queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (var o in queue) DestroyNow(o);
			}
		}

		/// <summary>
		/// OnDestroy goes only to behaviours that have had Awake, as in Unity. Unlike Unity, no
		/// OnDisable is sent first.
		/// </summary>
		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.m_destroyed) return;
			if (o is GameObject go)
			{
				var all = new List<GameObject>();
				Collect(go, all);
				foreach (var g in all)
					foreach (var c in g.comps.ToArray())
						if (c is MonoBehaviour b && b.awoken && !b.m_destroyed) Callback(b, "OnDestroy");
				go.transform.Detach();
				foreach (var g in all) { g.m_destroyed = true; foreach (var c in g.comps) c.m_destroyed = true; }
				objects.RemoveAll(g => g.m_destroyed);
			}
			else if (o is Transform) { Write("ERROR: Destroying the transform component is not allowed."); return; }
			else if (o is Component comp)
			{
				if (comp is MonoBehaviour b && b.awoken) Callback(b, "OnDestroy");
				comp.gameObject.comps.Remove(comp);
				comp.m_destroyed = true;
			}
			else o.m_destroyed = true;
			behaviours.RemoveAll(b => b.m_destroyed);
			pendingAwake.RemoveAll(b => b.m_destroyed);
			PruneCoroutines();
		}

		static void Collect(GameObject g, List<GameObject> all)
		{
			all.Add(g);
			foreach (var t in g.transform.children) Collect(t.gameObject, all);
		}

		// ---- by-name calls (callbacks, SendMessage, StartCoroutine(string)) ----

		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

		internal static MethodInfo[] Methods(Type type, string name)
		{
			if (!methodCache.TryGetValue((type, name), out var found))
			{
				var list = new List<MethodInfo>();
				for (var k = type; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
					list.AddRange(k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
				methodCache[(type, name)] = found = list.ToArray();
			}
			return found;
		}

		internal static void Callback(MonoBehaviour b, string name)
		{
			var m = Methods(b.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m != null) Invoke(b, m, null);
		}

		// Unity's rule: with a null value only a method without parameter is called.
		internal static bool Send(MonoBehaviour b, string name, object value)
		{
			var ms = Methods(b.GetType(), name);
			if (ms.Length == 0) return false;
			var m = ms.FirstOrDefault(x => x.GetParameters().Length == (value == null ? 0 : 1)) ?? ms[0];
			if (m.GetParameters().Length == 0) Invoke(b, m, null);
			else if (value == null)
				Write(string.Format("ERROR: Failed to call function {0} of class {1}. Calling function {0} with no parameters but the function requires 1.", name, b.GetType().Name));
			else Invoke(b, m, new[] { value });
			return true;
		}

		// a method returning IEnumerator is started as a coroutine (as Unity does for messages), unless startRoutine is false
		internal static object Invoke(MonoBehaviour b, MethodInfo m, object[] args, bool startRoutine = true)
		{
			try
			{
				var result = m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
				if (startRoutine && result is IEnumerator routine) return b.StartCoroutine(routine);
				return result;
			}
			catch (Exception e) { LogException(e); return null; }
		}

		// ---- logging ----

		internal static void Write(string line) { Log?.Invoke(line); }

		internal static void LogException(Exception e) { Write("EXCEPTION: " + e); }

		// a call into the device (Java) or an SDK: "[tag] target.method(args)"
		internal static void Bridge(string tag, string target, string method, object[] args)
		{
			var text = args == null ? "" : string.Join(", ", args.Select(a => a is string s ? "\"" + s + "\"" : a is AndroidJavaObject j ? j.m_name : a?.ToString() ?? "null"));
			Write(string.Format("[{0}] {1}.{2}({3})", tag, target, method, text));
		}
	}
}
