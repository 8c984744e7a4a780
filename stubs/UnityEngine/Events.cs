// Plain stand-in for Unity's engine API (the engine can't be had here); not a rebuild of it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();
public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

// Runtime listeners only; Invoke calls a snapshot, so listeners may change during a call.
public abstract class UnityEventBase
{
	readonly List<Delegate> calls = new();
	protected void Add(Delegate d) { if (d != null) calls.Add(d); }
	protected Delegate[] Calls => calls.ToArray();
}

public class UnityEvent : UnityEventBase
{
	public void AddListener(UnityAction call) => Add(call);
	public void Invoke() { foreach (UnityAction a in Calls) a(); }
}

public class UnityEvent<T0, T1, T2> : UnityEventBase
{
	public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
	public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> a in Calls) a(arg0, arg1, arg2); }
}
