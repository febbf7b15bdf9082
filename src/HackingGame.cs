using UnityEngine;

/// <summary>
/// Base for the minigames; the results are sent to the owning Hackable.
/// </summary>
public abstract class HackingGame : MonoBehaviour
{
    /// <summary>
    /// Nothing here assigns hackable, so the fallback takes the first Hackable in the scene, which
    /// may not be the right terminal.
    /// </summary>
    protected Hackable hackable;
    protected bool hackingCompleted;
    protected int mistakes;
    
    public virtual void Initialize()
    {
        gameObject.SetActive(true);
        mistakes = 0;
    }

    protected virtual void HackingCompleted()
    {
        hackingCompleted = true;
        if (hackable == null)
        {
            FindObjectOfType<Hackable>().HackingCompleted();
            return;
        }
        
        hackable.HackingCompleted();
    }

    protected virtual void HackingAborted()
    {
        if (hackable == null)
        {
            FindObjectOfType<Hackable>().HackingAborted();
            return;
        }
        
        hackable.HackingAborted();
    }

    protected virtual void HackingFailed()
    {
        if (hackable == null)
        {
            FindObjectOfType<Hackable>().HackingFailed();
            return;
        }
        
        hackable.HackingFailed();
    }
}
