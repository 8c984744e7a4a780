// Plain stand-in for Unity's engine API (the engine can't be had here); not a rebuild of it.
// Physics is plain: bodies integrate velocity with gravity; contacts are delivered by the host.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1 }

public static class Physics
{
	public static Vector3 gravity = new Vector3(0, -9.81f, 0);

	/// <summary>
	/// Each collider's axis-aligned world bounds is tested, not its exact shape. A rotated box can
	/// therefore match a point farther away than Unity's test would allow. Triggers are included.
	/// </summary>
	public static Collider[] OverlapSphere(Vector3 position, float radius) =>
		Host.comps.OfType<Collider>().Where(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy
			&& c.bounds.SqrDistance(position) <= radius * radius).ToArray();

	// One fixed step: new poses are computed for all bodies first, then written parents first.
	internal static void Step(float dt)
	{
		var moved = new List<(Rigidbody b, Vector3 p, Quaternion r, int depth)>();
		foreach (Component c in Host.comps.ToArray())
			if (c is Rigidbody b && !b.destroyed && b.gameObject.activeInHierarchy && b.Integrate(dt, out Vector3 p, out Quaternion r))
			{
				int depth = 0;
				for (Transform t = b.transform.parent; t != null; t = t.parent) depth++;
				moved.Add((b, p, r, depth));
			}
		foreach (var m in moved.OrderBy(m => m.depth))
		{
			m.b.transform.position = m.p;
			m.b.transform.rotation = m.r;
		}
	}
}

public class Rigidbody : Component
{
	public float mass = 1f, drag, angularDrag;
	public bool isKinematic, useGravity = true;
	[NonSerialized] public Vector3 velocity;
	[NonSerialized] Vector3 w, acc, dv, alpha, dw;
	float maxW = 7f;

	public Vector3 angularVelocity { get => w; set => w = Vector3.ClampMagnitude(value, maxW); }
	public float maxAngularVelocity { set { maxW = value; w = Vector3.ClampMagnitude(w, maxW); } }
	public Vector3 position { get => transform.position; set => transform.position = value; }
	public Quaternion rotation => transform.rotation;

	public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => Add(ref acc, ref dv, force, mode);
	public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => Add(ref alpha, ref dw, torque, mode);
	public void AddTorque(float x, float y, float z) => AddTorque(new Vector3(x, y, z));

	// Inertia is taken as the mass for torques.
	void Add(ref Vector3 rate, ref Vector3 change, Vector3 f, ForceMode mode)
	{
		if (isKinematic) return;
		switch (mode)
		{
			case ForceMode.Force: rate += f / mass; break;
			case ForceMode.Acceleration: rate += f; break;
			case ForceMode.Impulse: change += f / mass; break;
		}
	}

	/// <summary>
	/// Returns false and discards any queued forces for a kinematic body. Otherwise gravity, queued
	/// forces and impulses are folded into velocity before drag. For example, at rest with dt 0.02
	/// and no drag, one step gives velocity (0, -0.1962, 0). The body then moves by velocity*dt.
	/// </summary>
	internal bool Integrate(float dt, out Vector3 p, out Quaternion r)
	{
		p = default;
		r = default;
		Vector3 a = acc, v = dv, al = alpha, wv = dw;
		acc = dv = alpha = dw = Vector3.zero;
		if (isKinematic) return false;
		velocity += (useGravity ? Physics.gravity : Vector3.zero) * dt + a * dt + v;
		velocity *= Mathf.Clamp01(1f - drag * dt);
		angularVelocity = (w + al * dt + wv) * Mathf.Clamp01(1f - angularDrag * dt);
		p = position + velocity * dt;
		r = rotation;
		float m = w.magnitude;
		if (m > 0) r = (Quaternion.AngleAxis(m * dt * Mathf.Rad2Deg, w / m) * r).normalized;
		return true;
	}
}

public class Collider : Component
{
	public bool enabled = true, isTrigger;
	public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);
	public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

	// World bounds of a local box.
	protected Bounds Box(Vector3 center, Vector3 size)
	{
		var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
		for (int i = 0; i < 8; i++)
			b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f,
				new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
		return b;
	}
}

public class BoxCollider : Collider
{
	public Vector3 center, size = Vector3.one;
	public override Bounds bounds => Box(center, size);
}

public struct SoftJointLimitSpring
{
	public float spring, damper;
}

// Joints hold their settings only; there is no solver. The host breaks one by destroying it.
[RequireComponent(typeof(Rigidbody))]
public class Joint : Component
{
	public Rigidbody connectedBody;
	public Vector3 anchor;
	public bool enablePreprocessing = true;
	public float breakForce = float.PositiveInfinity, breakTorque = float.PositiveInfinity;
}

public class CharacterJoint : Joint
{
	public SoftJointLimitSpring swingLimitSpring, twistLimitSpring;
}

public class HingeJoint : Joint { }
public class FixedJoint : Joint { }

public struct ContactPoint
{
	public Vector3 point { get; set; }
	public Vector3 normal { get; set; }
}

// Built by the host and delivered with SendMessage("OnCollisionEnter", collision) and the like.
public class Collision
{
	GameObject g;
	Transform t;
	public Collider collider { get; set; }
	public Rigidbody rigidbody { get; set; }
	public Vector3 relativeVelocity { get; set; }
	public ContactPoint[] contacts { get; set; } = new ContactPoint[0];

	public GameObject gameObject
	{
		get => g ?? (collider != null ? collider.gameObject : rigidbody != null ? rigidbody.gameObject : null);
		set => g = value;
	}

	public Transform transform { get => t ?? gameObject?.transform; set => t = value; }
}
