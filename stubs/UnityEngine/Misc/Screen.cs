// Stand-in for Unity's Screen, Resolution, QualitySettings and SystemInfo: values kept in memory
// (a 1920x1080 display at 96 dpi, full screen; quality levels Low, Medium, High, starting at High). Screen.Reset puts
// them (and the rest of the misc stand-ins' state: trigger contacts, animators and particles seen, audio history)
// back to the start, for a fresh run in the same process.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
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

        /// <summary>The display's mode: the window's size in full screen, the desktop's otherwise.</summary>
        public static Resolution currentResolution => full
            ? new Resolution { width = w, height = h, refreshRate = RefreshRate }
            : new Resolution { width = DisplayWidth, height = DisplayHeight, refreshRate = RefreshRate };

        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen, 0);
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            if (width > 0) w = width;
            if (height > 0) h = height;
            full = fullscreen;
        }

        /// <summary>Back to the start values; also resets the other misc stand-ins' state.</summary>
        internal static void Reset()
        {
            w = DisplayWidth; h = DisplayHeight; full = true; screenDpi = 96;
            QualitySettings.Reset();
            Physics2D.Reset();
            Animator.Reset();
            ParticleSystem.Reset();
            AudioSource.Reset();
        }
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

        internal static void Reset() { level = levelNames.Length - 1; }
    }

    public static class SystemInfo
    {
        public static int systemMemorySize => 8192;
        public static int graphicsMemorySize => 2048;
    }
}
