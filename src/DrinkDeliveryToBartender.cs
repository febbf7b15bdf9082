/*
 * Handles the first hacker pint to enter the trigger. It makes the player drop whatever they
 * carry, locks the glass as kinematic and unpickable at this trigger's pose, hides the hacker
 * inside and reports the delivery.
 */
using UnityEngine;

public class DrinkDeliveryToBartender : MonoBehaviour
{
    Transform beerGlass;
    bool alreadyTriggered = false;
    BeerGlassHacker beerGlassHacker;

    private void OnTriggerEnter(Collider other)
    {
        if (alreadyTriggered)
            return;

        beerGlassHacker = other.GetComponent<BeerGlassHacker>();

        if (!beerGlassHacker)
            return;

        if (PlayerTargetingSystem.instance && PlayerTargetingSystem.instance.carrying)
        {
            PlayerTargetingSystem.instance.Drop();
        }
        beerGlassHacker.pickable = false;

        alreadyTriggered = true;
        beerGlass = beerGlassHacker.transform;
        // Kinematic keeps physics from moving the glass off the snapped pose.
        beerGlass.GetComponent<Rigidbody>().isKinematic = true;
        beerGlass.position = transform.position;
        beerGlass.rotation = transform.rotation;
        beerGlassHacker.hackerInGlass.gameObject.SetActive(false);

        if (QuaternionManager.instance)
        {
            QuaternionManager.instance.CompleteDeliverPintToBartender();
        }
    }
}
