/*
 * Switches an animator between a waiting loop and a talking loop by following TrainManager's
 * EavesdropStarted flag. Start sets the waiting trigger and disables the component if the animator
 * or the TrainManager is missing. Update fires a trigger only when the flag differs from the value
 * last applied.
 */
using UnityEngine;

public class StartAnimOnEavesdrop : MonoBehaviour
{
    [SerializeField] private Animator animator;

    [SerializeField] private string talkingAnimLoopTrigger;
    [SerializeField] private string waitingAnimLoopTrigger;

    /// <summary>
    /// Starts false to match the waiting trigger set in Start.
    /// </summary>
    private bool talking = false;

    
    
    private void Start()
    {
        if(!animator)
        {
            Debug.LogError($"{transform.name} is missing an animator!");
            enabled = false;
            return;
        }
        
        animator.SetTrigger(waitingAnimLoopTrigger);

        if(!TrainManager.instance)
        {
            Debug.LogError("TrainManager instance not found!");
            enabled = false;
            return;
        }
    }

    private void Update()
    {
        if(talking == TrainManager.instance.EavesdropStarted) return;
        
        animator.SetTrigger(TrainManager.instance.EavesdropStarted ? talkingAnimLoopTrigger : waitingAnimLoopTrigger);
        talking = TrainManager.instance.EavesdropStarted;
    }
}
