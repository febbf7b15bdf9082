/// <summary>
/// Distinguishes normal, shrunk and both as interaction states, numbered from zero.
/// </summary>
public enum InteractState { Normal, Shrunk, Both }
