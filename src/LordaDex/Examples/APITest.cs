using LordaDex.Screenshot;
using UnityEngine;

namespace LordaDex.Examples
{
    /// <summary>
    /// Two hotkeys with identical options; only the capture mode differs between them.
    /// </summary>
    public class APITest : MonoBehaviour
    {
        // Screenshot options
        public int m_Width = 800;
        public int m_Height = 600;
        public int m_Scale = 1;
        public string m_Fullpath = string.Empty;

        public KeyCode m_ShortcutA = KeyCode.F6;
        public KeyCode m_ShortcutB = KeyCode.F7;

        /// <summary>
        /// Both keys are checked independently, so pressing both in one frame saves two
        /// screenshots.
        /// </summary>
        void Update()
        {
            // Take a screenshot when pressing the first key
            if (Input.GetKeyDown(m_ShortcutA))
            {
                // The taker is looked up on every press rather than cached, so one added to the
                // scene later is still found.
                ScreenshotTaker taker = FindObjectOfType<ScreenshotTaker>();        // Get access to the screenshot taker

                // Capture mode: resize the game view to the target resolution.
                taker.CaptureScreenshot(
                    m_Width, 
                    m_Height, 
                    m_Scale,                // Set the output resolution (width, height, scale)
                    m_Fullpath,             // Path to the saved file, empty for default
                    ScreenshotTaker.CaptureMode.GAMEVIEW_RESIZING,
                    8,                      // Anti-aliasing of the render texture
                    true,                   // Keep the alpha of the images
                    TextureExporter.ImageFormat.PNG,       // Format of the saved file
                    100,                    // Quality of the file (only for JPEG)
                    ScreenshotTaker.ColorFormat.RGB,    // Color format
                    false                   // Unity UI are included
                );
            }

            // Take a screenshot when pressing the second key
            if (Input.GetKeyDown(m_ShortcutB))
            {
                ScreenshotTaker taker = FindObjectOfType<ScreenshotTaker>();        // Get access to the screenshot taker

                // Capture mode: render into a texture instead of resizing the game view.
                taker.CaptureScreenshot(
                    m_Width, 
                    m_Height, 
                    m_Scale,                // Set the output resolution (width, height, scale)
                    m_Fullpath,             // Path to the saved file, empty for default
                    ScreenshotTaker.CaptureMode.RENDER_TO_TEXTURE,
                    8,                      // Anti-aliasing of the render texture
                    true,                   // Keep the alpha of the images
                    TextureExporter.ImageFormat.PNG,       // Format of the saved file
                    100,                    // Quality of the file (only for JPEG)
                    ScreenshotTaker.ColorFormat.RGB,    // Color format
                    false                   // Unity UI are included
                );
            }
        }
    }
}
