/*
 * Frees a brick into loose physics when it is struck hard enough. It pushes the brick away from
 * the contact and scores damage once, and it plays a random impact sound on every hard hit.
 */
using UnityEngine;

public class Brick : MonoBehaviour {

	private Rigidbody rigid_body;

	private RandomAudio randAudio;
	[SerializeField]
	private float toScoreRate = 100;

	private bool allowHit = true;
	

	// Use this for initialization
	void Awake () {
		rigid_body = GetComponent<Rigidbody> ();
		randAudio = GetComponent<RandomAudio> ();

	}
	
    void OnCollisionEnter(Collision collision)
    {
        // With toScoreRate 100 the threshold is 10 units of relative speed. allowHit limits the
        // push and the score to the first such hit.
        if (collision.relativeVelocity.magnitude > toScoreRate*0.1f && allowHit)
        {
            rigid_body.isKinematic = false;

            Vector3 force = transform.position - collision.contacts[0].point;
            rigid_body.AddForce(force.normalized * 300, ForceMode.Impulse);
            allowHit = false;

            // Score is relative speed plus half the mass, truncated; e.g. speed 12.4 and mass 3
            // give 13.
            GameplayController.instance.AddScore((int)(collision.relativeVelocity.magnitude + rigid_body.mass / 2), SCORETYPE.DAMAGE, transform);
        }

		if(GameConfig.Instance.Sound)
		{
			if (collision.relativeVelocity.magnitude > toScoreRate*0.1f)
			{
                randAudio.Play(GameData.instance.VOLUME_3D_MULTIPLIER);
			}
		}
    }
}
