/// <summary>
/// Grades an outcome from Perfect down to Fail, so higher numeric values mean worse results.
/// </summary>
public enum Result { Perfect, Good, Poor, Fail }
