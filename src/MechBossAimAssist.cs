/*
 * Keeps this object's x and z but copies the player's world height each frame while a player
 * exists.
 */
using UnityEngine;

public class MechBossAimAssist : MonoBehaviour
{
    void Update()
    {
        if (Player.instance)
        {
            transform.position = new Vector3(transform.position.x, Player.instance.transform.position.y, transform.position.z);
        }
    }
}
