/*
 * A wind prop that deals fixed damage to a doll part entering its trigger. It also pushes any
 * rigidbody inside along its up axis.
 */
using UnityEngine;

public class Wind : Prop {
	Vector3 direction;
	Collider col;
    int damage=50;
	void Awake()
	{
        
        col = GetComponent<Collider>();
		direction = transform.up*95;
	}
	

	void OnTriggerEnter(Collider other)
	{
        if (damage <= 0)
            return;
        DollPart d = other.GetComponent<DollPart>();
        if (d == null)
            return;
        d.DirectDamage(damage);
	}
	void OnTriggerStay(Collider other){

		if (other.attachedRigidbody == null)
			return;
		
		
		// The push fades linearly with distance over the trigger's height: full 95 at the center,
		// zero at one full height away.
		other.attachedRigidbody.AddForce (direction*Mathf.Lerp(1,0,(transform.position-other.transform.position).magnitude/col.bounds.size.y ));
	}
}
