/*
 * Shrink ray. Primary fire spends ammo to spawn a projectile at the weapon camera, counts lifetime
 * shots in PlayerPrefs toward an achievement, and plays the animation, sound and muzzle flash.
 * With primaryFireDisabled set, it fires only when a QuaternionManager exists and the camera ray
 * hits an object whose root has a Hacker; otherwise Audrey speaks and nothing else happens.
 * Alternative fire invokes AltFire, which calls player.Shrink, 0.5 s later.
 */
using UnityEngine;

public class ShrinkRay : Gadget {

	public ParticleSystem muzzleFlashPrefab;
	public Transform muzzleFlashPosition;

	public bool primaryFireDisabled;

	ParticleSystem muzzleFlash;
	Player player;
	Transform playerCamera;

	void Start()
	{
		playerCamera = Player.instance.normalCamera.transform;
		// The player is looked up on this object's root transform, while the camera comes from the
		// Player singleton.
		player = transform.root.GetComponent<Player>();

		muzzleFlash = Instantiate(muzzleFlashPrefab, muzzleFlashPosition.position, muzzleFlashPosition.rotation, muzzleFlashPosition);
	}

	public override void Fire()
	{
        if (primaryFireDisabled)
        {
			RaycastHit hit;

            // Short-circuit order matters: without a QuaternionManager the raycast is skipped, and
            // hit is read only after the raycast succeeded.
            if (!QuaternionManager.instance || !Physics.Raycast(playerCamera.position, playerCamera.TransformDirection(Vector3.forward), out hit) || !hit.transform.root.GetComponent<Hacker>())
            {
                DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey", "Ruckus"));
                return;
            }
        }

		base.Fire();

		if (weapon.ammo > 0)
		{
			weapon.ammo--;
			projectile = Instantiate(projectilePrefab, Player.instance.weaponCamera.transform.position, Player.instance.weaponCamera.transform.rotation).transform;

			// For example, a stored count of 24 becomes 25, which is above 24, so the 25th shot
			// and every later one request the unlock; the count is saved on every shot.
			int shotCount = PlayerPrefs.GetInt("SHRINKAMMO", 0);
			shotCount++;

			if (shotCount > 24 && SteamworksManager.Instance)
			{
				SteamworksManager.Instance.UnlockAchievement("SHRINKAMMO");
			}

			PlayerPrefs.SetInt("SHRINKAMMO", shotCount);

			animator.SetTrigger("Fire");

			PlayerWeaponSystem.instance.StartWaitAnim("Reload");

			if (audioSource && fireSound)
			{
				audioSource.clip = fireSound;
				audioSource.Play();
			}

			if (muzzleFlash)
			{
				muzzleFlash.Play();
			}
		}
		else
		{
			DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey", "OutOfAmmo"));

			if (audioSource && outOfAmmoSound)
			{
				audioSource.clip = outOfAmmoSound;
				audioSource.Play();
			}
		}
	}

	public override void FireRelease(){}

	public override void FireAlternative()
	{
        // Requests are refused while a shrink is running, or when the player is shrunken and
        // CanUnshrink returns false.
        if (player.shrinkInProgress)
        {
			return;
        }
		
		if(player.isShrunken && !player.CanUnshrink())
        {
			return;
        }

		// When the player is already shrunken the call costs no ammo; otherwise it needs and
		// spends one.
		if (player.isShrunken)
		{
			Invoke("AltFire", 0.5f);
			animator.SetTrigger("AltFire");
			PlayerWeaponSystem.instance.StartWaitAnim("Reload");
		}
		else if (weapon.ammo > 0)
		{		
			weapon.ammo--;
			Invoke("AltFire", 0.5f);
			DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey", "UsingShrinkRayOnSelf"));
			animator.SetTrigger("AltFire");
			PlayerWeaponSystem.instance.StartWaitAnim("Reload");
		}
	}

	public override void Holster() {}

	void AltFire()
	{
		if (audioSource && fireSound)
		{
			audioSource.clip = fireSound;
			audioSource.Play();
		}

		player.Shrink();
	}
}
