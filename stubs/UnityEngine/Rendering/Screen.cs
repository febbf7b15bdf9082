// Stand-in for Unity's Screen, Resolution, FullScreenMode, Cursor, CursorLockMode and QualitySettings:
// no window; they keep what is set (screen 1920x1080 full-screen window at the start).
namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        static readonly Resolution[] available =
        {
            new Resolution { width = 1280, height = 720 }, new Resolution { width = 1366, height = 768 },
            new Resolution { width = 1600, height = 900 }, new Resolution { width = 1920, height = 1080 },
        };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set
            {
                if (value == fullScreen) return;
                fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
            }
        }
        /// <summary>
        /// Gives the window's own size even when windowed, whereas Unity reports the desktop's
        /// resolution in windowed mode.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        /// <summary>The sizes the display offers, smallest first.</summary>
        public static Resolution[] resolutions => (Resolution[])available.Clone();

        // Called by the stand-in engine's Reset: the screen, cursor and quality of a fresh start.
        internal static void Reset()
        {
            width = 1920; height = 1080;
            fullScreenMode = FullScreenMode.FullScreenWindow;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            QualitySettings.vSyncCount = 1;
            QualitySettings.SetQualityLevel(0);
        }

        /// <summary>
        /// The new size and mode take effect at once in this stub; Unity switches only when the
        /// current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }
        public static void SetResolution(int width, int height, bool fullscreen)
            => SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
    }

    public static class QualitySettings
    {
        static int level;
        public static int vSyncCount { get; set; } = 1;
        public static int GetQualityLevel() => level;
        /// <summary>
        /// The second argument is ignored here.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;
    }
}
