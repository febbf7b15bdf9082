/*
 * Prints, once at Start, one "Dialogue.<clip name>" line for each assigned clip.
 */
using UnityEngine;

public class VoicetUlos : MonoBehaviour
{
    public AudioClip[] clips;
    private string clipsString;
    void Start()
    {
        foreach (AudioClip clip in clips)
        {
            // clipsString starts null, and C# string concatenation treats null as empty.
            clipsString += "Dialogue." + clip.name + "\n";
        }
        print(clipsString);
    }
}
