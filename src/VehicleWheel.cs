/// <summary>
/// A wheel: DollPartHolder never grips it.
/// </summary>
public class VehicleWheel : VehiclePart
{
}
