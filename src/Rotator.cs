/*
 * Spins the object every frame about the axes chosen by the three flags, at rotationSpeed degrees
 * per second on each chosen axis. Start turns the flags into a vector of 0s and 1s, so changing
 * the flags later has no effect.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    [Header("Rotation Axis")]
    [SerializeField] private bool x;
    [SerializeField] private bool y;
    [SerializeField] private bool z;

    private Vector3 dir;

    public float rotationSpeed = 50f;

    private void Start()
    {
        if (x && y && z)
        {
            dir = Vector3.one;
        }
        else if (x && y)
        {
            dir = new Vector3(1, 1, 0);

        }
        else if (x && z)
        {
            dir = new Vector3(1, 0, 1);

        }
        else if (y && z)
        {
            dir = new Vector3(0, 1, 1);

        }
        else if (x)
        {
            dir = Vector3.right;

        }
        else if (y)
        {
            dir = Vector3.up;

        }
        else if (z)
        {
            dir = Vector3.forward;
        }
        else
        {
            // With no axis chosen the vector is zero, so the object stays still.
            dir = Vector3.zero;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        transform.Rotate(dir * rotationSpeed * Time.deltaTime);
    }
}
