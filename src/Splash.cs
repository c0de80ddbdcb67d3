/*
 * Runs the splash scene: shows each publisher image listed in Config one after another with a
 * cross-fade between them, then loads the "main" scene additively and plays the developer-to-title
 * sequence before unloading "splash". Start launches LoadPublisherScreens, which drives
 * LoadPublisherScreen for each image, and that calls BuildFillSizes to add letterbox bars. The
 * sceneLoaded event starts ShowSplashThenTitle once. That coroutine waits on isPubGroupRunning,
 * the flag the two coroutines share, so the title sequence cannot begin while publisher screens
 * are still showing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using DG.Tweening;
using GameKit.Misc;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace RoadTrip2017
{
    public class Splash : MonoBehaviour
    {
        static readonly ILogger log = Debug.unityLogger;

        /// <summary>
        /// True from the start of the publisher loop until the last screen has faded out;
        /// ShowSplashThenTitle polls it every frame.
        /// </summary>
        private bool isPubGroupRunning;
        /// <summary>
        /// The publisher screen instance on display, null until the first one is created; each new
        /// screen replaces it and the previous one is destroyed after the cross-fade.
        /// </summary>
        private CanvasGroup pubGroup;
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private float delay;
        [SerializeField]
        private CanvasGroup devGroup;
        /// <summary>
        /// Length of each fade into view, and also of the fade that takes the last publisher screen
        /// away.
        /// </summary>
        [SerializeField]
        private float fadeIn;
        [SerializeField]
        private float fadeOut;
        [SerializeField]
        private TextMeshProUGUI loading;
        [SerializeField]
        private Image alrovia;
        /// <summary>
        /// Needs at least one child with an Image for the picture; its own Image, if it has one,
        /// takes the background color.
        /// </summary>
        [SerializeField]
        private CanvasGroup pubGroupPrefab;
        [SerializeField]
        private float titleDelay;
        [SerializeField]
        private Image titleLogo;

        public void Start()
        {
            log.LogFormat(LogType.Log, "RAM {0} V-RAM {1}", SystemInfo.systemMemorySize, SystemInfo.graphicsMemorySize);
            log.LogFormat(LogType.Log, "Screen {0} x {1} full screen {2} graphics quality {3}", Screen.width, Screen.height, Screen.fullScreen, QualitySettings.names[QualitySettings.GetQualityLevel()]);

            // The title starts fully transparent so the sequence can fade it in.
            Color color = new Color(1, 1, 1, 0);
            titleLogo.color = color;

            // Removing before adding keeps a single subscription of this handler even if Start
            // runs again.
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
            
            StartCoroutine(LoadPublisherScreens());
        }

        IEnumerator LoadPublisherScreens()
        {
            // Without a Config there are no publisher screens, so main loads at once and the flag
            // stays false, letting the title sequence start as soon as main has loaded.
            if (Config.Instance == null)
            {
                SceneManager.LoadSceneAsync("main", LoadSceneMode.Additive);
                yield break;
            }

            isPubGroupRunning = true;

            // The developer group stays hidden while publisher screens show.
            devGroup.alpha = 0;

            List<Config.SplashInfo> splashInfos = Config.Instance.SplashInfos;
            if (splashInfos != null)
            {
                string rootPath = Config.GetPath();
                foreach (Config.SplashInfo splashInfo in splashInfos)
                {
                    // Backslashes become forward slashes so Windows-style paths in the config
                    // resolve on any platform; the path is taken relative to Config.GetPath().
                    string imagePath = splashInfo.ImagePath.Replace("\\", "/");
                    string fileName = Path.GetFullPath(Path.Combine(rootPath, imagePath));
                    bool exists = File.Exists(fileName);
                    log.LogFormat(LogType.Log, "{0} exists {1}", fileName, exists);
                    // A missing file is only logged and skipped, so a list whose files are all
                    // missing shows no publisher screen.
                    if (exists)
                    {
                        // Yielding the nested coroutine shows the screens one at a time in list
                        // order.
                        yield return LoadPublisherScreen(fileName, splashInfo);
                    }
                }
            }

            // Made visible underneath before the last publisher screen fades out, so the developer
            // group shows through it.
            devGroup.alpha = 1;

            // fade out publisher screen
            if (pubGroup != null)
            {
                Tweener doFade = pubGroup.DOFade(0, fadeIn);
                yield return doFade.WaitForCompletion();
            }

            log.LogFormat(LogType.Log, "done");

            // Cleared before main is requested; OnSceneLoaded, and with it the title sequence,
            // only starts once main has loaded.
            isPubGroupRunning = false;
            SceneManager.LoadSceneAsync("main", LoadSceneMode.Additive);
        }

        IEnumerator LoadPublisherScreen(string fileName, Config.SplashInfo splashInfo)
        {
            log.LogFormat(LogType.Log, "loading... {0}", fileName);

            // Kept so the new screen can fade in over it and the old one can be destroyed
            // afterwards.
            CanvasGroup previousGroup = pubGroup;

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            pubGroup = Instantiate(pubGroupPrefab, canvasGroup.transform);
            pubGroup.name = Path.GetFileNameWithoutExtension(fileName);

            // The first screen appears at the prefab's alpha without a fade; later ones start
            // transparent for the cross-fade.
            if (previousGroup != null)
            {
                pubGroup.alpha = 0;
            }

            // The 2x2 size is only a starting size; LoadImage resizes the texture to the decoded
            // image.
            var texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(fileName));
            texture.Apply();

            log.LogFormat(LogType.Log, "loaded {0} {1} x {2}, elapsed {3:00}:{4:00}.{5:00}", fileName, texture.width, texture.height, stopwatch.Elapsed.Minutes, stopwatch.Elapsed.Seconds, stopwatch.Elapsed.Milliseconds / 10);

            Image image = pubGroup.transform.GetChild(0).GetComponent<Image>();
            if (image != null)
            {
                // The centered pivot and preserveAspect keep the picture undistorted in the
                // middle; BuildFillSizes covers the margins left around it.
                image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                image.preserveAspect = true;
                image.color = Color.white;
            }

            Image background = pubGroup.GetComponent<Image>();
            if (background != null)
            {
                background.color = splashInfo.BackgroundColor;
            }

            BuildFillSizes(pubGroup.transform, new Vector2(texture.width, texture.height), splashInfo.BackgroundColor);

            // The loading text is hidden as soon as the first screen is ready.
            loading.gameObject.SetActive(false);

            stopwatch.Stop();
            log.LogFormat(LogType.Log, "elapsed {0:00}:{1:00}.{2:00}", stopwatch.Elapsed.Minutes, stopwatch.Elapsed.Seconds, stopwatch.Elapsed.Milliseconds / 10);

            // fade in new publisher screen over the previous one
            if (previousGroup != null)
            {
                Tweener doFade = pubGroup.DOFade(1, fadeIn);
                yield return doFade.WaitForCompletion();

                Destroy(previousGroup.gameObject);
            }

            // Holds the screen for splashInfo.Duration before the caller moves on to the next
            // entry.
            yield return YieldHelpers.Get(splashInfo.Duration);
        }

        /// <summary>
        /// Finds the scale that fits the image inside the canvas and adds two bars in the
        /// background color over the unused margins. For example, a 1920x1080 canvas and a
        /// 1000x1000 image give aspects 1.78 and 1, so the scale is 1080 / 1000 = 1.08, the image
        /// spans 1080 wide and each side bar is (1920 - 1080) * 0.5 = 420 wide.
        /// </summary>
        void BuildFillSizes(Transform parent, Vector2 imageSize, Color backgroundColor)
        {
            float scale;

            // The canvas group's sizeDelta is taken as the screen size.
            Vector2 screenSize = canvasGroup.GetComponent<RectTransform>().sizeDelta;

            float screenAspectRatio = screenSize.x / screenSize.y;
            float imageAspectRatio = imageSize.x / imageSize.y;

            if (screenAspectRatio > imageAspectRatio)
            {
                // left and right bars
                scale = screenSize.y / imageSize.y;
            }
            else
            {
                // top and bottom bars
                scale = screenSize.x / imageSize.x;
            }

            log.LogFormat(LogType.Log, "screenAspectRatio {0} imageAspectRatio {1} scale {2}", screenAspectRatio, imageAspectRatio, scale);

            // Equal aspects leave no margin, so no bars are built.
            if (Mathf.Approximately(screenAspectRatio, imageAspectRatio))
            {
                return;
            }

            if (screenAspectRatio > imageAspectRatio)
            {
                float width = (screenSize.x - scale * imageSize.x) * 0.5f;
                BuildLeftAndRight(parent, width, backgroundColor, true);
                BuildLeftAndRight(parent, width, backgroundColor, false);
            }
            else
            {
                float height = (screenSize.y - scale * imageSize.y) * 0.5f;
                BuildTopAndBottom(parent, height, backgroundColor, true);
                BuildTopAndBottom(parent, height, backgroundColor, false);
            }
        }

        /// <summary>
        /// Builds a bar that stretches across the full width along the top or bottom edge.
        /// </summary>
        void BuildTopAndBottom(Transform parent, float height, Color backgroundColor, bool isTop)
        {
            GameObject topOrBottom = new GameObject(isTop ? "top" : "bottom", typeof(Image));
            // SetParent keeps the world transform here, so the scale is reset to one afterwards to
            // match the parent.
            topOrBottom.transform.SetParent(parent);

            Image topOrBottomImage = topOrBottom.GetComponent<Image>();
            topOrBottomImage.color = backgroundColor;

            RectTransform topOrBottomRectTransform = topOrBottom.GetComponent<RectTransform>();
            topOrBottomRectTransform.localScale = Vector3.one;
            if (isTop)
            {
                topOrBottomRectTransform.anchorMin = new Vector2(0, 1);
                topOrBottomRectTransform.anchorMax = new Vector2(1, 1);
            }
            else
            {
                topOrBottomRectTransform.anchorMin = new Vector2(0, 0);
                topOrBottomRectTransform.anchorMax = new Vector2(1, 0);
            }
            topOrBottomRectTransform.sizeDelta = new Vector2(0, height);
            // The bar's pivot is centered, so shifting it by half its height keeps it inside the
            // edge; for example, a top bar of height 420 gets y = -210 and spans from the edge
            // down 420 units.
            topOrBottomRectTransform.anchoredPosition = new Vector2(0, 0.5f * (isTop ? -height : height));
        }

        void BuildLeftAndRight(Transform parent, float width, Color backgroundColor, bool isLeft)
        {
            GameObject leftOrRight = new GameObject(isLeft ? "left" : "right", typeof(Image));
            leftOrRight.transform.SetParent(parent);

            Image image = leftOrRight.GetComponent<Image>();
            image.color = backgroundColor;

            RectTransform rectTransform = leftOrRight.GetComponent<RectTransform>();
            rectTransform.localScale = Vector3.one;
            if (isLeft)
            {
                rectTransform.anchorMin = new Vector2(0, 0);
                rectTransform.anchorMax = new Vector2(0, 1);
            }
            else
            {
                rectTransform.anchorMin = new Vector2(1, 0);
                rectTransform.anchorMax = new Vector2(1, 1);
            }
            rectTransform.sizeDelta = new Vector2(width, 0);
            // As with the top and bottom bars, shifting by half the width inward places the bar
            // inside the left or right edge.
            rectTransform.anchoredPosition = new Vector2(0.5f * (isLeft ? width : -width), 0);
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode sceneMode)
        {
            // Unsubscribing first means only the first scene load after Start triggers the title
            // sequence.
            SceneManager.sceneLoaded -= OnSceneLoaded;
            StartCoroutine(ShowSplashThenTitle());
        }

        IEnumerator ShowSplashThenTitle()
        {
            log.LogFormat(LogType.Log, "ShowSplashThenTitle isPubGroupRunning {0}", isPubGroupRunning);

            // Waits for the publisher loop to finish, checking once per frame.
            while (isPubGroupRunning)
            {
                yield return YieldHelpers.EndOfFrame;
            }

            log.LogFormat(LogType.Log, "starting sequence...");

            loading.gameObject.SetActive(false);

            // Waits delay, fades the developer group out, pauses, fades the title in, pauses
            // again, then fades the whole splash canvas out over fadeOut.
            Sequence sequence = DOTween.Sequence();
            sequence.AppendInterval(delay);
            sequence.Append(devGroup.DOFade(0, fadeIn));
            sequence.AppendInterval(titleDelay);
            sequence.Append(titleLogo.DOFade(1, fadeIn));
            sequence.AppendInterval(titleDelay);
            sequence.Append(canvasGroup.DOFade(0, fadeOut));

            yield return sequence.WaitForCompletion();

            log.LogFormat(LogType.Log, "unload splash...");

            // Because main was loaded additively, unloading splash leaves main running.
            SceneManager.UnloadSceneAsync("splash");
        }
    }
}
