/// <summary>
/// Classifies items by how they are handled, with None as the zero default.
/// </summary>
public enum ItemType { None, Interactable, Pickable, Equippable, Inventory, PickableNpc, Ammo }
