/*
 * Hangs the archives key on a randomly chosen active NPC, or drops it if the key objective is
 * already done. Start waits two frames and then checks completed objectives. It parents the key to
 * the chosen NPC's left upper leg bone. When that NPC is shrunk or ragdolled, the key unparents
 * and turns its Rigidbody non-kinematic so it falls as a physics object. With no active spawn, it
 * falls loose straight away.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class ArchivesKey : MonoBehaviour
{
    public NpcSpawn[] npcSpawns;

    BaseNpcController agent;

    Rigidbody rb;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    private IEnumerator Start()
    {
        // Both yields together delay the objective and spawn checks by two frames.
        yield return null; // ? a wizard is missing 1 frame, thus, 2 frames >:)
        yield return null;

        // A completed key objective, for example after loading a save, removes the key for good.
        if (ObjectiveSystem.instance.completedObjectives.Any(o => o.id == "archives.get_key"))
        {
            Destroy(gameObject);
            yield break;
        }

        //Pick an agent so we can give it the key
        var _selectedNpcSpawn = DrawAgent();
        if(!_selectedNpcSpawn)
        {
            enabled = false;
            transform.parent = null;
            rb.isKinematic = false;
            yield break;
        }

        // The key goes to the spawn group's normal NPC, and agent stays null when no spawn was
        // picked.
        agent = _selectedNpcSpawn.LinkedNpcGroup.normalNpc.GetComponent<BaseNpcController>();

        Transform _leftUpperLeg = agent.transform.Find("Humanoid/hip/upleg.L");
        // worldPositionStays is true here, but the next lines overwrite the local pose anyway.
        transform.SetParent(_leftUpperLeg, true);

        // The pose is reset to the bone, then turned -90 degrees about X and moved 0.07 down along
        // its own turned Y axis to sit on the leg.
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;
        transform.Rotate(-90, 0, 0);
        transform.Translate(0, -0.07f,0);

        // Shrinking the carrier drops the key the same way as ragdolling does in Update.
        agent.wasShrink.AddListener(() =>
        {
            transform.parent = null;
            rb.isKinematic = false;
        });
    }

    /// <summary>
    /// Picks a random active spawn; when none are active it returns null, so the key falls loose.
    /// </summary>
    NpcSpawn DrawAgent()
    {
        var _possibleAgents = new System.Collections.Generic.List<NpcSpawn>();

        foreach (var _spawn in npcSpawns)
        {
            if(_spawn.gameObject.activeInHierarchy)
            {
                _possibleAgents.Add(_spawn);
            }
        }

        if(_possibleAgents.Count > 0)
        {
            return _possibleAgents[Random.Range(0, _possibleAgents.Count)];
        }

        return null;
    }

    private void Update()
    {
        // The !agent check covers both the no-spawn case and a destroyed NPC. Only a ragdolled
        // carrier drops the key.
        if(!agent || !agent.IsRagdoll)
            return;

        // Disabling stops the per-frame check once the key has dropped.
        enabled = false;
        transform.parent = null;
        rb.isKinematic = false;
    }
}
