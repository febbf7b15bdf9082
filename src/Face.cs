/// <summary>
/// Enumerates facial expressions, including two talking variants, by their plain names.
/// </summary>
public enum Face { Talk1, Talk2, Angry, Blink, Wut, Surprise }
