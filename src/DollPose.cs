/*
 * Holds one pose record read from JSON. The constructor fills only Vehicle and Arrow, so all the
 * angle and position fields stay at zero vectors.
 */
using System.Globalization;
using UnityEngine;

public class DollPose
{
	public int Vehicle;

	public Vector3 Arrow;

	public Vector3 Spine0;
	public Vector3 Spine1;
	public Vector3 Spine2;

	public Vector3 Head;

	public Vector3 RightArm;
	public Vector3 RightElbow;
	public Vector3 RightHand;

	public Vector3 LeftArm;
	public Vector3 LeftElbow;
	public Vector3 LeftHand;

	public Vector3 RightLeg;
	public Vector3 RightKnee;
	public Vector3 RightFoot;

	public Vector3 LeftLeg;
	public Vector3 LeftKnee;
	public Vector3 LeftFoot;

	public Vector3 Spine0Position;
	public Vector3 Spine1Position;
	public Vector3 Spine2Position;

	public Vector3 HeadPosition;

	public Vector3 RightArmPosition;
	public Vector3 RightElbowPosition;
	public Vector3 RightHandPosition;

	public Vector3 LeftArmPosition;
	public Vector3 LeftElbowPosition;
	public Vector3 LeftHandPosition;

	public Vector3 RightLegPosition;
	public Vector3 RightKneePosition;
	public Vector3 RightFootPosition;

	public Vector3 LeftLegPosition;
	public Vector3 LeftKneePosition;
	public Vector3 LeftFootPosition;

	public DollPose(SimpleJSON.JSONNode pData)
	{
		Vehicle = pData["Vehicle"].AsInt;
		Arrow = stringtoVector3(pData["Arrow"].Value);
	}

	/// <summary>
	/// Expects at least three colon-separated floats in invariant format, such as "0.5:1:-2"; fewer
	/// pieces make the Split indexing throw, and other text makes float.Parse throw.
	/// </summary>
	private Vector3 stringtoVector3(string data)
	{
		float x = float.Parse(data.Split(':')[0], CultureInfo.InvariantCulture);
		float y = float.Parse(data.Split(':')[1], CultureInfo.InvariantCulture);
		float z = float.Parse(data.Split(':')[2], CultureInfo.InvariantCulture);

		return new Vector3(x, y, z);
	}
}
