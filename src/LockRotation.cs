/*
 * Forces the local rotation to fixed Euler angles after each frame's updates.
 */
using UnityEngine;

public class LockRotation : MonoBehaviour
{
    public Vector3 wantedRotation;

    void LateUpdate()
    {
        transform.localRotation = Quaternion.Euler(wantedRotation);
    }
}
