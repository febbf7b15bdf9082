/// <summary>
/// Character kinds, with None as the zero default and Player listed alongside NPC roles.
/// </summary>
public enum NpcType
{
	None, Agent, Soldier, Scientist, Worker,
	HeadScientist, General, Conductor, TrainGeneral,
	TrainHeadScientist, Testo, OfficeManager, Hacker, Stasi, Player
}
