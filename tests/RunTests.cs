/*
 * Drives whole runs through the power bar: launch, scoring in flight, hits on doll parts, the end
 * of a run and reset, and the doll's sounds. Each test launches, steps the clock, then reads
 * PlayerScore, the controller's RunGoals array indexed by GOALTYPE, and PlayerPrefs counters.
 * Tests that need a finished run call Program.Fly and expect ENDGAME.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Launch, flight scoring, hits, end and reset, sound.
/// </summary>
public class RunTests : SceneTest
{
	[Fact]
	public void LaunchPushesTheDollAtTheBarsPowerAndAllowsDamageAfterAQuarterSecond()
	{
		Scene s = Play();
		Assert.Equal(GAMEPLAYSTATE.READY, s.Controller._GameplayState);
		Launch(s, 0.3f);
		// A 0.3 s hold leaves the bar at 0.45, the power the push below is scaled by.
		Assert.Equal(0.45f, s.Bar.value, 2);
		Assert.Equal(GAMEPLAYSTATE.SIMULATING, s.Controller._GameplayState);
		Assert.True(s.Bar.SimulatingPhase.activeSelf);
		Assert.False(s.Bar.ReadyPhase.activeSelf);
		Host.Frame();
		// 5000 x 0.45 on a chest of 200 along the normalised push (0, 0.6, 0.8).
		Assert.Equal(9f, s.Doll._ChestPart.CBD.velocity.z, 1);
		Assert.False(s.Doll.AllowDamage);
		Host.Run(0.3f);
		// Damage stays off right after launch and is on 0.3 s later.
		Assert.True(s.Doll.AllowDamage);
	}

	[Fact]
	public void FlightScoresRisingAirTicksAndFlipsAndRaisesGoals()
	{
		Scene s = Play();
		Launch(s, 0.6f);
		// A spin of 20 rad/s about x makes the doll flip during the 1.7 s flight.
		s.Doll._ChestPart.CBD.angularVelocity = new Vector3(20, 0, 0);
		Host.Run(1.7f);
		PlayerScore score = s.Controller.PlayerScore;
		// Three air ticks worth 100, 200 and 300 give 600 in this flight.
		Assert.Equal(100 + 200 + 300, score.AirScore);
		int flips = s.Doll._FlipTotal;
		Assert.True(flips > 0);
		// Flip k scores 200 × k, so n flips give 200 n(n+1)/2; for example, 3 flips give 200 + 400
		// + 600 = 1200.
		Assert.Equal(200 * flips * (flips + 1) / 2, score.FlipScore);
		Assert.Equal(1, PlayerPrefs.GetInt("HOLDAIR"));
		Assert.Equal(flips, PlayerPrefs.GetInt("MAKEFLIP"));
		// The AIR goal holds the airtime, about 1.7 s at one decimal; METER equals the doll's
		// distance counter.
		Assert.Equal(1.7f, s.Controller.RunGoals[(int)GOALTYPE.AIR], 1);
		Assert.Equal(flips, s.Controller.RunGoals[(int)GOALTYPE.FLIP]);
		Assert.Equal(s.Doll._DistanceMeterCounter, s.Controller.RunGoals[(int)GOALTYPE.METER], 3);
		Assert.True(s.Doll._MaximumVelocity > 20);
	}

	[Fact]
	public void HitsDamageBreakAndTearTheHead()
	{
		Scene s = Play();
		Launch(s, 0.6f);
		Host.Run(0.3f);
		DollPart head = s.Doll.ListPart[3];
		GameObject saw = s.Map.Obstacles[0].gameObject;
		PlayerScore score = s.Controller.PlayerScore;

		head.gameObject.SendMessage("OnCollisionEnter", Hit(saw, new Vector3(0, 0, 10), head.transform.position, Vector3.up));
		// At speed 10 the head scores nothing. At 20 it scores 30 damage, takes the damage colour
		// and plays the source under its first child.
		Assert.Equal(0, score.TotalScore);

		head.gameObject.SendMessage("OnCollisionEnter", Hit(saw, new Vector3(0, 0, 20), head.transform.position, Vector3.up));
		Assert.Equal(30, score.DamageScore);
		Assert.Equal(s.Doll.DamageColor, head.GetComponent<MeshRenderer>().material.color);
		Assert.True(head.transform.GetChild(0).GetChild(0).GetComponent<AudioSource>().isPlaying);

		head.gameObject.SendMessage("OnCollisionEnter", Hit(saw, new Vector3(0, 0, 40), head.transform.position, Vector3.up));
		Assert.Equal(60, score.BreakScore);
		// At 40 the head breaks. The 60 break points are also added to damage (30 + 60 = 90), its
		// skeleton renderer is hidden, and it logs a vibration, slows time and spawns blood.
		Assert.Equal(90, score.DamageScore);
		Assert.False(head.skelObject.GetComponent<MeshRenderer>().enabled);
		Assert.True(Logged("Handheld.Vibrate"));
		Assert.True(Time.timeScale < 1);
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Blood(Clone)");

		Host.Run(1.5f);
		// After 1.5 s the renderer, the time scale and the colour are back to normal.
		Assert.True(head.skelObject.GetComponent<MeshRenderer>().enabled);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(s.Doll.NormalColor, head.GetComponent<MeshRenderer>().material.color);

		Object.Destroy(head.GetComponent<CharacterJoint>());
		Host.Run(0.5f);
		// Losing the head's joint counts as a tear worth 375 after 0.5 s, and a torn part takes no
		// further damage.
		Assert.Equal(375, score.TearScore);
		Assert.Contains("Head", s.Doll.ListTearedPart);
		int total = score.TotalScore;
		head.DirectDamage(100);
		Assert.Equal(total, score.TotalScore);
	}

	[Fact]
	public void DamageCountsOnlyWhileSimulatingFromAQuarterSecondAfterLaunch()
	{
		Scene s = Play();
		DollPart spine = s.Doll.ListPart[1];
		spine.DirectDamage(30);
		Launch(s, 0.2f);
		spine.DirectDamage(30);
		// Damage before launch and within 0.2 s of it is ignored, as is damage after the run has
		// ended.
		Assert.Equal(0, s.Controller.PlayerScore.TotalScore);
		Host.Run(0.3f);
		spine.DirectDamage(30);
		Assert.Equal(30, s.Controller.PlayerScore.DamageScore);
		Program.Fly(s, 20);
		Assert.Equal(GAMEPLAYSTATE.ENDGAME, s.Controller._GameplayState);
		int total = s.Controller.PlayerScore.TotalScore;
		spine.DirectDamage(30);
		Assert.Equal(total, s.Controller.PlayerScore.TotalScore);
	}

	[Fact]
	public void APartLeavingOneOfTwoGroundCollidersStaysGrounded()
	{
		Scene s = Play();
		DollPart chest = s.Doll._ChestPart;
		GameObject ramp = new GameObject("Ramp");
		ramp.tag = "Ground";
		ramp.AddComponent<BoxCollider>();
		chest.gameObject.SendMessage("OnCollisionEnter", Hit(s.Ground, Vector3.zero, chest.transform.position, Vector3.up));
		chest.gameObject.SendMessage("OnCollisionEnter", Hit(ramp, Vector3.zero, chest.transform.position, Vector3.up));
		chest.gameObject.SendMessage("OnCollisionExit", Hit(ramp, Vector3.zero, chest.transform.position, Vector3.up));
		// Leaving one of two ground-tagged colliders keeps the part grounded; leaving the last one
		// clears it.
		Assert.True(chest.CheckGrounded(null));
		chest.gameObject.SendMessage("OnCollisionExit", Hit(s.Ground, Vector3.zero, chest.transform.position, Vector3.up));
		Assert.False(chest.CheckGrounded(null));
	}

	[Fact]
	public void RunEndsAtRestSavesTheBestAndResetKeepsAHigherBest()
	{
		Scene s = Play();
		Launch(s, 0.6f);
		Program.Fly(s, 20);
		Assert.Equal(GAMEPLAYSTATE.ENDGAME, s.Controller._GameplayState);
		int first = s.Controller.PlayerScore.TotalScore;
		Assert.True(first > 0);
		Assert.Equal(first, s.GData.getMapBest(s.Map.MapID));

		int told = -1;
		s.Controller.PlayerScore.OnScoreChange += (total, best) => told = best;
		Doll oldDoll = s.Doll;
		s.Controller.ResetSimulate();
		Assert.Equal(GAMEPLAYSTATE.READY, s.Controller._GameplayState);
		Assert.Equal(0, s.Controller.PlayerScore.TotalScore);
		// Reset zeroes the score, reports the saved best, destroys the old doll and builds a new
		// one with its chest at (0, 1, 0).
		Assert.Equal(first, told);
		Assert.True(oldDoll == null);
		Assert.Equal(new Vector3(0, 1, 0), s.Doll._ChestTransform.position);

		Host.Run(0.1f);
		Launch(s, 0.1f);
		Program.Fly(s, 20);
		// A weaker run, held for 0.1 s, scores less and leaves the best unchanged.
		Assert.True(s.Controller.PlayerScore.TotalScore < first);
		Assert.Equal(first, s.GData.getMapBest(s.Map.MapID));
	}

	[Fact]
	public void SoundPlaysOnlyWhenOnAndScreamBlocksOuch()
	{
		Scene s = Play();
		Doll doll = s.Doll;
		s.Config.Sound = false;
		doll.Scream();
		doll.OuchSound.Play();
		Assert.False(doll.ScreamSound.isPlaying);
		// With Sound off nothing plays, not even a direct Play on the ouch source.
		Assert.False(doll.OuchSound.NormalSource.isPlaying);

		s.Config.Sound = true;
		doll.Scream();
		Assert.True(doll.ScreamSound.isPlaying);
		doll.Ouch();
		// A playing scream blocks Ouch until StopScream; a torn head blocks the scream itself.
		Assert.False(doll.OuchSound.NormalSource.isPlaying);
		doll.StopScream();
		doll.Ouch();
		Assert.True(doll.OuchSound.NormalSource.isPlaying);

		doll.ListTearedPart.Add("Head");
		doll.Scream();
		Assert.False(doll.ScreamSound.isPlaying);

		Time.timeScale = 0.5f;
		Host.Frame();
		// After a frame, the ouch source's pitch follows the time scale.
		Assert.Equal(0.5f, doll.OuchSound.NormalSource.pitch);
	}
}
