/*
 * Animates two frames of text-art helicopter into textToPrint, switching frame every 0.1 s. Each
 * shown frame moves its non-empty rows right by two non-breaking spaces. When the bottom row grows
 * past 76 characters, the text is cleared, donePrinting is set and the component disables itself.
 * Start builds the rows, keeps copies of them and disables the component. Each later enable
 * restores the rows from those copies in OnEnable.
 */
using UnityEngine;

public class FloppyDiskCopter : FloppyDisk
{
    private const float Delay = 0.1f;

    /// <summary>
    /// Rows 0 to 5 are empty and stay empty, because only non-empty rows are padded. They push the
    /// art down the printed text.
    /// </summary>
    private readonly string[] copter1 = new string[14];
    private readonly string[] copter2 = new string[14];
    private string[] copter1Start;
    private string[] copter2Start;

    private int frame;

    private float timer;

    private void Start()
    {
        copter1[0] = string.Empty;
        copter1[1] = string.Empty;
        copter1[2] = string.Empty;
        copter1[3] = string.Empty;
        copter1[4] = string.Empty;
        copter1[5] = string.Empty;
        copter1[6] = "ROFL:ROFL:LOL:";
        copter1[7] = "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0I";
        copter1[8] = "\u00A0\u00A0\u00A0\u00A0\u00A0/-------------\\";
        copter1[9] = "LOL===\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0[\u00A0]\u00A0\\";
        copter1[10] = "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\\\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\\";
        copter1[11] = "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\\______________]";
        copter1[12] = "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0I\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0I";
        copter1[13] = "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0---------------/";
    
        copter2[0] = string.Empty;
        copter2[1] = string.Empty;
        copter2[2] = string.Empty;
        copter2[3] = string.Empty;
        copter2[4] = string.Empty;
        copter2[5] = string.Empty;
        copter2[6] = "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0:LOL:ROFL:ROFL";
        copter2[7] = "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0I";
        copter2[8] = "\u00A0\u00A0L\u00A0\u00A0\u00A0/-------------\\";
        copter2[9] = "\u00A0\u00A0O\u00A0===\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0[\u00A0]\u00A0\\";
        copter2[10] = "\u00A0\u00A0L\u00A0\u00A0\u00A0\u00A0\\\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\\";
        copter2[11] = "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\\______________]";
        copter2[12] = "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0I\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0I";
        copter2[13] = "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0---------------/";

        // Shallow copies are enough here. Strings are immutable, and padding replaces array
        // entries rather than changing them, so the starting rows stay untouched.
        copter1Start = (string[])copter1.Clone();
        copter2Start = (string[])copter2.Clone();

        // The component stays off until something enables it. The first run then starts from
        // OnEnable with the rows already built.
        enabled = false;
    }

    /// <summary>
    /// The frame index, the timer and the rows as Start built them are reset, so each use flies the
    /// copter from the left again. The first OnEnable comes before Start, with no rows to reset.
    /// </summary>
    private void OnEnable()
    {
        donePrinting = false;
        frame = 0;
        timer = 0;
        if (copter1Start != null)
        {
            copter1Start.CopyTo(copter1, 0);
            copter2Start.CopyTo(copter2, 0);
        }
    }

    public override void OnEject()
    {
        base.OnEject();
        // donePrinting is cleared after the base eject runs, so it ends false whatever the base
        // call set.
        donePrinting = false;
    }

    private void Update()
    {
        timer += Time.deltaTime;

        // The timer is reset to 0 rather than reduced by Delay, so time left over past 0.1 s is
        // dropped.
        if (!(timer >= Delay))
            return;
        
        timer = 0;

        // frame alternates 0 and 1. Each array is padded only when it is shown, so each one moves
        // two characters every other tick, which is every 0.2 s.
        if (frame == 0)
        {
            textToPrint = string.Empty;

            for (int i = 0; i < copter1.Length; i++)
            {
                textToPrint += copter1[i] + "\n";
                
                if (copter1[i] != string.Empty)
                    copter1[i] = "\u00A0\u00A0" + copter1[i];
            }
        }
        else
        {
            textToPrint = string.Empty;
            
            for (int i = 0; i < copter2.Length; i++)
            {
                textToPrint += copter2[i] + "\n";
                
                if (copter2[i] != string.Empty)
                    copter2[i] = "\u00A0\u00A0" + copter2[i];
            }
        }

        frame = 1 - frame;
        // copter2's bottom row starts at 25 characters and gains 2 each time it is shown. After 26
        // showings, which is tick 52 or about 5.2 s, it reaches 77 and ends the run. The frame
        // just built is thrown away.
        if (copter1[13].Length > 76 || copter2[13].Length > 76)
        {
            textToPrint = string.Empty;
            donePrinting = true;
            enabled = false;
        }
    }
}
