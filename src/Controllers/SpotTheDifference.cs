/*
 * Runs a spot-the-difference mini game. Two copies of a scene prefab are placed under two cameras
 * that share one random offset, and a set number of items that sit fully inside the left camera's
 * clipped view are each left active on one side only. A click is mapped from each panel into its
 * camera's world space and tested against box colliders added to the selected items. A hit plays
 * found effects in both scenes, drops the item from the list and starts the found animation of its
 * active copy; completion is checked when that animation ends and the list is empty. An idle
 * timer, restarted on fade-in, on each click and when a hint ends, shows one hint effect at a
 * time, cycling through the remaining items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameKit.Collections;
using GameKit.Misc;
using RoadTrip2017.Game;
using RoadTrip2017.Views;
using UnityEngine;
using Random = UnityEngine.Random;

namespace RoadTrip2017.Controllers
{
    public class SpotTheDifference : MiniGameBase
    {
        [SerializeField] private Views.SpotTheDifference stdView;
        [SerializeField] private Game.Scene scenePrefab;
        [SerializeField] private Camera leftCamera;
        [SerializeField] private Camera rightCamera;
        [SerializeField] private RectTransform leftSide;
        [SerializeField] private RectTransform rightSide;
        [SerializeField] private SpotTheDifferenceCursorRegion spotTheDifferenceCursorRegion;
        [SerializeField] private GameObject foundFx;
        [SerializeField] private GameObject hintEffect;
        [SerializeField] private Vector2 offset;
        [SerializeField] private Vector2 clip;
        [SerializeField] private bool hideOtherItems;
        [SerializeField] private float hintInactiveTimer;
        [SerializeField] private SceneLevelInfo.SpotTheDifferenceInfo stdInfo;
        [SerializeField] private bool showCheats;

        /// <summary>
        /// The items still to find, one per chosen id, each being the copy left active on its side;
        /// a click removes its entry, and the game counts as complete once the list is empty.
        /// </summary>
        private readonly List<Item> selectedItems = new List<Item>();
        /// <summary>
        /// Copies whose found animation is playing, kept so OnPause can pause them; OnFoundComplete
        /// removes each one when its animation ends.
        /// </summary>
        private readonly HashSet<Item> activeItems = new HashSet<Item>();
        /// <summary>
        /// Rotating position for the next hint; it is post-incremented on each hint and wraps to 0
        /// once it passes the end, so finding items can shift which item comes next.
        /// </summary>
        private int hintIndex;
        private Coroutine inactiveTimerCoroutine;
        private Coroutine showHintCoroutine;
        private Game.Scene leftScene;
        private Game.Scene rightScene;
        /// <summary>
        /// The single live hint effect; while it is set, no new hint starts until its DestroyEvent
        /// or OnPause clears it.
        /// </summary>
        private GameObject hintFx;
        private float top;
        private float bottom;
        private float left;
        private float right;

        /// <summary>
        /// Example: with three items left and hintIndex 3, the index wraps to 0, item 0 is hinted
        /// and hintIndex becomes 1.
        /// </summary>
        private void ShowHint()
        {
            if (hintEffect == null)
            {
                return;
            }

            if (!selectedItems.Any())
            {
                return;
            }

            if (hintIndex >= selectedItems.Count)
            {
                hintIndex = 0;
            }

            ShowHint(selectedItems[hintIndex++]);
        }

        /// <summary>
        /// The effect is parented to the item's own parent at the item's local position, so it
        /// lands on the item; the hint_ prefix plus the item name lets KillItemHint find it again
        /// by name suffix.
        /// </summary>
        private void ShowHint(Item item)
        {
            if (hintFx != null)
            {
                return;
            }

            hintFx = Instantiate(hintEffect, item.transform.localPosition, Quaternion.identity);
            hintFx.transform.SetParent(item.transform.parent, false);
            hintFx.name = string.Format("hint_{0}", item.name);
            hintFx.GetComponent<ParticleHelper>().DestroyEvent += OnHintFxDestroyed;
        }

        /// <summary>
        /// Clearing the slot and restarting the idle timer makes hints keep coming while the player
        /// stays idle.
        /// </summary>
        private void OnHintFxDestroyed(GameObject go)
        {
            hintFx = null;
            go.GetComponent<ParticleHelper>().DestroyEvent -= OnHintFxDestroyed;
            CheckForHint();
        }

        /// <summary>
        /// The scene prefab comes from gameManager when there is one, otherwise from the serialized
        /// field; stdInfo is replaced by the cached level data for that scene name when a cache is
        /// present.
        /// </summary>
        public void Start()
        {
            if (gameManager != null)
            {
                scenePrefab = gameManager.GetScenePrefabForMiniGame();
            }

            sceneName = scenePrefab.name;
            if (cachedSceneLevels != null)
            {
                stdInfo = cachedSceneLevels.GetSpotTheDifferenceInfo(sceneName, stdInfo);
            }

            // Viewport bounds used by the on-screen test, with the clip size taken as a fraction
            // of the left panel. For example, a clip of (100, 50) on an 800x400 panel gives left
            // 0.125, right 0.875, bottom 0.125 and top 0.875.
            left = clip.x / leftSide.sizeDelta.x;
            right = 1 - left;
            bottom = clip.y / leftSide.sizeDelta.y;
            top = 1 - bottom;

            // Scenes must exist and the cameras must be moved before SetupItems, because item
            // selection tests visibility through leftCamera.
            SetupLeftAndRightScenes();
            SetupItems();

            // Clearing the listeners first means the hint button calls only OnHintButtonClicked,
            // even if Start runs again.
            stdView.HintButton.onClick.RemoveAllListeners();
            stdView.HintButton.onClick.AddListener(OnHintButtonClicked);
            stdView.ShowRemain(selectedItems.Count, false);

            spotTheDifferenceCursorRegion.ClickedEvent += OnClickedEvent;

            // Hands OnFadeInComplete and OnPause to the base class, so the idle timer starts only
            // after the fade-in.
            Setup(stdView, OnFadeInComplete, OnPause);

            if (debugCheats != null)
            {
                debugCheats.RemoveAllListeners();
                debugCheats.AddListener(KeyCode.C, OnComplete);
            }
        }

        private void OnHintButtonClicked()
        {
            ShowHint();
        }

        protected override void OnFadeInComplete()
        {
            CheckForHint();
            StartSkipTimer();
        }

        /// <summary>
        /// When input is disabled, a visible hint is unsubscribed before it is destroyed, so its
        /// DestroyEvent does not restart the idle timer during the pause.
        /// </summary>
        private void OnPause(bool isInteractable)
        {
            foreach (var item in activeItems)
            {
                item.Pause(!isInteractable);
            }

            SetIsInteractable(isInteractable);
            if (!isInteractable && hintFx != null && hintFx.activeSelf)
            {
                hintFx.GetComponent<ParticleHelper>().DestroyEvent -= OnHintFxDestroyed;
                Destroy(hintFx);
                hintFx = null;
            }
        }

        /// <summary>
        /// Both cameras get the same size and the same random translation, and each scene copy sits
        /// at its camera's x position, so the two views frame the same part of their own copy.
        /// </summary>
        private void SetupLeftAndRightScenes()
        {
            leftCamera.orthographicSize = stdInfo.CameraSize;
            rightCamera.orthographicSize = stdInfo.CameraSize;

            leftScene = Instantiate(scenePrefab, new Vector3(leftCamera.transform.position.x, 0, 0), Quaternion.identity, gameObject.transform.parent);
            rightScene = Instantiate(scenePrefab, new Vector3(rightCamera.transform.position.x, 0, 0), Quaternion.identity, gameObject.transform.parent);

            var moveX = Random.Range(stdInfo.MinX, stdInfo.MaxX);
            var moveY = Random.Range(stdInfo.MinY, stdInfo.MaxY);

            leftCamera.transform.Translate(moveX, moveY, 0);
            rightCamera.transform.Translate(moveX, moveY, 0);
        }

        /// <summary>
        /// Only the min and max corners are tested; both must pass for the item to count as fully
        /// on screen.
        /// </summary>
        private bool GetIsFullyOnScreen(Bounds bounds)
        {
            return GetIsOnScreen(bounds.min) && GetIsOnScreen(bounds.max);
        }

        private bool GetIsOnScreen(Vector3 position)
        {
            var pos = leftCamera.WorldToViewportPoint(position);

            // Example: a viewport point of (0.5, 0.9) with top at 0.875 fails, and so does any
            // point behind the camera (z <= 0).
            var isOnScreen = pos.z > 0 && pos.x > left && pos.x < right && pos.y > bottom && pos.y < top;
            return  isOnScreen;
        }

        /// <summary>
        /// Hides either every item or only the hidden and special ones, then shuffles the ids of
        /// on-screen items and takes NumItemsToFind of them; with 5 wanted and 3 available, only 3
        /// differences are set up.
        /// </summary>
        private void SetupItems()
        {
            leftScene.InitSets();
            rightScene.InitSets();

            if (hideOtherItems)
            {
                HideItems(leftScene.Items);
                HideItems(rightScene.Items);
            }
            else
            {
                HideItems(leftScene.HiddenItems.Cast<Item>());
                HideItems(rightScene.HiddenItems.Cast<Item>());
                HideItems(leftScene.SpecialItems.Cast<Item>());
                HideItems(rightScene.SpecialItems.Cast<Item>());
            }

            var availableItems = GetAvailableItems().Shuffle(random).ToList();
            foreach (var itemId in availableItems.Take(stdInfo.NumItemsToFind))
            {
                // A coin flip picks the side: true shows the item only on the left, false shows it
                // only on the right, and the shown copy is the one recorded.
                var hasItem = Random.value < 0.5f;
                if (hasItem)
                {
                    var leftItem = leftScene.GetItemById(itemId);
                    if (leftItem != null)
                    {
                        leftItem.gameObject.SetActive(true);
                    }

                    var rightItem = rightScene.GetItemById(itemId);
                    if (rightItem != null)
                    {
                        rightItem.gameObject.SetActive(false);
                    }

                    selectedItems.Add(leftItem);
                }
                else
                {
                    var leftItem = leftScene.GetItemById(itemId);
                    if (leftItem != null)
                    {
                        leftItem.gameObject.SetActive(false);
                    }

                    var rightItem = rightScene.GetItemById(itemId);
                    if (rightItem != null)
                    {
                        rightItem.gameObject.SetActive(true);
                    }

                    selectedItems.Add(rightItem);
                }
            }

            // Only selected items get a collider, so clicks on any other item never match in
            // GetItemContainsPosition.
            foreach (var item in selectedItems)
            {
                item.gameObject.AddComponent<BoxCollider2D>();
            }
        }

        private void HideItems(IEnumerable<Item> items)
        {
            foreach (var item in items)
            {
                item.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Names are yielded because they are the ids that GetItemById uses; each item in the left
        /// scene's sets needs a Renderer for its bounds.
        /// </summary>
        private IEnumerable<string> GetAvailableItems()
        {
            var items = leftScene.Sets.SelectMany(set => set.Items);
            foreach (var item in items)
            {
                var isFullyOnScreen = GetIsFullyOnScreen(item.GetComponent<Renderer>().bounds);
                if (isFullyOnScreen)
                {
                    yield return item.name;
                }
            }
        }

        /// <summary>
        /// Restarts the idle countdown; it is skipped once the game is complete or while the object
        /// is inactive, since a coroutine cannot start on an inactive GameObject.
        /// </summary>
        private void CheckForHint()
        {
            if (IsCompleted)
            {
                return;
            }

            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            if (inactiveTimerCoroutine != null)
            {
                StopCoroutine(inactiveTimerCoroutine);
            }

            inactiveTimerCoroutine = StartCoroutine(CheckHintTimer());
        }

        private IEnumerator CheckHintTimer()
        {
            yield return YieldHelpers.Get(hintInactiveTimer);
            yield return YieldHelpers.EndOfFrame;
            ShowHint();
        }

        /// <summary>
        /// Any click resets the idle timer; the left panel is tested first, and the right only when
        /// the left finds nothing, each through its own panel and camera.
        /// </summary>
        private void OnClickedEvent(Vector2 leftScreenPosition, Vector2 rightScreenPosition)
        {
            CheckForHint();

            var leftItem = GetItemFromSide(leftSide, leftCamera, leftScreenPosition);
            if (leftItem != null)
            {
                ShowFound(leftItem);
            }
            else
            {
                var rightItem = GetItemFromSide(rightSide, rightCamera, rightScreenPosition);
                if (rightItem != null)
                {
                    ShowFound(rightItem);
                }
            }
        }

        /// <summary>
        /// The IsCompleted guard makes OnComplete run only once, however many found animations
        /// finish.
        /// </summary>
        public void CheckIsCompleted()
        {
            if (IsCompleted)
            {
                return;
            }

            if (GetIsCompleted())
            {
                OnComplete();
            }
        }

        private void OnComplete()
        {
            IsCompleted = true;
            SetIsInteractable(false);
            stdView.IsInteractable = false;
            spotTheDifferenceCursorRegion.HideCursor();
            // Invoke looks the method up by its name, so renaming ShowPuzzleCompleteDialog would
            // stop the dialog from appearing.
            Invoke("ShowPuzzleCompleteDialog", 2f);
        }

        private bool GetIsCompleted()
        {
            return selectedItems.Count <= 0;
        }

        /// <summary>
        /// Converts a screen point to the panel's local point, then to a normalized 0..1 point
        /// across the panel's rect, then to the side camera's world point; a click at the panel
        /// centre gives (0.5, 0.5), the centre of that camera's view.
        /// </summary>
        private Item GetItemFromSide(RectTransform side, Camera sideCamera, Vector2 screenPosition)
        {
            Vector2 localCursor;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(side, screenPosition, Camera.main, out localCursor);
            var normCursor = Rect.PointToNormalized(side.rect, localCursor);
            var position = sideCamera.ViewportToWorldPoint(normCursor);

            Debug.LogFormat("screenPosition {0} rect {1} normalized {2} position {3}", screenPosition, side.rect, normCursor, position);

            // z is set to 0 for the collider bounds test.
            var item = GetSelectedItem(new Vector3(position.x, position.y));
            if (item != null)
            {
                Debug.LogFormat("item {0} bounds {1}", item.name, item.GetComponent<BoxCollider2D>().bounds);
            }


            return item;
        }

        private void ShowFound(Item item)
        {
            if (foundFx == null)
            {
                return;
            }

            PlaySfx("item_found");

            Debug.LogFormat("item {0} position {1}", item.name, item.transform.localPosition);

            // One found effect goes into each scene at the item's local position, so both panels
            // mark the same spot.
            var leftFx = Instantiate(foundFx, item.transform.localPosition, Quaternion.identity);
            leftFx.transform.SetParent(leftScene.transform, false);
            var rightFx = Instantiate(foundFx, item.transform.localPosition, Quaternion.identity);
            rightFx.transform.SetParent(rightScene.transform, false);

            KillItemHint(item);

            // The item leaves the list before RemoveItems runs, so the remain count shown next
            // already excludes it.
            selectedItems.Remove(item);

            RemoveItems(item.name);
            stdView.ShowRemain(selectedItems.Count, true);
        }

        /// <summary>
        /// Speeds up any hint particles named after the item so a running hint finishes quickly;
        /// its DestroyEvent then clears hintFx.
        /// </summary>
        private void KillItemHint(Item item)
        {
            foreach (var particle in leftScene.GetComponentsInChildren<ParticleHelper>().Where(helper => helper.name.EndsWith(item.name)))
            {
                particle.SetPlaybackSpeed(3f);
            }

            foreach (var particle in rightScene.GetComponentsInChildren<ParticleHelper>().Where(helper => helper.name.EndsWith(item.name)))
            {
                particle.SetPlaybackSpeed(3f);
            }
        }

        /// <summary>
        /// Only a copy that is active starts its found animation and is tracked, which for a
        /// selected id is the side that shows it.
        /// </summary>
        private void RemoveItems(string itemName)
        {
            var leftItem = leftScene.GetItemById(itemName);
            if (leftItem != null && leftItem.gameObject.activeInHierarchy)
            {
                leftItem.ShowFound(OnFoundComplete);
                activeItems.Add(leftItem);
            }

            var rightItem = rightScene.GetItemById(itemName);
            if (rightItem != null && rightItem.gameObject.activeInHierarchy)
            {
                rightItem.ShowFound(OnFoundComplete);
                activeItems.Add(rightItem);
            }
        }

        /// <summary>
        /// Completion waits until the found animation has finished, not until the click.
        /// </summary>
        private void OnFoundComplete(ItemBase itemBase)
        {
            activeItems.Remove(itemBase.GetComponent<Item>());
            CheckIsCompleted();
        }

        private Item GetSelectedItem(Vector3 position)
        {
            return selectedItems.FirstOrDefault(item => GetItemContainsPosition(position, item));
        }

        /// <summary>
        /// Null or inactive items never match, nor do items that have no BoxCollider2D.
        /// </summary>
        private static bool GetItemContainsPosition(Vector3 position, Item item)
        {
            if (item == null)
            {
                return false;
            }

            if (! item.gameObject.activeInHierarchy)
            {
                return false;
            }

            var boxCollider2D = item.GetComponent<BoxCollider2D>();
            return boxCollider2D != null && boxCollider2D.bounds.Contains(position);
        }

        private void SetIsInteractable(bool isInteractable)
        {
            stdView.IsInteractable = isInteractable;
            spotTheDifferenceCursorRegion.gameObject.SetActive(isInteractable);
        }
    }
}
