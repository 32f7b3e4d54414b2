// Stand-in for the Unity engine: the host side (scene table, frame loop, lifecycle and message dispatch) that the
// host program and the tests drive in place of the Unity player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		#region Host settings
		private static string sResourcesPath, sPersistentDataPath;

		// The Resources folder itself; by default the first "Resources" folder found upward from the program.
		public static string ResourcesPath
		{
			get
			{
				for (string d = AppContext.BaseDirectory; sResourcesPath == null && d != null; d = Path.GetDirectoryName(d))
					if (Directory.Exists(Path.Combine(d, "Resources"))) sResourcesPath = Path.Combine(d, "Resources");
				return sResourcesPath;
			}
			set { sResourcesPath = value; Resources.Clear(); }
		}

		// Application.persistentDataPath (created on use); by default a folder of this process under the temp folder.
		public static string PersistentDataPath
		{
			get
			{
				sPersistentDataPath = sPersistentDataPath ?? Path.Combine(Path.GetTempPath(), "engine-data-" + Environment.ProcessId);
				Directory.CreateDirectory(sPersistentDataPath);
				return sPersistentDataPath;
			}
			set { sPersistentDataPath = value; PlayerPrefs.Clear(); }
		}

		public static float FrameTime { get; set; } = 1f / 30f;
		public static bool QuitRequested { get; internal set; }
		#endregion

		#region State
		internal static readonly List<GameObject> sObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<Object, double>> sPendingDestroy = new List<KeyValuePair<Object, double>>();
		private static readonly List<Tuple<string, bool, AsyncOperation>> sPendingLoads = new List<Tuple<string, bool, AsyncOperation>>();
		private static readonly List<KeyValuePair<string, Action>> sScenes = new List<KeyValuePair<string, Action>>();
		private static readonly List<MonoBehaviour> sDeferred = new List<MonoBehaviour>();
		internal static double sTime, sRealTime;
		private static double sFixedTime;
		internal static int sAssetBuild, sDeferDepth;
		private static bool sQuitSent;
		#endregion

		#region Host API
		// build() creates the scene's root objects; their Awake/OnEnable run after build() returns, as in a scene load.
		public static void RegisterScene(string name, Action build)
		{
			sScenes.RemoveAll(s => s.Key == name);
			sScenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		// The scene the player opens first (no OnLevelWasLoaded, as in Unity).
		public static void LoadFirstScene(string name)
		{
			if (sScenes.FindIndex(s => s.Key == name) < 0) throw new ArgumentException("Scene not registered: " + name);
			LoadScene(name, false, null, false);
		}

		// One frame: input, Start, FixedUpdate, Update, coroutines, LateUpdate, OnGUI, end of frame (WaitForEndOfFrame,
		// Destroy, level loads, quit), then time advances.
		public static void Step()
		{
			Input.BeginFrame();
			InputRouting.DispatchMouseEvents();
			for (int pass = 0; pass < 10 && RunStarts(); pass++) { }
			if (Time.fixedDeltaTime > 0f)
				for (; sFixedTime + Time.fixedDeltaTime <= sTime + Time.deltaTime + 1e-6; sFixedTime += Time.fixedDeltaTime) CallAll("FixedUpdate");
			CallAll("Update");
			RunCoroutines(false);
			CallAll("LateUpdate");
			CallAll("OnGUI");
			RunCoroutines(true);
			ProcessDestroys();
			ProcessLoads();
			if (QuitRequested && !sQuitSent)
			{
				sQuitSent = true;
				foreach (MonoBehaviour b in sBehaviours.ToArray()) if (Live(b)) Call(b, "OnApplicationQuit");
				// The player closes: every object goes (OnDisable, OnDestroy), kept ones included.
				foreach (GameObject go in sObjects.ToArray())
					if (!go.mDestroyed && go.transform.parent == null) go.DestroyNow();
				PlayerPrefs.SaveIfLoaded();
			}
			sObjects.RemoveAll(go => go.mDestroyed);
			sBehaviours.RemoveAll(b => b.mDestroyed);
			sCoroutines.RemoveAll(c => !c.Alive);
			sTime += Time.deltaTime;
			sRealTime += FrameTime;
			Time.frameCount++;
		}

		// The GUI button with this text as drawn in the last frame: its centre and the view clipping it, on screen in
		// pixels from the top-left.
		public static bool FindButton(string text, out Vector2 centre, out Rect view)
		{
			bool found = GUI.sButtons.TryGetValue(text, out Tuple<int, Vector2, Rect> b) && b.Item1 == Time.frameCount - 1;
			centre = found ? b.Item2 : Vector2.zero;
			view = found ? b.Item3 : new Rect();
			return found;
		}

		// Destroys every object and clears the scene table, time, pending work and asset/PlayerPrefs caches.
		public static void Reset()
		{
			foreach (GameObject go in sObjects.ToArray())
				if (!go.mDestroyed && go.transform.parent == null) go.DestroyNow();
			sObjects.Clear(); sBehaviours.Clear(); sCoroutines.Clear(); sPendingDestroy.Clear(); sPendingLoads.Clear();
			sScenes.Clear(); sDeferred.Clear();
			sDeferDepth = sAssetBuild = 0;
			sTime = sRealTime = sFixedTime = 0;
			Time.frameCount = 0; Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f;
			QuitRequested = sQuitSent = false;
			Application.loadedLevelName = ""; Application.sLogCallback = null;
			Resources.Clear(); PlayerPrefs.Clear(); Input.Reset(); GUI.sButtons.Clear();
		}
		#endregion

		#region Scenes
		internal static AsyncOperation QueueLoad(string name, bool additive)
		{
			if (sScenes.FindIndex(s => s.Key == name) < 0)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			var op = new AsyncOperation();
			sPendingLoads.Add(Tuple.Create(name, additive, op));
			return op;
		}

		private static void ProcessLoads()
		{
			Tuple<string, bool, AsyncOperation>[] loads = sPendingLoads.ToArray();
			sPendingLoads.Clear();
			foreach (Tuple<string, bool, AsyncOperation> load in loads) LoadScene(load.Item1, load.Item2, load.Item3, true);
		}

		private static void LoadScene(string name, bool additive, AsyncOperation op, bool notify)
		{
			int index = sScenes.FindIndex(s => s.Key == name);
			if (!additive)
			{
				foreach (GameObject go in sObjects.ToArray())
					if (!go.mDestroyed && go.transform.parent == null && !go.mKeepOnLoad) go.DestroyNow();
				Application.loadedLevelName = name;
			}
			sDeferDepth++;
			try { sScenes[index].Value(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { EndDefer(); }
			if (!additive && notify)
				foreach (MonoBehaviour b in sBehaviours.ToArray()) if (Live(b)) Invoke(b, "OnLevelWasLoaded", index, out bool f);
			if (op != null) op.isDone = true;
			ProcessDestroys();
		}
		#endregion

		#region Lifecycle
		private static bool Live(MonoBehaviour b) { return !b.mDestroyed && b.mAwoken && b.gameObject.activeInHierarchy; }

		// A behaviour destroyed this frame, or on an object destroyed this frame, gets no more updates before it goes.
		private static bool Dying(MonoBehaviour b)
		{
			if (b.mDying) return true;
			for (Transform t = b.transform; t != null; t = t.parent) if (t.gameObject.mDying) return true;
			return false;
		}

		private static void CallAll(string message)
		{
			foreach (MonoBehaviour b in sBehaviours.ToArray())
				if (b.mStarted && b.mEnabled && Live(b) && !Dying(b))
				{
					if (message == "OnGUI" && Receivers(b.GetType(), message) != null) GUI.BeginOnGUI();
					Call(b, message);
				}
		}

		private static bool RunStarts()
		{
			bool any = false;
			foreach (MonoBehaviour b in sBehaviours.ToArray())
			{
				if (b.mStarted || !b.mEnabled || !Live(b)) continue;
				b.mStarted = any = true;
				if (Invoke(b, "Start", null, out bool f) is IEnumerator routine) b.StartCoroutine(routine);
			}
			return any;
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in sCoroutines.ToArray())
				if (c.Alive && (endOfFrame ? c.WaitsEndOfFrame : c.Ready)) c.Advance();
		}

		private static void ProcessDestroys()
		{
			var due = new List<Object>();
			do
			{
				due.Clear();
				foreach (KeyValuePair<Object, double> p in sPendingDestroy) if (p.Value <= sTime + 1e-6) due.Add(p.Key);
				sPendingDestroy.RemoveAll(p => p.Value <= sTime + 1e-6);
				foreach (Object o in due) Object.DestroyImmediate(o);
			} while (due.Count > 0);
		}

		// Awake then OnEnable; during a scene build or an Instantiate they wait for the whole copy to exist.
		internal static void Awaken(MonoBehaviour mb)
		{
			if (sDeferDepth > 0) sDeferred.Add(mb);
			else if (mb.gameObject.activeInHierarchy) Wake(mb);
		}

		private static void Wake(MonoBehaviour mb)
		{
			if (mb.mAwoken || mb.mDestroyed) return;
			mb.mAwoken = true;
			Call(mb, "Awake");
			if (mb.mEnabled && !mb.mDestroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
		}

		internal static void EndDefer()
		{
			if (--sDeferDepth > 0) return;
			while (sDeferred.Count > 0)
			{
				MonoBehaviour[] batch = sDeferred.ToArray();
				sDeferred.Clear();
				foreach (MonoBehaviour mb in batch) if (mb.gameObject.activeInHierarchy) Wake(mb);
			}
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			foreach (Component c in go.mComponents.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.mDestroyed) continue;
				if (!nowActive)
				{
					if (mb.mAwoken && mb.mEnabled) Call(mb, "OnDisable");
					mb.StopAllCoroutines();
				}
				else if (!mb.mAwoken) { if (!sDeferred.Contains(mb)) Wake(mb); }
				else if (mb.mEnabled) Call(mb, "OnEnable");
			}
			foreach (Transform child in go.transform.mChildren.ToArray())
				if (child.gameObject.mActive) ActivationChanged(child.gameObject, nowActive);
		}

		internal static void Teardown(MonoBehaviour mb)
		{
			if (!mb.mAwoken || mb.mDestroyed) return;
			if (mb.mEnabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
			Call(mb, "OnDestroy");
		}
		#endregion

		#region Messages
		private static readonly Dictionary<Tuple<Type, string>, Receiver> sReceivers = new Dictionary<Tuple<Type, string>, Receiver>();
		private static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();

		internal static void Call(MonoBehaviour target, string name) { Invoke(target, name, null, out bool found); }

		// Unity message call: the most derived method of that name, any access; with an argument, a one-parameter
		// method that takes it, else a parameterless one; without, a parameterless one. Exceptions are logged, as Unity does.
		internal static object Invoke(MonoBehaviour target, string name, object arg, out bool found)
		{
			Receiver r = Receivers(target.GetType(), name);
			found = r != null && (arg != null || r.Zero != null);
			if (!found) return null;
			MethodInfo pick = null;
			object[] args = null;
			if (arg != null)
				foreach (KeyValuePair<MethodInfo, Type> one in r.One)
					if (one.Value.IsInstanceOfType(arg)) { pick = one.Key; args = new[] { arg }; break; }
			pick = pick ?? r.Zero;
			if (pick == null)
			{
				Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": no matching parameters");
				return null;
			}
			try { return pick.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
			catch (Exception e) { Debug.LogException(e); return null; }
		}

		private sealed class Receiver
		{
			public MethodInfo Zero;
			public readonly List<KeyValuePair<MethodInfo, Type>> One = new List<KeyValuePair<MethodInfo, Type>>();
		}

		// Cached per (type, name), most derived first; null when the script has no such method.
		private static Receiver Receivers(Type type, string name)
		{
			var key = Tuple.Create(type, name);
			Receiver r;
			if (sReceivers.TryGetValue(key, out r)) return r;
			r = new Receiver();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0) r.Zero = r.Zero ?? m;
					else if (ps.Length == 1) r.One.Add(new KeyValuePair<MethodInfo, Type>(m, ps[0].ParameterType));
				}
			return sReceivers[key] = r.Zero == null && r.One.Count == 0 ? null : r;
		}

		// SendMessage to every script on the object; true when one of them has the method.
		internal static bool Send(GameObject go, string name, object arg)
		{
			bool received = false;
			foreach (Component c in go.mComponents.ToArray())
				if (c is MonoBehaviour mb && !mb.mDestroyed)
				{
					Invoke(mb, name, arg, out bool found);
					received |= found;
				}
			return received;
		}

		// A component class by name (or full name) in the loaded assemblies.
		internal static Type FindType(string name)
		{
			Type found = null;
			if (name == null || sTypes.TryGetValue(name, out found)) return found;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (asm.IsDynamic) continue;
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				found = Array.Find(types, t => t != null && (t.FullName == name || t.Name == name) && typeof(Component).IsAssignableFrom(t));
				if (found != null) break;
			}
			return sTypes[name] = found;
		}
		#endregion
	}
}
