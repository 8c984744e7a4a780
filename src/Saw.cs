/*
 * A spinning saw prop that flings and damages doll parts. Update spins it and counts down the
 * hit-sound window, then switches back to the idle clip once when the window runs out. Collisions
 * play the hit clip and apply a sideways force and torque whose sign follows the spin.
 */
using UnityEngine;

public class Saw : Prop {

	private float previousSawY = 1;
	private float RotationRate = -500;
	public int Direction = 1;
	private float HitScore = 750;
	private float SoundDuration = 0.10f;
	private float hitDurationInterval = 0.15f;

	Vector3 vForce;

	private float aliveActive;
	private Transform tform;

	AudioSource aSource;

	public AudioClip idle,seClip;
	// Use this for initialization
	void Awake () {
		tform = GetComponent<Transform> ();
		aSource = GetComponent<AudioSource> ();
	}
	void Start()
	{
		// Direction flips the spin sign, and with it the sign of the force and torque in Damage.
		RotationRate *= Direction;
		
	}
	
	void OnCollisionEnter(Collision col)
	{
		PlayActive ();
		// The counter starts at 0.15, so the first contact already exceeds it and resets it to 0.
		hitDurationInterval+=Time.deltaTime;

		Damage(col,true,hitDurationInterval > 0.15f);

		if(hitDurationInterval > 0.15f)
		{
			hitDurationInterval = 0;
		}
	}

	void OnCollisionStay(Collision col)
	{
		if (Time.timeScale <= 0)	
			return; // do nothing on pause mode
		
		hitDurationInterval+=Time.deltaTime;

		Damage(col,false,hitDurationInterval > 0.15f);

		if(hitDurationInterval > 0.15f)
		{
			hitDurationInterval = 0;
		}
		
	}

	void OnCollisionExit(Collision col )
	{
		PlayIdle ();
	}

	void Update()
	{
		tform.Rotate (RotationRate * Time.deltaTime, 0, 0);

		if (aliveActive > 0)
			aliveActive -= Time.deltaTime;
		
		if (aliveActive >= 0)
			return;

		aliveActive = 0;
		
		PlayIdle ();

		
	}

	public void PlayIdle()
	{
		if (aliveActive > 0)
			return;

		aSource.clip = idle;

		aSource.Play();
		
	}
	public void PlayActive()
	{
		if (aliveActive > 0)
			return;

		aliveActive = SoundDuration;
		aSource.clip = seClip;

		aSource.Play();
	}

	void Damage(Collision other, bool allow,bool isDuration)
	{
		// An entering hit always lands; a part that stays in contact hits again once per interval.
		if (!allow && !isDuration)
			return;

		// The force lies along the contact surface, perpendicular to the normal in the xy plane;
		// e.g. normal (0,1,0) gives (1,0,0).
		vForce = new Vector3 (other.contacts[0].normal.y, -other.contacts[0].normal.x);
		vForce.Normalize();

		vForce *= Mathf.Sign(RotationRate) * HitScore;
		other.rigidbody.AddForce (vForce);
		other.rigidbody.AddTorque (0, 0, Mathf.Sign(RotationRate) * HitScore);


		DollPart p = other.gameObject.GetComponent<DollPart> ();

		if (p == null)
			return;

		// Damage is the doll's minimum plus relative speed times previousSawY (1). Each damaging
		// hit also counts toward the saw goals.
		p.Damage ((int)(p.GDoll.MinDamage + other.relativeVelocity.magnitude*previousSawY), true);
		GameplayController.instance.AddGoal (1, GOALTYPE.SAW);

		GameData.instance.AddDailyGoal (DAILYGOAL.HITSAW, 1);
	}

}
