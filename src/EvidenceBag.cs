/*
 * Picking it up sets the archive's Evidence flag and hides the bag.
 */
using UnityEngine;

public class EvidenceBag : InteractableItem 
{
	public override void Toggle() 
	{
		base.Toggle();
		ArchivesManager.instance.Evidence = true;
		gameObject.SetActive(false);
	}
}
