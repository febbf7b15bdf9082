/*
 * Fires by playing the muzzle flash and an optional shot sound, spawning one projectile at the
 * muzzle and spending a round; reload refills to maxAmmo.
 */
using UnityEngine;

public class Pistol : Weapon
{
    public override void Shoot()
    {
        muzzleFlash.Play();

        // Unity objects test false when unassigned or destroyed, so a shot without a clip still
        // fires silently.
        if (fire)
        {
            // Float Random.Range includes both ends, so each shot varies between 75% and 100%
            // volume and 0.7 to 1.3 pitch.
            audioSource.volume = Random.Range(0.75f, 1f);
            audioSource.pitch = Random.Range(0.7f, 1.3f);
            audioSource.clip = fire;
            audioSource.Play();
        }

        Instantiate(projectilePrefab, muzzlePosition.position, muzzlePosition.rotation);

        currentAmmo -= 1;
    }

    public override void Reload()
    {
        currentAmmo = maxAmmo;
    }
}
