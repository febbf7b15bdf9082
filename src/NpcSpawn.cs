/*
 * Scene spawn point that describes which NPC type to create, with its routes and states; the
 * director links an NpcGroup to it. Gizmos colour the spot by type. If it is enabled after the
 * game has initialized and has no linked group, it asks the director for a late spawn.
 * ActivateNpcSpawn activates the linked group and turns the spawn point off.
 */
using UnityEngine;

/// <summary>
/// Handles creation of NPCs / activation
/// </summary>
public class NpcSpawn : MonoBehaviour
{
	public bool isTutorial;
	public bool activateInstantly = true;
	public NpcType npcType = NpcType.Agent;
	public int forceNpcId = -1;

	[HideInInspector]
	public PatrolRoute patrolRoute;
	[HideInInspector]
	public WorkingRoute workingRoute;
	
	public StateName defaultState = StateName.Patrol;
	public StateName startingState = StateName.Patrol;

	/// <summary>
	/// The id comes from the position, so moving a spawn changes its save id, and spawns at
	/// identical positions share one id.
	/// </summary>
	public int IdForSave => transform.position.GetHashCode();
	
	public NpcGroup LinkedNpcGroup {get;set;}
	
	private void OnDrawGizmos()
	{
		switch (npcType)
		{
			case NpcType.Soldier:
				Gizmos.color = Color.blue;
				break;
			case NpcType.HeadScientist:
			case NpcType.General:
			case NpcType.Testo:
				Gizmos.color = Color.red;
				break;
			case NpcType.Scientist:
			case NpcType.Conductor:
				Gizmos.color = Color.green;
				break;
			case NpcType.Hacker:
				Gizmos.color = Color.magenta;
				break;
			default:
				Gizmos.color = Color.cyan;
				break;
		}

		// Player spawns still get a colour set but draw no cube.
		if (npcType != NpcType.Player)
		{
			Gizmos.DrawCube(new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z), new Vector3(0.5f, 1, 0.5f));
		}
	}

	private void OnEnable()
	{
		// A spawn point turned on after the level start, as the train's conductor is, gets its NPC then.
		if (LinkedNpcGroup == null && GameManager.instance && GameManager.instance.initialized)
			AIDirector.instance.SpawnLateNpc(this);
	}

	public void ActivateNpcSpawn()
	{
		AIDirector.instance.ActivateNpcGroup(LinkedNpcGroup);
		gameObject.SetActive(false);
	}
}
