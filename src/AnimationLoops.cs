/// <summary>
/// Enumerates looping animation choices, such as bored, talking and drunk loops, as plain named
/// values.
/// </summary>
public enum AnimationLoops { Bored, BoredSipping, TalkingLoop0, TalkingLoop1, PissedDrunk }
