/*
 * A spot an NPC can occupy; reserved marks it as taken.
 */
using UnityEngine;

public class NpcPosition : MonoBehaviour
{
    public bool reserved = false;
}
