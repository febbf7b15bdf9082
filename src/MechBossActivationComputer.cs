using UnityEngine;

/// <summary>
/// Toggle carries the elevator-lockdown objective attribute; DisableTeleporter switches off the
/// first teleporter weapon in the player's weapon system.
/// </summary>
public class MechBossActivationComputer : InteractableItem
{
	public void DisableTeleporter()
	{
		foreach (var weapon in Player.instance.playerWeaponSystem.weapons)
		{
			if (weapon.weaponType != WeaponType.Teleporter)
			{
				continue;
			}
			weapon.isEnabled = false;
			break;
		}
	}
	
	[ObjectiveCompletionMethod("archivesboss.release_elevator_lockdown")]
	public override void Toggle()
	{
		base.Toggle();
	}
}
