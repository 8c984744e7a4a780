/*
 * Grips a vehicle: CheckHolder looks for vehicle colliders inside a 0.4-radius sphere and joins
 * the holder's parent body to the first match with a FixedJoint that breaks under 1500 force or
 * torque. Returns null when nothing qualifies.
 */
using UnityEngine;

public class DollPartHolder : MonoBehaviour
{
    private float radius = .4f;
    private float CheckBodyHandForce = 1500f;

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, radius);
    }

    public FixedJoint CheckHolder()
    {
        Collider[] hit = Physics.OverlapSphere(transform.position, radius);

        for (int i = 0; i < hit.Length; i++)
        {
            // A collider tagged VehicleCollider takes its VehiclePart from its parent; any other
            // collider counts through its own VehiclePart, unless that collider is a wheel.
            if (hit[i].CompareTag("VehicleCollider"))
            {
                VehiclePart vp = hit[i].transform.parent.gameObject.GetComponent<VehiclePart>();

                FixedJoint _fjoint = transform.parent.gameObject.AddComponent<FixedJoint>();

                // The anchor is the holder's position in the parent's local space, so the grip
                // sits where the holder is.
                _fjoint.anchor = transform.localPosition;
                _fjoint.connectedBody = vp.CBD;

                // A hard enough yank breaks the joint, which the Doll then sees as a lost grip.
                _fjoint.breakForce = CheckBodyHandForce;
                _fjoint.breakTorque = CheckBodyHandForce;
                _fjoint.enablePreprocessing = false;

                return _fjoint;
            }
            else if (hit[i].gameObject.GetComponent<VehiclePart>() != null
                && hit[i].gameObject.GetComponent<VehicleWheel>() == null)
            {
                VehiclePart vp = hit[i].gameObject.GetComponent<VehiclePart>();

                FixedJoint _fjoint = transform.parent.gameObject.AddComponent<FixedJoint>();

                _fjoint.anchor = transform.localPosition;
                _fjoint.connectedBody = vp.CBD;

                _fjoint.breakForce = CheckBodyHandForce;
                _fjoint.breakTorque = CheckBodyHandForce;
                _fjoint.enablePreprocessing = false;

                return _fjoint;
            }
        }

        return null;
    }
}
