/*
 * Turns the computer off on interaction: hides every screen object, swaps its material for the
 * offline one, and re-renders the reflection probe, which Start also renders once.
 */
using UnityEngine;

public class ComputerInteractShutdown : InteractableItem
{
	[SerializeField] private Renderer rend;
	[SerializeField] private Material offlineMaterial;
	[SerializeField] private GameObject[] screens;
	[SerializeField] private ReflectionProbe reflectionProbe;

	private void Start()
	{
		reflectionProbe.RenderProbe();
	}

	public override void Toggle()
	{
		base.Toggle();

		interactable = false;

		foreach (GameObject screen in screens)
		{
			screen.SetActive(false);
		}

		rend.material = offlineMaterial;

		reflectionProbe.RenderProbe();
	}
}
