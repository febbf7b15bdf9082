/*
 * Records the ID of the last keycard to leave the trigger, or -1 when something else leaves last.
 */
using UnityEngine;

public class SwipeCheck : MonoBehaviour
{
    public int ID;

    void OnTriggerExit(Collider other)
    {
        Keycard keycard = other.GetComponent<Keycard>();

        if (keycard != null)
        {
            ID = keycard.ID;
        }
        else
        {
            ID = -1;
        }
    }
}
