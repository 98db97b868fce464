// Stands in for the game engine (UnityEngine 5.x API): Object, GameObject, Component, Behaviour,
// MonoBehaviour and the coroutine handles. The bookkeeping behind them lives in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

public class Object
{
	internal bool destroyed, dying;   // dying: Destroy was called, removal pending
	public virtual string name { get; set; } = "";
	public override string ToString() => name + " (" + GetType().FullName + ")";
	static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
	// A destroyed object compares equal to null.
	public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
	public static bool operator !=(Object a, Object b) => !(a == b);
	public static implicit operator bool(Object o) => !Dead(o);
	public override bool Equals(object o) => o is Object ob ? this == ob : o == null && destroyed;
	public override int GetHashCode() => base.GetHashCode();
	internal Object ShallowCopy() => (Object)MemberwiseClone();

	public static void Destroy(Object obj) { Engine.Destroy(obj); }
	public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
	public static void DontDestroyOnLoad(Object obj)
	{
		GameObject g = obj as GameObject ?? (obj as Component)?.gameObject;
		if (g != null) g.transform.root.gameObject.keep = true;
	}
	public static Object Instantiate(Object original) => Engine.Clone(original);
	public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

	public static T FindObjectOfType<T>() where T : Object { var a = FindObjectsOfType<T>(); return a.Length > 0 ? a[0] : null; }
	// Active scene objects only, in creation order.
	public static T[] FindObjectsOfType<T>() where T : Object
	{
		var list = new List<T>();
		foreach (GameObject g in Engine.objects)
		{
			if (g.dying || g.destroyed || !g.activeInHierarchy) continue;
			if (g is T t) list.Add(t);
			foreach (Component c in g.comps) if (!c.dying && c is T x) list.Add(x);
		}
		return list.ToArray();
	}
}

public sealed class GameObject : Object
{
	internal readonly List<Component> comps = new List<Component>();
	internal Transform tf;
	internal bool self = true, asset, keep;
	public int layer;
	public string tag = "Untagged";

	public GameObject() : this("New Game Object") { }
	public GameObject(string name, params Type[] components)
	{
		this.name = name;
		tf = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
		tf.go = this;
		comps.Add(tf);
		Engine.Register(this);
		if (components != null) foreach (Type t in components) AddComponent(t);
	}

	public Transform transform => tf;
	public GameObject gameObject => this;
	public bool activeSelf => self;
	public bool activeInHierarchy => self && (tf.par == null || tf.par.go.activeInHierarchy);
	public bool active { get => activeInHierarchy; set => SetActive(value); }
	public void SetActive(bool value)
	{
		if (self == value) return;
		bool was = activeInHierarchy;
		self = value;
		if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
	}

	public Component AddComponent(Type t)
	{
		if (typeof(Transform).IsAssignableFrom(t))
		{
			if (t == typeof(RectTransform) && !(tf is RectTransform)) Engine.MakeRect(this);
			return tf;
		}
		foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
			if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
		var c = (Component)Activator.CreateInstance(t, true);
		c.go = this;
		comps.Add(c);
		Engine.Added(c);
		return c;
	}
	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

	public Component GetComponent(Type t) => comps.Find(t.IsInstanceOfType);
	public T GetComponent<T>() { foreach (Component c in comps) if (c is T x) return x; return default(T); }
	public T[] GetComponents<T>() => Engine.Collect<T>(this, 0, false);
	public T GetComponentInChildren<T>() { var a = Engine.Collect<T>(this, 1, false); return a.Length > 0 ? a[0] : default(T); }
	public T[] GetComponentsInChildren<T>() => Engine.Collect<T>(this, 1, false);
	public T[] GetComponentsInChildren<T>(bool includeInactive) => Engine.Collect<T>(this, 1, includeInactive);

	public void SendMessage(string methodName) { Engine.Message(this, methodName, null, false, true, 0); }
	public void SendMessage(string methodName, object value) { Engine.Message(this, methodName, value, true, true, 0); }
	public void SendMessage(string methodName, object value, SendMessageOptions o)
	{ Engine.Message(this, methodName, value, true, o == SendMessageOptions.RequireReceiver, 0); }
	public void SendMessageUpwards(string methodName, object value) { Engine.Message(this, methodName, value, true, true, -1); }

	// Active objects only.
	public static GameObject Find(string name) => Engine.objects.Find(g => !g.dying && !g.destroyed && g.activeInHierarchy && g.name == name);
}

public class Component : Object
{
	internal GameObject go;
	public GameObject gameObject => go;
	public Transform transform => go.tf;
	public override string name { get => go.name; set => go.name = value; }
	public string tag { get => go.tag; set => go.tag = value; }
	// Hooks for the engine's own components: really removed; object became active / inactive.
	internal virtual void OnRemoved() { }
	internal virtual void Woken() { }
	internal virtual void Slept() { }

	public T GetComponent<T>() => go.GetComponent<T>();
	public T[] GetComponents<T>() => go.GetComponents<T>();
	public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
	public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
	public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
	public void SendMessage(string methodName) { go.SendMessage(methodName); }
	public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
	public void SendMessage(string methodName, object value, SendMessageOptions o) { go.SendMessage(methodName, value, o); }
	public void SendMessageUpwards(string methodName, object value) { go.SendMessageUpwards(methodName, value); }
}

public class Behaviour : Component
{
	internal bool on = true;
	public bool enabled { get => on; set { if (on != value) { on = value; Engine.EnabledChanged(this); } } }
}

public class MonoBehaviour : Behaviour
{
	internal bool awoken, enabledSent, started;
	public static void print(object message) { Debug.Log(message); }
	public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
	public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
	public Coroutine StartCoroutine(string methodName, object value)
	{
		var m = Engine.FindMethod(GetType(), methodName, value, value != null);
		var e = m == null ? null : Engine.Call(this, m, value) as IEnumerator;
		if (e == null) Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
		return Engine.StartCoroutine(this, e);
	}
}

public class YieldInstruction { }
public sealed class WaitForEndOfFrame : YieldInstruction { }
public sealed class WaitForSeconds : YieldInstruction
{
	internal float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class Coroutine : YieldInstruction
{
	internal MonoBehaviour owner;
	internal IEnumerator routine;
	internal bool done, endOfFrame;
	internal int resumeFrame;
	internal float resumeTime;
	internal AsyncOperation op;
}

public class AsyncOperation : YieldInstruction
{
	internal bool done;
}
