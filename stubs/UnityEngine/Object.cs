// Plain stand-in for Unity's engine API (the engine can't be had here); not a rebuild of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent : Attribute
{
	internal readonly Type[] types;
	public RequireComponent(params Type[] requiredComponents) { types = requiredComponents; }
}

public class Object
{
	static int nextId;
	int id = ++nextId;
	internal bool destroyed;
	string _name = "";

	public string name
	{
		get { return this is Component c ? c.gameObject.name : _name; }
		set { if (this is Component c) c.gameObject.name = value; else _name = value; }
	}

	public override string ToString() => name + " (" + GetType().FullName + ")";
	public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
	public override int GetHashCode() => id;

	static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
	public static implicit operator bool(Object o) => Alive(o);
	public static bool operator ==(Object a, Object b) =>
		ReferenceEquals(a, b) || (ReferenceEquals(a, null) ? !Alive(b) : ReferenceEquals(b, null) && !Alive(a));
	public static bool operator !=(Object a, Object b) => !(a == b);

	/// <summary>
	/// With no delay this stub destroys at once, so the object reads as null for the rest of the
	/// frame. Unity always defers destruction until after the current Update loop.
	/// </summary>
	public static void Destroy(Object obj, float t = 0f)
	{
		if (!Alive(obj)) return;
		if (t > 0f) Host.doomed.Add((obj, Time.cur + t));
		else obj.DestroyNow(true);
	}

	/// <summary>
	/// Empty here; in Unity this keeps the object alive across scene loads.
	/// </summary>
	public static void DontDestroyOnLoad(Object target) { }
	internal virtual void DestroyNow(bool disable) { destroyed = true; }

	public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
	public static Object FindObjectOfType(Type type) => Live(type).FirstOrDefault();
	public static T[] FindObjectsOfType<T>() where T : Object => Live(typeof(T)).Cast<T>().ToArray();

	/// <summary>
	/// Only components are searched, in creation order. A non-component type such as GameObject
	/// finds nothing here, unlike Unity.
	/// </summary>
	static IEnumerable<Object> Live(Type t) =>
		Host.comps.Where(c => !c.destroyed && t.IsInstanceOfType(c) && c.gameObject.activeInHierarchy);

	public static Object Instantiate(Object original) => Clone(original, null, false, false, default, default);
	public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, true, false, default, default);
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
		Clone(original, null, false, true, position, rotation);
	public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
	public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
	public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
		(T)Instantiate((Object)original, position, rotation);

	// Clones the whole GameObject tree: components recreated, their serialized fields copied and
	// references into the source tree pointed at the clone's counterparts.
	static Object Clone(Object o, Transform parent, bool useParent, bool pose, Vector3 pos, Quaternion rot)
	{
		if (!Alive(o)) throw new ArgumentException("The Object you want to instantiate is null.");
		GameObject src = o as GameObject ?? ((Component)o).gameObject;
		var map = new Dictionary<Object, Object>();
		var pairs = new List<(Component, Component)>();
		GameObject root = CopyTree(src, null, map, pairs);
		root.name = src.name + "(Clone)";
		foreach (var (s, d) in pairs) CopyFields(s, d, map);
		Transform t = root.transform;
		if (useParent) t.SetParent(parent, false);
		if (pose) { t.position = pos; t.rotation = rot; }
		else if (!useParent) { t.localPosition = src.transform.position; t.localRotation = src.transform.rotation; }
		root.SetActive(src.activeSelf);
		return map[o];
	}

	static GameObject CopyTree(GameObject s, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
	{
		var g = new GameObject(s.name, parent != null && s.activeSelf);
		if (parent != null) g.transform.Attach(parent);
		map[s] = g;
		map[s.transform] = g.transform;
		g.tag = s.tag;
		g.transform.CopyLocal(s.transform);
		foreach (Component c in s.comps)
		{
			if (c is Transform || c.destroyed) continue;
			Component d = g.AddRaw(c.GetType());
			map[c] = d;
			pairs.Add((c, d));
		}
		foreach (Transform ch in s.transform.kids) CopyTree(ch.gameObject, g.transform, map, pairs);
		return g;
	}

	static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();
	static readonly Assembly stubs = typeof(Object).Assembly;

	// Fields one level of a type declares that a clone copies: all state for the stand-in's own
	// types, Unity-serialized fields for user types.
	static FieldInfo[] Fields(Type t)
	{
		if (fieldCache.TryGetValue(t, out var f)) return f;
		bool own = t.Assembly == stubs;
		f = t.GetFields(Host.Declared)
			.Where(x => !x.IsDefined(typeof(NonSerializedAttribute), false) && (own || ((x.IsPublic || x.IsDefined(typeof(SerializeField), false))
				&& !x.IsInitOnly && Serializable(x.FieldType)))).ToArray();
		return fieldCache[t] = f;
	}

	static bool UserClass(Type t) => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
		&& t.Assembly != stubs && !t.Assembly.GetName().Name.StartsWith("System");
	static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

	static bool Serializable(Type t)
	{
		if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t))
			return true;
		if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
		if (IsList(t)) return Serializable(t.GetGenericArguments()[0]);
		return UserClass(t);
	}

	static void CopyFields(Component s, Component d, Dictionary<Object, Object> map)
	{
		for (Type t = s.GetType(); t != typeof(Component); t = t.BaseType)
			foreach (FieldInfo f in Fields(t)) f.SetValue(d, Copy(f.GetValue(s), map, 0));
		if (d is MonoBehaviour m) Defaults(m);
	}

	static object Copy(object v, Dictionary<Object, Object> map, int depth)
	{
		switch (v)
		{
			case null: return null;
			case Object o: return map.TryGetValue(o, out Object r) ? r : o;
			case string _: return v;
			// A clone gets a fresh, empty event, so listeners set in the source are dropped. Unity
			// copies the persistent listeners.
			case UnityEventBase _: return Activator.CreateInstance(v.GetType());
			case Array a when a.Rank == 1:
				Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth), i);
				return na;
		}
		Type t = v.GetType();
		if (v is IList l && IsList(t))
		{
			var nl = (IList)Activator.CreateInstance(t);
			foreach (object e in l) nl.Add(Copy(e, map, depth));
			return nl;
		}
		if (depth > 8 || !UserClass(t)) return v;
		object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
			foreach (FieldInfo f in Fields(b)) f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
		return n;
	}

	// Like Unity's serializer: null serialized strings, lists and arrays of a script start empty.
	internal static void Defaults(MonoBehaviour m)
	{
		for (Type t = m.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in Fields(t))
			{
				if (f.GetValue(m) != null) continue;
				Type ft = f.FieldType;
				if (ft == typeof(string)) f.SetValue(m, "");
				else if (ft.IsArray) f.SetValue(m, Array.CreateInstance(ft.GetElementType(), 0));
				else if (IsList(ft)) f.SetValue(m, Activator.CreateInstance(ft));
			}
	}
}
