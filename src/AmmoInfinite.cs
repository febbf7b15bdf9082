/*
 * An ammo box that refills itself. Picking it up adds ammo to the bound weapon and hides the box
 * and its collider. The bound weapon is looked up once, after the game manager reports it is
 * initialized. After that, each frame re-shows the hidden box whenever that weapon has no ammo
 * left.
 */
using UnityEngine;

public class AmmoInfinite : InventoryItem
{
    [SerializeField] private WeaponType ammoForWeapon;
    [SerializeField] private int ammoCount = 1;
    [SerializeField] private Collider pickupCollider;
    [SerializeField] private GameObject ammoBox;

    private Weapons weapon;
    private bool initialized;

    private void Initialize()
    {
        foreach (Weapons w in Player.instance.playerWeaponSystem.weapons)
        {
            if (w.weaponType != ammoForWeapon)
                continue;
            
            weapon = w;
            break;
        }
    }
    
    private void Update()
    {
        // The weapon lookup waits for GameManager.instance.initialized and then runs only once,
        // because the initialized flag is never cleared.
        if (!initialized && GameManager.instance.initialized)
        {
            initialized = true;
            Initialize();
        }
        
        // weapon stays null if no weapon matches; such a box is never respawned.
        if (initialized && weapon != null && weapon.ammo <= 0 && !ammoBox.activeSelf)
        {
            Debug.Log("Spawning new ammo!");
            SpawnNewAmmo();
        }
    }
    
    public override void OnPickup()
    {
        // Uses the same 999 cap as Ammo. If the weapon is null or the cap is reached, the box is
        // still hidden, and no ammo is added.
        if (weapon != null && weapon.ammo < 999 - ammoCount)
            weapon.ammo += ammoCount;

        if (PlayerCanvas.instance)
            PlayerCanvas.instance.AmmoCountUpdateEvent(Player.instance.playerWeaponSystem.CurrentWeapon);
        
        pickupCollider.enabled = false;
        ammoBox.SetActive(false);
    }

    public void SpawnNewAmmo()
    {
        ammoBox.SetActive(true);
        pickupCollider.enabled = true;
    }
}
