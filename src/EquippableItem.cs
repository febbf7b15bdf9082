/*
 * Pickup that enables a named gadget in the player's weapon system, fires equipEvent and hides its
 * own object. Equip finds the first weapon whose name equals gadgetName and enables it. Only the
 * five listed names also force that weapon into use. If no weapon matches, the event still fires
 * and the object still hides.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

public class EquippableItem : MonoBehaviour
{
    public string gadgetName;
    public UnityEvent equipEvent;

    public virtual void Equip()
    {
        foreach (var weapon in Player.instance.playerWeaponSystem.weapons)
        {
            if (weapon.name == gadgetName)
            {
                weapon.isEnabled = true;

                switch (weapon.name)
                {
                    case "Banana":
                        Player.instance.playerWeaponSystem.ForceWeapon(WeaponType.Banana);
                        break;

                    case "Mine":
                        Player.instance.playerWeaponSystem.ForceWeapon(WeaponType.AirbagMine);
                        break;

                    case "Teleporter":
                        Player.instance.playerWeaponSystem.ForceWeapon(WeaponType.Teleporter);
                        break;

                    case "ShrinkRay":
                        Player.instance.playerWeaponSystem.ForceWeapon(WeaponType.ShrinkRay);
                        break;

                    case "Stopwatch":
                        Player.instance.playerWeaponSystem.ForceWeapon(WeaponType.Stopwatch);
                        break;
                }
                // Stops at the first match, so later weapons with the same name stay as they were.
                break;
            }
        }

        equipEvent.Invoke();
        gameObject.SetActive(false);
    }
}
