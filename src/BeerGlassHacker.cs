/*
 * Lets a hacker puppet be put into a pint glass. The glass stays unpickable until a Hacker
 * puppet's root enters its trigger. That event hides the puppet, shows the in-glass copy at the
 * puppet's pose, eases the copy to the local pose stored in Start and makes the glass pickable.
 * The quest manager is told when the hacker goes in and, once the drink is delivered, when the
 * glass is picked up.
 */
using UnityEngine;
using System.Collections;

public class BeerGlassHacker : PickableItem
{
    public Transform hackerInGlass;

    Vector3 targetPos;
    Quaternion targetRot;

    Collider trigger;

    private void Start()
    {
        trigger = GetComponent<Collider>();
        targetPos = hackerInGlass.localPosition;
        targetRot = hackerInGlass.localRotation;
        pickable = false;
        hackerInGlass.gameObject.SetActive(false);
    }

    public override void OnPickup(Transform followParent)
    {
        base.OnPickup(followParent);

        if (QuaternionManager.instance && QuaternionManager.instance.DrinkDelivered)
        {
            QuaternionManager.instance.CompletePickUpThePint();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // The hierarchy root is used because the touching collider may sit on a child of the
        // puppet.
        var otherTransform = other.transform.root;


        Puppet puppet = otherTransform.GetComponent<Puppet>();
        if (!puppet)
            return;

        if (puppet.npcType != NpcType.Hacker)
            return;

        // Turning the trigger off makes this a one-time event.
        trigger.enabled = false;
        hackerInGlass.position = otherTransform.position;
        hackerInGlass.rotation = otherTransform.rotation;
        otherTransform.gameObject.SetActive(false);
        hackerInGlass.gameObject.SetActive(true);

        StartCoroutine("LerpHacker");

        pickable = true;

        if (QuaternionManager.instance)
        {
            QuaternionManager.instance.CompletePutHackerInPint();
        }
    }

    private IEnumerator LerpHacker()
    {
        float t = 0f;
        while (t < 1f)
        {
            // Each frame lerps from the current pose with a growing t, so the copy closes in
            // faster than linear, and the snap after the loop removes any remainder.
            hackerInGlass.localPosition = Vector3.Lerp(hackerInGlass.localPosition, targetPos, t);
            hackerInGlass.localRotation = Quaternion.Lerp(hackerInGlass.localRotation, targetRot, t);

            yield return null;
            t += Time.deltaTime;
        }

        hackerInGlass.localPosition = targetPos;
        hackerInGlass.localRotation = targetRot;
    }
}
