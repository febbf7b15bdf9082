/*
 * Plays the silo door's Open or Close animation state on request. Inspector booleans trigger
 * either one in play mode for testing.
 */
using UnityEngine;

public class SiloDoor : MonoBehaviour
{
	[SerializeField] private Animator animator;

	/// <summary>
	/// These act as one-shot buttons: each is cleared as soon as it fires.
	/// </summary>
	[SerializeField] private bool debugPlayOpen;
	[SerializeField] private bool debugPlayClose;

	private void Update()
	{
		if (debugPlayOpen)
		{
			debugPlayOpen = false;
			Open();
		}
		else if (debugPlayClose)
		{
			debugPlayClose = false;
			Close();
		}
	}

	public void Open()
	{
		// Play jumps straight into the named state, bypassing transitions.
		animator.Play("Open");
	}

	public void Close()
	{
		animator.Play("Close");
	}
}
