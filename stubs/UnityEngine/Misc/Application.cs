// Stand-in for Unity's Application: the game's folders (persistent data set by the host, streaming assets
// beside the running assembly), version strings, and Quit, which only records that it was asked for.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13 }

    public static class Application
    {
        static string persistentPath = Path.Combine(Path.GetTempPath(), "UnityStandIn", "PersistentData");

        /// <summary>Host hook: the folder for saves and PlayerPrefs (each test can have its own).</summary>
        public static void SetPersistentDataPath(string path) => persistentPath = Path.GetFullPath(path);

        /// <summary>Host hook: true once Quit has been called.</summary>
        public static bool quitRequested;

        /// <summary>The folder exists, as in Unity.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(persistentPath);
                return persistentPath;
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string dataPath => AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static string version => "1.0";
        public static string unityVersion => "2021.3.0f1";

        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer
            : RuntimePlatform.LinuxPlayer;

        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        public static void Quit()
        {
            quitRequested = true;
            Debug.Log("Application.Quit was called");
        }
    }
}
