/// <summary>
/// Names gadget actions, from unholstering and holstering to firing, alternate fire, reloading and
/// running out of ammo.
/// </summary>
public enum GadgetAction { Unholster, Holster, Fire, AltFire, Reload, OutOfAmmo }
