/*
 * Plays voiced dialogue with subtitles, one sequence at a time. Initialize must run first: it
 * publishes the static instance, picks the dialogue set for the active scene and caches the
 * AudioSource. The PlayDialogue overloads and PlayOneLiner queue a sequence and start
 * DialogueRoutine. That routine takes one sequence from the queue, plays each clip with its
 * subtitle, then holds the playing flag through a short pause. Update lets the player cut a
 * sequence short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DialogueSequence
{
    public float timeBetweenClips = 0f;
    public AudioClip[] dialogue;

    public DialogueSequence(float timeBetweenClips, AudioClip[] dialogue)
    {
        this.timeBetweenClips = timeBetweenClips;
        this.dialogue = dialogue;
    }
}
public class DialogueManager : MonoBehaviour
{
    public AudioSource AudioSource
    {
        get { return audioSource; }
    }

    [Header("Data")]
    public DialogueSO dialogueData;

    private Queue<DialogueSequence> dialogueQueue = new Queue<DialogueSequence>();

    /// <summary>
    /// Kept out of Unity serialization, so it starts false. It stays true from the start of a
    /// routine until its trailing pause ends or the sequence is skipped.
    /// </summary>
    [System.NonSerialized]
    public bool playing = false;

    private SceneDialogue sceneDialogue;
    private AudioSource audioSource;
    private Coroutine dialogueRoutine;

    public static DialogueManager instance;
    private bool initialized;

    public void Initialize()
    {
        instance = this;

        Scene scene = SceneManager.GetActiveScene();

        // The first entry whose sceneName equals the active scene wins; with no match,
        // sceneDialogue stays null and id-based PlayDialogue calls do nothing.
        foreach (SceneDialogue sceneDialogue in dialogueData.sceneDialogue)
        {
            if (scene.name != sceneDialogue.sceneName)
            {
                continue;
            }
            this.sceneDialogue = sceneDialogue;
            break;
        }

        audioSource = GetComponent<AudioSource>();
        initialized = true;
    }

    void Update()
    {
        if (!initialized)
        {
            return;
        }

        if (!playing)
        {
            return;
        }

        // The skip button is only read while a player exists and no video tutorial is open;
        // VideoTutorialCanvas.instance must be set whenever Player.instance is.
        if (Player.instance && !VideoTutorialCanvas.instance.TutorialOpen && InputSystem.instance.playerRewired.GetButtonDown("Skip Dialogue"))
        {
            SkipCurrentDialogueSequence();
        }
    }

    public void PlayDialogue(string id, bool important = true)
    {
        if (playing && !important)
        {
            return;
        }

        bool idFound = false;

        if (sceneDialogue == null)
        {
            return;
        }

        // Every entry with a matching id is queued, but each routine dequeues exactly one
        // sequence, oldest first. Extra matches therefore stay queued and are played by later
        // calls.
        foreach (Dialogue sceneDia in sceneDialogue.dialogue)
        {
            if (sceneDia.id != id)
            {
                continue;
            }
            idFound = true;
            dialogueQueue.Enqueue(new DialogueSequence(sceneDia.timeBetweenClips, sceneDia.dialogueLines));
        }

        if (!idFound)
        {
            return;
        }

        // Important dialogue interrupts the running routine; the old clip keeps sounding until the
        // new routine assigns its own clip a frame later.
        if (playing)
        {
            StopCoroutine(dialogueRoutine);
        }

        dialogueRoutine = StartCoroutine(DialogueRoutine());
    }

    public void PlayDialogue(AudioClip[] audioClips, float timeBetweenClips, bool important = true)
    {
        if (playing && !important)
        {
            return;
        }

        dialogueQueue.Enqueue(new DialogueSequence(timeBetweenClips, audioClips));

        if (playing)
        {
            StopCoroutine(dialogueRoutine);
        }

        dialogueRoutine = StartCoroutine(DialogueRoutine());
    }

    /// <summary>
    /// A one-liner never interrupts: it is dropped while anything is playing or when the clip is
    /// null.
    /// </summary>
    public void PlayOneLiner(AudioClip clip)
    {
        if (!clip || playing)
        {
            return;
        }

        dialogueQueue.Enqueue(new DialogueSequence(0f, new AudioClip[] { clip }));

        dialogueRoutine = StartCoroutine(DialogueRoutine());
    }

    public void SkipCurrentDialogueSequence()
    {
        if (!playing)
        {
            return;
        }

        // Clears playing at once, skipping the routine's trailing pause.
        StopCoroutine(dialogueRoutine);
        audioSource.Stop();
        playing = false;
        if (SubtitleCanvas.instance)
        {
            SubtitleCanvas.instance.HideSubtitles();
        }
    }

    private IEnumerator DialogueRoutine()
    {
        playing = true;

        DialogueSequence dialogueSequence = dialogueQueue.Dequeue();

        yield return null;

        foreach (var clip in dialogueSequence.dialogue)
        {
            // The wait covers the clip plus the gap; for example, a 2.4 s clip with the default
            // 0.15 s gap waits 2.55 s.
            float currentClipDuration = clip.length + dialogueSequence.timeBetweenClips;

            audioSource.clip = clip;
            audioSource.Play();
            if (SubtitleCanvas.instance)
            {
                SubtitleCanvas.instance.ShowSubtitles("Dialogue." + clip.name);
            }
            yield return new WaitForSeconds(currentClipDuration);
        }

        if (SubtitleCanvas.instance)
        {
            SubtitleCanvas.instance.HideSubtitles();
        }

        // Float Random.Range may return either bound, so playing stays true 1 to 2 seconds after
        // the last clip, which blocks unimportant dialogue and one-liners.
        yield return new WaitForSeconds(Random.Range(1f, 2f));

        playing = false;
    }

    public void Pause()
    {
        audioSource.Pause();
    }

    public void Unpause()
    {
        audioSource.UnPause();
    }

    public AudioClip GetOneLiner(string character, string eventName)
    {
        foreach (CharacterOneLiners cols in dialogueData.characterOneLiners)
        {
            if (cols.characterName != character)
            {
                continue;
            }

            foreach (OneLiner ol in cols.oneLiners)
            {
                if (ol.eventName != eventName)
                {
                    continue;
                }

                // Picks a random clip from the first matching character and event. Int
                // Random.Range excludes its upper bound, so every index is valid when the array
                // holds at least one clip. Returns null if nothing matches.
                return ol.dialogueLines[Random.Range(0, ol.dialogueLines.Length)];
            }
        }

        return null;
    }
}

[System.Serializable]
public class Dialogue
{
    public string id;
    public AudioClip[] dialogueLines;
    public float timeBetweenClips = 0.15f;
}

[System.Serializable]
public class SceneDialogue
{
    public string sceneName;
    public Dialogue[] dialogue;
}

[System.Serializable]
public class CharacterOneLiners
{
    public string characterName;
    public OneLiner[] oneLiners;
}

[System.Serializable]
public class OneLiner
{
    public string eventName;
    public AudioClip[] dialogueLines;
}
