/*
 * Marks a route point in the Scene view with a small yellow sphere.
 */
using UnityEngine;

public class WorkingPoint : MonoBehaviour
{
    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(this.transform.position, 0.1f);
    }
}
