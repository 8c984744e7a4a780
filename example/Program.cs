using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Starts the game as its scene would and plays one launch: holds the power bar for the seconds
/// given on the command line (default 0.4), releases, lets the doll fly and delivers the ground
/// contact. Each further hold time resets the run and plays again in the same process.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		Scene scene = Scene.Build();
		scene.Controller.OnGameplayStateChange += state => Console.WriteLine("State: " + state);
		Host.Run(0.1f);
		PlayLaunch(scene, args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 0.4f);
		for (int i = 1; i < args.Length; i++)
		{
			scene.Controller.ResetSimulate();
			Host.Run(0.1f);
			PlayLaunch(scene, float.Parse(args[i], CultureInfo.InvariantCulture));
		}
		return 0;
	}

	public static void PlayLaunch(Scene scene, float hold)
	{
		scene.Bar.OnButtonDown();
		Host.Run(hold);
		scene.Bar.OnButtonUp();
		Console.WriteLine("Launch power: " + scene.Bar.value.ToString("0.00", CultureInfo.InvariantCulture));
		// The push's lever arm through the joints spins the chest; with no joint solver here, the
		// host gives that spin.
		scene.Doll._ChestPart.CBD.angularVelocity = new Vector3(20 * scene.Bar.value, 0, 0);
		Fly(scene, 20f);
		PlayerScore score = scene.Controller.PlayerScore;
		Console.WriteLine("Air " + score.AirScore + ", flip " + score.FlipScore + ", damage " + score.DamageScore +
			", break " + score.BreakScore + ", tear " + score.TearScore + ", total " + score.TotalScore);
		Console.WriteLine("Map best: " + scene.GData.getMapBest(scene.Map.MapID));
	}

	/// <summary>
	/// The host's physics: runs frames until the run ends, and stops each part that reaches the
	/// ground with a contact, as the physics engine would.
	/// </summary>
	public static void Fly(Scene scene, float maxSeconds)
	{
		for (float t = 0; t < maxSeconds && scene.Controller._GameplayState == GAMEPLAYSTATE.SIMULATING; t += Host.FrameTime)
		{
			Host.Frame();
			foreach (DollPart part in scene.Doll.ListPart)
			{
				Rigidbody rb = part.CBD;
				if (rb.position.y > 0 || rb.isKinematic)
				{
					continue;
				}
				Land(scene, part);
			}
		}
	}

	public static void Land(Scene scene, DollPart part)
	{
		Rigidbody rb = part.CBD;
		Collision hit = new Collision();
		hit.gameObject = scene.Ground;
		hit.collider = scene.Ground.GetComponent<Collider>();
		hit.transform = scene.Ground.transform;
		hit.relativeVelocity = -rb.velocity;
		hit.contacts = new[] { new ContactPoint { point = rb.position, normal = Vector3.up } };
		rb.position = new Vector3(rb.position.x, 0, rb.position.z);
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		rb.isKinematic = true;
		part.gameObject.SendMessage("OnCollisionEnter", hit);
	}
}
