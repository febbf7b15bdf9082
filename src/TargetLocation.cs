/// <summary>
/// Three target locations as plain named values, numbered from zero.
/// </summary>
public enum TargetLocation { Washington, London, Cuba }
