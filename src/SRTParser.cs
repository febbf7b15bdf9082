/*
 * Parses SRT subtitle text into a list of timed blocks and hands them out in playback order. Load
 * walks the lines with a three-step state machine (cue number, time range, text). GetForTime then
 * uses the list from the front, dropping blocks as time passes them, so it expects non-decreasing
 * times from a single caller.
 */
using System.Collections.Generic;
using UnityEngine;

public class SRTParser 
{
    private enum eReadState
    {
        Index,
        Time,
        Text,
    }

    /// <summary>
    /// Null when construction got empty text; GetForTime empties it block by block.
    /// </summary>
    private List<SubtitleBlock> _subtitles;
    
    public SRTParser(string subtitleText)
    {
        Load(subtitleText);
    }
    
    /// <summary>
    /// Returns the first remaining block if time lies inside it, Blank if time comes before it, and
    /// null when nothing is left. Only one expired block is dropped per call. For example, with
    /// blocks at 1–3 s and 5–7 s, time 4 drops the first block and returns Blank, since 5 &gt; 4.
    /// </summary>
    public SubtitleBlock GetForTime(float time)
    {
        if (_subtitles == null || _subtitles.Count <= 0)
            return null;

        var block = _subtitles[0];

        if (time >= block.To)
        {
            _subtitles.RemoveAt(0);

            if (_subtitles.Count == 0)
            {
                return null;
            }

            block = _subtitles[0];
        }

        return block.From <= time ? block : SubtitleBlock.Blank;
    }

    private void Load(string subtitleText)
    {        
        if (subtitleText.Length == 0)
        {
            Debug.LogError("Subtitle file is empty");
            return;
        }

        // Splitting on all three line-ending styles reads files from any platform, and
        // StringSplitOptions.None keeps the empty lines that end a block.
        var lines = subtitleText.Split(new string[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None);        

        var state = eReadState.Index;
        _subtitles = new List<SubtitleBlock>();
        var index = 0;
        var from = 0D;
        var to = 0D;
        string text = string.Empty;

        for (var i = 0; i < lines.Length; ++i)
        {
            var line = lines[i];            
                           
            switch (state)
            {                
                // Any line that doesn't parse as an integer, such as an extra blank line, is
                // skipped until a cue number is found.
                case eReadState.Index:                    
                    int num;
                    if (int.TryParse(line, out num))
                    {
                        index = num;
                        state = eReadState.Time;
                    }
                    break;
                case eReadState.Time:
                    // SRT writes milliseconds after a comma, e.g. 00:01:02,500; changing it to
                    // 00:01:02.500 lets TimeSpan.TryParse read it as a fraction of a second.
                    line = line.Replace(',', '.');
                    // A line without exactly one arrow, or with a side that won't parse, leaves
                    // the state on Time, so the next line is tried as the range.
                    var split = line.Split(new string[] { "-->" }, System.StringSplitOptions.RemoveEmptyEntries);
                    if (split.Length == 2)
                    {
                        System.TimeSpan fromSpan;
                        System.TimeSpan toSpan;
                        if (System.TimeSpan.TryParse(split[0], out fromSpan) && System.TimeSpan.TryParse(split[1], out toSpan))
                        {
                            from = fromSpan.TotalSeconds;
                            to = toSpan.TotalSeconds;
                            state = eReadState.Text;
                        }
                    }                    
                    break;
                case eReadState.Text:
                                        
                    // Text lines are appended with no separator, so a two-line cue becomes one
                    // joined string.
                    text += line;

                    // A blank line or the last line of the file closes the block. If the text ends
                    // while a number or time range is still being read, that partial cue is not
                    // added.
                    if (string.IsNullOrEmpty(line) || i == lines.Length - 1)
                    {
                        _subtitles.Add(new SubtitleBlock(index, from, to, text));
                        text = string.Empty;
                        state = eReadState.Index;
                    }
                    break;
            }            
        }    
    }
}

public class SubtitleBlock 
{
    private static SubtitleBlock _blank;
    /// <summary>
    /// Lazily created shared block with zero times and empty text, returned whenever no cue is
    /// showing.
    /// </summary>
    public static SubtitleBlock Blank => _blank ?? (_blank = new SubtitleBlock(0, 0, 0, string.Empty));
   
    public int Index { get; private set; }
    public double Length { get; private set; }
    public double From { get; private set; }
    public double To { get; private set; }
    public string Text { get; private set; }

    public SubtitleBlock(int index, double from, double to, string text)
    {
        Index = index;
        From = from;
        To = to;
        // Duration in seconds, e.g. from 5.0 to 7.5 gives 2.5.
        Length = to - from;
        Text = text;
    }
}
