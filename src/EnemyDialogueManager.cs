/*
 * Plays voice one-liners for an NPC through one audio source, with the playing flag acting as a
 * cooldown gate. Start keeps the gate closed for a random 5 to 24 seconds, except for the
 * character named Testo, whose gate opens at once. PlayAudioClipForEvent asks DialogueManager for
 * a clip by character and event name. Unimportant requests are dropped while the gate is closed,
 * and important ones replace any clip already running. The coroutine keeps the gate closed for the
 * clip length plus a pause.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Makes enemies yap
/// </summary>
public class EnemyDialogueManager : MonoBehaviour
{
    public AudioSource dialogueAudioSource;

    private bool playing;
    private BaseNpcController controller;
    [SerializeField] private string characterName;
    private Coroutine dialogueRoutine;
	
    public float minDelayBetweenVoiceClips = 2;
    public float maxDelayBetweenVoiceClips = 4;

    private void Awake()
    {
        dialogueAudioSource.loop = false;
        dialogueAudioSource.playOnAwake = false;
    }

    private void Start()
    {
        // Starting closed means only important lines get through until CancelPlaying runs.
        playing = true;
        
        if (characterName.Equals("Testo"))
        {
            playing = false;
            return;
        }
        
        // Allow for some yapping from the beginning
        Invoke(nameof(CancelPlaying), Random.Range(5f, 24f));
    }

    private void CancelPlaying()
    {
        playing = false;
    }

    public void Init(BaseNpcController baseNpcController, string nameAsString)
    {
        controller = baseNpcController;
        characterName = nameAsString;
    }

    // He said something
    public void PlayAudioClipForEvent(string eventName, bool important = false)
    {
        // Not important and I'm playing
        if (!important && playing) return;

        // With no DialogueManager instance, clip stays null and nothing plays.
        var clip = DialogueManager.instance?.GetOneLiner(characterName, eventName);

        if (clip != null)
        {
            // Cancel previous
            if (dialogueRoutine != null) StopCoroutine(dialogueRoutine);
            
            // Start new
            dialogueRoutine = StartCoroutine(DialogueRoutine(clip));
        }
    }
    
    private IEnumerator DialogueRoutine(AudioClip clip)
    {
        playing = true;
        dialogueAudioSource.Stop();
        dialogueAudioSource.clip = clip;
        dialogueAudioSource.Play();
        
        // The cooldown pause only begins after the whole clip has played.
        yield return new WaitForSeconds(clip.length);
	    
        // Random.Range with int arguments excludes the maximum, so the combat pause is 3, 4 or 5
        // whole seconds.
        if (controller != null && controller.IsInCombat)
        {
            // Yap more if in combat
            yield return new WaitForSeconds(Random.Range(3, 6));
        }
        else
        {
            yield return new WaitForSeconds(Random.Range(minDelayBetweenVoiceClips, maxDelayBetweenVoiceClips));           
        }
        
        // If a newer clip stopped this coroutine early, that newer coroutine reopens the gate at
        // its own end instead.
        playing = false;
    }
}
