/*
 * Fires by playing the muzzle flash, spawning one projectile at the muzzle pose and spending one
 * round; reload refills to maxAmmo.
 */
using UnityEngine;

public class AssaultRifle : Weapon
{
    public override void Shoot()
    {
        muzzleFlash.Play();
        Instantiate(projectilePrefab, muzzlePosition.position, muzzlePosition.rotation);

        currentAmmo -= 1;
    }

    public override void Reload()
    {
        currentAmmo = maxAmmo;
    }
}
