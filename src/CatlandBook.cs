/*
 * Shows the book only while the HIDDEN_ACH achievement is locked on a present Steamworks manager;
 * interacting unlocks it and hides the book.
 */
using UnityEngine;

public class CatlandBook : InteractableItem
{
	private void Start()
	{
		if (SteamworksManager.Instance)
		{
			base.gameObject.SetActive(!SteamworksManager.Instance.AchievementIsUnlocked("HIDDEN_ACH"));
		}
		else
		{
			base.gameObject.SetActive(value: false);
		}
	}

	public override void Toggle()
	{
		if (SteamworksManager.Instance)
		{
			SteamworksManager.Instance.UnlockAchievement("HIDDEN_ACH");
		}
		base.gameObject.SetActive(value: false);
	}
}
