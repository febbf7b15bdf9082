using UnityEngine;

/// <summary>
/// One of the many spots that an enemy will search for the intruder at when they get spooked
/// </summary>
public class SearchPoint : MonoBehaviour
{
    /// <summary>
    /// Editor-only marker so search spots can be seen.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawSphere(transform.position, 0.2f);
    }
}
