/// <summary>
/// Names the player input actions, such as interacting, firing and crouching, as plain values.
/// </summary>
public enum InputAction
{
    Interact, Pickup, Equip, SkipDialogue, Fire, AltFire, MenuSelect, Crouch, ResetCar
}
