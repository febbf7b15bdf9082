/// <summary>
/// Lists the input device styles: keyboard and three gamepad families, numbered from zero.
/// </summary>
public enum ControllerStyle { Keyboard, Xbox, Playstation, Nintendo }
