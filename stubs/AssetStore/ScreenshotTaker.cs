// Stand-in for the LordaDex.Screenshot asset (ScreenshotTaker, TextureExporter): nothing is rendered or saved; the
// capture that was asked for (size, path, format and options) is logged through Debug.Log.
using System;
using System.IO;
using UnityEngine;

namespace LordaDex.Screenshot
{
    public class TextureExporter
    {
        public enum ImageFormat { PNG }
    }

    public class ScreenshotTaker : MonoBehaviour
    {
        public enum CaptureMode { GAMEVIEW_RESIZING, RENDER_TO_TEXTURE }
        public enum ColorFormat { RGB }

        /// <summary>How many captures were asked for; for the host and tests.</summary>
        public int captureCount { get; private set; }

        /// <summary>Logs "ScreenshotTaker capture WIDTHxHEIGHT to PATH as FORMAT (...)"; an empty path names a default file.</summary>
        public void CaptureScreenshot(int width, int height, int scale, string fullpath, CaptureMode captureMode,
            int antiAliasing, bool captureGameUI, TextureExporter.ImageFormat imageFormat, int JPGQuality,
            ColorFormat colorFormat, bool recomputeAlphaLayer)
        {
            captureCount++;
            var path = string.IsNullOrEmpty(fullpath)
                ? Path.Combine(Application.persistentDataPath, "Screenshots", "screenshot_" + captureCount + ".png")
                : fullpath;
            Debug.Log(string.Format(
                "ScreenshotTaker capture {0}x{1} to {2} as {3} (mode {4}, anti-aliasing {5}, game UI {6}, quality {7}, {8}, recompute alpha {9})",
                width * Math.Max(1, scale), height * Math.Max(1, scale), path, imageFormat, captureMode, antiAliasing,
                captureGameUI, JPGQuality, colorFormat, recomputeAlphaLayer));
        }
    }
}
