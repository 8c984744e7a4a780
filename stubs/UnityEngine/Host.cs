// Plain stand-in for Unity's engine API (the engine can't be had here); not a rebuild of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

// The stand-in's own loop (not Unity API): a host program drives frames with it.
public static class Host
{
	public const float FrameTime = 0.02f;
	internal const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	internal static readonly List<GameObject> gos = new();
	internal static readonly List<Component> comps = new();
	internal static readonly List<(MonoBehaviour mb, string name, double due)> invokes = new();
	internal static readonly List<Coroutine> routines = new();
	internal static readonly List<(Object o, double due)> doomed = new();

	// One frame: Start calls, fixed steps (FixedUpdate then physics), Update, invokes,
	// coroutines, delayed destroys, LateUpdate.
	public static void Frame()
	{
		gos.RemoveAll(g => g.destroyed);
		comps.RemoveAll(c => c.destroyed);
		Input.NextFrame();
		Time.frameCount++;
		Time.unscaled += FrameTime;
		Time.frameDelta = FrameTime * Time.timeScale;
		double target = Time.frameTime + Time.frameDelta;

		Each(null);
		Time.inFixed = true;
		while (Time.fixedT + Time.fixedDeltaTime <= target + 1e-6)
		{
			Time.fixedT += Time.fixedDeltaTime;
			Time.cur = Time.fixedT;
			Each("FixedUpdate");
			Physics.Step(Time.fixedDeltaTime);
		}
		Time.inFixed = false;
		Time.cur = Time.frameTime = target;

		Each("Update");
		foreach (var i in invokes.ToArray())
		{
			if (i.due > Time.cur + 1e-6 || !invokes.Remove(i) || !i.mb) continue;
			if (!Call(i.mb, i.name))
				Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.name + " couldn't be called.");
		}
		foreach (Coroutine c in routines.ToArray())
		{
			if (c.done) continue;
			if (!c.owner || !c.owner.gameObject.activeInHierarchy) c.done = true;
			else if (c.Ready) c.Step();
		}
		routines.RemoveAll(c => c.done);
		foreach (var d in doomed.ToArray())
			if (d.due <= Time.cur + 1e-6 && doomed.Remove(d)) Object.Destroy(d.o);
		Each("LateUpdate");
	}

	static void Each(string message)
	{
		foreach (Component c in comps.ToArray())
		{
			if (!(c is MonoBehaviour m) || !m.isActiveAndEnabled) continue;
			if (!m.started) { m.started = true; Call(m, "Start"); }
			if (message != null && m.isActiveAndEnabled) Call(m, message);
		}
	}

	// Runs frames until the given unscaled time has passed.
	public static void Run(float seconds)
	{
		double end = Time.unscaled + seconds - 1e-6;
		while (Time.unscaled < end) Frame();
	}

	// Destroys every object (OnDisable, then OnDestroy), drops invokes and coroutines, resets Time and Input.
	public static void Clear()
	{
		foreach (GameObject g in gos.ToArray())
			if (!g.destroyed && g.transform.p == null) g.DestroyNow(true);
		gos.Clear(); comps.Clear(); invokes.Clear(); routines.Clear(); doomed.Clear();
		Resources.cache.Clear(); Time.Reset(); Input.Reset();
	}

	// Input.GetKeyUp(key) reads true during the next frame only.
	public static void ReleaseKey(KeyCode key) => Input.pendingUp.Add(key);

	static readonly Dictionary<(Type, string), MethodInfo> methods = new();

	// The method a script's most-derived type declares under that name (private ones too).
	internal static MethodInfo Find(Type type, string name)
	{
		if (methods.TryGetValue((type, name), out MethodInfo mi)) return mi;
		for (Type t = type; mi == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(Declared))
				if (m.Name == name && m.GetParameters().Length <= 1) { mi = m; break; }
		return methods[(type, name)] = mi;
	}

	// Calls a message; exceptions are logged as Unity does. Returns whether a receiver existed.
	internal static bool Call(MonoBehaviour m, string name, object arg = null, bool withArg = false)
	{
		MethodInfo mi = Find(m.GetType(), name);
		if (mi == null) return false;
		int n = mi.GetParameters().Length;
		if (n == 1 && !withArg) return false;
		try
		{
			object r = mi.Invoke(m, n == 0 ? null : new[] { arg });
			if (r is IEnumerator e && m.isActiveAndEnabled) m.StartCoroutine(e);
		}
		catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
		catch (ArgumentException ex) { Debug.LogException(ex); }
		return true;
	}
}

public static class Time
{
	internal static double cur, frameTime, fixedT, unscaled;
	internal static float frameDelta;
	internal static bool inFixed;

	public static float time => (float)cur;
	public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
	public static float fixedDeltaTime => 0.02f;
	public static float timeScale { get; set; } = 1f;
	public static float unscaledTime => (float)unscaled;
	public static int frameCount { get; internal set; }

	internal static void Reset()
	{
		cur = frameTime = fixedT = unscaled = 0;
		frameDelta = 0;
		inFixed = false;
		frameCount = 0;
		timeScale = 1f;
	}
}

public sealed class WaitForSeconds
{
	internal readonly float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class Coroutine
{
	internal readonly MonoBehaviour owner;
	internal bool done;
	readonly IEnumerator routine;
	object wait;
	double until;
	int frame;

	internal Coroutine(MonoBehaviour owner, IEnumerator routine)
	{
		this.owner = owner;
		this.routine = routine;
	}

	internal bool Ready => frame < Time.frameCount && (!(wait is WaitForSeconds) || Time.cur >= until - 1e-6);

	// Advances to the next yield.
	internal void Step()
	{
		if (done) return;
		bool more;
		try { more = routine.MoveNext(); }
		catch (Exception ex) { Debug.LogException(ex); done = true; return; }
		if (!more) { done = true; return; }
		wait = routine.Current;
		frame = Time.frameCount;
		if (wait is WaitForSeconds s) until = Time.cur + s.seconds;
	}
}
