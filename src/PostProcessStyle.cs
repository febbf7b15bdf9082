/// <summary>
/// Selects between normal, shrunken and stopwatch post-processing looks.
/// </summary>
public enum PostProcessStyle { Normal, Shrunken, Stopwatch }
