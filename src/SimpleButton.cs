/*
 * Fires onClick when a collider on the hands layer enters an oriented box around the object.
 * Physics.CheckBox tests the box each frame, and the gizmo draws it in the editor.
 */
using UnityEngine;
using UnityEngine.Events;

public class SimpleButton : MonoBehaviour
{
    public LayerMask playerHandsLayer;
    public Vector3 halfExtents;
    public Vector3 rotation;
    public UnityEvent onClick;

    private bool pressed;

    private void Update()
    {
        // Fires once when a hand comes into the box, not on every frame it stays there.
        bool handInBox = Physics.CheckBox(transform.position, halfExtents, Quaternion.Euler(rotation), playerHandsLayer);
        if (handInBox && !pressed)
        {
            onClick.Invoke();
            print("HIT!");
        }
        pressed = handInBox;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Matrix4x4 rotationMatrix = Matrix4x4.TRS(transform.position, Quaternion.Euler(rotation), transform.lossyScale);
        Gizmos.matrix = rotationMatrix;
        // DrawWireCube takes the full size, so the half extents are doubled. The gizmo matrix also
        // applies lossyScale, which the physics check does not.
        Gizmos.DrawWireCube(Vector3.zero, halfExtents * 2);
    }
}
