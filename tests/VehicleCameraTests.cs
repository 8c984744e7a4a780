/*
 * Tests riding a vehicle and the camera on a scene from Play(true) or Play(). They cover hand
 * grips and ejecting, respawn on ResetSimulate, and drag steering and camera turning through the
 * helper Drag. They also cover the inspect tour's node cycling and camera switch, and the waypoint
 * route of a Steer component built by hand. Most steps advance one Host.Frame and then check
 * transforms, joints, GameData-free controller state and UI buttons.
 */
using Dollheadsmasher;
using UnityEngine;
using Xunit;

/// <summary>
/// Riding, steering and leaving a vehicle; camera drag, follow, inspect tour and steer route.
/// </summary>
public class VehicleCameraTests : SceneTest
{
	/// <summary>
	/// Moves the UI pointer to (x, y) and runs one frame; OnDragStart must already have recorded
	/// the start position.
	/// </summary>
	static void Drag(float x, float y)
	{
		UICamera.lastEventPosition = new Vector2(x, y);
		Host.Frame();
	}

	[Fact]
	public void DollGripsRidesSteersAndEjectsFromTheVehicle()
	{
		Scene s = Play(true);
		Launch(s, 0.3f);
		GameObject body = s.Vehicle.transform.GetChild(0).gameObject;
		// Part 6 holds the right-hand grip and part 9 the left.
		FixedJoint grip = s.Doll.ListPart[6].GetComponent<FixedJoint>();
		Assert.Equal(body, grip.connectedBody.gameObject);
		Assert.Equal(1500f, grip.breakForce);
		Assert.Equal(1500f, grip.breakTorque);
		Assert.Same(s.Vehicle, s.Doll.DrivingVehicle);
		Assert.True(s.Gaming.GetInVehicleButton.activeSelf);
		Assert.Equal(GAMEPLAYSTATE.STEERING, s.Controller.SteerState);

		DollPart head = s.Doll.ListPart[3];
		Vector3 posed = head.transform.up;
		Host.Frame();
		// HoldPose keeps the head's up vector from the first frame and does not follow later
		// rotation of the head.
		Assert.True(head.HoldPose == posed);
		head.transform.Rotate(90, 0, 0);
		Host.Frame();
		Assert.True(head.HoldPose == posed);

		UICamera.lastEventPosition = Vector2.zero;
		s.Drag.OnDragStart();
		// While steering, a 20 px drag to the right turns the vehicle's yaw to 350 and leaves the
		// follow rig unrotated.
		Drag(20, 0);
		Assert.Equal(350f, s.Vehicle.transform.eulerAngles.y, 3);
		Assert.True(s.Follow.transform.rotation == Quaternion.identity);

		AudioSource hitAudio = body.GetComponent<VehiclePart>().hitAudio.NormalSource;
		// Only the hit with the larger vector starts the body's hit audio.
		head.gameObject.SendMessage("OnCollisionEnter", Hit(body, new Vector3(0, 0, 10), head.transform.position, Vector3.up));
		Assert.False(hitAudio.isPlaying);
		head.gameObject.SendMessage("OnCollisionEnter", Hit(body, new Vector3(0, 0, 20), head.transform.position, Vector3.up));
		Assert.True(hitAudio.isPlaying);

		Rigidbody chest = s.Doll._ChestPart.CBD;
		// A push of length 2: the eject impulse is not normalised.
		s.Doll.PushEnd.localPosition = new Vector3(0, 1.2f, 2);
		float vz = chest.velocity.z;
		s.Gaming.SendMessage("OnClickEject");
		Assert.False(s.Gaming.GetInVehicleButton.activeSelf);
		Host.Frame();
		Assert.True(grip == null);
		// Push length 2 gives 2 * 5000 * 0.75 / 200 = 37.5 added to the chest's z velocity; the
		// grip joint is gone after one frame.
		Assert.Equal(vz + 2 * 5000 * 0.75f / 200, chest.velocity.z, 3);
		Assert.Null(s.Doll.DrivingVehicle);
		Assert.Equal(GAMEPLAYSTATE.SIMULATING, s.Controller.SteerState);
	}

	[Fact]
	public void EachRunSpawnsTheSelectedVehicleFreshAndTheDollAtItsSpawnInTheSavedPose()
	{
		Scene s = Play(true);
		Vector3 spawn = s.Map.VehicleSpawn.position;
		Assert.True(s.Vehicle.transform.position == spawn);
		Assert.True(s.Doll.transform.position == spawn);
		s.Doll.NextPose();
		Vector3 chest = s.Doll._ChestTransform.position;
		Vehicle old = s.Vehicle;
		old.transform.Rotate(0, 30, 0);

		// The old vehicle is destroyed and a new one spawns unrotated, while the doll's chest
		// keeps the position of the pose chosen by NextPose.
		s.Controller.ResetSimulate();
		Assert.True(old == null);
		Assert.True(s.Vehicle.transform.rotation == Quaternion.identity);
		Assert.True(s.Doll._ChestTransform.position == chest);

		// Vehicle 0 spawns no vehicle, and the doll goes to NonVehicleSpawn instead.
		s.Config.LastSelectVehicle = 0;
		s.Map.NonVehicleSpawn.position = new Vector3(-5, 0, 0);
		s.Controller.ResetSimulate();
		Assert.True(s.Vehicle == null);
		Assert.True(s.Doll.transform.position == new Vector3(-5, 0, 0));
	}

	[Fact]
	public void AWheelAloneUnderTheHandsIsNeitherGrippedNorRidden()
	{
		Scene s = Play(true);
		// Child 0 is moved far below, so no grip joints form and the controller never enters
		// STEERING.
		s.Vehicle.transform.GetChild(0).position = new Vector3(0, -50, 0);
		Launch(s, 0.3f);
		Assert.Null(s.Doll.ListPart[9].GetComponent<FixedJoint>());
		Assert.Null(s.Doll.ListPart[6].GetComponent<FixedJoint>());
		Assert.Null(s.Doll.DrivingVehicle);
		Assert.False(s.Gaming.GetInVehicleButton.activeSelf);
		Assert.Equal(GAMEPLAYSTATE.SIMULATING, s.Controller.SteerState);
	}

	[Fact]
	public void DrivingEndsOnlyWhenEveryGripHasBroken()
	{
		Scene s = Play(true);
		Transform body = s.Vehicle.transform.GetChild(0);
		s.Vehicle.transform.GetChild(1).position = new Vector3(0, -50, 0);
		// With child 1 moved away and a second handle placed at the left holder, both hands grip
		// the body.
		Object.Instantiate(body.Find("Handle"), body).position = s.Doll.ListHolder[1].transform.position;
		Launch(s, 0.3f);
		FixedJoint right = s.Doll.ListPart[6].GetComponent<FixedJoint>();
		FixedJoint left = s.Doll.ListPart[9].GetComponent<FixedJoint>();
		Assert.Equal(body.gameObject, left.connectedBody.gameObject);

		Object.Destroy(right);
		Host.Frame();
		Assert.Equal(GAMEPLAYSTATE.STEERING, s.Controller.SteerState);
		Assert.True(s.Gaming.GetInVehicleButton.activeSelf);

		Object.Destroy(left);
		Host.Frame();
		Assert.Null(s.Doll.DrivingVehicle);
		Assert.Equal(GAMEPLAYSTATE.SIMULATING, s.Controller.SteerState);
		Assert.False(s.Gaming.GetInVehicleButton.activeSelf);
	}

	[Fact]
	public void CameraFollowsTheChestTurnsByDragAndTheInspectTourWalksItsNodes()
	{
		Scene s = Play();
		Transform rig = s.Follow.transform;
		Vector3 p = rig.position;
		Host.Frame();
		// Each frame moves the rig 10% of the way toward the chest.
		Assert.True(Vector3.Lerp(p, s.Doll._ChestTransform.position, 0.1f) == rig.position);

		UICamera.lastEventPosition = Vector2.zero;
		s.Drag.OnDragStart();
		// With AllowRotate off, the drag leaves the rig's rotation at identity.
		s.Follow.AllowRotate = false;
		Drag(10, -20);
		Assert.True(rig.rotation == Quaternion.identity);
		s.Follow.AllowRotate = true;
		s.Drag.OnDragStart();
		Drag(10, -40);
		Assert.Equal(10f, rig.eulerAngles.x, 3);
		Drag(10, 0);
		Assert.Equal(350f, rig.eulerAngles.x, 3);
		Drag(10, -180);
		Assert.Equal(70f, rig.eulerAngles.x, 3);
		Drag(50, -200);
		// Mixed drags change pitch and yaw but never roll.
		Assert.Equal(0f, rig.eulerAngles.z, 3);

		// ShowObstacles fixes the rig at (0, 20, -20) with identity rotation, and only horizontal
		// drag turns it: 40 px gives a yaw of 20 and leaves the position unchanged.
		s.Controller.ShowObstacles();
		Assert.True(rig.position == new Vector3(0, 20, -20));
		Drag(50, -240);
		Assert.True(rig.rotation == Quaternion.identity);
		Drag(90, -240);
		Assert.True(rig.rotation == Quaternion.Euler(0, 20, 0));
		Assert.True(rig.position == new Vector3(0, 20, -20));

		LevelLoadInspectView tour = s.Map.llInspectView;
		s.Controller.Cameras[0].SetActive(false);
		Assert.Equal("Node0", tour.getNodeStart().name);
		Assert.Equal("Node1", tour.getNext().name);
		Assert.Equal("Node2", tour.getNext().name);
		// The tour wraps from Node2 back to Node0; off the level menu, the wrap leaves camera 0
		// inactive and camera 1 active.
		Assert.Equal("Node0", tour.getNext().name);
		Assert.Equal("Node1", tour.getNext().name);
		Assert.False(s.Controller.Cameras[0].activeSelf);
		Assert.True(s.Controller.Cameras[1].activeSelf);
	}

	[Fact]
	public void TourWrapOnTheLevelMenuActivatesCameraZeroOnly()
	{
		Scene s = Play();
		GameObject[] cams = s.Controller.Cameras;
		s.Controller.OnLevelMenu = true;
		cams[0].SetActive(false);
		LevelLoadInspectView tour = s.Map.llInspectView;
		tour.getNodeStart();
		tour.getNext();
		tour.getNext();
		Assert.False(cams[0].activeSelf);
		// On the level menu the third getNext wraps the tour, which activates camera 0 and
		// deactivates camera 1.
		tour.getNext();
		Assert.True(cams[0].activeSelf);
		Assert.False(cams[1].activeSelf);
	}

	[Fact]
	public void SteerDrawsItsRouteWalksWaypointsToNullAndResets()
	{
		GameObject go = new GameObject("Route");
		// The object stays inactive until the waypoints and material are set, so the route is
		// drawn once activation runs.
		go.SetActive(false);
		Steer steer = go.AddComponent<Steer>();
		Transform[] points = new Transform[3];
		for (int i = 0; i < 3; i++)
		{
			points[i] = new GameObject("P" + i).transform;
			points[i].position = new Vector3(0, 0, 10 * i);
		}
		steer.ListWayPoint = points;
		steer.LineMaterial = new Material(Shader.Find("Line"));
		go.SetActive(true);
		Assert.Null(points[0].GetComponent<LineRenderer>());
		Assert.NotNull(points[1].GetComponent<LineRenderer>());
		LineRenderer line = points[2].GetComponent<LineRenderer>();
		// Each waypoint after the first gets a line from the previous point to itself, with both
		// ends raised 5 units.
		Assert.True(line.GetPosition(0) == new Vector3(0, 5, 10));
		Assert.True(line.GetPosition(1) == new Vector3(0, 5, 20));
		Assert.Same(steer.LineMaterial, line.sharedMaterial);

		Assert.Same(points[0], steer.GetCurrentWayPoint());
		Assert.Same(points[1], steer.GetNextWayPoint());
		Assert.Same(points[2], steer.GetNextWayPoint());
		// Stepping past the last waypoint gives null for both next and current until ResetSteer
		// returns to the first point.
		Assert.Null(steer.GetNextWayPoint());
		Assert.Null(steer.GetCurrentWayPoint());
		steer.ResetSteer();
		Assert.Same(points[0], steer.GetCurrentWayPoint());
	}
}
