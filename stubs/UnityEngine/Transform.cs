// Plain stand-in for Unity's engine API (the engine can't be had here); not a rebuild of it.
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component
{
	internal Transform p;
	internal readonly List<Transform> kids = new();
	Vector3 lp, ls = Vector3.one;
	Quaternion lr = Quaternion.identity;

	public Transform parent { get => p; set => SetParent(value, true); }

	public void SetParent(Transform parent, bool worldPositionStays)
	{
		if (ReferenceEquals(parent, p)) return;
		for (Transform t = parent; t != null; t = t.p) if (ReferenceEquals(t, this)) return;
		Vector3 wp = position, ws = lossyScale;
		Quaternion wr = rotation;
		bool was = go.activeInHierarchy;
		p?.kids.Remove(this);
		p = null;
		if (parent != null) Attach(parent);
		if (worldPositionStays)
		{
			position = wp;
			rotation = wr;
			localScale = parent == null ? ws : Div(ws, parent.lossyScale);
		}
		if (was != go.activeInHierarchy) go.Walk(!was);
	}

	internal void Attach(Transform parent) { p = parent; parent.kids.Add(this); }
	internal void CopyLocal(Transform s) { lp = s.lp; lr = s.lr; ls = s.ls; }

	public int childCount => kids.Count;
	public Transform GetChild(int index) => kids[index];

	public void SetAsFirstSibling()
	{
		if (p == null) return;
		p.kids.Remove(this);
		p.kids.Insert(0, this);
	}

	public Transform Find(string n)
	{
		Transform t = this;
		foreach (string part in n.Split('/'))
			if ((t = t.kids.Find(k => k.name == part)) == null) return null;
		return t;
	}

	public Vector3 localPosition { get => lp; set => lp = value; }
	/// <summary>
	/// localRotation can only be set in this stub, unlike Unity, where it can also be read.
	/// </summary>
	public Quaternion localRotation { set => lr = value; }
	public Vector3 localScale { get => ls; set => ls = value; }
	public Vector3 lossyScale => p == null ? ls : Vector3.Scale(p.lossyScale, ls);

	public Vector3 position
	{
		get => p == null ? lp : p.TransformPoint(lp);
		set => lp = p == null ? value : p.InverseTransformPoint(value);
	}

	public Quaternion rotation
	{
		get => p == null ? lr : p.rotation * lr;
		set => lr = p == null ? value : Quaternion.Inverse(p.rotation) * value;
	}

	public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
	public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
	public Vector3 up => rotation * Vector3.up;
	public Vector3 right => rotation * Vector3.right;
	public Vector3 forward => rotation * Vector3.forward;

	public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);
	public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));

	public Vector3 TransformPoint(Vector3 v)
	{
		Vector3 q = lp + lr * Vector3.Scale(ls, v);
		return p == null ? q : p.TransformPoint(q);
	}

	public Vector3 InverseTransformPoint(Vector3 v)
	{
		Vector3 q = p == null ? v : p.InverseTransformPoint(v);
		return Div(Quaternion.Inverse(lr) * (q - lp), ls);
	}

	static Vector3 Div(Vector3 a, Vector3 b) =>
		new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
}
