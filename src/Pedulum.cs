/*
 * Swings the object about local z from -angle to +angle with a rotation tween, and randomizes a
 * duration or angle that is too small.
 */
using UnityEngine;

public class Pedulum : MonoBehaviour {

	public TweenRotation tweenRot;
	public float duration;

	public float angle;

	// Use this for initialization
	void Start () {
		if (duration < 0.2f) {
			duration = Random.Range (0.8f, 1.4f);
		}
		if (Mathf.Abs (angle) < 2f) {
			// The integer overload gives 20 to 39 degrees.
			angle = Random.Range (20, 40);
		}
		tweenRot.duration = duration;
		tweenRot.from = new Vector3 (0,0,-angle);
		tweenRot.to = new Vector3 (0,0,angle);
		tweenRot.PlayForward ();

	}

}
