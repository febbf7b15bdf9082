/*
 * Handles the first hacker pint to enter the trigger. It makes the player drop whatever they
 * carry, locks the glass against pickup and reports it. LerpGlass then moves the glass in two
 * stages, onto this trigger's pose and then to beerGlassTargetPos, after which it can be picked up
 * again.
 */
using System.Collections;
using UnityEngine;

public class DrinkExchangeGlassMover : MonoBehaviour
{
    public Transform beerGlassTargetPos;
    public float beerGlassTransferDuration;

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

        StartCoroutine("LerpGlass");

        if (QuaternionManager.instance)
        {
            QuaternionManager.instance.CompleteTakePintToExchange();
        }
    }

    private IEnumerator LerpGlass()
    {
        Transform thisTransform = transform;
        float t = 0f;
        while(t < 1f)
        {
            // Stage one converges from the glass's current pose as t rises over about one second,
            // and then snaps to finish.
            beerGlass.position = Vector3.Lerp(beerGlass.position, thisTransform.position, t);
            beerGlass.rotation = Quaternion.Lerp(beerGlass.rotation, thisTransform.rotation, t);

            yield return null;
            t += Time.deltaTime;
        }

        beerGlass.position = thisTransform.position;
        beerGlass.rotation = thisTransform.rotation;

        yield return null;

        Vector3 beerGlassStartPos = beerGlass.position;
        Quaternion beerGlassStartRot = beerGlass.rotation;

        t = 0f;
        while (t < 1f)
        {
            beerGlass.position = Vector3.Lerp(beerGlassStartPos, beerGlassTargetPos.position, t);
            beerGlass.rotation = Quaternion.Lerp(beerGlassStartRot, beerGlassTargetPos.rotation, t);

            yield return null;
            // Example: with a duration of 2, t gains deltaTime / 2 per frame and reaches 1 after
            // about 2 seconds. A duration of 0 makes the step infinite, so the loop ends after one
            // frame and the glass snaps to the target.
            t += Time.deltaTime / beerGlassTransferDuration;
        }

        beerGlass.position = beerGlassTargetPos.position;
        beerGlass.rotation = beerGlassTargetPos.rotation;
        beerGlassHacker.pickable = true;
    }
}
