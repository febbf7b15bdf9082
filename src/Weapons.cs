/*
 * Serializable record of one weapon's type, view model, gadget, enabled flag and ammo.
 */
using UnityEngine;

[System.Serializable]
public class Weapons
{
    public string name;
    public WeaponType weaponType;
    public GameObject viewModel;
    public Gadget gadget;
    public bool isEnabled = true;
    public int ammo = 1;
}
