/*
 * Ordered patrol points for a route, drawn in the editor as connected lines, with a line back to
 * the first point when loop is set. AddWaypoint creates a child point at the last point's
 * position, or at the route's own position when the list is empty, and appends it. ClearWaypoints
 * destroys the listed points and every child object, then starts a new empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public class PatrolRoute : MonoBehaviour
{
    [Header("Patrol route")]
    public bool loop;
    public List<PatrolPoint> patrolPoints = new List<PatrolPoint>();

    private void OnDrawGizmos()
    {
        if (patrolPoints != null && patrolPoints.Count > 0)
        {
            for (int i = 0; i < patrolPoints.Count; i++)
            {
                Vector3 startPoint = patrolPoints[i].transform.position;

                // On the last index with loop on, the line returns to index 0; a single point
                // connects to itself.
                if (loop && i >= patrolPoints.Count - 1)
                {
                    if (patrolPoints[0] != null)
                    {
                        Gizmos.DrawLine(startPoint, patrolPoints[0].transform.position);
                    }
                }
                else if (i < patrolPoints.Count - 1 && patrolPoints[i + 1] != null)
                {
                    Gizmos.DrawLine(startPoint, patrolPoints[i + 1].transform.position);
                }
            }
        }
    }
    
    public void AddWaypoint()
    {
        GameObject patrolPoint = new GameObject("PatrolPoint");

        if (patrolPoints.Count > 0)
        {
            patrolPoint.transform.position = patrolPoints[patrolPoints.Count - 1].transform.position;
        }
        else
        {
            patrolPoint.transform.position = transform.position;
        }
        
        patrolPoint.transform.parent = transform;
        
        // The object was just created without a PatrolPoint, so the GetComponent below returns
        // this new component.
        patrolPoint.AddComponent<PatrolPoint>();
        
        patrolPoints.Add(patrolPoint.GetComponent<PatrolPoint>());
    }
    
    public void ClearWaypoints()
    {
        foreach (PatrolPoint patrolPoint in patrolPoints)
        {
            DestroyImmediate(patrolPoint.gameObject);
        }
        
        // Counting down keeps the indices valid while children are destroyed, and it also removes
        // children that are not in the list.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }

        patrolPoints = new List<PatrolPoint>();
    }
}
