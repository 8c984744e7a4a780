/*
 * Starts a scale tween, with a random 0.5 to 1 second duration when randomScale is set.
 */
using UnityEngine;

public class Piston : MonoBehaviour {

	public TweenScale tScale;

    [SerializeField]
	private bool randomScale = true;

	void Start()
	{
		if(randomScale)
			tScale.duration = Random.Range(0.5f,1f);

		tScale.PlayForward();
	}
}
