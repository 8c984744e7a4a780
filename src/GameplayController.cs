using System;
using UnityEngine;

/// <summary>
/// The scene's hub. It holds the map, the doll in play and the UI, runs the gameplay state and
/// keeps this run's score and goals.
/// </summary>
public class GameplayController : MonoBehaviour
{
	public static GameplayController instance;

	public static GameplayController Instance
	{
		get
		{
			return instance;
		}
	}

	public GameData GData;
	public Map CurrentMap;
	public Doll DollPrefab;
	public Doll PlayerDoll;

	/// <summary>
	/// Vehicle prefabs indexed by vehicle id; 0 is on foot.
	/// </summary>
	public Vehicle[] VehiclePrefabs;
	public Vehicle PlayerVehicle;
	public FollowPlayer FollowPlayer;
	public PreGameUI PreGameUI;
	public GamingUI GamingUI;
	public AudioSource bgMusic;
	public bool OnLevelMenu;
	public GameObject[] Cameras;
	public Prop[] PropPrefabs;
	public GameObject BloodParticle;
	public PlayerScore PlayerScore = new PlayerScore();

	/// <summary>
	/// Goal progress of this run, indexed by GOALTYPE.
	/// </summary>
	public float[] RunGoals = new float[Enum.GetValues(typeof(GOALTYPE)).Length];

	// A run ends once the chest stays slow this long.
	private float EndMoveDelay = 1f;
	private float SlowTimeScale = 0.3f;
	private float SlowTimeDuration = 0.3f;

	public bool isEndingMove;
	private float EndMoveStart;

	public event Action<GAMEPLAYSTATE> OnGameplayStateChange;

	private GAMEPLAYSTATE gameplayState;

	public GAMEPLAYSTATE _GameplayState
	{
		get
		{
			return gameplayState;
		}

		set
		{
			gameplayState = value;
			if (OnGameplayStateChange != null)
			{
				OnGameplayStateChange(value);
			}
		}
	}

	/// <summary>
	/// STEERING while the doll rides a vehicle in a run, else the gameplay state.
	/// </summary>
	public GAMEPLAYSTATE SteerState
	{
		get
		{
			if (gameplayState == GAMEPLAYSTATE.SIMULATING && PlayerDoll != null && PlayerDoll.DrivingVehicle != null)
			{
				return GAMEPLAYSTATE.STEERING;
			}
			return gameplayState;
		}
	}

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		// The daily goals start over on a new day.
		if (GameData.dailyGoalDay.Date != DateTime.Today)
		{
			GameData.instance.ResetDailyGoals();
			GameData.dailyGoalDay = DateTime.Today;
		}
		CurrentMap.MyFolPlayer = FollowPlayer;
		SpawnDoll();
		_GameplayState = GAMEPLAYSTATE.READY;
	}

	/// <summary>
	/// A fresh copy of the selected vehicle stands at the map's vehicle spawn, and a fresh doll
	/// from the prefab stands at the matching spawn in the saved pose.
	/// </summary>
	private void SpawnDoll()
	{
		if (DollPrefab == null)
		{
			return;
		}
		if (PlayerDoll != null)
		{
			Destroy(PlayerDoll.gameObject);
		}
		if (PlayerVehicle != null)
		{
			Destroy(PlayerVehicle.gameObject);
			PlayerVehicle = null;
		}
		Transform spawn = CurrentMap.NonVehicleSpawn;
		int vehicle = GameConfig.Instance.LastSelectVehicle;
		if (vehicle > 0 && vehicle < VehiclePrefabs.Length && VehiclePrefabs[vehicle] != null)
		{
			spawn = CurrentMap.VehicleSpawn;
			PlayerVehicle = Instantiate(VehiclePrefabs[vehicle], spawn.position, spawn.rotation);
		}
		PlayerDoll = Instantiate(DollPrefab, spawn.position, spawn.rotation);
		PlayerDoll.LoadPose();
	}

	public void StartSimulate(float power)
	{
		// The doll grips a vehicle when one is under its hands.
		PlayerDoll.CheckHolder();
		foreach (DollPartHolder holder in PlayerDoll.ListHolder)
		{
			FixedJoint grip = holder.transform.parent.GetComponent<FixedJoint>();
			Vehicle ridden = grip != null && grip.connectedBody != null ? grip.connectedBody.GetComponentInParent<Vehicle>() : null;
			if (ridden != null)
			{
				PlayerDoll.DrivingVehicle = ridden;
			}
		}
		GamingUI.GetInVehicleButton.SetActive(PlayerDoll.DrivingVehicle != null);

		PlayerDoll.StartSimulate(power);
		isEndingMove = false;
		_GameplayState = GAMEPLAYSTATE.SIMULATING;
	}

	public void StartMove()
	{
		// Moving again cancels the ending.
		isEndingMove = false;
	}

	public void EndMove()
	{
		if (!isEndingMove)
		{
			isEndingMove = true;
			EndMoveStart = Time.time;
			return;
		}
		if (Time.time - EndMoveStart >= EndMoveDelay)
		{
			_GameplayState = GAMEPLAYSTATE.ENDGAME;
			GData.SaveMapBest(CurrentMap.MapID, PlayerScore.TotalScore);
		}
	}

	public void ResetSimulate()
	{
		CurrentMap.ResetMap();
		SpawnDoll();
		GamingUI.GetInVehicleButton.SetActive(false);
		isEndingMove = false;
		Array.Clear(RunGoals, 0, RunGoals.Length);
		PlayerScore.Reset();
		_GameplayState = GAMEPLAYSTATE.READY;
	}

	public void ShowObstacles()
	{
		CurrentMap.ShowObstacles();
		_GameplayState = GAMEPLAYSTATE.OBSTACLE;
	}

	public void HideObstacles()
	{
		CurrentMap.HideObstacles();
		_GameplayState = GAMEPLAYSTATE.READY;
	}

	/// <summary>
	/// Turns the ridden vehicle about Y by that many degrees.
	/// </summary>
	public void SteerChange(float angle)
	{
		if (PlayerDoll.DrivingVehicle != null)
		{
			PlayerDoll.DrivingVehicle.transform.Rotate(0, angle, 0);
		}
	}

	public void AddScore(int amount, SCORETYPE type, Transform at)
	{
		PlayerScore.AddScore(amount, type);
		Debug.Log("Score " + type + " +" + amount + " = " + PlayerScore.TotalScore);
	}

	public void AddGoal(float amount, GOALTYPE type)
	{
		RunGoals[(int)type] += amount;
	}

	/// <summary>
	/// A new copy of the prop prefab with that PropID, or null when there is none.
	/// </summary>
	public Prop GetProp(int id, Transform at)
	{
		foreach (Prop prop in PropPrefabs)
		{
			if (prop.PropID == id)
			{
				return Instantiate(prop, at.position, at.rotation);
			}
		}
		return null;
	}

	public void SetCamera(int index)
	{
		for (int i = 0; i < Cameras.Length; i++)
		{
			Cameras[i].SetActive(i == index);
		}
	}

	public void ShowBloodParticle(Vector3 position)
	{
		if (GameConfig.Instance.ParticleEffect && BloodParticle != null)
		{
			Destroy(Instantiate(BloodParticle, position, Quaternion.identity), 1f);
		}
	}

	public void RungRungRung()
	{
		if (GameConfig.Instance.Vibrate)
		{
			Handheld.Vibrate();
		}
	}

	/// <summary>
	/// Slow motion for a moment, then the time scale goes back to 1.
	/// </summary>
	public void SlowTime()
	{
		Time.timeScale = SlowTimeScale;
		CancelInvoke("ResetTimeScale");
		Invoke("ResetTimeScale", SlowTimeDuration);
	}

	private void ResetTimeScale()
	{
		Time.timeScale = 1f;
	}
}
