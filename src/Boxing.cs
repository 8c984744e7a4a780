/*
 * Punches a doll once per enable. The first collision with a DollPart applies an impulse and plays
 * the tween, and OnEnable rearms the hit.
 */
using UnityEngine;

public class Boxing : MonoBehaviour {

	public TweenPosition tweener;

    bool allowHit = true;

    float hitPower = 200;
	// Use this for initialization
	void Awake () {
		// Awake runs before OnEnable, so from is the authored local position rather than the -7.5
		// z reset.
		tweener.from = tweener.transform.localPosition;
		tweener.to = Vector3.zero;
		tweener.duration = 0.4f;
	}
	
    void OnEnable()
    {
        tweener.transform.localPosition = new Vector3(0, 0, -7.5f);
        allowHit = true;
    }

    public void OnCollisionEnter(Collision f)
    {
        DollPart p = f.gameObject.GetComponent<DollPart>();
        if(p != null && allowHit)
        {
            allowHit = false;
            p.CBD.AddForce(transform.right * -1 * hitPower, ForceMode.Impulse);

            tweener.PlayForward();

        }
    }
}
