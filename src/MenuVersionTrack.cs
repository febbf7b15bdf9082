/*
 * Writes the engine version, a dot, then the application version into versionText once at start.
 */
using TMPro;
using UnityEngine;

public class MenuVersionTrack : MonoBehaviour
{
    public TMP_Text versionText;

    void Start()
    {
        versionText.text = Application.unityVersion + "." + Application.version;
    }

    void Update()
    {
        
    }
}
