using UnityEngine;
using UnityEngine.Events;

public class SimpleButton : MonoBehaviour
{
    public LayerMask playerHandsLayer;
    public Vector3 halfExtents;
    public Vector3 rotation;
    public UnityEvent onClick;

    private void Update()
    {
        // Fires on every frame a hand overlaps the box, not once per press.
        if (Physics.CheckBox(transform.position, halfExtents, Quaternion.Euler(rotation), playerHandsLayer))
        {
            onClick.Invoke();
            print("HIT!");
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // Gizmo matrix uses the same position and rotation as the overlap check.
        Matrix4x4 rotationMatrix = Matrix4x4.TRS(transform.position, Quaternion.Euler(rotation), transform.lossyScale);
        Gizmos.matrix = rotationMatrix;
        Gizmos.DrawWireCube(Vector3.zero, halfExtents * 2);
    }
}
