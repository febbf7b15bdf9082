/// <summary>
/// Enumerates fourteen story collectible values, numbered from zero in declared order.
/// </summary>
public enum StoryCollectible
{
    ShrinkRay, Banana, AirbagMine, Teleporter, Stopwatch, Spytacles, 
    EierkopfPurse, EierkopfLetter, EierkopfGoggles, EierkopfCage,
    Rocket, AudreyPacifist, AudreyGhost, AudreySuperspy
}
