/*
 * Watches a launched ragdoll until it comes to rest, then resolves it as a kill. It spawns the
 * impact effect, counts the kill and applies the head scientist or hacker consequence. Fall tips
 * the body over and hands it to physics.
 */
using UnityEngine;

public class Puppet : MonoBehaviour
{
    public GameObject impactEffect;

    public NpcType npcType;
    public int npcId;
    public bool launched;

    [Header("Hip rigidbody")]
    public Rigidbody rb;

    private float t;

    // Update is called once per frame
    void Update()
    {
        if (!launched)
            return;
        t += Time.deltaTime;
        // The quarter-second wait keeps low speed at the start of a launch from counting as a
        // landing.
        if (t > 0.25f)
        {
            if (rb.velocity.magnitude < 2f)
            {
                if (impactEffect)
                {
                    Instantiate(impactEffect, rb.transform.position, rb.transform.rotation);
                }
                MissionReportTracker.instance.AddKill();
                switch (npcType)
                {
                    case NpcType.HeadScientist:
                    {
                        if (LabsManager.instance)
                        {
                            LabsManager.instance.LoseHeadScientist();
                        }
                        break;
                    }
                    case NpcType.Hacker:
                    {
                        if (QuaternionManager.instance)
                        {
                            GameManager.instance.PlayerDied();
                        }
                        break;
                    }
                }

                // Deactivating stops Update, so the kill is counted once.
                gameObject.SetActive(false);
            }
        }
    }

    public void Fall()
    {
        transform.Rotate(transform.right * 90f);
        rb.isKinematic = false;
    }
}
