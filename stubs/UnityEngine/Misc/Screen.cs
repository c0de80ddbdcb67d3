// Stand-in for Unity's Screen, Resolution, FullScreenMode, QualitySettings and SystemInfo: values kept in memory
// (a 1920x1080 display at 96 dpi, full screen; quality levels Low, Medium, High, starting at High). Screen.Reset puts
// them (and the rest of the misc stand-ins' state: trigger contacts, animators and particles seen, audio history)
// back to the start, for a fresh run in the same process.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => string.Format("{0} x {1} @ {2}Hz", width, height, refreshRate);
    }

    public static class Screen
    {
        private const int DisplayWidth = 1920, DisplayHeight = 1080, RefreshRate = 60;
        private static int w = DisplayWidth, h = DisplayHeight;
        private static bool full = true;
        private static float screenDpi = 96;

        public static int width => w;
        public static int height => h;
        public static float dpi => screenDpi;
        public static bool fullScreen { get => full; set => full = value; }
        public static FullScreenMode fullScreenMode
        {
            get => full ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
            set => full = value != FullScreenMode.Windowed;
        }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>The display's mode: the window's size in full screen, the desktop's otherwise.</summary>
        public static Resolution currentResolution => full
            ? new Resolution { width = w, height = h, refreshRate = RefreshRate }
            : new Resolution { width = DisplayWidth, height = DisplayHeight, refreshRate = RefreshRate };

        /// <summary>The display's modes, smallest first.</summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1024, height = 768, refreshRate = RefreshRate },
            new Resolution { width = 1280, height = 720, refreshRate = RefreshRate },
            new Resolution { width = 1366, height = 768, refreshRate = RefreshRate },
            new Resolution { width = 1600, height = 900, refreshRate = RefreshRate },
            new Resolution { width = 1920, height = 1080, refreshRate = RefreshRate },
        };

        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen, 0);
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            if (width > 0) w = width;
            if (height > 0) h = height;
            full = fullscreen;
        }
        public static void SetResolution(int width, int height, FullScreenMode mode, int preferredRefreshRate = 0) =>
            SetResolution(width, height, mode != FullScreenMode.Windowed, preferredRefreshRate);

        /// <summary>Host: the dpi the game sees.</summary>
        public static void SetDpi(float value) { screenDpi = value; }

        /// <summary>Back to the start values; also resets the other misc stand-ins' state.</summary>
        internal static void Reset()
        {
            w = DisplayWidth; h = DisplayHeight; full = true; screenDpi = 96;
            orientation = ScreenOrientation.LandscapeLeft;
            QualitySettings.Reset();
            Physics2D.Reset();
            Animator.Reset();
            ParticleSystem.Reset();
            AudioSource.Reset();
        }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class QualitySettings
    {
        private static readonly string[] levelNames = { "Low", "Medium", "High" };
        private static int level = levelNames.Length - 1;

        public static string[] names => (string[])levelNames.Clone();
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = Math.Max(0, Math.Min(index, levelNames.Length - 1));
        }
        public static void IncreaseLevel(bool applyExpensiveChanges = false) => SetQualityLevel(level + 1);
        public static void DecreaseLevel(bool applyExpensiveChanges = false) => SetQualityLevel(level - 1);
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }

        internal static void Reset() { level = levelNames.Length - 1; vSyncCount = 1; antiAliasing = 0; }
    }

    public static class SystemInfo
    {
        public static int systemMemorySize => 8192;
        public static int graphicsMemorySize => 2048;
        public static string deviceModel => "Stand-in PC";
        public static string deviceName => Environment.MachineName;
        public static string deviceUniqueIdentifier => "00000000000000000000000000000000";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => "Stand-in CPU";
        public static string graphicsDeviceName => "Stand-in GPU";
        public static int maxTextureSize => 16384;
    }
}
