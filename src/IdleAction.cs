/// <summary>
/// Idle errands a character may run, with None as the first and therefore default value.
/// </summary>
public enum IdleAction { None, GoSmoke, GoToilet, GoOrderCoffee, TestoSearch, ConductorKnock }
