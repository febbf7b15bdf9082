/// <summary>
/// Weapon and gadget kinds, with None as the zero default.
/// </summary>
public enum WeaponType { None, ShrinkRay, AirbagMine, Banana, Teleporter, Stopwatch, Spytacles, GuardDangle }
