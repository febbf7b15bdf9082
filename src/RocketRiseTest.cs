/*
 * Moves the object up at rocketSpeed units per second and snaps it back to its start position once
 * y passes maxY.
 */
using UnityEngine;

public class RocketRiseTest : MonoBehaviour
{
    Vector3 startPos;

    public float maxY;
    public float rocketSpeed;
    
    void Start()
    {
        startPos = transform.position;
    }

    void Update()
    {
        transform.Translate(Vector3.up * Time.deltaTime * rocketSpeed);

        if(transform.position.y > maxY)
        {
            transform.position = startPos;
        }
    }
}
