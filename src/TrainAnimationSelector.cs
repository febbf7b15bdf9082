/*
 * Sets one Animator trigger for a looping animation, chosen in the inspector or at random. It
 * fires after a random delay of up to five seconds, so copies start out of step. Awake disables
 * the component when there is no Animator, which also keeps Start from running.
 */
using UnityEngine;

public class TrainAnimationSelector : MonoBehaviour
{
    [SerializeField] bool randomAnimation;
    [SerializeField] AnimationLoops animationLoop;
    Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
        if (!animator)
        {
            Debug.LogError(transform.name + " is missing Animator component!");
            enabled = false;
        }
    }

    void Start()
    {
        if (randomAnimation)
        {
            // The int overload excludes the upper bound, so the result runs from 0 to the value
            // count minus one.
            animationLoop = (AnimationLoops)Random.Range(0, System.Enum.GetValues(typeof(AnimationLoops)).Length);
        }

        Invoke(nameof(SelectAnimation), Random.Range(0f, 5f));
    }

    void SelectAnimation()
    {
        switch (animationLoop)
        {
            case AnimationLoops.Bored: animator.SetTrigger("Bored"); break;
            case AnimationLoops.BoredSipping: animator.SetTrigger("BoredSipping"); break;
            case AnimationLoops.TalkingLoop0: animator.SetTrigger("TalkingLoop0"); break;
            case AnimationLoops.TalkingLoop1: animator.SetTrigger("TalkingLoop1"); break;
            case AnimationLoops.PissedDrunk: animator.SetTrigger("PissedDrunk"); break;
            default: animator.SetTrigger("Bored"); break;
        }
    }
}
