/// <summary>
/// Pairs an NPC's normal and shrunken controllers with flags describing its state.
/// </summary>
public class NpcGroup
{
    public BaseNpcController normalNpc;
    public BaseNpcController shrunkenNpc;
    public bool isShrunken;
    public bool isHeld;
    public bool shouldSpawn = true;
}
