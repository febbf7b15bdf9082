/*
 * Shrunken tutorial agent that goes limp as soon as it starts, by switching its PuppetMaster to
 * active with zero pin weight.
 */
using RootMotion.Dynamics;
using UnityEngine;

public class TutorialToiletAgentShrunken : MonoBehaviour
{
    [System.NonSerialized]
    public PuppetMaster puppetMaster;
    
    void Awake()
    {
        puppetMaster = GetComponentInChildren<PuppetMaster>();
    }

    void Start()
    {
        Ragdoll();
    }

    public void Ragdoll()
    {
        puppetMaster.mode = PuppetMaster.Mode.Active;
        puppetMaster.pinWeight = 0;
    }
}
