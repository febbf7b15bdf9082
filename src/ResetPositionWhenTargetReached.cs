/*
 * Loops an object that has a trail. Once the object rises above targetHeight, a coroutine hides
 * the trail and moves the object back to startingHeight at a random x, then restores the trail.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResetPositionWhenTargetReached : MonoBehaviour
{
    public float startingHeight;
    public float targetHeight;
    public float randomX;
    public TrailRenderer trailRenderer;
    private float defaultTime;
    private bool resettingPosition;

    // Start is called before the first frame update
    void Start()
    {
        defaultTime = trailRenderer.time;
    }

    // Update is called once per frame
    void Update()
    {
        // The flag stops Update from starting another reset while the coroutine waits between
        // frames.
        if (!resettingPosition)
        {
            if (transform.position.y > targetHeight)
            {
                StartCoroutine(ResetPosition());
            }
        }
    }

    IEnumerator ResetPosition()
    {
        resettingPosition = true;

        // A trail lifetime of 0 during the frames around the jump keeps the trail from joining the
        // old and new positions.
        trailRenderer.time = 0;
        yield return null;
        // x is picked between -randomX and randomX; z is kept.
        transform.position = new Vector3(Random.Range(-randomX, randomX), startingHeight, transform.position.z);
        yield return null;
        trailRenderer.time = defaultTime;

        resettingPosition = false;
    }


}
