/*
 * Tracks whether a body touches objects tagged Ground, and answers through CheckGrounded whether
 * it, or any part joined to it, is grounded. Contacts are counted, so overlapping ground colliders
 * keep the flag set. Links are kept in LinkedGD through AddGDLink and RemoveGDLink, and a link is
 * followed only while a joint actually connects the two bodies.
 */
using System.Collections.Generic;
using UnityEngine;

public class GroundDetector : MonoBehaviour
{
    [SerializeField]
    private bool is_grounded;

    private int groundContacts;

    public List<GroundDetector> LinkedGD;

    /// <summary> Alias untuk GetComponent<Rigidbody>() </summary>
    public Rigidbody CBD
    {
        get
        {
            // Looks the Rigidbody up again on every access.
            return GetComponent<Rigidbody>();
        }

        private set
        {
        }
    }

    private void Awake()
    {
        LinkedGD = new List<GroundDetector>();

        CBD.maxAngularVelocity = 40f;
    }

    /// <summary>
    /// Collision Event.
    /// </summary>
    protected virtual void OnCollisionEnter(Collision collision)
    {
        // Ground contacts are counted, so leaving one Ground collider keeps the flag while another
        // still touches.
        if (collision.gameObject.tag.Equals("Ground"))
        {
            groundContacts++;
            is_grounded = true;
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.tag.Equals("Ground"))
        {
            // Pre-decrement: the flag clears only when the last touching Ground collider leaves.
            is_grounded = --groundContacts > 0;
        }
    }

    /// <summary>
    /// Connection Search. <param name="_ref">Recent Connection</param>
    /// </summary>
    /// <returns>If this or a jointed linked part is grounded, return true.</returns>
    public bool CheckGrounded(GroundDetector _ref)
    {
        if (is_grounded)
        { return true; }

        if (LinkedGD.Count == 0)
        { return false; }

        // Skipping the caller stops the search from bouncing straight back along the link it came
        // from.
        foreach (GroundDetector GD in LinkedGD)
        {
            if (GD == _ref)
            { continue; }

            // A link counts when the other part's CharacterJoint or HingeJoint attaches to this
            // body, or when a FixedJoint joins the two bodies in either direction.
            bool c = (GD.GetComponent<CharacterJoint>() != null)
                && (GD.GetComponent<CharacterJoint>().connectedBody == CBD);

            bool h = (GD.GetComponent<HingeJoint>() != null)
                && (GD.GetComponent<HingeJoint>().connectedBody == CBD);

            bool f = (GetComponent<FixedJoint>() != null)
                    && (GetComponent<FixedJoint>().connectedBody == GD.CBD);

            bool f2 = (GD.GetComponent<FixedJoint>() != null)
                    && (GD.GetComponent<FixedJoint>().connectedBody == CBD);

            if (c || h || f || f2)
            {
                if (GD.CheckGrounded(this)) { return true; }
            }
        }

        return false;
    }

    public void AddGDLink(GroundDetector GD)
    {
        // Prevents duplicate links.
        if (!LinkedGD.Contains(GD))
        {
            LinkedGD.Add(GD);
        }
    }

    public void RemoveGDLink(GroundDetector GD)
    {
        if (LinkedGD.Contains(GD))
        {
            LinkedGD.Remove(GD);
        }
    }
}
