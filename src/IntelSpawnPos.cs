/*
 * Draws a small blue editor cube just above this position to mark it in the scene.
 */
using UnityEngine;

public class IntelSpawnPos : MonoBehaviour
{
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawCube(new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z), new Vector3(0.2f, 0.2f, 0.2f));
    }
}
