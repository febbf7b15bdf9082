using UnityEngine;

/// <summary>
/// Lift doors driven through Animator parameters, and optionally enables NPC agents once the doors
/// open.
/// </summary>
public class OpenLiftDoors : MonoBehaviour
{
    [SerializeField] private Animator[] animators;
    [SerializeField] private NpcAgent[] agents;
    [SerializeField] private bool startAsOpened;
    [Header("Debug")]
    [SerializeField] private bool debugPlayOpen;
    [SerializeField] private bool debugPlayClose;

    private void Start()
    {
        if (startAsOpened)
        {
            // Passes true, so a start-opened door is open at once instead of playing its opening.
            Open(true);
        }
    }

    private void Update()
    {
        if (debugPlayOpen)
        {
            debugPlayOpen = false;
            Open();
        }
        else if (debugPlayClose)
        {
            debugPlayClose = false;
            Close();
        }
    }

    public void Open(bool instant = false)
    {
        if (instant)
        {
            foreach (Animator anim in animators)
            {
                anim.SetTrigger("InstantOpen");
                anim.SetBool("isOpen", true);
            }
        }
        else
        {
            //Set animator to isOpen so the door opens
            foreach (Animator anim in animators)
            {
                anim.SetBool("isOpen", true);
            }
        }

        //Enable the NPCs elevator navigation
        if (agents.Length > 0)
        {
            // The 2 second delay gives the doors time to open before agents are enabled; agents
            // stay enabled after a Close.
            Invoke("EnableAgents", 2f);
        }
    }

    /// <summary>
    /// The instant flag has no effect here; closing always animates.
    /// </summary>
    public void Close(bool instant = false)
    {
        //Set animator so the door closes
        foreach (Animator anim in animators)
        {
            anim.SetBool("isOpen", false);
        }

    }

    public void EnableAgents()
    {
        foreach (NpcAgent agent in agents)
        {
            agent.enabled = true;
        }
    }
}
