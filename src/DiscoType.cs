/// <summary>
/// Names the activities and poses of disco characters, from idling and DJing to dancing and several
/// sitting variants.
/// </summary>
public enum DiscoType
{
    Idle,
    DJ,
    DJFrogHead,
    Dancing,
    IdleSitEdgySofa,
    IdleSitEdgySofaHalfLean,
    IdleSitRound,
    IdleSitArmChair,
}
