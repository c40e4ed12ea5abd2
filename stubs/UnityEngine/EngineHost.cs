// Stand-in for Unity's player loop (UnityEngine): the host hooks (EngineHost) and the engine state behind them (Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		// SceneManager.LoadScene(name) destroys every object but the DontDestroyOnLoad ones, then runs build.
		public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }

		// An asset: in no scene, never gets lifecycle calls; Instantiate of it makes a live copy.
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name, false);
			go.assetRoot = true;
			Engine.Register(go);
			return go;
		}

		public static void RegisterPrefab(string path, GameObject prefab) { Resources.prefabs[path] = prefab; }

		public static void SetField(object target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f == null) continue;
				f.SetValue(target, Convert(value, f.FieldType));
				return;
			}
			throw new ArgumentException("No field '" + field + "' on " + target.GetType().FullName);
		}

		private static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value)) return value;
			if (type.IsEnum) return Enum.ToObject(type, value);
			if (type.IsArray && value is IEnumerable)
			{
				List<object> items = new List<object>();
				foreach (object o in (IEnumerable)value) items.Add(o);
				Array a = Array.CreateInstance(type.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++) a.SetValue(Convert(items[i], type.GetElementType()), i);
				return a;
			}
			if (value is Component && type == typeof(GameObject)) return ((Component)value).gameObject;
			if (value is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)value).GetComponent(type);
			if (value is IConvertible && type.IsPrimitive) return System.Convert.ChangeType(value, type);
			return value;
		}

		public static string PlayerPrefsPath
		{
			get { return PlayerPrefs.path; }
			set { PlayerPrefs.path = value; PlayerPrefs.Load(); }
		}

		public static string ResourcesPath
		{
			get { return Resources.root; }
			set { Resources.root = value; Resources.ClearCache(); }
		}

		public static Vector3 MousePosition { get; set; }

		/// <summary>
		/// Time moves only by the step given here, never by the wall clock as Unity's real time
		/// does.
		/// </summary>
		public static void Frame(float deltaTime = 1f / 60f) { Engine.Frame(deltaTime); }

		public static void Advance(float seconds)
		{
			double end = Time.realTime + seconds - 1e-6;
			while (Time.realTime < end) Frame(1f / 60f);
		}

		public static IList<GameObject> RootObjects
		{
			get
			{
				List<GameObject> list = new List<GameObject>();
				foreach (GameObject go in Engine.objects)
					if (!go.destroyed && go.transform.parentInternal == null && !go.assetRoot) list.Add(go);
				return list;
			}
		}

		public static void Reset()
		{
			Engine.Reset();
			MousePosition = Vector3.zero;
		}
	}

	internal static class Engine
	{
		private const double Epsilon = 1e-5;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
		private static readonly Dictionary<(Type, string, bool, int), MethodInfo> methodCache = new Dictionary<(Type, string, bool, int), MethodInfo>();
		private static string pendingScene;
		private static bool inFrame;
		internal static int deferDepth;

		private class InvokeEntry
		{
			public MonoBehaviour owner;
			public string name;
			public double time;
			public float rate;
			public int lastFrame = -1;
			public bool cancelled;
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<GameObject> AllObjects() { return objects.ToArray(); }

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || go.IsAsset || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// ---- lifecycle ----

		private static bool IsLive(GameObject go)
		{
			return deferDepth == 0 && !go.destroyed && go.activeInHierarchy && !go.IsAsset;
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			behaviours.Add(b);
			UpdateState(b);
		}

		internal static void RefreshHierarchy(GameObject root)
		{
			if (deferDepth > 0) return;
			foreach (GameObject go in Subtree(root))
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour) UpdateState((MonoBehaviour)c);
		}

		private static List<GameObject> Subtree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			AddSubtree(root.transform, list);
			return list;
		}
		private static void AddSubtree(Transform t, List<GameObject> list)
		{
			list.Add(t.gameObject);
			foreach (Transform c in t.childrenInternal.ToArray()) AddSubtree(c, list);
		}

		// Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's activation and its enabled flag.
		internal static void UpdateState(MonoBehaviour b)
		{
			if (b.destroyed) return;
			GameObject go = b.gameObject;
			bool live = IsLive(go);
			if (live && !b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
				if (b.destroyed) return;
				live = IsLive(go);
			}
			bool on = live && b.enabled && b.awoken;
			if (on && !b.onEnabled)
			{
				b.onEnabled = true;
				Call(b, "OnEnable");
			}
			else if (!on && b.onEnabled)
			{
				b.onEnabled = false;
				Call(b, "OnDisable");
			}
			if (!go.activeInHierarchy && b.routines.Count > 0)
			{
				foreach (Coroutine c in b.routines) c.done = true;
				b.routines.Clear();
			}
		}

		// Lifecycle methods: instance, no parameters, any access, declared by the type or its bases.
		private static MethodInfo FindMethod(Type type, string name, bool allowStatic, int parameters)
		{
			var key = (type, name, allowStatic, parameters);
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			if (allowStatic) flags |= BindingFlags.Static;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (parameters >= 0 ? n == parameters : n <= 1) { found = m; break; }
				}
				if (found != null) break;
			}
			methodCache[key] = found;
			return found;
		}

		internal static void Call(MonoBehaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name, false, 0);
			if (m == null) return;
			Run(b, m, null);
		}

		private static object Run(MonoBehaviour b, MethodInfo m, object[] args)
		{
			try
			{
				object result = m.Invoke(m.IsStatic ? null : b, args);
				IEnumerator routine = result as IEnumerator;
				// Any method run here that returns an IEnumerator becomes a coroutine, Awake and
				// Update included; Unity refuses those two as coroutines and logs an error.
				if (routine != null && !b.destroyed) StartCoroutine(b, routine);
				return result;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static bool CallMessage(MonoBehaviour b, string name, object value)
		{
			MethodInfo m = FindMethod(b.GetType(), name, false, -1);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				object v = value;
				if (v == null && ps[0].ParameterType.IsValueType) v = Activator.CreateInstance(ps[0].ParameterType);
				args = new object[] { v };
			}
			Run(b, m, args);
			return true;
		}

		// ---- invoke ----

		internal static void AddInvoke(MonoBehaviour b, string name, float delay, float rate)
		{
			if (FindMethod(b.GetType(), name, true, 0) == null)
			{
				Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + name + " couldn't be called.");
				return;
			}
			invokes.Add(new InvokeEntry { owner = b, name = name, time = Time.scaledTime + delay, rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour b, string name)
		{
			foreach (InvokeEntry e in invokes)
				if (ReferenceEquals(e.owner, b) && (name == null || e.name == name)) e.cancelled = true;
			invokes.RemoveAll(e => e.cancelled);
		}

		internal static bool IsInvoking(MonoBehaviour b, string name)
		{
			foreach (InvokeEntry e in invokes)
				if (!e.cancelled && ReferenceEquals(e.owner, b) && (name == null || e.name == name)) return true;
			return false;
		}

		private static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.OrderBy(x => x.time).ToArray())
			{
				if (e.cancelled) continue;
				if (e.owner.destroyed) { e.cancelled = true; continue; }
				if (e.time > Time.scaledTime + Epsilon || e.lastFrame == Time.frameCount) continue;
				if (e.rate >= 0f)
				{
					e.time = e.rate > 0f ? e.time + e.rate : Time.scaledTime;
					e.lastFrame = Time.frameCount;
				}
				else e.cancelled = true;
				Run(e.owner, FindMethod(e.owner.GetType(), e.name, true, 0), null);
			}
			invokes.RemoveAll(e => e.cancelled);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = b, routine = routine };
			b.routines.Add(c);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		private static void Step(Coroutine c)
		{
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more || c.done)
			{
				c.done = true;
				c.owner.routines.Remove(c);
				return;
			}
			object current = c.routine.Current;
			c.yieldFrame = Time.frameCount;
			c.waitFor = current;
			if (current is WaitForSeconds)
				c.resumeAt = Time.scaledTime + ((WaitForSeconds)current).seconds;
			else if (current is IEnumerator && !(current is CustomYieldInstruction))
				c.waitFor = c.owner.gameObject.activeInHierarchy ? StartCoroutine(c.owner, (IEnumerator)current) : null;
		}

		private static bool Ready(Coroutine c)
		{
			if (Time.frameCount <= c.yieldFrame) return false;
			object w = c.waitFor;
			if (w is WaitForSeconds) return Time.scaledTime + Epsilon >= c.resumeAt;
			if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
			if (w is Coroutine) return ((Coroutine)w).done;
			return true;
		}

		private static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
				{
					c.done = true;
					c.owner.routines.Remove(c);
					continue;
				}
				if (Ready(c)) Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.scaledTime + delay));
		}

		private static void RunDestroys()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				List<Object> due = new List<Object>();
				for (int i = destroyQueue.Count - 1; i >= 0; i--)
				{
					if (destroyQueue[i].Value > Time.scaledTime + Epsilon) continue;
					due.Insert(0, destroyQueue[i].Key);
					destroyQueue.RemoveAt(i);
				}
				if (due.Count == 0) return;
				foreach (Object o in due) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) { DestroyGameObject(go); return; }
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
				return;
			}
			Component comp = obj as Component;
			if (comp == null) { obj.destroyed = true; return; }
			MonoBehaviour b = comp as MonoBehaviour;
			if (b != null)
			{
				if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
				if (b.awoken && !b.destroyed) Call(b, "OnDestroy");
				StopRoutines(b);
			}
			comp.destroyed = true;
			if (comp.gameObject != null) comp.gameObject.components.Remove(comp);
		}

		private static void DestroyGameObject(GameObject root)
		{
			List<GameObject> list = Subtree(root);
			foreach (GameObject go in list)
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.onEnabled && !b.destroyed) { b.onEnabled = false; Call(b, "OnDisable"); }
				}
			foreach (GameObject go in list)
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.awoken && !b.destroyed) Call(b, "OnDestroy");
				}
			foreach (GameObject go in list)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
				{
					c.destroyed = true;
					if (c is MonoBehaviour) StopRoutines((MonoBehaviour)c);
				}
			}
			Transform t = root.transform;
			if (t.parentInternal != null)
			{
				t.parentInternal.childrenInternal.Remove(t);
				t.parentInternal = null;
			}
		}

		private static void StopRoutines(MonoBehaviour b)
		{
			foreach (Coroutine c in b.routines) c.done = true;
			b.routines.Clear();
		}

		// ---- scenes ----

		internal static void LoadScene(string name)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			// Called inside a frame, the load runs once that frame ends; called outside a frame,
			// it runs at once, whereas Unity always finishes LoadScene in the next frame.
			if (inFrame) pendingScene = name;
			else LoadSceneNow(name);
		}

		private static void LoadSceneNow(string name)
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parentInternal == null && !go.assetRoot && !go.dontDestroyOnLoad)
					DestroyNow(go);
			Compact();
			deferDepth++;
			try
			{
				scenes[name]();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				deferDepth--;
			}
			if (deferDepth > 0) return;
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour) UpdateState((MonoBehaviour)c);
		}

		// ---- the frame ----

		private static void RunStarts()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				bool any = false;
				foreach (MonoBehaviour b in behaviours.ToArray())
				{
					if (b.destroyed || !b.onEnabled || b.started) continue;
					b.started = true;
					any = true;
					Call(b, "Start");
				}
				if (!any) return;
			}
		}

		private static void RunPass(string method)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.onEnabled && b.started) Call(b, method);
		}

		internal static void Frame(float dt)
		{
			inFrame = true;
			try
			{
				Time.frameCount++;
				Time.realDelta = dt;
				Time.realTime += dt;
				Time.scaledDelta = dt * Time.timeScale;
				Time.scaledTime += Time.scaledDelta;
				RunStarts();
				// Runs as many fixed steps as scaled time has passed, with no cap such as Unity's
				// Time.maximumDeltaTime, so one long step gives many FixedUpdate passes.
				while (Time.fixedTimeValue + Time.fixedDeltaTime <= Time.scaledTime + Epsilon)
				{
					Time.fixedTimeValue += Time.fixedDeltaTime;
					Time.inFixedUpdate = true;
					try { RunPass("FixedUpdate"); }
					finally { Time.inFixedUpdate = false; }
				}
				RunStarts();
				RunPass("Update");
				RunCoroutines();
				RunInvokes();
				RunPass("LateUpdate");
				RunDestroys();
			}
			finally
			{
				inFrame = false;
			}
			if (pendingScene != null)
			{
				string s = pendingScene;
				pendingScene = null;
				LoadSceneNow(s);
			}
			Compact();
		}

		private static void Compact()
		{
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		internal static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parentInternal == null) DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			invokes.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			scenes.Clear();
			pendingScene = null;
			inFrame = false;
			deferDepth = 0;
			Time.Reset();
			Resources.Reset();
			Camera.ResetDefault();
			Application.targetFrameRate = -1;
		}
	}
}
