/*
 * Plays a one-liner one second after start, and turns off the player's gadgets on the first frame
 * the game manager is initialized.
 */
using UnityEngine;

public class HomeManager : MonoBehaviour
{
	private void Start()
	{
		Invoke(nameof(HomeSweetHome), 1.0f);
	}
	
	private void Update()
	{
		if (!GameManager.instance.initialized)
		{
			return;
		}
		Initialize();
		enabled = false;
	}
	
	private void Initialize() 
	{
		PlayerWeaponSystem.instance.ToggleGadgets(false);
	}
	
	private void HomeSweetHome()
	{
		DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey", "EnterHome"));
	}
}
