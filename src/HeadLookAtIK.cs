/*
 * Fades the animator's look-at IK weight toward lookObj and back over lookAtTransitionDuration
 * seconds, driven by Unity's OnAnimatorIK callback.
 */
using UnityEngine;

/// <summary>
/// Orientates the head of enemies to look at the player
/// </summary>
public class HeadLookAtIK : MonoBehaviour
{
    private Animator animator;
    public bool ikActive = false;
    public Transform lookObj;
    private float weight;
 
    public float lookAtTransitionDuration = 0.5f;
 
    void Start()
    {
        animator = GetComponentInChildren<Animator>();
    }
 
    void OnAnimatorIK()
    {
        if (animator)
        {
            if (ikActive)
            {
                // With ikActive set but no lookObj, the weight is held and nothing is applied.
                if (lookObj != null)
                {
                    // With the default 0.5 s, the weight rises by 2 per second and reaches full
                    // after half a second.
                    weight += Time.deltaTime / lookAtTransitionDuration;
	                
                    if (weight > 1)
                    {
                        weight = 1;
                    }
	                
                    animator.SetLookAtWeight(weight);
                    animator.SetLookAtPosition(lookObj.position);
                }
            }
            else
            {
                weight -= Time.deltaTime / lookAtTransitionDuration;
	            
                if (weight < 0)
                {
                    weight = 0;
                }
	            
                // While fading out only the weight is set; no look-at position is passed.
                animator.SetLookAtWeight(weight);
            }
        }
    }
}
