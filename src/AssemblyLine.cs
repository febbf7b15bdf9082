/*
 * Spawns a storage crate under the spawn point whenever timeBetweenSpawns has passed, and scrolls
 * the belt material's texture every frame. StopLines disables every listed Conveyor and this
 * component, which halts both spawning and scrolling.
 */
using UnityEngine;

public class AssemblyLine : MonoBehaviour {

    public Transform storageCrateSpawnpoint;
    public GameObject storageCratePrefab;
    public float timeBetweenSpawns;
    
    private float timer;

    [SerializeField] float beltSpeed;
    [SerializeField] Material beltMaterial;
    [SerializeField] Conveyor[] conveyors;

    private Vector2 textureOffset = Vector2.zero;

    void Update()
    {
        timer += Time.deltaTime;
        if(timer > timeBetweenSpawns)
        {
            // The timer is reset to zero rather than reduced by the interval, so time past the
            // interval is dropped.
            timer = 0;
            Instantiate(storageCratePrefab, storageCrateSpawnpoint.position, storageCrateSpawnpoint.rotation, storageCrateSpawnpoint);
        }

        // The offset keeps growing without wrapping.
        textureOffset.y += Time.deltaTime * beltSpeed;
        beltMaterial.mainTextureOffset = textureOffset;
    }

    public void StopLines()
    {
        foreach (Conveyor c in conveyors)
        {
            c.enabled = false;
        }
        enabled = false;
    }
}
