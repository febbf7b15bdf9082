/*
 * Spins the object about its local Z axis at rotateSpeed degrees per second.
 */
using UnityEngine;

public class MenuRadialRotate : MonoBehaviour
{
    public float rotateSpeed;
    void Update()
    {
        transform.Rotate(Vector3.forward * Time.deltaTime * rotateSpeed);
    }
}
