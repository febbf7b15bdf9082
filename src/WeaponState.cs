/// <summary>
/// Weapon handling states: idle, reload, equip and holster animations, inspection, holstered and
/// carrying a gadget.
/// </summary>
public enum WeaponState { Idle, Reload, EquipAnim, HolsterAnim, Inspect, Holstered, CarryGadget }
