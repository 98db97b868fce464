// Stands in for the game engine (UnityEngine 5.x API): the engine's own work - object registry,
// messages, coroutines, scenes, copies, frame loop and input feed. The static class Engine is
// this stand-in's own API for the host and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
	internal static readonly List<GameObject> objects = new List<GameObject>();
	static readonly List<GameObject> assets = new List<GameObject>();
	static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
	static readonly List<Coroutine> coroutines = new List<Coroutine>();
	static readonly List<Component> pending = new List<Component>();
	static readonly List<Object> doomed = new List<Object>();
	static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
	internal static readonly Dictionary<int, string> layers = new Dictionary<int, string>();
	static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
	static int building, prefabDepth, pendingLevel = -1;
	static AsyncOperation pendingOp;
	internal static int frameCount, loadedLevel = -1;
	internal static string loadedLevelName = "";
	internal static bool inEndOfFrame, inFixed;

	public static float frameTime = 1f / 60f;
	public static bool quitRequested;
	public static Vector3 mousePosition;
	internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysQueued = new HashSet<KeyCode>();
	internal static readonly bool[] mouseHeld = new bool[3], mousePressed = new bool[3], mouseDown = new bool[3], mouseNow = new bool[3];
	internal static Vector2? guiClickQueued, guiClick;

	static Engine() { Reset(); }

	// ---- host API ----
	public static void AddLayer(int index, string name) { layers[index] = name; }
	public static void RegisterScene(int index, string name, Action build) { scenes[index] = (name, build); }
	// Objects made inside build are assets: no messages, not found, kept over scene loads.
	public static GameObject BuildPrefab(Func<GameObject> build)
	{
		prefabDepth++;
		try { return build(); } finally { prefabDepth--; }
	}
	public static void LoadFirstScene(int index) { LoadScene(index); }
	public static void KeyDown(KeyCode k) { keysQueued.Add(k); }
	public static void SetMouseButton(int button, bool down)
	{
		if (down && !mouseHeld[button]) mousePressed[button] = true;
		mouseHeld[button] = down;
	}
	public static void GuiClick(Vector2 guiPoint) { guiClickQueued = guiPoint; }

	public static void Reset()
	{
		Physics.Reset();
		var all = new List<GameObject>(objects);
		all.AddRange(assets);
		foreach (GameObject g in all) if (g.tf.par == null) DestroyNow(g);
		foreach (GameObject g in objects) g.destroyed = true;
		objects.Clear(); assets.Clear(); behaviours.Clear(); coroutines.Clear(); pending.Clear();
		doomed.Clear(); scenes.Clear(); layers.Clear();
		string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
		for (int i = 0; i < builtIn.Length; i++) if (builtIn[i] != null) layers[i] = builtIn[i];
		building = prefabDepth = frameCount = 0;
		pendingLevel = loadedLevel = -1; pendingOp = null; loadedLevelName = "";
		Time.Reset(); Application.Reset(); PlayerPrefs.Forget(); Resources.Forget(); GUI.Reset();
		Screen.SetResolution(1024, 640, false);
		frameTime = 1f / 60f;
		quitRequested = false;
		mousePosition = Vector3.zero;
		keysDown.Clear(); keysQueued.Clear();
		foreach (bool[] a in new[] { mouseHeld, mousePressed, mouseDown, mouseNow }) Array.Clear(a);
		guiClick = guiClickQueued = null;
	}

	// One frame: scene load, Start, fixed steps + physics, Update, coroutines, LateUpdate,
	// OnGUI, end-of-frame coroutines, deferred Destroy.
	public static void Frame()
	{
		frameCount++;
		Time.Advance(frameTime);
		keysDown.Clear(); keysDown.UnionWith(keysQueued); keysQueued.Clear();
		for (int i = 0; i < 3; i++)
		{
			mouseDown[i] = mousePressed[i];
			mouseNow[i] = mouseHeld[i] || mousePressed[i];
			mousePressed[i] = false;
		}
		guiClick = guiClickQueued; guiClickQueued = null;
		if (pendingLevel >= 0)
		{
			int level = pendingLevel; AsyncOperation op = pendingOp;
			pendingLevel = -1; pendingOp = null;
			LoadScene(level);
			if (op != null) op.done = true;
		}
		for (int pass = 0; pass < 10; pass++)
		{
			var fresh = behaviours.FindAll(b => !b.started && b.awoken && b.on && Live(b));
			if (fresh.Count == 0) break;
			foreach (MonoBehaviour b in fresh)
				if (!b.started && b.on && Live(b)) { b.started = true; Send(b, "Start", null, false); }
		}
		// At most 20 fixed steps run per frame, and once fixedTime lags more than half a second it
		// jumps to the present; Unity limits the catch-up through Time.maximumDeltaTime instead.
		for (int steps = 0; Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f && steps < 20; steps++)
		{
			Time.fixedTime += Time.fixedDeltaTime;
			inFixed = true;
			try
			{
				Broadcast("FixedUpdate");
				try { Physics.Step(Time.fixedDeltaTime); } catch (Exception e) { Debug.LogException(e); }
			}
			finally { inFixed = false; }
		}
		if (Time.fixedTime < Time.time - 0.5f) Time.fixedTime = Time.time;
		Broadcast("Update");
		RunCoroutines(false);
		Broadcast("LateUpdate");
		GUI.BeginFrame();
		Broadcast("OnGUI");
		GUI.EndFrame();
		inEndOfFrame = true;
		RunCoroutines(true);
		inEndOfFrame = false;
		while (doomed.Count > 0)
		{
			var list = doomed.ToArray();
			doomed.Clear();
			foreach (Object o in list) DestroyNow(o);
		}
		coroutines.RemoveAll(c => c.done);
	}

	// ---- registry and life cycle ----
	static bool Live(MonoBehaviour b) => !b.dying && !b.destroyed && !b.go.asset && b.go.activeInHierarchy;

	internal static void Register(GameObject g)
	{
		g.asset = prefabDepth > 0;
		(g.asset ? assets : objects).Add(g);
	}

	internal static void Added(Component c)
	{
		if (c.go.asset) return;
		if (c is MonoBehaviour b) behaviours.Add(b);
		Wake(c);
	}

	// Awake (once) and OnEnable for a component whose object is active; deferred while building.
	static void Wake(Component c)
	{
		if (building > 0) { pending.Add(c); return; }
		if (!(c is MonoBehaviour b))
		{
			if (!c.dying && !c.destroyed && !c.go.asset && c.go.activeInHierarchy) c.Woken();
			return;
		}
		if (!Live(b)) return;
		if (!b.awoken)
		{
			b.awoken = true;
			Send(b, "Awake", null, false);
			if (!Live(b)) return;
		}
		if (b.on && !b.enabledSent) { b.enabledSent = true; Send(b, "OnEnable", null, false); }
	}

	static void Sleep(Component c)
	{
		if (!(c is MonoBehaviour b)) { if (!c.go.asset) c.Slept(); return; }
		if (!b.enabledSent) return;
		b.enabledSent = false;
		Send(b, "OnDisable", null, false);
	}

	internal static void EnabledChanged(Behaviour c)
	{
		if (c.go.asset || !(c is MonoBehaviour b) || !b.awoken) return;
		if (b.on) Wake(b); else Sleep(b);
	}

	internal static void ActiveChanged(GameObject g, bool nowActive)
	{
		if (g.asset) return;
		foreach (Component c in g.comps.ToArray())
			if (nowActive) Wake(c);
			else { Sleep(c); if (c is MonoBehaviour b) StopCoroutines(b); }
		foreach (Transform k in g.tf.kids.ToArray()) if (k.go.self) ActiveChanged(k.go, nowActive);
	}

	static void Flush()
	{
		if (building > 0) return;
		var list = pending.ToArray();
		pending.Clear();
		foreach (Component c in list) Wake(c);
	}

	internal static void MakeRect(GameObject g)
	{
		Transform old = g.tf;
		var r = new RectTransform { go = g, lp = old.lp, lr = old.lr, ls = old.ls, par = old.par };
		r.kids.AddRange(old.kids);
		foreach (Transform k in r.kids) k.par = r;
		if (old.par != null) old.par.kids[old.par.kids.IndexOf(old)] = r;
		g.comps[0] = g.tf = r;
		old.destroyed = true;
	}

	// dir 0: this object only, 1: and its children.
	internal static T[] Collect<T>(GameObject g, int dir, bool inactive)
	{
		var list = new List<T>();
		CollectInto(g, list, dir, inactive);
		return list.ToArray();
	}
	static void CollectInto<T>(GameObject g, List<T> into, int dir, bool inactive)
	{
		if (dir != 0 && !inactive && !g.activeInHierarchy) return;
		foreach (Component c in g.comps) if (!c.destroyed && c is T x) into.Add(x);
		if (dir > 0) foreach (Transform k in g.tf.kids) CollectInto(k.go, into, dir, inactive);
	}

	// ---- destruction ----
	internal static void Destroy(Object o)
	{
		if (o == null || o.dying) return;
		if (o is Transform) { Debug.LogError("Destroying the Transform component is not allowed."); return; }
		MarkDying(o);
		doomed.Add(o);
	}
	static void MarkDying(Object o)
	{
		o.dying = true;
		if (!(o is GameObject g)) return;
		foreach (Component c in g.comps) c.dying = true;
		foreach (Transform k in g.tf.kids) MarkDying(k.go);
	}

	internal static void DestroyNow(Object o)
	{
		if (ReferenceEquals(o, null) || o.destroyed) return;
		if (o is GameObject g)
		{
			MarkDying(g);
			if (g.activeInHierarchy) ActiveChanged(g, false);
			Remove(g);
			if (g.tf.par != null) g.tf.par.kids.Remove(g.tf);
		}
		else if (o is Component c)
		{
			if (c is Transform) return;
			c.dying = true;
			Sleep(c);
			RemoveComponent(c);
			c.go.comps.Remove(c);
		}
		else o.destroyed = o.dying = true;
	}
	static void Remove(GameObject g)
	{
		foreach (Component c in g.comps.ToArray()) RemoveComponent(c);
		foreach (Transform k in g.tf.kids.ToArray()) Remove(k.go);
		g.destroyed = true;
		objects.Remove(g);
		assets.Remove(g);
	}
	static void RemoveComponent(Component c)
	{
		if (c.destroyed) return;
		if (c is MonoBehaviour b)
		{
			if (b.awoken) Send(b, "OnDestroy", null, false);
			StopCoroutines(b);
			behaviours.Remove(b);
		}
		c.destroyed = true;
		try { c.OnRemoved(); } catch (Exception e) { Debug.LogException(e); }
	}

	// ---- messages: methods found by name, public or not, up the class hierarchy ----
	internal static MethodInfo FindMethod(Type t, string name, object arg, bool hasArg)
	{
		if (!methods.TryGetValue((t, name), out MethodInfo[] found))
		{
			var list = new List<MethodInfo>();
			for (Type k = t; k != null && k != typeof(Object); k = k.BaseType)
				foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) list.Add(m);
			methods[(t, name)] = found = list.ToArray();
		}
		if (hasArg)
			foreach (MethodInfo m in found)
			{
				var ps = m.GetParameters();
				if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
			}
		return Array.Find(found, m => m.GetParameters().Length == 0);   // also when an argument was given
	}

	internal static object Call(MonoBehaviour b, MethodInfo m, object arg)
	{
		try { return m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		catch (Exception e) { Debug.LogException(e); }
		return null;
	}

	// Sends a message to one behaviour; a method that returns IEnumerator runs as a coroutine.
	static bool Send(MonoBehaviour b, string name, object arg, bool hasArg)
	{
		MethodInfo m = FindMethod(b.GetType(), name, arg, hasArg);
		if (m == null) return false;
		if (Call(b, m, arg) is IEnumerator e && !b.dying && !b.destroyed) StartCoroutine(b, e);
		return true;
	}

	static void Broadcast(string name)
	{
		foreach (MonoBehaviour b in behaviours.ToArray())
			if (b.started && b.on && Live(b)) Send(b, name, null, false);
	}

	internal static void SendToAll(string name, object arg, bool hasArg)
	{
		foreach (MonoBehaviour b in behaviours.ToArray())
			if (b.awoken && Live(b)) Send(b, name, arg, hasArg);
	}

	// To every behaviour of g (enabled or not) that has the method; dir -1 goes on to the parents.
	internal static void Message(GameObject g, string name, object arg, bool hasArg, bool require, int dir)
	{
		bool got = false;
		if (!g.dying && !g.destroyed && g.activeInHierarchy)
			foreach (Component c in g.comps.ToArray())
				if (c is MonoBehaviour b && !b.dying && !b.destroyed) got |= Send(b, name, arg, hasArg);
		if (dir < 0 && g.tf.par != null) Message(g.tf.par.go, name, arg, hasArg, false, dir);
		if (require && !got && dir == 0) Debug.LogError("SendMessage " + name + " has no receiver!");
	}

	// ---- coroutines ----
	internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator e)
	{
		if (e == null) return null;
		if (!b.go.activeInHierarchy || b.dying || b.destroyed)
		{
			Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
			return null;
		}
		var co = new Coroutine { owner = b, routine = e };
		coroutines.Add(co);
		Step(co);
		return co;
	}

	internal static void StopCoroutines(MonoBehaviour b)
	{
		foreach (Coroutine c in coroutines) if (c.owner == (object)b) c.done = true;
	}

	static void Step(Coroutine co)
	{
		bool more;
		try { more = co.routine.MoveNext(); }
		catch (Exception ex) { Debug.LogException(ex); co.done = true; return; }
		if (co.done) return;
		if (!more) { co.done = true; return; }
		object y = co.routine.Current;
		co.resumeFrame = frameCount + 1; co.resumeTime = -1f; co.op = null; co.endOfFrame = false;
		// Only WaitForSeconds, WaitForEndOfFrame and AsyncOperation hold the coroutine back; any
		// other yielded value, a Coroutine among them, resumes it the next frame, whereas Unity
		// waits for a yielded Coroutine to finish.
		if (y is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
		else if (y is WaitForEndOfFrame) { co.endOfFrame = true; if (!inEndOfFrame) co.resumeFrame = frameCount; }
		else if (y is AsyncOperation op) co.op = op;
	}

	static void RunCoroutines(bool endOfFrame)
	{
		int n = coroutines.Count;
		for (int i = 0; i < n; i++)
		{
			Coroutine co = coroutines[i];
			if (co.done) continue;
			MonoBehaviour b = co.owner;
			if (b.dying || b.destroyed || !b.go.activeInHierarchy) { co.done = true; continue; }
			if (co.endOfFrame != endOfFrame || frameCount < co.resumeFrame) continue;
			if (co.resumeTime >= 0f && Time.time < co.resumeTime) continue;
			if (co.op != null && !co.op.done) continue;
			Step(co);
		}
	}

	// ---- scenes ----
	internal static void RequestLoad(int level, AsyncOperation op)
	{
		if (!scenes.ContainsKey(level)) { Debug.LogError("Level " + level + " couldn't be loaded (not registered)"); return; }
		pendingLevel = level; pendingOp = op;
	}

	// Destroys every object not kept by DontDestroyOnLoad, builds the scene, then sends OnLevelWasLoaded.
	static void LoadScene(int index)
	{
		if (!scenes.TryGetValue(index, out var scene)) { Debug.LogError("Level " + index + " couldn't be loaded (not registered)"); return; }
		foreach (GameObject g in objects.ToArray())
			if (!g.destroyed && g.tf.par == null && !g.keep) DestroyNow(g);
		doomed.RemoveAll(o => o.destroyed);
		loadedLevel = index;
		loadedLevelName = scene.name;
		building++;
		try { scene.build(); }
		catch (Exception e) { Debug.LogException(e); }
		finally { building--; }
		Flush();
		SendToAll("OnLevelWasLoaded", index, true);
	}

	// ---- copies (Instantiate) ----
	internal static Object Clone(Object original)
	{
		if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
		GameObject src = original as GameObject ?? (original as Component)?.gameObject;
		if (src == null) { Object copy = original.ShallowCopy(); copy.name = original.name + "(Clone)"; return copy; }
		var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
		var pairs = new List<(Component, Component)>();
		building++;
		try
		{
			GameObject root = CopyObject(src, null, map, pairs);
			foreach (var (a, b) in pairs) CopyFields(a, b, map, 0);
			root.name = src.name + "(Clone)";
		}
		finally { building--; }
		Flush();
		return (Object)map[original];
	}

	static GameObject CopyObject(GameObject s, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
	{
		var d = new GameObject(s.name) { layer = s.layer, tag = s.tag, self = s.self };
		if (s.tf is RectTransform) MakeRect(d);
		d.tf.lp = s.tf.lp; d.tf.lr = s.tf.lr; d.tf.ls = s.tf.ls;
		if (parent != null) { d.tf.par = parent; parent.kids.Add(d.tf); }
		map[s] = d; map[s.tf] = d.tf;
		pairs.Add((s.tf, d.tf));
		foreach (Component c in s.comps)
		{
			if (c is Transform || c.destroyed) continue;
			var n = (Component)Activator.CreateInstance(c.GetType(), true);
			n.go = d;
			if (c is Behaviour cb) ((Behaviour)n).on = cb.on;
			d.comps.Add(n);
			map[c] = n;
			pairs.Add((c, n));
			Added(n);
		}
		foreach (Transform k in s.tf.kids) CopyObject(k.go, d.tf, map, pairs);
		return d;
	}

	static bool EngineBase(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);

	// Copies what the engine keeps of an object: for the game's types the public and
	// [SerializeField] fields, for the engine's own types every field not marked [NonSerialized].
	// References into the copied hierarchy (also inside arrays, lists, serializable classes and
	// listeners) are pointed at the copy.
	static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
	{
		for (Type t = src.GetType(); !EngineBase(t); t = t.BaseType)
		{
			bool mine = t.Assembly == typeof(Engine).Assembly;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
				if (!mine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))) continue;
				if (CopyValue(f.GetValue(src), mine, map, depth, out object v)) f.SetValue(dst, v);
			}
		}
	}

	static bool CopyValue(object v, bool mine, Dictionary<object, object> map, int depth, out object result)
	{
		result = v;
		if (v == null) return true;
		Type t = v.GetType();
		if (v is Object o) { if (map.TryGetValue(o, out object m)) result = m; return true; }
		if (t.IsValueType || v is string) return true;
		if (v is Delegate d)
		{
			if (!mine) return false;
			Delegate r = null;
			foreach (Delegate one in d.GetInvocationList())
				r = Delegate.Combine(r, one.Target != null && map.TryGetValue(one.Target, out object nt)
					? Delegate.CreateDelegate(one.GetType(), nt, one.Method) : one);
			result = r;
			return true;
		}
		if (depth > 7) return mine;
		if (v is Array a)
		{
			Array n = Array.CreateInstance(t.GetElementType(), a.Length);
			for (int i = 0; i < a.Length; i++) if (CopyValue(a.GetValue(i), mine, map, depth + 1, out object e)) n.SetValue(e, i);
			result = n;
			return true;
		}
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
		{
			var n = (IList)Activator.CreateInstance(t);
			foreach (object x in (IList)v) n.Add(CopyValue(x, mine, map, depth + 1, out object e) ? e : null);
			result = n;
			return true;
		}
		if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
		{
			object n;
			try { n = Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
			CopyFields(v, n, map, depth + 1);
			result = n;
			return true;
		}
		// Anything else: the engine's own classes are shared; the runtime's only by the engine's types.
		return t.Assembly == typeof(Engine).Assembly || mine && t.Assembly == typeof(object).Assembly;
	}
}
