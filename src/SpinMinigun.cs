using UnityEngine;

public class SpinMinigun : MonoBehaviour
{
    // Represents the current speed of the spin
    float spinSpeed;
    
    // Represents the maxiumum speed of the spin
    public float maxSpinSpeed = 900;

    // Represents a smooth transition duration
    public float smoothTime = 0.3f;
    
    // Represents the amount of velocity that is added or subtracted from the spin per time interval
    float yVelocity;
    
    /// <summary>
    /// SmoothDamp eases spinSpeed toward maxSpinSpeed over roughly smoothTime seconds. At 900
    /// degrees per second the barrel turns 2.5 times a second about local Y.
    /// </summary>
    private void Update()
    {
        // Represent the gradual change of the spin
        spinSpeed = Mathf.SmoothDamp(spinSpeed, maxSpinSpeed, ref yVelocity, smoothTime);
        
        // Move the gameobject in a rotation format
        transform.Rotate(0, spinSpeed * Time.deltaTime, 0);
    }
}
