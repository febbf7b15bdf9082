/*
 * A singleton, set in Awake, that spawns a copy of the first prefab whose npcType and npcId both
 * match, parents it to shrunkenNpcPosition and returns it; when none match it logs an error and
 * returns null.
 */
using UnityEngine;

public class PickedUpNpcManager : MonoBehaviour
{
    public Puppet[] pickedUpNpcPrefabs;
    public Transform shrunkenNpcPosition;
    public static PickedUpNpcManager instance;

    void Awake()
    {
        instance = this;
        print(transform.name);
    }

    public Puppet GetPuppetByNpcTypeAndId(NpcType npcType, int id)
    {
        //match both the NpcType and id
        foreach (var prefab in pickedUpNpcPrefabs)
        {
            if (prefab.npcType == npcType && prefab.npcId == id)
            {
                var puppet = Instantiate(prefab, shrunkenNpcPosition.position, shrunkenNpcPosition.rotation,
                    shrunkenNpcPosition);
                // Local scale is reset to one under the anchor, and only the root object takes the
                // anchor's layer; its children keep their own layers.
                puppet.transform.localScale = Vector3.one;
                puppet.gameObject.layer = (shrunkenNpcPosition).gameObject.layer;
                return puppet;
            }
        }

        Debug.LogErrorFormat("No valid puppet found for npcType {0} and npcid {1}", npcType, id);
        return null;
    }
}
