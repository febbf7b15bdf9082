/*
 * Sets every child DiscoPeople to one DiscoType in Start, after their Awake, then starts each
 * animation, staggered randomly by up to 1.5 seconds unless disabled.
 */
using UnityEngine;

public class DiscoAnimationSetter : MonoBehaviour
{
    public DiscoType animationType;

    public bool randomizeStartTime = true;
    
    private void Start()
    {
        var discoPeopleArray = GetComponentsInChildren<DiscoPeople>();

        foreach (var discoPeople in discoPeopleArray)
        {
            discoPeople.Type = animationType;
            
            if (randomizeStartTime)
                discoPeople.StartAnimation(Random.value * 1.5f);
            else
                discoPeople.SetAnimation();
        }
    }
}
