/*
 * A ScriptableObject asset listing the valid tutorial ids.
 */
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "TutorialData")]
public class TutorialDataSO : ScriptableObject
{
	public string[] tutorials;

	public bool VerifyTutorialId(string tutorialId)
	{
		// Linq Contains uses default string equality: exact and case-sensitive.
		return tutorials.Contains(tutorialId);
	}
}
