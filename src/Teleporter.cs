/*
 * A hold-to-aim, release-to-teleport gadget that shares a cooldown timer on PlayerWeaponSystem.
 * Fire starts aiming by activating NewTeleporter once teleporterTimer passes teleporterCooldown.
 * Otherwise it plays a cooldown line and the AltFire animation. FireRelease teleports only if
 * aiming is still on and the cooldown is over, saving the player's last position and resetting the
 * timer. In every case it leaves aiming off. Holster cancels aiming.
 */
using UnityEngine;

public class Teleporter : Gadget
{
    public NewTeleporter teleporter;

    public override void Fire()
    {
        if (PlayerWeaponSystem.instance.teleporterTimer > PlayerWeaponSystem.instance.teleporterCooldown)
        {
            animator.SetTrigger("FireHold");
            teleporter.Active = true;
            // This return only skips the sound. Aiming is already on.
            if (!audioSource || !fireSound)
                return;
            audioSource.clip = fireSound;
            audioSource.Play();
        }
        else
        {
            DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey",
                "Cooldown"));
            animator.SetTrigger("AltFire");
        }
    }

    public override void FireRelease()
    {
        if (!teleporter.Active)
            return;
        // The cooldown is checked again on release, so releasing while it is still running cancels
        // the aim without teleporting.
        if (PlayerWeaponSystem.instance.teleporterTimer > PlayerWeaponSystem.instance.teleporterCooldown)
        {
            Player.instance.SaveLastPosition();
            animator.SetTrigger("Fire");
            PlayerWeaponSystem.instance.teleporterTimer = 0;
            teleporter.ActivateTeleport();
            if (audioSource && altFireSound)
            {
                audioSource.clip = altFireSound;
                audioSource.Play();
            }
        }

        teleporter.Active = false;
    }

    public override void FireAlternative()
    {
    }

    public override void Holster()
    {
        teleporter.Active = false;
    }
}
