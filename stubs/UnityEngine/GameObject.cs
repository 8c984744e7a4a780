// Plain stand-in for Unity's engine API (the engine can't be had here); not a rebuild of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public sealed class GameObject : Object
{
	internal readonly List<Component> comps = new();
	internal bool _active;
	readonly Transform tr;

	public string tag { get; set; } = "Untagged";
	public int layer { get; set; }

	public GameObject() : this("New Game Object") { }
	public GameObject(string name) : this(name, true) { }
	public GameObject(string name, params Type[] components) : this(name, true) { foreach (Type t in components) AddComponent(t); }

	internal GameObject(string name, bool active)
	{
		this.name = name;
		_active = active;
		Host.gos.Add(this);
		tr = (Transform)AddRaw(typeof(Transform));
	}

	public Transform transform => tr;
	public GameObject gameObject => this;
	public bool activeSelf => _active;
	public bool activeInHierarchy => _active && !destroyed && (tr.p == null || tr.p.gameObject.activeInHierarchy);
	public bool CompareTag(string tag) => this.tag == tag;

	public void SetActive(bool value)
	{
		if (_active == value || destroyed) return;
		bool was = activeInHierarchy;
		_active = value;
		if (was != activeInHierarchy) Walk(value);
	}

	// Runs activation (Awake/OnEnable) or deactivation (OnDisable) through this object and its
	// active children.
	internal void Walk(bool on)
	{
		foreach (Component c in comps.ToArray())
		{
			if (c.destroyed || activeInHierarchy != on) continue;
			if (on) c.Activate(); else c.Deactivate();
		}
		foreach (Transform ch in tr.kids.ToArray())
			if (ch.gameObject._active && !ch.destroyed) ch.gameObject.Walk(on);
	}

	internal override void DestroyNow(bool disable)
	{
		if (destroyed) return;
		if (disable && activeInHierarchy) { _active = false; Walk(false); }
		Kill();
		tr.p?.kids.Remove(tr);
	}

	void Kill()
	{
		foreach (Component c in comps.ToArray()) if (!c.destroyed) c.Kill();
		foreach (Transform ch in tr.kids.ToArray()) ch.gameObject.Kill();
		destroyed = true;
	}

	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

	public Component AddComponent(Type componentType)
	{
		if (componentType == typeof(Transform)) return tr;
		foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			foreach (Type q in r.types)
				if (q != null && GetComponent(q) == null) AddComponent(q);
		Component c = AddRaw(componentType);
		if (activeInHierarchy) c.Activate();
		return c;
	}

	internal Component AddRaw(Type t)
	{
		var c = (Component)Activator.CreateInstance(t, true);
		c.go = this;
		comps.Add(c);
		Host.comps.Add(c);
		if (c is MonoBehaviour m) Defaults(m);
		return c;
	}

	public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
	public Component GetComponent(Type type) => comps.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
	public T[] GetComponents<T>() => comps.Where(c => !c.destroyed).OfType<T>().ToArray();

	public T GetComponentInChildren<T>(bool includeInactive = false) => Collect(new List<T>(), includeInactive, true).FirstOrDefault();
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Collect(new List<T>(), includeInactive, false).ToArray();

	List<T> Collect<T>(List<T> list, bool inactive, bool first)
	{
		if (!inactive && !activeInHierarchy) return list;
		foreach (Component c in comps)
			if (!c.destroyed && c is T x) { list.Add(x); if (first) return list; }
		foreach (Transform ch in tr.kids)
			if (ch.gameObject.Collect(list, inactive, first).Count > 0 && first) break;
		return list;
	}

	public T GetComponentInParent<T>(bool includeInactive = false)
	{
		for (Transform t = tr; t != null; t = t.p)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
			T c = t.gameObject.GetComponent<T>();
			if (c != null) return c;
		}
		return default;
	}

	// Calls the named method (private ones too, most-derived first) on every script here.
	public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
	{
		if (!activeInHierarchy) return;
		bool got = false;
		foreach (Component c in comps.ToArray())
			if (c is MonoBehaviour m && !m.destroyed) got |= Host.Call(m, methodName, value, true);
		if (!got && options == SendMessageOptions.RequireReceiver)
			Debug.LogError("SendMessage " + methodName + " has no receiver!");
	}
}

public class Component : Object
{
	internal GameObject go;
	internal bool awoken;

	public GameObject gameObject => go;
	public Transform transform => go.transform;
	public string tag { get => go.tag; set => go.tag = value; }
	public bool CompareTag(string tag) => go.tag == tag;

	public T GetComponent<T>() => go.GetComponent<T>();
	public Component GetComponent(Type type) => go.GetComponent(type);
	public T[] GetComponents<T>() => go.GetComponents<T>();
	public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
	public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
	public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
		go.SendMessage(methodName, value, options);

	internal virtual void Activate() { awoken = true; }
	internal virtual void Deactivate() { }
	internal virtual void Kill() { destroyed = true; }

	internal override void DestroyNow(bool disable)
	{
		if (this is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
		if (disable && go.activeInHierarchy) Deactivate();
		Kill();
		go.comps.Remove(this);
	}
}

public class Behaviour : Component
{
	bool _enabled = true;

	public bool enabled
	{
		get => _enabled;
		set
		{
			if (_enabled == value) return;
			_enabled = value;
			if (awoken && !destroyed && go.activeInHierarchy) EnabledChanged(value);
		}
	}

	public bool isActiveAndEnabled => _enabled && !destroyed && go.activeInHierarchy;
	internal virtual void EnabledChanged(bool on) { }
}

public class MonoBehaviour : Behaviour
{
	[NonSerialized] internal bool started;

	internal override void Activate()
	{
		if (!awoken) { awoken = true; Host.Call(this, "Awake"); }
		if (enabled && !destroyed && go.activeInHierarchy) Host.Call(this, "OnEnable");
	}

	internal override void Deactivate()
	{
		StopAllCoroutines();
		if (enabled && awoken) Host.Call(this, "OnDisable");
	}

	internal override void EnabledChanged(bool on) => Host.Call(this, on ? "OnEnable" : "OnDisable");

	internal override void Kill()
	{
		StopAllCoroutines();
		CancelInvoke();
		if (awoken) Host.Call(this, "OnDestroy");
		destroyed = true;
	}

	public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Time.cur + time));
	public void CancelInvoke() => Host.invokes.RemoveAll(i => ReferenceEquals(i.mb, this));
	public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(i => ReferenceEquals(i.mb, this) && i.name == methodName);
	public bool IsInvoking(string methodName) => Host.invokes.Exists(i => ReferenceEquals(i.mb, this) && i.name == methodName);

	public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);

	public Coroutine StartCoroutine(string methodName, object value = null)
	{
		MethodInfo mi = Host.Find(GetType(), methodName);
		object e = mi?.Invoke(this, mi.GetParameters().Length == 0 ? null : new[] { value });
		return Begin(e as IEnumerator ?? throw new ArgumentException("Coroutine '" + methodName + "' couldn't be started!"), methodName);
	}

	Coroutine Begin(IEnumerator routine, string methodName)
	{
		if (routine == null) throw new NullReferenceException("routine is null");
		if (!go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started: '" + name + "' is inactive!"); return null; }
		var c = new Coroutine(this, routine, methodName);
		Host.routines.Add(c);
		c.Step();
		return c;
	}

	public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
	public void StopCoroutine(IEnumerator routine) => Stop(c => c.root == routine);
	public void StopCoroutine(string methodName) => Stop(c => c.method == methodName);
	public void StopAllCoroutines() => Stop(c => true);

	void Stop(Func<Coroutine, bool> which)
	{
		foreach (Coroutine c in Host.routines)
			if (ReferenceEquals(c.owner, this) && which(c)) c.done = true;
	}
}
