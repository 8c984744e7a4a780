/*
 * Describes one level: its obstacles, spawn points and camera anchors. Obstacles start hidden, and
 * their average position is stored in centeredPos. ShowObstacles and HideObstacles toggle the
 * obstacles and steer the follow camera, which must be assigned through MyFolPlayer first.
 */
using UnityEngine;
using Dollheadsmasher;

public class Map : MonoBehaviour {

	public int MapID;
	public Obstacle[] Obstacles;


	public Transform CameraObstacleView;
	public Transform NonVehicleSpawn;
	public Transform VehicleSpawn;

	public Transform CinematicView;

	FollowPlayer followPlayer;

	public Transform OverviewAnchor;

    public LevelLoadInspectView llInspectView;

	public FollowPlayer MyFolPlayer
	{
		get{ return followPlayer; }
		set { followPlayer = value;}
	}

	void Start()
	{
		foreach (var obstacle in Obstacles) 
		{
			obstacle.SetActive(false);
		}

		Vector3 centerpos;
		if (Obstacles.Length>0) 
		{
			centerpos = Vector3.zero;
			foreach (var obstacle in Obstacles) 
			{
				centerpos += obstacle.transform.position;
			}
			// This is the mean obstacle position. With no obstacles, centeredPos keeps its default
			// or inspector value.
			centeredPos = centerpos/Obstacles.Length;
		}
	}

	public Vector3 centeredPos = Vector3.zero;

	public void ShowObstacles()
	{
		foreach (var obstacle in Obstacles) 
		{
			obstacle.SetActive(true);
			
		}
		MyFolPlayer.ChangeCameraType(CAMERAFOLLOWTYPE.OBSTACLES,CameraObstacleView,true,true);
	}

	public void HideObstacles()
	{
		foreach (var obstacle in Obstacles) 
		{
			obstacle.SetActive(false);
			
		}

		// Only a camera still in obstacle view returns to the ready camera.
		if (MyFolPlayer.CameraType == CAMERAFOLLOWTYPE.OBSTACLES)
			MyFolPlayer.ResumeReadyCamera();
	}

	void OnDestroy()
	{
		foreach (var obstacle in Obstacles) 
		{
			obstacle.RemoveCurrentProp();
		}
	}

	public void ResetMap()
	{
        // Toggling the object off and on reruns OnDisable and OnEnable on it and its children
        // before the props are rebuilt.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
		foreach (var obstacle in Obstacles) 
		{
			obstacle.ResetProp();
		}
    }

}
