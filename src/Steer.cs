/*
 * Holds an ordered list of steering waypoints. Awake draws each consecutive pair as a line raised
 * 5 units, and the editor draws the same path as gizmos. GetNextWayPoint advances the index and
 * returns null once it passes the end. ResetSteer rewinds to the first waypoint.
 */
using UnityEngine;

public class Steer : MonoBehaviour {

    public Transform[] ListWayPoint;
    private int currentIndex;
    public Material LineMaterial;
    private void Awake()
    {
        if (ListWayPoint == null) return;
        if (ListWayPoint.Length < 2) return;
        for (int i = 1; i < ListWayPoint.Length; i++)
        {
            if(ListWayPoint[i] != null && ListWayPoint[i-1] != null)
            {
                // Each segment needs its own LineRenderer, so it sits on the segment's end point;
                // the first point gets none.
                LineRenderer newline = ListWayPoint[i].gameObject.AddComponent<LineRenderer>();
                newline.positionCount =2;
                newline.SetPosition(0, ListWayPoint[i - 1].transform.position + Vector3.up * 5);
                newline.SetPosition(1, ListWayPoint[i].transform.position + Vector3.up * 5);

                newline.material = LineMaterial;
            }
        }
    }

    void OnDrawGizmos()
    {
        if (ListWayPoint == null) return;
        if (ListWayPoint.Length < 2) return;
        Gizmos.color = Color.blue;

        for (int i = 1; i < ListWayPoint.Length; i++)
        {
            if (ListWayPoint[i] == null || ListWayPoint[i - 1] == null)
                continue;
            Gizmos.DrawLine(ListWayPoint[i - 1].position, ListWayPoint[i].position);
        }
    }

    public Transform GetCurrentWayPoint()
    {
        // An out-of-range index returns null instead of throwing, so stepping past the last
        // waypoint yields null.
        if (currentIndex < 0 || currentIndex >= ListWayPoint.Length)
            return null;
        return ListWayPoint[currentIndex];
    }

    public Transform GetNextWayPoint()
    {
        currentIndex++;
        return GetCurrentWayPoint();
    }

    public void ResetSteer()
    {
        currentIndex = 0;
    }
}
