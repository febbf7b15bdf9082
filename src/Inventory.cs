/*
 * Files a picked-up item by its component: a keycard adds its ID to the player's keycards, a
 * floppy disk adds its text to floppies, and only then is the item destroyed; anything else is
 * logged and left in place.
 */
using UnityEngine;

public class Inventory : MonoBehaviour
{
    public void Pickup(Transform target)
    {
        if (target.GetComponent<Keycard>())
        {
            Player.instance.keycards.Add(target.GetComponent<Keycard>().ID);
        }
        else if (target.GetComponent<FloppyDisk>())
        {
            Player.instance.floppies.Add(target.GetComponent<FloppyDisk>().textToPrint);
        }
        else
        {
            Debug.LogError("Picked item type not recognized! " + target.transform.name + " might be missing a tag?");
            return;
        }

        Destroy(target.gameObject);
    }
}
