using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine, empty prefs and a fixed seed, plays the example's
/// scene, and fails on any exception a message logged.
/// </summary>
public abstract class SceneTest : IDisposable
{
	protected readonly List<string> Logs = new List<string>();
	readonly List<string> errors = new List<string>();
	readonly CultureInfo culture = CultureInfo.CurrentCulture;

	protected SceneTest()
	{
		Host.Clear();
		PlayerPrefs.DeleteAll();
		UnityEngine.Random.InitState(1);
		Application.logMessageReceived += OnLog;
	}

	void OnLog(string message, string stack, LogType type)
	{
		lock (Logs)
		{
			Logs.Add(message);
			if (type == LogType.Exception)
			{
				errors.Add(message + stack);
			}
		}
	}

	protected Scene Play(bool withVehicle = false)
	{
		Scene s = Scene.Build(withVehicle);
		Host.Run(0.1f);
		return s;
	}

	/// <summary>
	/// Holds the power bar, releases it and lets the first fixed steps push the doll.
	/// </summary>
	protected static void Launch(Scene s, float hold)
	{
		s.Bar.OnButtonDown();
		Host.Run(hold);
		s.Bar.OnButtonUp();
	}

	protected static Collision Hit(GameObject by, Vector3 relativeVelocity, Vector3 point, Vector3 normal)
	{
		Collision c = new Collision();
		c.gameObject = by;
		c.transform = by.transform;
		c.collider = by.GetComponent<Collider>();
		c.rigidbody = by.GetComponent<Rigidbody>();
		c.relativeVelocity = relativeVelocity;
		c.contacts = new[] { new ContactPoint { point = point, normal = normal } };
		return c;
	}

	protected bool Logged(string text)
	{
		lock (Logs)
		{
			return Logs.Exists(l => l.Contains(text));
		}
	}

	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		Host.Clear();
		CultureInfo.CurrentCulture = culture;
		Assert.Empty(errors);
	}
}
