/*
 * A pickable record with a clip; picking up the player's current record first stops it.
 */
using UnityEngine;

public class VinylRecord : PickableItem
{
    public AudioClip audioClip;

    public override void OnPickup(Transform followParent)
    {
        if (VinylRecordPlayer.instance.currentRecord == transform)
        {
            VinylRecordPlayer.instance.RemoveRecord();
        }
        base.OnPickup(followParent);
    }
}
