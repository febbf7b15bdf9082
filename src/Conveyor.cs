/*
 * Belt keeps one segment's rigidbody, the position it last started from and the index of its next
 * waypoint. Conveyor moves all segments kinematically through the targetPos waypoints in lockstep.
 * t rises by speed per second, and each time it reaches 1, every segment restarts from its current
 * position toward the following waypoint, wrapping to 0.
 */
using UnityEngine;

[System.Serializable]
public class Belt 
{
    public Transform t;
    public Rigidbody rb;
    public Vector3 lastPos;
    public int nextPos;

    public Belt(Transform t, int nextPos)
    {
        this.t = t;
        rb = t.GetComponent<Rigidbody>();
        lastPos = t.position;
        this.nextPos = nextPos;
    }
}

public class Conveyor : MonoBehaviour

{
    public float speed;
    [SerializeField] Transform[] targetPos;
    [SerializeField] Transform[] beltParts;
    Belt[] belt;
    
    float t;
    bool nextPos;

    public bool beltWorking = true;
    
    void Start()
    {
        belt = new Belt[beltParts.Length];
        for (int i = 0; i < beltParts.Length; i++)
        {
            if(i != beltParts.Length - 1)
            {
                // Segment i starts heading for waypoint i+1 and the last one for waypoint 0; with
                // four parts the indices are 1, 2, 3, 0.
                belt[i] = new Belt(beltParts[i], i + 1);
            }
            else
            {
                belt[i] = new Belt(beltParts[i], 0);
            }
        }
    }

    void FixedUpdate()
    {
        if (!beltWorking)
        {
            return;
        }

        // For example, speed 2 with a 0.02 fixed step adds 0.04 per step, so each hop takes 25
        // steps or 0.5 s.
        t += Time.fixedDeltaTime * speed;
        if(t >= 1)
        {
            // Because t restarts at 0, the step that triggers a hop lerps at 0 and holds each
            // segment at its new start position.
            t = 0;
            nextPos = true;
        }

        foreach (Belt b in belt)
        {
            if (nextPos)
            {
                b.lastPos = b.rb.position;
           

                b.nextPos++;
                if (b.nextPos > targetPos.Length-1) 
                {
                    b.nextPos = 0;
                }
            }

            b.rb.MovePosition(Vector3.Lerp(b.lastPos, targetPos[b.nextPos].position, t));
        }
        // The flag is cleared only after the loop, so every segment advances exactly once per hop.
        nextPos = false;
    }
}
