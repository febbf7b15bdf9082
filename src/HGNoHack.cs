/// <summary>
/// Skips the minigame: starting it completes the hack at once.
/// </summary>
public class HGNoHack : HackingGame
{
	public override void Initialize()
	{
        HackingCompleted();
	}
}
