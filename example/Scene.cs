/*
 * Builds in code the objects a game scene would hold and wires them the way the scene wires them.
 * Build is the only entry point and its order matters. It first creates an inactive Prefabs root
 * that holds the templates the game copies. Next come the controller and ground, then the UI and
 * map, which fill controller fields. The doll prefab follows, then the optional vehicle, which
 * needs the doll prefab. Every RandomAudio made here plays the single shared Clip. Doll and
 * Vehicle are read live from the controller, so they follow each respawn.
 */
using System;
using System.Reflection;
using Dollheadsmasher;
using UnityEngine;

/// <summary>
/// The host's part: builds in code what the game's scene would hold, wired as the scene wires it.
/// </summary>
public class Scene
{
	/// <summary>
	/// Index-matched with ParentNames and Offsets: entry i of each describes the same part.
	/// </summary>
	public static readonly string[] PartNames = { "Spine0", "Spine1", "Spine2", "Head", "RightArm", "RightElbow",
		"RightHand", "LeftArm", "LeftElbow", "LeftHand", "RightLeg", "RightKnee", "RightFoot", "LeftLeg", "LeftKnee", "LeftFoot" };
	/// <summary>
	/// Every parent name appears earlier in PartNames, because BuildDoll looks the parent up among
	/// parts already built; null hangs the part straight under the doll.
	/// </summary>
	static readonly string[] ParentNames = { null, "Spine0", "Spine1", "Spine2", "Spine2", "RightArm",
		"RightElbow", "Spine2", "LeftArm", "LeftElbow", "Spine0", "RightLeg", "RightKnee", "Spine0", "LeftLeg", "LeftKnee" };
	/// <summary>
	/// Local offsets from the parent part. For example, the head ends at 1.2+0.2+0.2+0.3 = 1.9
	/// above the doll root, and each foot at 1.2-0.1-0.45-0.45 = 0.2.
	/// </summary>
	static readonly Vector3[] Offsets = { new Vector3(0, 1.2f, 0), new Vector3(0, 0.2f, 0), new Vector3(0, 0.2f, 0),
		new Vector3(0, 0.3f, 0), new Vector3(0.25f, 0.1f, 0), new Vector3(0, -0.3f, 0), new Vector3(0, -0.25f, 0),
		new Vector3(-0.25f, 0.1f, 0), new Vector3(0, -0.3f, 0), new Vector3(0, -0.25f, 0), new Vector3(0.12f, -0.1f, 0),
		new Vector3(0, -0.45f, 0), new Vector3(0, -0.45f, 0), new Vector3(-0.12f, -0.1f, 0), new Vector3(0, -0.45f, 0),
		new Vector3(0, -0.45f, 0) };

	public GameData GData;
	public GameConfig Config;
	public GameplayController Controller;
	public PowerBar Bar;
	public Map Map;
	public GameObject Ground;
	public FollowPlayer Follow;
	public RotateAround Drag;
	public PreGameUI PreGame;
	public BundleUI Bundle;
	public GamingUI Gaming;
	public ShopCoinUI ShopCoin;
	public DailyGoalPanel DailyGoals;
	public PurchaseInappHandler Store;
	public PELSAREXGlobal Promo;
	public Transform Prefabs;
	/// <summary>
	/// One second of mono samples at 44100 Hz, given to every RandomAudio built here.
	/// </summary>
	public AudioClip Clip = AudioClip.Create("clip", 44100, 1, 44100, false);

	/// <summary>
	/// The doll currently in play, not DollPrefab, so after ResetSimulate respawns it this returns
	/// the new copy.
	/// </summary>
	public Doll Doll
	{
		get { return Controller.PlayerDoll; }
	}

	public Vehicle Vehicle
	{
		get { return Controller.PlayerVehicle; }
	}

	/// <summary>
	/// worldPositionStays false leaves the child at its parent's origin. GetComponent comes first
	/// so that T = Transform reuses the one every GameObject already has.
	/// </summary>
	static T Make<T>(string name, Transform parent) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	static GameObject Make(string name, Transform parent)
	{
		return Make<Transform>(name, parent).gameObject;
	}

	/// <summary>
	/// Sets a [SerializeField] private field, as the scene's inspector values would.
	/// </summary>
	public static void SetField(object target, string field, object value)
	{
		// Reflection with NonPublic|Instance finds only fields declared on the target's own
		// runtime type; a wrong name makes GetField return null and SetValue throw.
		target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}

	RandomAudio Audio(string name, Transform parent)
	{
		// The AudioSource is added before RandomAudio, on the same object.
		RandomAudio a = Make<AudioSource>(name, parent).gameObject.AddComponent<RandomAudio>();
		a.clips = new[] { Clip };
		return a;
	}

	public static Scene Build(bool withVehicle = false)
	{
		Scene s = new Scene();
		s.Prefabs = Make("Prefabs", null).transform;
		// Objects under an inactive parent do not run, so the templates kept here stay idle until
		// the controller instantiates copies of them.
		s.Prefabs.gameObject.SetActive(false);

		s.GData = Make<GameData>("GameData", null);
		s.Config = Make<GameConfig>("GameConfig", null);
		s.Controller = Make<GameplayController>("Gameplay", null);
		GameplayController c = s.Controller;
		c.GData = s.GData;
		c.bgMusic = c.gameObject.AddComponent<AudioSource>();
		c.Cameras = new[] { Make("MainCamera", null), Make("MenuCamera", null) };
		c.BloodParticle = Make("Blood", s.Prefabs);

		// Ground is a 1000 by 0.1 by 1000 box at the origin; Program.Fly treats any part at y <= 0
		// as having reached it.
		s.Ground = Make<BoxCollider>("Ground", null).gameObject;
		s.Ground.tag = "Ground";
		s.Ground.GetComponent<BoxCollider>().size = new Vector3(1000, 0.1f, 1000);

		// BuildUI and BuildMap assign the controller fields they wire, so they must run after the
		// controller exists.
		s.BuildUI();
		s.BuildMap();
		c.DollPrefab = s.BuildDoll();
		// Slot 0 stays null, meaning on foot; SpawnDoll uses a slot only if its index is above 0,
		// within the array and not null.
		c.VehiclePrefabs = new Vehicle[2];
		if (withVehicle)
		{
			// With 1 selected, SpawnDoll spawns both the vehicle and the doll at Map.VehicleSpawn.
			s.Config.LastSelectVehicle = 1;
			// Must follow the DollPrefab assignment, since BuildVehicle instantiates that prefab
			// to find where the hands rest.
			s.BuildVehicle();
		}
		s.BuildStore();
		return s;
	}

	void BuildUI()
	{
		Bar = Make<PowerBar>("PowerBar", null);
		Bar.FillImage = Make<UISprite>("Fill", Bar.transform);
		Bar.ReadyPhase = Make("ReadyPhase", Bar.transform);
		Bar.SimulatingPhase = Make("SimulatingPhase", Bar.transform);
		Bar.ObstaclePhase = Make("ObstaclePhase", Bar.transform);
		Bar.rotFollow = Make("RotFollow", Bar.transform);
		Bar.top = Make("Top", Bar.transform);

		Gaming = Make<GamingUI>("GamingUI", null);
		Gaming.GetInVehicleButton = Make("GetInVehicleButton", Gaming.transform);
		// Hidden here; StartSimulate shows it only once the doll grips a vehicle.
		Gaming.GetInVehicleButton.SetActive(false);
		Controller.GamingUI = Gaming;

		Follow = Make<FollowPlayer>("CameraRig", null);
		Follow.ReadyView = Make("ReadyView", null).transform;
		Controller.FollowPlayer = Follow;
		Drag = Make<RotateAround>("DragArea", null);
		Drag.target = Follow.transform;
		Drag.FollowCamera = Follow;

		PreGame = Make<PreGameUI>("PreGameUI", null);
		Bundle = Make<BundleUI>("BundleUI", PreGame.transform);
		PreGame.bundleUI = Bundle;
		Bundle.panel = Make("Panel", Bundle.transform);
		Bundle.panel.SetActive(false);
		Bundle.gridItems = Make<UIGrid>("Grid", Bundle.panel.transform);
		// Three grid items, with sprite i and game object i referring to the same child.
		Bundle.listGameobjects = new GameObject[3];
		Bundle.listSprites = new UISprite[3];
		for (int i = 0; i < 3; i++)
		{
			Bundle.listSprites[i] = Make<UISprite>("Item" + i, Bundle.gridItems.transform);
			Bundle.listGameobjects[i] = Bundle.listSprites[i].gameObject;
		}
		Bundle.lbPercent = Make<UILabel>("Percent", Bundle.panel.transform);
		Bundle.lbPreDiscount = Make<UILabel>("PreDiscount", Bundle.panel.transform);
		Bundle.lbPostDiscount = Make<UILabel>("PostDiscount", Bundle.panel.transform);
		Bundle.Buttonsale = Make("ButtonSale", PreGame.transform);
		Bundle.Buttonsale.SetActive(false);
		Controller.PreGameUI = PreGame;
	}

	void BuildMap()
	{
		Map = Make<Map>("Map", null);
		Map.CameraObstacleView = Make("ObstacleView", Map.transform).transform;
		// The obstacle camera view looks from (0, 20, -20); NonVehicleSpawn stays at the origin
		// while VehicleSpawn sits 5 units along x.
		Map.CameraObstacleView.position = new Vector3(0, 20, -20);
		Map.NonVehicleSpawn = Make("NonVehicleSpawn", Map.transform).transform;
		Map.VehicleSpawn = Make("VehicleSpawn", Map.transform).transform;
		Map.VehicleSpawn.position = new Vector3(5, 0, 0);
		Map.Obstacles = new Obstacle[3];
		for (int i = 0; i < 3; i++)
		{
			Map.Obstacles[i] = Make<Obstacle>("Obstacle" + i, Map.transform);
			// Obstacles stand at z = 10, 20 and 30.
			Map.Obstacles[i].transform.position = new Vector3(0, 0, 10 + 10 * i);
		}
		Map.llInspectView = Make<LevelLoadInspectView>("Inspect", Map.transform);
		Map.llInspectView.center = Map.transform;
		for (int i = 0; i < 3; i++)
		{
			Map.llInspectView.inspectNode.Add(Make("Node" + i, Map.transform).transform);
		}
		Controller.CurrentMap = Map;

		// Hazards that stand on the map.
		Transform hazards = Make("Hazards", Map.transform).transform;
		Fan fan = Make<Fan>("Fan", hazards);
		Pedulum pendulum = Make<Pedulum>("Pendulum", hazards);
		pendulum.tweenRot = pendulum.gameObject.AddComponent<TweenRotation>();
		pendulum.tweenRot.style = UITweener.Style.PingPong;
		Piston piston = Make<Piston>("Piston", hazards);
		piston.tScale = piston.gameObject.AddComponent<TweenScale>();
		piston.tScale.style = UITweener.Style.PingPong;
		piston.tScale.to = new Vector3(1, 3, 1);
		GameObject boxingRoot = Make("Boxing", hazards);
		Transform arm = Make("Arm", boxingRoot.transform).transform;
		arm.localPosition = new Vector3(0, 0, -7.5f);
		TweenPosition armTween = arm.gameObject.AddComponent<TweenPosition>();
		arm.gameObject.AddComponent<BoxCollider>();
		boxingRoot.SetActive(false);
		Boxing boxing = boxingRoot.AddComponent<Boxing>();
		boxing.tweener = armTween;
		arm.gameObject.AddComponent<BoxingPushCollider>().boxer = boxing;
		boxingRoot.SetActive(true);

		// Prop prefabs the obstacles are given.
		Saw saw = Make<AudioSource>("Saw", Prefabs).gameObject.AddComponent<Saw>();
		// GetProp picks prop prefabs by these PropID values, so each value must match the id the
		// obstacles ask for.
		saw.PropID = 10;
		saw.gameObject.AddComponent<BoxCollider>();
		saw.idle = AudioClip.Create("idle", 44100, 1, 44100, false);
		saw.seClip = AudioClip.Create("active", 44100, 1, 44100, false);
		Wind wind = Make<BoxCollider>("Steam", Prefabs).gameObject.AddComponent<Wind>();
		// The steam box is a 2 by 10 by 2 trigger.
		wind.GetComponent<BoxCollider>().isTrigger = true;
		wind.GetComponent<BoxCollider>().size = new Vector3(2, 10, 2);
		wind.PropID = 9;
		Prop bricks = Make<Prop>("BrickWall", Prefabs);
		bricks.PropID = 6;
		for (int i = 0; i < 2; i++)
		{
			Rigidbody brick = Make<Rigidbody>("Brick" + i, bricks.transform);
			brick.isKinematic = true;
			brick.mass = 4;
			// Two kinematic bricks of mass 4 sit side by side at x = 0 and 1, half a unit up.
			brick.transform.localPosition = new Vector3(i, 0.5f, 0);
			brick.gameObject.AddComponent<BoxCollider>();
			brick.gameObject.AddComponent<AudioSource>();
			brick.gameObject.AddComponent<RandomAudio>().clips = new[] { Clip };
			brick.gameObject.AddComponent<Brick>();
		}
		// GetProp returns a copy of the first prefab in this array whose PropID matches.
		Controller.PropPrefabs = new Prop[] { saw, wind, bricks };
	}

	/// <summary>
	/// A doll of 16 parts set up through Doll.EditPart, as in the editor, kept as a prefab.
	/// </summary>
	Doll BuildDoll()
	{
		// The AudioSource is added before Doll so that ScreamSound below can find it on the same
		// object.
		Doll doll = Make<AudioSource>("Doll", Prefabs).gameObject.AddComponent<Doll>();
		doll.gameObject.AddComponent<DollAnima>();
		doll.AnimaC = doll.GetComponent<DollAnima>();
		doll.ScreamSound = doll.GetComponent<AudioSource>();
		// 88200 samples at 44100 Hz make a two-second scream.
		doll.ScreamClip = AudioClip.Create("scream", 44100 * 2, 1, 44100, false);
		doll.OuchSound = Audio("Ouch", doll.transform);
		doll.PushStart = Make("PushStart", doll.transform).transform;
		doll.PushStart.localPosition = new Vector3(0, 1.2f, 0);
		doll.PushEnd = Make("PushEnd", doll.transform).transform;
		doll.PushEnd.localPosition = new Vector3(0, 1.8f, 0.8f);
		// A heavy chest: the push of 5000 launches it at up to 25 units a second.
		DollPart[] parts = new DollPart[PartNames.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			// parts[IndexOf(parent)] is already filled because ParentNames only names earlier
			// entries.
			Transform parent = ParentNames[i] == null ? doll.transform : parts[Array.IndexOf(PartNames, ParentNames[i])].transform;
			Rigidbody rb = Make<Rigidbody>(PartNames[i], parent);
			// Spine0, the chest root, weighs 200 and every other part weighs 5.
			rb.mass = i == 0 ? 200 : 5;
			rb.transform.localPosition = Offsets[i];
			rb.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
			rb.gameObject.AddComponent<MeshRenderer>();
			parts[i] = rb.gameObject.AddComponent<DollPart>();
			parts[i].GDoll = doll;
			parts[i].skelObject = Make<MeshRenderer>("Bone", rb.transform).gameObject;
		}
		doll.ListPart = parts;
		// Holders sit on RightHand (index 6) and LeftHand (index 9). ListHolder keeps them in that
		// order, which BuildVehicle relies on.
		DollPartHolder right = Make<DollPartHolder>("Holder", parts[6].transform);
		DollPartHolder left = Make<DollPartHolder>("Holder", parts[9].transform);
		doll.ListHolder = new[] { right, left };

		GameObject audio = Make("Audio", Prefabs);
		Audio("Hit", audio.transform);
		Audio("Bone", audio.transform);
		// AudioObject is set before EditPart runs.
		SetField(doll, "AudioObject", audio);
		doll.EditPart();
		// Starts at 1 because Spine0's parent is the doll root, which has no Rigidbody. Every
		// other part's CharacterJoint is tied to its parent part's body, and a part without one
		// throws here.
		for (int i = 1; i < parts.Length; i++)
		{
			parts[i].GetComponent<CharacterJoint>().connectedBody = parts[i].transform.parent.GetComponent<Rigidbody>();
		}
		return doll;
	}

	/// <summary>
	/// The prefab of vehicle 1, whose handle sits under the posed doll's right hand and whose
	/// wheel sits under its left.
	/// </summary>
	void BuildVehicle()
	{
		// The copy keeps the prefab's position at the origin. Its posed hand positions therefore
		// become the handle and wheel offsets, and these line up again when SpawnDoll places doll
		// and vehicle at the same spawn with the same rotation.
		Doll posed = UnityEngine.Object.Instantiate(Controller.DollPrefab);
		posed.LoadPose();
		DollPartHolder[] holders = posed.ListHolder;
		Vehicle vehicle = Make<Vehicle>("Vehicle", Prefabs);
		// Slot 1 matches the LastSelectVehicle value set in Build.
		Controller.VehiclePrefabs[1] = vehicle;
		VehiclePart body = Make<Rigidbody>("Body", vehicle.transform).gameObject.AddComponent<VehiclePart>();
		body.CBD.mass = 100;
		body.CBD.isKinematic = true;
		body.hitAudio = Audio("HitAudio", body.transform);
		GameObject handle = Make<BoxCollider>("Handle", body.transform).gameObject;
		handle.GetComponent<BoxCollider>().size = Vector3.one * 0.1f;
		// The handle carries the VehicleCollider tag and a 0.1 box collider.
		handle.tag = "VehicleCollider";
		handle.transform.position = holders[0].transform.position;
		Rigidbody wheel = Make<Rigidbody>("Wheel", vehicle.transform);
		wheel.isKinematic = true;
		wheel.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
		wheel.gameObject.AddComponent<VehicleWheel>();
		wheel.transform.position = holders[1].transform.position;
		// The posed copy served only as a measure and is destroyed once the positions are read.
		UnityEngine.Object.Destroy(posed.gameObject);
	}

	void BuildStore()
	{
		Store = Make<PurchaseInappHandler>("Store", null);

		ShopCoinUI shop = Make<ShopCoinUI>("ShopCoin", null);
		shop.grid = Make<UIGrid>("Grid", shop.transform);
		ShopCoinItem row = Make<ShopCoinItem>("CoinRow", Prefabs);
		row.lbCoin = Make<UILabel>("Coin", row.transform);
		row.lbPrice = Make<UILabel>("Price", row.transform);
		shop.itemPrefab = row;
		ShopCoin = shop;

		GameObject panel = Make("DailyGoals", null);
		// The panel is made inactive before DailyGoalPanel is added, so OnEnable, which
		// instantiates itemPrefab rows into grid, waits until both are assigned.
		panel.SetActive(false);
		DailyGoals = panel.AddComponent<DailyGoalPanel>();
		DailyGoals.grid = Make<UIGrid>("Grid", panel.transform);
		DailyGoalItem goal = Make<DailyGoalItem>("GoalRow", Prefabs);
		goal.lbDesc = Make<UILabel>("Desc", goal.transform);
		goal.lbAmount = Make<UILabel>("Amount", goal.transform);
		goal.lbReward = Make<UILabel>("Reward", goal.transform);
		goal.lbOrder = Make<UILabel>("Order", goal.transform);
		goal.prog = Make<UISprite>("Progress", goal.transform);
		// The collect button is a BoxCollider with a UISprite on the same object.
		goal.collectCol = Make<BoxCollider>("Collect", goal.transform);
		goal.collectCol.gameObject.AddComponent<UISprite>();
		goal.groupreward = Make("RewardGroup", goal.transform);
		DailyGoals.itemPrefab = goal;

		Promo = Make<PELSAREXGlobal>("Promo", null);
		GameObject icon = Make<Animator>("iconlogoqagame", Promo.transform).gameObject;
		// A blank 230 by 70 texture, pivoted at its centre, fills the icon.
		icon.AddComponent<UI2DSprite>().sprite2D = Sprite.Create(new Texture2D(230, 70), new Rect(0, 0, 230, 70), new Vector2(0.5f, 0.5f));
		icon.AddComponent<UIButton>();
		Make<UILabel>("Name", icon.transform);
		Make<UILabel>("Promo", icon.transform);
		Promo.iconlogoqagame = icon;
		// Read from the ADS_FEED_URL environment variable, falling back to an empty string when it
		// is unset.
		Promo.url_ads = Environment.GetEnvironmentVariable("ADS_FEED_URL") ?? string.Empty;
	}
}
