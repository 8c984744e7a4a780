/*
 * Holds an ordered loop of camera inspection points around a center. getNodeStart rewinds to the
 * first point, and each getNext call advances to the next one. When getNext wraps back to the
 * start while the level menu is open, it asks the gameplay controller for camera 0. Editor gizmos
 * draw the center and the closed loop.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Dollheadsmasher
{
    public class LevelLoadInspectView : MonoBehaviour
    {
        public Transform center;
        public List<Transform> inspectNode;

        private int inspectPointIndex;

        public Transform getNodeStart()
        {
            inspectPointIndex = 0;
            return inspectNode[0];
        }

        public Transform getNext()
        {
            inspectPointIndex++;
            // Wrapping example: with 3 nodes, a call made at index 2 returns index 0.
            if (inspectPointIndex >= inspectNode.Count)
            {
                inspectPointIndex = 0;

                if (GameplayController.instance.OnLevelMenu)
                    GameplayController.instance.SetCamera(0);
            }
            return inspectNode[inspectPointIndex];
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.blue;

            Gizmos.DrawWireSphere(center.position, 3);

            // Drawing stops when the list is empty or its first or last node is unassigned,
            // because the loop joins those two.
            if (inspectNode.Count == 0 || inspectNode[0] == null || inspectNode[inspectNode.Count - 1] == null)
                return;

            for (int i = 0; i < inspectNode.Count; i++)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawWireCube(inspectNode[i].position, Vector3.one * 2);

                Gizmos.color = Color.green;

                // The first node links back to the last, so the path draws closed.
                if (i == 0)
                {
                    Gizmos.DrawLine(inspectNode[inspectNode.Count - 1].position, inspectNode[i].position);
                }
                else
                    Gizmos.DrawLine(inspectNode[i - 1].position, inspectNode[i].position);
            }
        }
    }
}
