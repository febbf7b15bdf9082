/*
 * Once the collider named computer_old_a_01_monitor leaves this trigger, the screen gets the
 * closed material and the script disables itself.
 */
using UnityEngine;

public class ComputerScreenShutdown : MonoBehaviour
{
    public Renderer screen;
    public Material screenClosedMat;

    private void OnTriggerExit(Collider other)
    {
        if (other.name == "computer_old_a_01_monitor")
        {
            screen.material = screenClosedMat;
            enabled = false;
        }
    }
}
