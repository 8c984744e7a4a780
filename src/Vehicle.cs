using UnityEngine;

/// <summary>
/// Root of a vehicle: its VehicleParts sit below it, and GameplayController.SteerChange turns it.
/// </summary>
public class Vehicle : MonoBehaviour
{
}
