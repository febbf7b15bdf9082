/*
 * Spins the object about its local x axis while U is held.
 */
using UnityEngine;

public class RotateOnXAxis : MonoBehaviour
{
    public float rotateSpeed;

    void Update()
    {
        if(Input.GetKey(KeyCode.U))
        transform.Rotate(new Vector3(1, 0, 0) * rotateSpeed * Time.deltaTime);
    }
}
