/*
 * A trigger volume that blocks primary fire of the player's shrink ray while a Player-layer
 * collider is inside, and allows it again when that collider leaves.
 */
using UnityEngine;

public class DisableShrinkRay : MonoBehaviour
{
    int playerLayer;

    void Start()
    {
        // Resolved once in Start. NameToLayer returns -1 when no layer is named "Player".
        playerLayer = LayerMask.NameToLayer("Player");
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == playerLayer)
        {
            // Assumes weapon slot 0's view model carries a ShrinkRay component.
            PlayerWeaponSystem.instance.weapons[0].viewModel.GetComponent<ShrinkRay>().primaryFireDisabled = true;
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == playerLayer)
        {
            PlayerWeaponSystem.instance.weapons[0].viewModel.GetComponent<ShrinkRay>().primaryFireDisabled = false;
        }
    }
}
