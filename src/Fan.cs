using UnityEngine;

public class Fan : MonoBehaviour {

	public float speed;

	public int side = 0;

	public Vector3 rot = new Vector3(1,0,0);

	// Use this for initialization
	void Awake () {
	}

	void OnEnable()
	{
		
		// Unset values get random ones on the first enable. Later enables keep them.
		if (side == 0)
			side = Random.Range(0,2) > 0 ? 1 : -1; 
		if (speed < 10)
		speed = Random.Range(180,400);
		if (rot == Vector3.zero)
			rot = new Vector3(1,0,0);
    }

	// Update is called once per frame
	void Update () {
		transform.Rotate(rot * speed * Time.deltaTime * side);
	}





}
