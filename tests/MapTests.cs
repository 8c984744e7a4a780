/*
 * Exercises the obstacle phase and each hazard prop in a scene built by the SceneTest base. Hazard
 * tests start from Launched and then send Unity message names such as OnCollisionEnter or
 * OnTriggerStay straight to a prop's object, using contacts made by Hit. After stepping the clock
 * with Host.Frame or Host.Run, they read scores, RunGoals, PlayerPrefs counters, clips and
 * transforms.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The obstacle phase with props, and the hazards acting on the doll.
/// </summary>
public class MapTests : SceneTest
{
	/// <summary>
	/// Holds the bar for 0.6 s, then runs 0.3 s more. RunTests shows damage counts from a quarter
	/// second after launch, so the doll is past that point here.
	/// </summary>
	Scene Launched()
	{
		Scene s = Play();
		Launch(s, 0.6f);
		Host.Run(0.3f);
		return s;
	}

	/// <summary>
	/// Asks the controller for the prop with this id against the first obstacle, and returns the
	/// first matching component on that prop or below it.
	/// </summary>
	T Prop<T>(Scene s, int id) where T : Component
	{
		Prop prop = s.Controller.GetProp(id, s.Map.Obstacles[0].transform);
		return prop.GetComponentInChildren<T>();
	}

	[Fact]
	public void ObstaclePhaseShowsObstaclesAndResetReplacesPlacedProps()
	{
		Scene s = Play();
		Obstacle[] obstacles = s.Map.Obstacles;
		// Before ShowObstacles the obstacles are inactive, but each already holds a point clone as
		// child 0.
		Assert.All(obstacles, o => Assert.False(o.gameObject.activeSelf));
		Assert.All(obstacles, o => Assert.Equal("point(Clone)", o.transform.GetChild(0).name));
		Assert.Equal(new Vector3(0, 0, 20), s.Map.centeredPos);

		s.Controller.ShowObstacles();
		Assert.All(obstacles, o => Assert.True(o.gameObject.activeSelf));
		Assert.Equal(GAMEPLAYSTATE.OBSTACLE, s.Controller._GameplayState);
		Assert.True(s.Bar.ObstaclePhase.activeSelf);
		Assert.Equal(CAMERAFOLLOWTYPE.OBSTACLES, s.Follow.CameraType);

		obstacles[0].PlaceProp(s.Controller.GetProp(3, obstacles[0].transform));
		Prop first = obstacles[0].CurrentPlaceProp;
		obstacles[0].PlaceProp(s.Controller.GetProp(10, obstacles[0].transform));
		// Placing a second prop destroys the first. Unity's overloaded == makes a destroyed object
		// equal null, even though the variable still holds it.
		Assert.True(first == null);
		obstacles[1].PlaceProp(s.Controller.GetProp(9, obstacles[1].transform));
		Prop saw = obstacles[0].CurrentPlaceProp;
		Assert.Equal(obstacles[0].transform.position, saw.transform.position);

		s.Bar.SendMessage("OnClickReady");
		Assert.All(obstacles, o => Assert.False(o.gameObject.activeSelf));
		Assert.Equal(GAMEPLAYSTATE.READY, s.Controller._GameplayState);
		Assert.Equal(CAMERAFOLLOWTYPE.NORMAL, s.Follow.CameraType);

		s.Bar.SendMessage("OnClickReset");
		// Reset destroys the placed instances but rebuilds the placement by id: props 10 and 9
		// return, and obstacle 2, never given a prop, stays empty.
		Assert.True(saw == null);
		Assert.Equal(10, obstacles[0].CurrentPlaceProp.PropID);
		Assert.Equal(9, obstacles[1].CurrentPlaceProp.PropID);
		Assert.Null(obstacles[2].CurrentPlaceProp);
	}

	[Fact]
	public void HidingObstaclesLeavesACameraThatMovedOn()
	{
		Scene s = Play();
		s.Controller.ShowObstacles();
		Transform elsewhere = new GameObject("Elsewhere").transform;
		elsewhere.position = new Vector3(5, 5, 5);
		s.Follow.ChangeCameraType(CAMERAFOLLOWTYPE.NORMAL, elsewhere, true, true);
		s.Controller.HideObstacles();
		// HideObstacles leaves a camera that was already switched to another target where that
		// target is, at (5, 5, 5).
		Assert.Equal(elsewhere.position, s.Follow.transform.position);
	}

	[Fact]
	public void SawSpinsPushesAndDamagesTheDoll()
	{
		Scene s = Launched();
		Saw saw = Prop<Saw>(s, 10);
		Host.Run(0.1f);
		// eulerAngles reads back in 0..360, so the spin about x shows as 310; precision 0 compares
		// whole degrees.
		Assert.Equal(310f, saw.transform.eulerAngles.x, 0);
		DollPart part = s.Doll.ListPart[1];
		AudioSource audio = saw.GetComponent<AudioSource>();

		// The first contact, at relative speed 10, plays the hit clip, scores 30 and adds one to
		// both the SAW goal and the HITSAW pref.
		saw.gameObject.SendMessage("OnCollisionEnter", Hit(part.gameObject, new Vector3(0, 0, 10), part.transform.position, Vector3.right));
		Assert.Equal(saw.seClip, audio.clip);
		Assert.Equal(20 + 10, s.Controller.PlayerScore.DamageScore);
		Assert.Equal(1, s.Controller.RunGoals[(int)GOALTYPE.SAW]);
		Assert.Equal(1, PlayerPrefs.GetInt("HITSAW"));
		float spin = part.CBD.angularVelocity.z;
		Host.Frame();
		// A frame later the part spins more negatively about z, so the saw turns it as well as
		// damaging it.
		Assert.True(part.CBD.angularVelocity.z < spin);

		// Staying in contact hits again only once the 0.15 s interval has passed.
		for (int i = 0; i < 7; i++)
			saw.gameObject.SendMessage("OnCollisionStay", Hit(part.gameObject, Vector3.zero, part.transform.position, Vector3.right));
		// No frame runs between these calls. The seven stays add neither damage nor a goal, and
		// the eighth, below, counts the second hit.
		Assert.Equal(30, s.Controller.PlayerScore.DamageScore);
		Assert.Equal(1, s.Controller.RunGoals[(int)GOALTYPE.SAW]);
		saw.gameObject.SendMessage("OnCollisionStay", Hit(part.gameObject, Vector3.zero, part.transform.position, Vector3.right));
		Assert.Equal(2, s.Controller.RunGoals[(int)GOALTYPE.SAW]);
		Assert.Equal(2, PlayerPrefs.GetInt("HITSAW"));
		// A new contact inside the interval still lands.
		int damage = s.Controller.PlayerScore.DamageScore;
		saw.gameObject.SendMessage("OnCollisionEnter", Hit(part.gameObject, new Vector3(0, 0, 10), part.transform.position, Vector3.right));
		// A fresh contact scores 30 and counts again, even though the interval since the last hit
		// has not passed.
		Assert.Equal(damage + 30, s.Controller.PlayerScore.DamageScore);
		Assert.Equal(3, s.Controller.RunGoals[(int)GOALTYPE.SAW]);

		saw.gameObject.SendMessage("OnCollisionExit", Hit(part.gameObject, Vector3.zero, part.transform.position, Vector3.right));
		// Off the even frame steps, as real frame times are, the active clip's time runs out below zero.
		Time.timeScale = 0.9f;
		Host.Run(0.2f);
		// Once the contact has ended and 0.2 s of scaled time have passed, the source is back from
		// the hit clip to the idle clip.
		Assert.Equal(saw.idle, audio.clip);
	}

	[Fact]
	public void WindDamagesOnEnteringAndPushesFadingWithDistance()
	{
		Scene s = Launched();
		Wind wind = Prop<Wind>(s, 9);
		DollPart part = s.Doll.ListPart[1];
		wind.gameObject.SendMessage("OnTriggerEnter", part.GetComponent<Collider>());
		Assert.Equal(50, s.Controller.PlayerScore.DamageScore);

		Rigidbody near = new GameObject("Near").AddComponent<Rigidbody>();
		Rigidbody far = new GameObject("Far").AddComponent<Rigidbody>();
		near.useGravity = far.useGravity = false;
		near.position = wind.transform.position + Vector3.up * 5;
		far.position = wind.transform.position + Vector3.up * 20;
		wind.gameObject.SendMessage("OnTriggerStay", near.gameObject.AddComponent<BoxCollider>());
		wind.gameObject.SendMessage("OnTriggerStay", far.gameObject.AddComponent<BoxCollider>());
		Host.Frame();
		// Gravity is off, so this y velocity is the wind's push alone: 95 × 0.5 × fixedDeltaTime,
		// i.e. 47.5 times the fixed step, at 5 units up, compared to three decimals. At 20 units
		// up the push is gone.
		Assert.Equal(95 * 0.5f * Time.fixedDeltaTime, near.velocity.y, 3);
		Assert.Equal(0f, far.velocity.y);
		// Stays by bodies that are not doll parts add no damage.
		Assert.Equal(50, s.Controller.PlayerScore.DamageScore);
	}

	[Fact]
	public void BrickScoresItsFirstFastImpactOnceAndSoundsOnEveryFastOne()
	{
		Scene s = Launched();
		Brick brick = Prop<Brick>(s, 6);
		Rigidbody body = brick.GetComponent<Rigidbody>();
		AudioSource audio = brick.GetComponent<AudioSource>();
		GameObject part = s.Doll.ListPart[1].gameObject;
		Vector3 point = brick.transform.position - Vector3.forward;

		brick.gameObject.SendMessage("OnCollisionEnter", Hit(part, new Vector3(0, 0, 5), point, Vector3.forward));
		// A hit at speed 5 leaves the brick kinematic and silent.
		Assert.True(body.isKinematic);
		Assert.False(audio.isPlaying);

		brick.gameObject.SendMessage("OnCollisionEnter", Hit(part, new Vector3(0, 0, 12), point, Vector3.forward));
		// At speed 12 the brick scores 12 + 4 / 2 = 14, turns dynamic and sounds; a frame later it
		// moves at over 70 along z.
		Assert.Equal(12 + 4 / 2, s.Controller.PlayerScore.DamageScore);
		Assert.False(body.isKinematic);
		Assert.True(audio.isPlaying);
		Host.Frame();
		Assert.True(body.velocity.z > 70);

		audio.Stop();
		brick.gameObject.SendMessage("OnCollisionEnter", Hit(part, new Vector3(0, 0, 15), point, Vector3.forward));
		// A later fast hit sounds but scores nothing. Stopping the audio first lets isPlaying show
		// the new play.
		Assert.Equal(14, s.Controller.PlayerScore.DamageScore);
		Assert.True(audio.isPlaying);

		audio.Stop();
		s.Config.Sound = false;
		brick.gameObject.SendMessage("OnCollisionEnter", Hit(part, new Vector3(0, 0, 15), point, Vector3.forward));
		Assert.False(audio.isPlaying);
	}

	[Fact]
	public void BoxingPunchesTheFirstPartOnceUntilReenabled()
	{
		Scene s = Launched();
		Boxing boxing = s.Map.GetComponentInChildren<Boxing>();
		GameObject arm = boxing.tweener.gameObject;
		DollPart part = s.Doll.ListPart[1];
		Collision hit = Hit(part.gameObject, Vector3.zero, part.transform.position, Vector3.right);

		float vx = part.CBD.velocity.x;
		arm.SendMessage("OnCollisionEnter", hit);
		Host.Frame();
		// The velocity drops by 200 / mass, as one impulse of 200 along −x gives; for example, 50
		// for a mass of 4. A repeat hit before re-enabling changes nothing.
		Assert.Equal(vx - 200 / part.CBD.mass, part.CBD.velocity.x, 2);
		Host.Run(0.5f);
		Assert.Equal(Vector3.zero, arm.transform.localPosition);

		vx = part.CBD.velocity.x;
		arm.SendMessage("OnCollisionEnter", hit);
		Host.Frame();
		Assert.Equal(vx, part.CBD.velocity.x, 2);

		boxing.gameObject.SetActive(false);
		boxing.gameObject.SetActive(true);
		// Disabling and enabling the object rewinds the arm to (0, 0, -7.5) and lets the punch
		// land again.
		Assert.Equal(new Vector3(0, 0, -7.5f), arm.transform.localPosition);
		arm.SendMessage("OnCollisionEnter", hit);
		Host.Frame();
		Assert.Equal(vx - 200 / part.CBD.mass, part.CBD.velocity.x, 2);
	}

	[Fact]
	public void FanSpinsAndPendulumAndPistonPingPongWithFallbackRandomValues()
	{
		Scene s = Play();
		Fan fan = s.Map.GetComponentInChildren<Fan>();
		Assert.Contains(fan.side, new[] { -1, 1 });
		Assert.InRange(fan.speed, 180, 400);
		Quaternion before = fan.transform.rotation;
		Host.Frame();
		Assert.NotEqual(before, fan.transform.rotation);

		Pedulum pendulum = s.Map.GetComponentInChildren<Pedulum>();
		Assert.InRange(pendulum.tweenRot.duration, 0.8f, 1.4f);
		Assert.InRange(pendulum.angle, 20, 39);
		Assert.Equal(new Vector3(0, 0, pendulum.angle), pendulum.tweenRot.to);
		Assert.Equal(new Vector3(0, 0, -pendulum.angle), pendulum.tweenRot.from);

		Piston piston = s.Map.GetComponentInChildren<Piston>();
		Assert.InRange(piston.tScale.duration, 0.5f, 1f);

		// Both play ping-pong: over a whole cycle each reaches both ends.
		float low = 999, high = -999, shortest = 999, tallest = -999;
		// Runs two cycles of the longer tween plus 0.1 s, one frame at a time, so both tweens
		// reach each end.
		for (float t = 0; t < 2 * System.Math.Max(pendulum.tweenRot.duration, piston.tScale.duration) + 0.1f; t += Host.FrameTime)
		{
			Host.Frame();
			float z = pendulum.transform.localEulerAngles.z;
			// Maps readings above 180 to negatives, e.g. 340 to -20, so they compare with ±angle.
			z = z > 180 ? z - 360 : z;
			low = System.Math.Min(low, z);
			high = System.Math.Max(high, z);
			shortest = System.Math.Min(shortest, piston.transform.localScale.y);
			tallest = System.Math.Max(tallest, piston.transform.localScale.y);
		}
		// Frames fall between the exact ends, so 90 % of the swing counts as reaching an end; the
		// piston's y scale must pass below 1.1 and above 2.9.
		Assert.True(low < -0.9f * pendulum.angle && high > 0.9f * pendulum.angle);
		Assert.True(shortest < 1.1f && tallest > 2.9f);
	}
}
