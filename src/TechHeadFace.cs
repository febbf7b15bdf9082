/// <summary>
/// Expression values for a head, with Eyepatch first and therefore the default.
/// </summary>
public enum TechHeadFace { Eyepatch, Talk1, Talk2, Angry, Surprise, Wut }
