/*
 * Forwards this collider's hits to the assigned Boxing component's punch.
 */
using UnityEngine;

public class BoxingPushCollider : MonoBehaviour {

	public Boxing boxer;

    void OnCollisionEnter(Collision col)
    {
        boxer.OnCollisionEnter(col);
    }
}
