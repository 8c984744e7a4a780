// Plain stand-in for Unity's engine API (the engine can't be had here); not a rebuild of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public sealed class GameObject : Object
{
	internal readonly List<Component> comps = new();
	internal bool _active;
	readonly Transform tr;

	/// <summary>
	/// Any string is accepted as a tag, and CompareTag only compares strings. Unity throws when a
	/// tag that is not defined in the project is set, and CompareTag logs an error for such a tag.
	/// </summary>
	public string tag { get; set; } = "Untagged";

	public GameObject(string name) : this(name, true) { }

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
		// A destroyed object is left as it is without complaint. Unity throws a
		// MissingReferenceException for calls on a destroyed GameObject.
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

	public T GetComponentInChildren<T>() => Collect(new List<T>(), true).FirstOrDefault();
	public T[] GetComponentsInChildren<T>() => Collect(new List<T>(), false).ToArray();

	List<T> Collect<T>(List<T> list, bool first)
	{
		if (!activeInHierarchy) return list;
		foreach (Component c in comps)
			if (!c.destroyed && c is T x) { list.Add(x); if (first) return list; }
		foreach (Transform ch in tr.kids)
			if (ch.gameObject.Collect(list, first).Count > 0 && first) break;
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
	public void SendMessage(string methodName, object value = null)
	{
		if (!activeInHierarchy) return;
		bool got = false;
		foreach (Component c in comps.ToArray())
			if (c is MonoBehaviour m && !m.destroyed) got |= Host.Call(m, methodName, value, true);
		if (!got)
			Debug.LogError("SendMessage " + methodName + " has no receiver!");
	}
}

public class Component : Object
{
	internal GameObject go;
	internal bool awoken;

	public GameObject gameObject => go;
	public Transform transform => go.transform;
	public bool CompareTag(string tag) => go.tag == tag;

	public T GetComponent<T>() => go.GetComponent<T>();
	public T[] GetComponents<T>() => go.GetComponents<T>();
	public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
	public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
	public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
	public void SendMessage(string methodName) => go.SendMessage(methodName);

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

	public Coroutine StartCoroutine(IEnumerator routine)
	{
		if (routine == null) throw new NullReferenceException("routine is null");
		if (!go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started: '" + name + "' is inactive!"); return null; }
		var c = new Coroutine(this, routine);
		Host.routines.Add(c);
		c.Step();
		return c;
	}

	public void StopCoroutine(Coroutine routine) => routine.done = true;

	public void StopAllCoroutines()
	{
		foreach (Coroutine c in Host.routines)
			if (ReferenceEquals(c.owner, this)) c.done = true;
	}
}
