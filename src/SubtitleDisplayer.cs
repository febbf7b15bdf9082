using TMPro;
using UnityEngine;

/// <summary>
/// Shows the cues of an SRT subtitle file as time passes from this component's start, in two texts
/// (the second one is the shadow). Between cues and after the last one nothing is shown.
/// </summary>
public class SubtitleDisplayer : MonoBehaviour
{
    public TMP_Text Text;
    public TMP_Text Text2;

    private SRTParser parser;
    private float startTime;

    /// <summary>
    /// The text of an SRT file. Setting it replaces the cues being shown.
    /// </summary>
    public string Subtitle
    {
        set { parser = new SRTParser(value); }
    }

    private void Start()
    {
        startTime = Time.time;
    }

    private void Update()
    {
        if (parser == null) return;

        SubtitleBlock block = parser.GetForTime(Time.time - startTime);
        if (block == null) parser = null;
        Text.text = block == null ? string.Empty : block.Text;
        Text2.text = Text.text;
    }
}
