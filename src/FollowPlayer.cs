using UnityEngine;

/// <summary>
/// Camera rig. It follows the doll's chest in NORMAL and sits at a given view in OBSTACLES.
/// </summary>
public class FollowPlayer : MonoBehaviour
{
	public Transform ReadyView;
	public bool AllowRotate = true;
	public float FollowSpeed = 5f;

	private CAMERAFOLLOWTYPE cameraType = CAMERAFOLLOWTYPE.NORMAL;
	private Transform view;

	public CAMERAFOLLOWTYPE CameraType
	{
		get
		{
			return cameraType;
		}
	}

	/// <summary>
	/// snap moves the rig to the view at once, allowRotate lets a drag turn it.
	/// </summary>
	public void ChangeCameraType(CAMERAFOLLOWTYPE type, Transform view, bool snap, bool allowRotate)
	{
		cameraType = type;
		this.view = view;
		AllowRotate = allowRotate;
		if (snap && view != null)
		{
			transform.position = view.position;
			transform.rotation = view.rotation;
		}
	}

	public void ResumeReadyCamera()
	{
		ChangeCameraType(CAMERAFOLLOWTYPE.NORMAL, ReadyView, true, true);
	}

	private void LateUpdate()
	{
		Vector3 goal;
		if (cameraType == CAMERAFOLLOWTYPE.OBSTACLES)
		{
			if (view == null)
			{
				return;
			}
			goal = view.position;
		}
		else
		{
			Doll doll = GameplayController.instance.PlayerDoll;
			if (doll == null)
			{
				return;
			}
			goal = doll._ChestTransform.position;
		}
		transform.position = Vector3.Lerp(transform.position, goal, FollowSpeed * Time.deltaTime);
	}
}
