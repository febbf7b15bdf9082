/*
 * Asset holding per-scene dialogue sets and per-character one-liners that DialogueManager reads.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "DialogueData")]
public class DialogueSO : ScriptableObject
{
    public SceneDialogue[] sceneDialogue;

    public CharacterOneLiners[] characterOneLiners;
}
