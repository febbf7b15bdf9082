using UnityEngine;

/// <summary>
/// Base for the minigames; the results are sent to the owning Hackable.
/// </summary>
public abstract class HackingGame : MonoBehaviour
{
    /// <summary>
    /// The terminal that built this game sets itself here; without one the fallback takes the first
    /// Hackable in the scene.
    /// </summary>
    [HideInInspector] public Hackable hackable;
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
