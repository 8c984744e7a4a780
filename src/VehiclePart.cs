using UnityEngine;

/// <summary>
/// A vehicle body the doll can grip. A hard doll hit plays hitAudio.
/// </summary>
public class VehiclePart : GroundDetector
{
	public RandomAudio hitAudio;
}
