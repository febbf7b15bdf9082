/*
 * World marker for an objective that sticks to followTarget's position every LateUpdate.
 */
using UnityEngine;

public class ObjectiveMarker : MonoBehaviour
{
    public string objectiveId;
    public Transform followTarget;

    private Rigidbody rb;

    private void Awake()
    {
        // Disabling without a target stops LateUpdate from reading a null transform.
        if(followTarget == null)
            this.enabled = false;
    }

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        if(!rb)
        {
            // Adds a kinematic Rigidbody if none exists, so the marker moves without being pushed
            // by physics.
            rb = gameObject.AddComponent<Rigidbody>();
        }
        rb.isKinematic = true;
    }

    private void LateUpdate()
    {
        transform.position = followTarget.position;
    }
}
