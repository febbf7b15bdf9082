// The example host: starts the game in MenuScene as Unity would and runs the player loop. Each typed line is
// input: the name of a button clicks it, the name of a Rewired action presses it for one frame, "<Action> <value>"
// sets an axis until it is set again, "hold <Action>" / "release <Action>" hold and let go of a button. "wait N"
// runs N seconds, "quit", the Quit button or the end of input stops. After each line it prints the scene, its
// buttons and the texts on screen that changed.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Engine.Reset(args.Length > 0 ? args[0] : null);
            Scenes.Register();
            SceneManager.LoadScene(Scenes.Menu);
            Engine.Run(1f);
            PrintState();

            for (string line; (line = Console.ReadLine()) != null;)
            {
                line = line.Trim();
                if (line == "quit") break;
                if (line.StartsWith("wait ") && float.TryParse(line.Substring(5), out float seconds)) Engine.Run(seconds);
                else if (line.StartsWith("hold ")) Rewired.ReInput.HoldButton(line.Substring(5).Trim());
                else if (line.StartsWith("release ")) Rewired.ReInput.ReleaseButton(line.Substring(8).Trim());
                else if (line.Length > 0 && !Scenes.Click(line))
                {
                    int space = line.LastIndexOf(' ');
                    if (space > 0 && float.TryParse(line.Substring(space + 1), out float value)) Rewired.ReInput.SetAxis(line.Substring(0, space).TrimEnd(), value);
                    else Scenes.Press(line);
                }
                Engine.Run(0.5f);
                PrintState();
                if (Application.quitRequested) break;
            }
        }

        static readonly Dictionary<TMP_Text, string> shown = new Dictionary<TMP_Text, string>();

        /// <summary>The scene, its buttons, and the texts on screen that are new since the last line.</summary>
        static void PrintState()
        {
            string buttons = string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>()
                .Where(b => b.IsInteractable()).Select(b => b.name).Distinct());
            Console.WriteLine("[" + SceneManager.GetActiveScene().name + "] buttons: " + buttons);
            foreach (TMP_Text text in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
                if (!shown.TryGetValue(text, out string before) || before != text.text)
                {
                    shown[text] = text.text;
                    Console.WriteLine("  " + text.name + ": " + text.text);
                }
        }
    }
}
