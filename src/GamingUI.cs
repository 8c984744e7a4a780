using UnityEngine;

/// <summary>
/// In-run UI. The scene wires the get-in-vehicle button's click to Doll.Eject.
/// </summary>
public class GamingUI : MonoBehaviour
{
	public GameObject GetInVehicleButton;
}
