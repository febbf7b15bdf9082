using UnityEngine;

public class GlobeTest : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Without raising the limit, Unity would clamp the 7000 torque to its default maximum
        // angular velocity.
        GetComponent<Rigidbody>().maxAngularVelocity = Mathf.Infinity;
        GetComponent<Rigidbody>().AddRelativeTorque(Vector3.up * 7000f,ForceMode.VelocityChange);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
