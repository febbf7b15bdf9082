/// <summary>
/// Movement modes ranging from walking to panicked running and searching.
/// </summary>
public enum MovementType { Walking, Running, RunningPanic, Searching }
