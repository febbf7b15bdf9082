/*
 * Returns the first unreserved NPC position in array order, or null if every one is reserved.
 */
using System.Linq;
using UnityEngine;

public class SmokingArea : MonoBehaviour
{
    public NpcPosition[] npcPositions;

    public NpcPosition GetEmptyNpcPosition()
    {
        return npcPositions.Where(x => !x.reserved).FirstOrDefault();
    }
}
