/*
 * Makes a ScrollRect snap horizontally between pages that are each one viewport wide. Setup widens
 * the content container to viewport width times page count and lays out its children with a
 * distribution routine. It then steps horizontalNormalizedPosition through every page, recording
 * the container's local position for each in positions. Drag handlers note where a drag began and
 * count frames; when the drag ends, a quick, long drag moves one page and any other drag snaps to
 * the nearest recorded position. Update eases the container toward lerpTarget and keeps the
 * pagination toggles and prev/next buttons in step, so Setup must run before any drag or
 * navigation call.
 */
using System;
using System.Collections.Generic;
using RoadTrip2017.Audio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
namespace RoadTrip2017.UI
{
	[RequireComponent(typeof(ScrollRect))]
	public class HorizontalScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
	{
		private const int startingScreen = 1;
		/// <summary>
		/// Most Update frames a drag may last and still count as a fast swipe, about half a second
		/// at 60 fps.
		/// </summary>
		private const int fastSwipeTarget = 30;

		/// <summary>
		/// Content offsetMax.x truncated to int, read at the end of Setup; CurrentScreen divides
		/// the content's left offset by it.
		/// </summary>
		private int containerSize;
		/// <summary>
		/// Page under the container when the drag began; the swipe commands step from this page,
		/// not from the live position.
		/// </summary>
		private int currentScreen;
		private RectTransform screensContainer;
		private ScrollRect scrollRect;
		private Vector3 startPosition;
		private bool fastSwipe;
		private int fastSwipeCounter;
		private int screens;
		private bool fastSwipeTimer;
		/// <summary>
		/// While true, Update eases the container toward lerpTarget; dragging and arrival clear it.
		/// </summary>
		private bool lerp;
		private Vector3 lerpTarget;
		/// <summary>
		/// Container local position for each page index, filled by Setup in page order.
		/// </summary>
		private List<Vector3> positions;
		/// <summary>
		/// Viewport width, which is also the width of one page.
		/// </summary>
		private float width;

		[Inject(Optional = true)]
		private SfxPlayer sfxPlayer;

		[Tooltip("Button to go to the previous page. (optional)")]
		[SerializeField]
		private Button prevButton;

		[Tooltip("Button to go to the next page. (optional)")]
		[SerializeField]
		private Button nextButton;

		[Tooltip("The gameobject that contains toggles which suggest pagination. (optional)")]
		[SerializeField]
		private GameObject pagination;

		/// <summary>
		/// Stays false from the first OnDrag until OnEndDrag, so OnDrag calls OnBeginDrag only once
		/// per gesture.
		/// </summary>
		private bool startDrag = true;
		[SerializeField]
		private int fastSwipeThreshold = 100;
		[SerializeField]
		private int offset;
		[SerializeField]
		private bool useFastSwipe = true;

		public GameObject Pagination
		{
			get { return pagination; }
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			startPosition = screensContainer.localPosition;
			fastSwipeCounter = 0;
			fastSwipeTimer = true;
			currentScreen = CurrentScreen();
		}

		public void OnDrag(PointerEventData eventData)
		{
			// Dragging cancels any snap in progress so Update does not pull against the pointer.
			lerp = false;
			if (startDrag)
			{
				OnBeginDrag(eventData);
				startDrag = false;
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			startDrag = true;
			if (scrollRect.horizontal)
			{
				if (useFastSwipe)
				{
					fastSwipe = false;
					fastSwipeTimer = false;
					// A fast swipe needs both a short drag and enough travel, e.g. 150 units in 20
					// frames with threshold 100.
					if (fastSwipeCounter <= fastSwipeTarget)
					{
						if (Math.Abs(startPosition.x - screensContainer.localPosition.x) > fastSwipeThreshold)
						{
							fastSwipe = true;
						}
					}
					if (fastSwipe)
					{
						// Start x greater than current x means the content moved left, so the next
						// page comes into view.
						if (startPosition.x - screensContainer.localPosition.x > 0)
						{
							NextScreenCommand();
						}
						else
						{
							PrevScreenCommand();
						}
					}
					else
					{
						// A slow or short drag settles on whichever recorded page position is
						// nearest.
						lerp = true;
						lerpTarget = FindClosestFrom(screensContainer.localPosition);
					}
				}
				else
				{
					lerp = true;
					lerpTarget = FindClosestFrom(screensContainer.localPosition);
				}
			}
		}

		/// <summary>
		/// Treats the children as pairs, one pair per page. For each pair it sets the normalized
		/// position to 1 - index/(screens-1) (with 3 screens: 1, 0.5, 0), reads back the container
		/// x, and places the two children offset units either side of it. Its signature fits the
		/// Action parameter of Setup.
		/// </summary>
		public void DistributePages4Map()
		{
			screensContainer.sizeDelta = new Vector2( width * screens, screensContainer.sizeDelta.y);            

            int paginationIndex = 0;
			for (int i = 0; i < screensContainer.transform.childCount; i += 2)
			{
				scrollRect.horizontalNormalizedPosition = screens > 1 ? 1 - (float)paginationIndex / (screens - 1) : 0;

				RectTransform rtLeft = screensContainer.transform.GetChild(i).gameObject.GetComponent<RectTransform>();
				RectTransform rtRight = screensContainer.transform.GetChild(i + 1).gameObject.GetComponent<RectTransform>();

				rtLeft.anchoredPosition = new Vector2(screensContainer.localPosition.x - offset, rtLeft.anchoredPosition.y);
				rtRight.anchoredPosition = new Vector2(screensContainer.localPosition.x + offset, rtRight.anchoredPosition.y);

				paginationIndex++;
			}
		}

		/// <summary>
		/// Puts one child on each page, centred on that page: with width 400 and 3 screens the
		/// container is 1200 wide, so children land at -400, 0 and 400.
		/// </summary>
		public void DistributePages4Languages()
		{            
			screensContainer.sizeDelta = new Vector2( width * screens, screensContainer.sizeDelta.y);
            

			var halfWidth = width * 0.5f;
			var halfContainerWidth = screensContainer.sizeDelta.x * 0.5f;
			for (var i = 0; i < screensContainer.transform.childCount; ++i)
			{
				var rt = screensContainer.transform.GetChild(i).gameObject.GetComponent<RectTransform>();
                
				rt.anchoredPosition = new Vector2(halfWidth + width * i - halfContainerWidth, rt.anchoredPosition.y);
            }
		}

		/// <summary>
		/// The layout callback runs before positions are sampled, so the sampled positions reflect
		/// the sized and laid-out content.
		/// </summary>
		public void Setup(int numScreens, Action distributionSetup)
		{
			scrollRect = gameObject.GetComponent<ScrollRect>();
			screensContainer = scrollRect.content;
			currentScreen = 0;            

            screens = numScreens;
			enabled = true;
			lerp = false;
			positions = new List<Vector3>();
			width = scrollRect.viewport.rect.width;
			if (screens > 0)
			{
				if (distributionSetup != null)
				{
					distributionSetup();
				}

				// With 3 screens the normalized positions are 0, 0.5 and 1, giving positions[0],
				// [1] and [2].
				for (var i = 0; i < screens; ++i)
				{
					scrollRect.horizontalNormalizedPosition = (float)i / (screens - 1);
					positions.Add(screensContainer.localPosition);
				}
			}

			scrollRect.horizontalNormalizedPosition = 0.0f / (screens - 1);
			// Read after sampling, once the container has its final size.
			containerSize = (int) screensContainer.gameObject.GetComponent<RectTransform>().offsetMax.x;

			if (nextButton != null)
			{
				// Clearing first keeps repeated Setup calls from stacking click handlers.
				nextButton.onClick.RemoveAllListeners();
				nextButton.onClick.AddListener(NextScreen);
			}

			if (prevButton != null)
			{
				prevButton.onClick.RemoveAllListeners();
				prevButton.onClick.AddListener(PreviousScreen);
			}
			ChangeBulletsInfo(CurrentScreen());
		}

		/// <summary>
		/// Same sequence as the other Setup, except each list entry gives how many children sit on
		/// that page and the list length sets the page count.
		/// </summary>
		public void Setup(List<int> pages)
		{
			scrollRect = gameObject.GetComponent<ScrollRect>();
			screensContainer = scrollRect.content;
			currentScreen = 0;

			screens = pages.Count;
			enabled = true;
			lerp = false;
			positions = new List<Vector3>();
			width = scrollRect.viewport.rect.width;
			if (screens > 0)
			{
				DistributePages(pages);

				for (var i = 0; i < screens; ++i)
				{
					scrollRect.horizontalNormalizedPosition = (float)i / (screens - 1);
					positions.Add(screensContainer.localPosition);
				}
			}

			scrollRect.horizontalNormalizedPosition = 0.0f / (screens - 1);
			containerSize = (int) screensContainer.gameObject.GetComponent<RectTransform>().offsetMax.x;

			if (nextButton != null)
			{
				nextButton.onClick.RemoveAllListeners();
				nextButton.onClick.AddListener(NextScreen);
			}

			if (prevButton != null)
			{
				prevButton.onClick.RemoveAllListeners();
				prevButton.onClick.AddListener(PreviousScreen);
			}
			ChangeBulletsInfo(CurrentScreen());
		}

		/// <summary>
		/// Places children in consecutive groups, one group per page, centred within the page with
		/// offset gaps. Every item is assumed to be as wide as child 0. With width 800, childWidth
		/// 100, offset 20 and 3 items, the span is 340 and centres fall at 280, 400 and 520, plus
		/// 800 for each earlier page.
		/// </summary>
		private void DistributePages(List<int> pages)
		{
			screensContainer.sizeDelta = new Vector2( width * screens, screensContainer.sizeDelta.y);
			// clip console warnings by determining width from an existing child that image was initialized width.  
			var childWidth = screensContainer.transform.GetChild(0).gameObject.GetComponent<RectTransform>().rect.width;

			var paginationIndex = 0;
			// Count of children already placed, so each page starts at the next unused child.
			var maxGroupIndex = 0;
			foreach (var numInPage in pages)
			{
				scrollRect.horizontalNormalizedPosition = screens > 1 ? 1 - (float)paginationIndex / (screens - 1) : 0;

				var itemWidthSpan = (childWidth * numInPage) + (offset * (numInPage - 1));
				var xPositionStart = (width - itemWidthSpan) * 0.5f;

				for (var i = 0; i < numInPage; ++i)
				{
					xPositionStart += childWidth * 0.5f;

					var rt = screensContainer.transform.GetChild(i + maxGroupIndex).gameObject
						.GetComponent<RectTransform>();

					rt.anchoredPosition =
						new Vector2(xPositionStart + width * paginationIndex, rt.anchoredPosition.y);

					xPositionStart += childWidth * 0.5f + offset;
				}

				maxGroupIndex += numInPage;
				paginationIndex++;
			}
		}

		/// <summary>
		/// A factor of 7.5 * deltaTime moves about 12.5% of the remaining distance per frame at 60
		/// fps; easing stops within 0.005 units.
		/// </summary>
		public void Update()
		{
			if (lerp)
			{
				screensContainer.localPosition = Vector3.Lerp( screensContainer.localPosition, lerpTarget, 7.5f * Time.deltaTime);
				if (Vector3.Distance( screensContainer.localPosition, lerpTarget) < 0.005f)
				{
					lerp = false;
				}
				

                // Once within 10 units, the page is taken from the live position so the indicators
                // settle on the page actually reached.
                if(Vector3.Distance( screensContainer.localPosition, lerpTarget) < 10f) {
                    ChangeBulletsInfo(CurrentScreen());
                }                
                
			}
			// Frame count used by OnEndDrag to decide whether the drag was fast.
			if (fastSwipeTimer)
			{
				fastSwipeCounter++;
			}
		}

		/// <summary>
		/// Out-of-range indices are ignored, as is the page already shown; isImmediate jumps there,
		/// otherwise Update eases toward it.
		/// </summary>
		public void GotoScreen(int screen, bool isImmediate)
		{
            
            if (screen < 0 || screen >= positions.Count)
            {
                return; //no position defined so exit here
            }
			if (positions.Count < screen)
			{
				return; //no position defined so exit here
			}

			if (screen != CurrentScreen())
			{
				if (isImmediate)
				{
					screensContainer.localPosition = positions[screen];
				}
				else
				{
					lerp = true;
					lerpTarget = positions[screen];
				}

				ChangeBulletsInfo(screen);
                
			}
		}

		/// <summary>
		/// Used by the next button; it steps from the page under the live position and updates the
		/// indicators to the target before the move finishes.
		/// </summary>
		public void NextScreen()
		{
			if (CurrentScreen() < screens - 1)
			{
				var currScreenIndex = CurrentScreen() + 1;
				lerp = true;
				lerpTarget = positions[currScreenIndex];
				ChangeBulletsInfo(currScreenIndex);
                PlaySfx("click");

			}
		}

		public void PreviousScreen()
		{
			if (CurrentScreen() > 0)
			{
				var currScreenIndex = CurrentScreen() - 1;
				lerp = true;
				lerpTarget = positions[currScreenIndex];
				ChangeBulletsInfo(currScreenIndex);
                PlaySfx("click");
			}
		}

        /// <summary>
        /// The player is injected optionally, so without one no sound plays.
        /// </summary>
        public void PlaySfx(string sfxId) {
            if(sfxPlayer != null) {
                sfxPlayer.Play(sfxId);
            }
        }

		/// <summary>
		/// An index outside positions throws ArgumentOutOfRangeException from the List indexer.
		/// </summary>
		public Vector3 GetPosition(int index)
		{
			return positions[index];
		}

		/// <summary>
		/// Maps the content's left offset onto a page index. With containerSize 1200, 3 screens and
		/// offsetMin.x -650, 650/1200*3 = 1.625 truncates to page 1. The clamp keeps the ratio
		/// strictly between 0 and 1.
		/// </summary>
		public int CurrentScreen()
		{
			var absPoz = Math.Abs(screensContainer.gameObject.GetComponent<RectTransform>().offsetMin.x);
			absPoz = Mathf.Clamp(absPoz, 1, containerSize - 1);
			var calcPoz = (absPoz / containerSize) * screens;
			return (int)calcPoz;
		}

		/// <summary>
		/// Toggles are matched to pages by their order in GetComponentsInChildren, so only the
		/// toggle at index screen ends up on.
		/// </summary>
		public void ChangeBulletsInfo(int screen)
		{
			if (pagination)
			{
				var i = 0;
				foreach (var toggle in pagination.GetComponentsInChildren<Toggle>())
				{
					toggle.isOn = screen == i++;
				}
			}

			if (prevButton != null)
			{
				// Button not enabled on first panel
				prevButton.interactable = (screen > 0);
			}

			if (nextButton != null)
			{
				// Button not enabled on last panel
				nextButton.interactable = (screen < screens - 1);
			}
		}

		/// <summary>
		/// Swipe step from the drag-start page; unlike NextScreen it plays no sound.
		/// </summary>
		private void NextScreenCommand()
		{
			if (currentScreen < screens - 1)
			{
				lerp = true;
				lerpTarget = positions[currentScreen + 1];
				ChangeBulletsInfo(currentScreen + 1);
			}
		}

		private void PrevScreenCommand()
		{
			if (currentScreen > 0)
			{
				lerp = true;
				lerpTarget = positions[currentScreen - 1];
				ChangeBulletsInfo(currentScreen - 1);
			}
		}

		/// <summary>
		/// Linear scan; on a tie the earlier page wins, and with no positions it returns
		/// Vector3.zero.
		/// </summary>
		private Vector3 FindClosestFrom(Vector3 start)
		{
			var closest = Vector3.zero;
			var distance = Mathf.Infinity;

			foreach (var position in positions)
			{
				if (Vector3.Distance(start, position) < distance)
				{
					distance = Vector3.Distance( start, position);
					closest = position;
				}
			}
			return closest;
		}
	}
}
