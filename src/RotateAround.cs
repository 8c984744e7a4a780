/*
 * Turns drag input on a UI element into camera orbit or steering. Drag start records the pointer
 * position. While dragging and while the follow camera allows rotation, Update applies each
 * frame's pointer delta. In steering state, horizontal motion goes to SteerChange; otherwise the
 * target pitches and yaws, roll is removed, and pitch is limited by camera type.
 */
using UnityEngine;


[RequireComponent(typeof(UIEventTrigger))]
public class RotateAround : MonoBehaviour {
    public Transform target;
    
    private bool m_start;
    private Vector2 m_pos;
    [SerializeField]
    private float speed = 0.5f;
    public FollowPlayer FollowCamera; 

    public void OnDragStart()
    {
        m_start = true;
        m_pos = UICamera.lastEventPosition;
    }

    public void OnDragEnd()
    {
        m_start = false;
    }

    void Update()
    {
        if (FollowCamera.AllowRotate)
            if (m_start)
            {
            Vector2 diff = UICamera.lastEventPosition - m_pos;
            m_pos = UICamera.lastEventPosition;

			if (GameplayController.instance.SteerState == GAMEPLAYSTATE.STEERING) {
				GameplayController.instance.SteerChange (-diff.x * speed);
			} else {

				target.Rotate (new Vector3 (-diff.y * speed, 0, 0));
                target.Rotate(new Vector3(0, diff.x * speed, 0));
                
				if (FollowCamera.CameraType == CAMERAFOLLOWTYPE.NORMAL) {
					float tempangle = target.transform.eulerAngles.x;
					// Euler x reads 0 to 360, so it is shifted to -180 to 180 before clamping;
					// e.g. 280 becomes -80, then -70.
					if (tempangle > 180) tempangle -= 360;
					if (Mathf.Abs (tempangle) > 70) {
                        tempangle = 70 * Mathf.Sign(tempangle);
					}
					target.transform.eulerAngles = new Vector3 (tempangle,target.transform.eulerAngles.y,0);
					
				}else if (FollowCamera.CameraType == CAMERAFOLLOWTYPE.OBSTACLES ) {
					// Obstacle view keeps yaw only and removes pitch.
					target.transform.eulerAngles = new Vector3 (0,target.transform.eulerAngles.y,0);
					
				}
				else {
					target.transform.eulerAngles = new Vector3 (target.transform.eulerAngles.x,target.transform.eulerAngles.y,0);
						
				}

			}

            }
    }



}
