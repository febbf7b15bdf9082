/*
 * Gives the player's weapon of the matching type a fixed amount of ammo when the item is picked
 * up, then hides the item and marks it picked. saveID gives a key taken from the spawn position,
 * which is fixed in Awake.
 */
using UnityEngine;

public class Ammo : InventoryItem
{
    [SerializeField] WeaponType weapon;
    [SerializeField] int ammoCount = 1;
    
    private int spawnPositionHash;

    /// <summary>
    /// A stored hash of 0 is treated as unset, so the current position's hash is used in its place.
    /// </summary>
    public int saveID => spawnPositionHash == 0 ? transform.position.GetHashCode() : spawnPositionHash;

    private void Awake()
    {
        spawnPositionHash = transform.position.GetHashCode();
    }

    public override void OnPickup()
    {
        foreach (Weapons w in Player.instance.playerWeaponSystem.weapons)
        {
            if (w.weaponType != weapon)
                continue;
            
            // Caps the weapon at 999. With ammoCount 1, ammo is added only while it is below 998.
            // Otherwise the pickup is still used up and no ammo is added.
            if (w.ammo < 999 - ammoCount)
                w.ammo += ammoCount;
            break;
        }
        if (PlayerCanvas.instance)
            PlayerCanvas.instance.AmmoCountUpdateEvent(Player.instance.playerWeaponSystem.CurrentWeapon);
        gameObject.SetActive(false);
        picked = true;
    }
}
