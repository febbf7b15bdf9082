/*
 * Spins the object about its local z axis every frame.
 */
using UnityEngine;

public class RotateOnZAxis : MonoBehaviour
{
    public float rotateSpeed;

    void Update()
    {
        transform.Rotate(new Vector3(0, 0, 1) * rotateSpeed * Time.deltaTime);
    }
}
