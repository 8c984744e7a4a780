using UnityEngine;

/// <summary>
/// In-run UI. The get-in-vehicle button's click reaches OnClickEject through NGUI's message.
/// </summary>
public class GamingUI : MonoBehaviour
{
	public GameObject GetInVehicleButton;

	void OnClickEject()
	{
		GameplayController.instance.PlayerDoll.Eject();
	}
}
