using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RoadTrip2017.Audio;
using RoadTrip2017.Game;
using RoadTrip2017.User;
using RoadTrip2017.Views;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;
using GameKit.Collections;
using GameKit.Misc;

namespace RoadTrip2017.Controllers
{
	public class Scene : MonoBehaviour
	{
		private static readonly ILogger log = Debug.unityLogger;

		readonly System.Random random = new System.Random ();

		readonly ItemCountStore itemCountStore = new ItemCountStore ("item");
		readonly ItemCountStore hiddenItemCountStore = new ItemCountStore ("hiddenitem");
		readonly ItemCountStore specialItemCountStore = new ItemCountStore ("specialitem");

		List<Item> activeItems = new List<Item> ();

		readonly HashSet<SpecialItem> activeSpecialItems = new HashSet<SpecialItem> ();
		readonly HashSet<HiddenItem> activeHiddenItems = new HashSet<HiddenItem> ();

		readonly HashSet<GameObject> hints = new HashSet<GameObject> ();

		List<Set> selectedSets;
		Queue<Set> setQueue;

		Game.Scene scene;
		ItemList itemList;

		public bool IsPaused { get; set; }

		public bool IsCompleted { get; set; }

		float time;

		int score;
		int specialItemCount;

		int hintIndex;
		float missClickWaitTimer;
		IEnumerator checkMissClicks;

		int comboBonus;
		int comboBonusInc;
		int comboClickedCount;

		bool isHintUsed;
		bool isSpecialItemFound;

		float lastTimeClicked;
		int speedBonus;

		int numMissClicks;
		int numItemClicks;

		Flashlight flashlight;

		SceneLevelInfo.SceneModeInfo sceneModeInfo;
		SceneMode sceneMode;

		PinchZoom pinchZoom;

		float startingOrthographicSize;

		public void Awake()
		{
			pinchZoom = Camera.main.GetComponent<PinchZoom>();

			if (pinchZoom != null)
			{
				Adjust4AspectRatio();
			}
		}

		void Adjust4AspectRatio()
		{
			log.LogFormat(LogType.Log, "Camera.main.aspect {0} Camera.main.orthographicSize {1}", Camera.main.aspect, Camera.main.orthographicSize);

			startingOrthographicSize = pinchZoom.StartingSize;
			pinchZoom.IsEnabled = userSettings.IsPinchZoomEnabled;

            float sceneUnitsH = 2560.0f / Screen.width * Screen.height;
            float size = sceneUnitsH * 0.5f / 100.0f;

			if (size < pinchZoom.PinchZoomCamera.orthographicSize)
			{
                pinchZoom.StartingSize = pinchZoom.PinchZoomCamera.orthographicSize = size;
			}
		}

		public void Start ()
		{
			time = 0;
			var currentLanguageCode = I2.Loc.LocalizationManager.CurrentLanguageCode;

			scene = FindObjectOfType<Game.Scene> ();
			scene.InitSets ();

			if (cachedSceneLevels != null) {
				gameMode = cachedSceneLevels.GetGameMode (scene.name);

				specialItemCount = cachedSceneLevels.GetNumSpecialItems(scene.name);

				sceneModeInfo = cachedSceneLevels.GetSceneModeInfo (scene.name);

				totalSets = sceneModeInfo.TotalSets;
				splitWeighting = sceneModeInfo.SplitWeighting;
				altTextWeighting = sceneModeInfo.AltTextWeighting;
				amount = sceneModeInfo.Amount;
			}

			if (!currentLanguageCode.Contains("en")) splitWeighting = 1.0f;

			log.LogFormat (LogType.Log, "totalSets {0} splitWeighting {1} altTextWeighting {2} amount {3}", totalSets, splitWeighting, altTextWeighting, amount);

			if (gameMode.GetIsNightMode ()) {
				var canvas = sceneView.transform.parent.GetComponent<Canvas> ();

				if (canvas != null) {
					flashlight = Instantiate (flashlightPrefab, canvas.transform);
					flashlight.GetComponent<RectTransform> ().SetAsFirstSibling ();
				}
			}

			sceneMode = gameMode.GetSceneMode (SceneMode.Word);

			itemList = sceneView.ItemListWord;

			if (sceneMode == SceneMode.Silhouette) {
				itemList = sceneView.ItemListSilhouette;
			}

			itemList.Setup (gameMode, currentLanguageCode, scene.name, GetCanUseAltText (), amount);

			var playerDataPath = playerProfiles.GetPlayerProfileDataPath ();

			itemCountStore.Load (scene.name, playerDataPath);
			specialItemCountStore.Load (scene.name, playerDataPath);
			hiddenItemCountStore.Load (scene.name, playerDataPath);

			sceneView.HintButton.onClick.RemoveAllListeners ();
			sceneView.HintButton.onClick.AddListener (OnHintButtonClicked);

			sceneView.PauseButton.onClick.RemoveAllListeners ();
			sceneView.PauseButton.onClick.AddListener (OnPauseButtonClicked);

			sceneView.EnterAnimCompleteEvent -= OnEnterAnimCompleteEvent;
			sceneView.EnterAnimCompleteEvent += OnEnterAnimCompleteEvent;

			if (debugCheats != null)
			{
				debugCheats.RemoveAllListeners();
				debugCheats.AddListener(KeyCode.C, OnSceneComplete);
			}

			StartCoroutine (SetupSets ());
		}

		bool GetCanUseAltText()
		{
			if (gameMode.GetIsScrambleOrMissingLetters ())
				return false;

			return UnityEngine.Random.value <= altTextWeighting;
		}

		IEnumerator SetupSets ()
		{
			yield return YieldHelpers.EndOfFrame;

			HideSpecialItems ();
			SelectSpecialItem ();

			SelectSets (FilterSets ());
			SetupHiddenItem ();

			activeItems.Clear ();

			setQueue = new Queue<Set> (selectedSets);

			itemList.FillItemList (setQueue, DequeueSets, @set => {
				foreach (var item in @set.Items)
				{
					item.SetSelectable(OnItemFound, OnItemFoundComplete);
				}

				activeItems.AddRange (@set.Items);
			});

			ShuffleHints ();

			sceneView.ShowShieldCount (specialItemCount, false);
			sceneView.ShowItemCount (selectedSets.Count, false);
			sceneView.ShowAnim (gameMode);
			sceneView.SetupShield (gameMode, specialItemCount, userSettings.MaxSpecialItems, sceneModeInfo.SpecialItem);

			EnableScene (true);
		}

		public void Update()
		{
			UpdateTime ();
		}

		Set DequeueSets ()
		{
			var set = setQueue.Dequeue ();

			if (setQueue.Count > 1 && set.Items.Any (itemB => activeItems.Any (itemA => GetItemsOverlap (itemA, itemB)))) {
				setQueue.Enqueue (set);

				set = setQueue.Dequeue ();

				if (set.Items.Any (itemB => activeItems.Any (itemA => GetItemsOverlap (itemA, itemB)))) {
					setQueue.Enqueue (set);

					set = setQueue.Dequeue ();

					if (set.Items.Any (itemB => activeItems.Any (itemA => GetItemsOverlap (itemA, itemB)))) {
						foreach (var item in set.Items)
						{
							if (activeItems.Any(itemA => GetItemsOverlap(itemA, item)))
							{
								item.UsePolygonCollider = true;
							}
						}
					}
				}
			}

			return set;
		}

		void OnEnterAnimCompleteEvent()
		{
			sceneView.GetComponent<Animator> ().enabled = false;
			sceneView.SetInteractable (true);

			itemList.gameObject.SetActive (true);
		}

		void OnPauseButtonClicked()
		{
			PlaySfx("click");

			var instance = Instantiate (pausePrefab, viewManager.transform);

			if (instance != null)
			{
				EnableScene(false);

				instance.ResumeButton.onClick.RemoveAllListeners();
				instance.ResumeButton.onClick.AddListener(() =>
				{
					instance.IsInteractable = false;

					PlaySfx("click");
					instance.Resume();
				});

				instance.MapButton.onClick.RemoveAllListeners();
				instance.MapButton.onClick.AddListener(() =>
				{
					instance.IsInteractable = false;

					OnMapButtonClicked();
				});

				instance.OptionsButton.onClick.RemoveAllListeners();
				instance.OptionsButton.onClick.AddListener(OnOptionsButtonClicked);

				instance.ResumeAnimCompleteEvent -= OnResumeAnimCompleteEvent;
				instance.ResumeAnimCompleteEvent += OnResumeAnimCompleteEvent;
			}
		}

		void OnOptionsButtonClicked()
		{
			var currentLanguageCode = I2.Loc.LocalizationManager.CurrentLanguageCode;
			int screenWidth = Screen.width;
			int screenHeight = Screen.height;
			var isFullScreen = Screen.fullScreen;

			dialogSettings.Load ().HideVideoSettings ();
			dialogSettings.OnClose (options => {
				if (pinchZoom != null)
				{
					pinchZoom.IsEnabled = userSettings.IsPinchZoomEnabled;

					if (!pinchZoom.IsEnabled)
					{
						pinchZoom.ResetPinchZoom();
					}

                    if (screenWidth != Screen.width || screenHeight != Screen.height || isFullScreen != Screen.fullScreen)
					{
						Adjust4AspectRatio ();
					}
				}

				if (I2.Loc.LocalizationManager.CurrentLanguageCode != currentLanguageCode) 
				{
					itemList.RefreshList (I2.Loc.LocalizationManager.CurrentLanguageCode, scene.name, GetCanUseAltText ());
				}
			});

			dialogSettings.Open ();
		}

		void OnResumeAnimCompleteEvent()
		{
			EnableScene(true);
		}

		void OnMapButtonClicked()
		{
			PlaySfx("click");

			ReturnToMap ();
		}

		void ReturnToMap()
		{
			// stop al co-routines, since the items will be destroyed
			StopAllCoroutines();

			if (gameManager != null)
			{
                gameManager.LoadMap(gameManager.Map, () =>
                {
					if (pinchZoom != null)
					{
                        pinchZoom.PinchZoomCamera.orthographicSize = startingOrthographicSize;
					}

                    gameManager.UnloadScene();
				});
			}
		}

		void SetupHiddenItem()
		{			
			var hiddenItem = scene.HiddenItems.FirstOrDefault();

			if (hiddenItem != null)
			{
				var isPreviouslyFound = hiddenItemCountStore.GetIsPreviouslyFound(hiddenItem.name);
				var isHiddenItemEnabled = sceneModeInfo.HiddenItem && !isPreviouslyFound;

				if (isHiddenItemEnabled) 
				{
					hiddenItem.SetSelectable(OnHiddenItemFound, OnHiddenItemFoundComplete);

					activeHiddenItems.Add(hiddenItem);
				}

				hiddenItem.gameObject.SetActive(isHiddenItemEnabled);
			}
		}
			
		void OnHiddenItemFound(Item hiddenItem)
		{
			hiddenItemCountStore.OnFound (hiddenItem.name);

			numItemClicks++;

			score += hiddenItemScore;

			sceneView.ShowScore (score);
			scoreFloatManager.ShowScore (hiddenItemScore, hiddenItem.transform.position);

			if (itemFoundEffect != null) 
			{
				var instance = Instantiate (itemFoundEffect, hiddenItem.transform.position, Quaternion.identity);
				instance.transform.SetParent (scene.transform, false);
			}

			PlaySfx ("max_found");
		}

		void OnHiddenItemFoundComplete(ItemBase item)
		{
			activeHiddenItems.Remove(item.GetComponent<HiddenItem>());

			CheckIsSceneComplete ();
		}
			
		void SelectSpecialItem ()
		{
			if (!sceneModeInfo.SpecialItem)
				return;
			
			var allItems = scene.SpecialItems.Select(item => item.name).ToList ();
			var previouslyFound = specialItemCountStore.GetPreviouslyFound (allItems).ToList ();
			var filtered = allItems.Except (previouslyFound);

			var specialItemList = scene.SpecialItems.Where(item => filtered.Contains(item.name)).ToList();

			if (specialItemList.Any () && specialItemCount < userSettings.MaxSpecialItems) {
				var item = specialItemList.ElementAt (random.Next (0, specialItemList.Count));

				item.gameObject.SetActive (true);
				item.SetSelectable (OnSpecialItemFound, OnSpecialItemFoundComplete);

				item.ShowShieldEvent -= SpecialItemOnShowShieldEvent;
				item.ShowShieldEvent += SpecialItemOnShowShieldEvent;

				activeSpecialItems.Add (item);
			}
		}

		void SpecialItemOnShowShieldEvent(SpecialItem specialItem)
		{
			specialItem.ShowFound (sceneView.ShieldImage, trailPrefab);

			// effects
			if (specialTtemFoundEffect != null) 
			{
				var instance = Instantiate (specialTtemFoundEffect, specialItem.transform.position, Quaternion.identity);
				instance.transform.SetParent (scene.transform, false);
			}
		}

		void OnSpecialItemFoundComplete(ItemBase item)
		{
			sceneView.ShowShieldCount(specialItemCount, true);
			activeSpecialItems.Remove(item.GetComponent<SpecialItem>());

			CheckIsSceneComplete ();
		}

		void OnSpecialItemFound(Item specialItem)
		{
			specialItemCount++;
			specialItemCountStore.OnFound (specialItem.name);

			numItemClicks++;

			isSpecialItemFound = true;

			score += specialItemScore;
			sceneView.ShowScore (score);

			scoreFloatManager.ShowScore(specialItemScore, specialItem.transform.position);

			if (itemFoundEffect != null) 
			{
				var instance = Instantiate (itemFoundEffect, specialItem.transform.position, Quaternion.identity);
				instance.transform.SetParent (scene.transform, false);
			}

			PlaySfx ("shield_found");
		}

		void HideSpecialItems()
		{
			foreach (var item in scene.SpecialItems)
			{
				item.gameObject.SetActive(false);
			}
		}
			
		List<Set> FilterSets()
		{
            var sets = ApplySplitSets(scene.Sets, sceneMode != SceneMode.Silhouette ? splitWeighting : 1.0f).ToList();

			return FilterInBounds(FilterOutSmallItems(sets)).ToList();
		}

		IEnumerable<Set> FilterOutSmallItems(IEnumerable<Set> sets)
		{
			return Application.isMobilePlatform ? sets.Where(set => set.Items.All (item => !GetIsItemSmall(item))) : sets;
		}

		bool GetIsItemSmall(Item item)
		{
			return item.Bounds.size.x <= minSize && item.Bounds.size.y <= minSize;
		}

		IEnumerable<Set> ApplySplitSets(IEnumerable<Set> sets, float weighting)
		{
			foreach (var @set in sets)
			{
				var shouldSplit = UnityEngine.Random.value <= weighting;

				if (@set.Count > 1 && shouldSplit)
				{
					foreach (var item in @set.Items)
					{
						item.gameObject.SetActive(false);
					}

					var selectedItem = @set.Items[random.Next(0, @set.Count)];
					var newSet = new Set(selectedItem.name, new List<Item> { selectedItem });

					selectedItem.Set = newSet;
					selectedItem.gameObject.SetActive(true);

					yield return newSet;
				}
				else
				{
					yield return @set;
				}
			}
		}
			
		void SelectSets(List<Set> filteredSets)
		{
			totalSets = totalSets == -1 ? filteredSets.Count : totalSets;

			log.LogFormat (LogType.Log, "scene.Sets {0} filteredSets {1} totalSets {2}", scene.Sets.Count, filteredSets.Count, totalSets);

			if (gameMode.GetIsScrambleOrMissingLetters())
			{
				filteredSets = itemCountStore.GetPreviouslyUsed(filteredSets.Shuffle (random).ToList()).ToList();
			}
			else
			{
				filteredSets = itemCountStore.GetLeastFreqUsedSets(filteredSets.Shuffle(random).ToList()).ToList();
			}

			selectedSets = filteredSets.Take (totalSets).ToList();
		}

		void EnableItems(bool isEnabled)
		{
			foreach (var item in activeItems)
			{
				item.SetIsEnabled (isEnabled);
			}

			foreach (var item in activeSpecialItems)
			{
				item.SetIsEnabled (isEnabled);
			}

			foreach (var item in activeHiddenItems)
			{
				item.SetIsEnabled (isEnabled);
			}
		}

		void OnItemFound(Item item)
		{
			var hint = hints.SingleOrDefault (o => o.name.Equals (item.name));

			if (hint != null)
			{
				hint.GetComponent<ParticleHelper> ().SetPlaybackSpeed (10.0f);
			}

			if (flashlight != null)
			{
				flashlight.IsUpdated = true;
			}

			#if !UNITY_WEBGL
			itemCountStore.OnFound (item.name);
			#endif
			activeItems.Remove (item);
			item.Set.OnItemFound ();

			itemList.UpdateItemList (item, setQueue, DequeueSets, @set => {
				foreach (var setItem in @set.Items)
				{
					setItem.SetSelectable(OnItemFound, OnItemFoundComplete);
				}

				activeItems.AddRange (@set.Items);
			},
			foundItem => {
				var count = selectedSets.Count(set => set.IsClicked);
				sceneView.ShowItemCount((selectedSets.Count - count), true);
			});

			if (itemFoundEffect != null) 
			{
				var instance = Instantiate (itemFoundEffect, item.transform.position, Quaternion.identity);
				instance.transform.SetParent (scene.transform, false);
			}

			// increment how many item withs that the user has discovered
			numItemClicks++;

			score += itemScore;

			sceneView.ShowScore (score);
			scoreFloatManager.ShowScore (itemScore, item.transform.position);

			// ---------------------- bonuses ----------------------
			if (!isHintUsed) 
			{
				if (lastTimeClicked > 0)
				{
					if (Time.time - lastTimeClicked <= speedBonusTime) 
					{
						speedBonus = Math.Min(speedBonus + speedBonusInc, speedBonusMax);
						score += speedBonus;
						sceneView.ShowScore(score);

						scoreFloatManager.ShowSpeedBonus(speedBonus, item.transform.position);
					} 
					else 
					{
						speedBonus = 0;
					}
				}

				lastTimeClicked = Time.time;
			}

			PlaySfx("item_found");
		}

		void OnItemFoundComplete (ItemBase item)
		{
			CheckIsSceneComplete ();
		}

		void CheckIsSceneComplete()
		{
			if (IsCompleted) return;

			log.LogFormat (LogType.Log, "activeHiddenItems {0} activeSpecialItems {1}", activeHiddenItems.Count, activeSpecialItems.Count);

			if (activeHiddenItems.Any(item => item.IsClicked && !item.IsFound)) return;
			if (activeSpecialItems.Any (item => item.IsClicked && !item.IsFound)) return;

			var count = selectedSets.Count (set => set.IsCompleted);

			log.LogFormat (LogType.Log, "CheckIsSceneComplete count {0} totalSets {1}", count, selectedSets.Count);

			if (count == selectedSets.Count) 
			{
				IsCompleted = true;

				OnSceneComplete ();
			}
		}

		void OnSceneComplete()
		{
			if (pinchZoom != null)
			{
				pinchZoom.ResetPinchZoom();
				pinchZoom.StartingSize = startingOrthographicSize;
				pinchZoom.IsEnabled = false;
			}

			if (flashlight != null)
			{
				Destroy(flashlight.gameObject);
			}

			EnableScene (false);

			StopAllCoroutines ();

			// save found items
			var playerDataPath = playerProfiles.GetPlayerProfileDataPath ();

			#if !UNITY_WEBGL
			itemCountStore.Save (scene.name, playerDataPath);			
			specialItemCountStore.Save (scene.name, playerDataPath);
			hiddenItemCountStore.Save (scene.name, playerDataPath);
			#endif

			sceneView.GetComponent<CanvasGroup>().interactable = false;

			// calculate bonus
			var accuracy = numItemClicks > 0 ? Mathf.Clamp01((float)numItemClicks / (numMissClicks + numItemClicks)) : 0.0f;
			var accBonus = isHintUsed ? 0 : (int)(accuracyBonus * accuracy);

			score += accBonus;

			dialogSceneComplete.CurrentSceneName = scene.name;
			dialogSceneComplete.Accuracy = accuracy;
			dialogSceneComplete.AccuracyBonus = accBonus;
			dialogSceneComplete.CurrentScore = score;
			dialogSceneComplete.CurrentTime = time;
			dialogSceneComplete.SpecialItemCount = specialItemCount;
			dialogSceneComplete.IsSpecialItemFound = isSpecialItemFound;
			dialogSceneComplete.IsHintUsed = isHintUsed;

			if (cachedSceneLevels != null)
			{				
				cachedSceneLevels.SetNumSpecialItems(scene.name, specialItemCount);
				cachedSceneLevels.OnGameModeComplete (scene.name, playerProfiles.GetPlayerProfileDataPath ());
			}

			userSettings.TotalScore += score;

			dialogSceneComplete.Load ();
			dialogSceneComplete.OnClose (dialog => {
				ReturnToMap();
			});
			dialogSceneComplete.Open ();
		}

		void EnableScene(bool isEnabled)
		{
			IsPaused = !isEnabled;

			if (flashlight != null)
			{
				flashlight.IsUpdated = isEnabled;
			}

			EnableItems(isEnabled);

			if (isEnabled)
			{
				checkMissClicks = CheckMissClicks();
				StartCoroutine(checkMissClicks);

				CheckIsSceneComplete();
			}
			else
			{
				if (checkMissClicks != null)
				{
					StopCoroutine(checkMissClicks);
				}
			}
		}

		IEnumerator CheckMissClicks()
		{
			while (true)
			{
				yield return new WaitForSeconds (missClickWaitTimer);

				missClickWaitTimer = 0;

				if (GetIsTouch() && !GetIsInterfaceTouched(Input.mousePosition) && !GetIsItemTouched())
				{
					log.Log (LogType.Warning, "MISSCLICK!!!");

					missClickWaitTimer = missClickTimer;

					numMissClicks++;

					if (missClickEffect != null) 
					{
						var mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);

						var instance = Instantiate (missClickEffect);
						instance.transform.position = new Vector3 (mousePos.x, mousePos.y, 0.0f);
						instance.transform.SetParent (scene.transform, false);
					}

					PlaySfx("item_miss_click");
				}
			}
		}

		bool GetIsInterfaceTouched(Vector3 point)
		{
			return sceneView.GetIsTouched(point);
		}

		bool GetIsItemTouched ()
		{
			var mouseOrigin = Input.mousePosition;
			var ray = Camera.main.ScreenPointToRay (mouseOrigin);
			var blockingItem = Physics2D.GetRayIntersection (ray, Mathf.Infinity);

			if (blockingItem.transform != null)
				return true;

			return false;
		}

		bool GetIsTouch()
		{
			if (Input.touchCount == 1 || Input.GetMouseButtonDown(0))
				return true;

			return false;
		}

		void ShuffleHints()
		{
			activeItems = activeItems.Shuffle (random).ToList ();
			hintIndex = 0;
		}

		void OnHintButtonClicked() 
		{
			if (hintEffect == null)
			{
				return;
			}

			if (!activeItems.Any())
			{
				return;
			}

			isHintUsed = true;

			// wrap
			if (hintIndex >= activeItems.Count) 
			{
				hintIndex = 0;
			}			

			ShowHint (activeItems[hintIndex++]);			
		}

		void ShowHint(Item item)
		{
			PlaySfx("hint");

			sceneView.HintButton.interactable = false;
			sceneView.HintImage.fillAmount = 0;

			var instance = Instantiate (hintEffect, item.transform.position, Quaternion.identity);
			instance.name = item.name;
			instance.transform.SetParent (scene.transform, false);

			var particleHelper = instance.GetComponent<ParticleHelper> ();
			particleHelper.DestroyEvent += go => hints.Remove (go);

			hints.Add (instance);

			if (pinchZoom != null)
			{
				pinchZoom.PanTo(item.transform.position);
			}

			if (flashlight != null)
			{
				flashlight.OnShowHint(item.transform.position);
			}

			StartCoroutine (OnHintTimer());
		}

		IEnumerator OnHintTimer()
		{
			float t = 0;

			while(t <= 1.0f)
			{			
				while (IsPaused)
					yield return null;

				t += Time.deltaTime / hintTimer;

				sceneView.HintImage.fillAmount = Mathf.Lerp (0, 1.0f, Mathf.Clamp (t, 0, 1.0f));

				yield return null;
			}

			sceneView.HintButton.interactable = true;
			sceneView.HintImage.fillAmount = 1.0f;
		}

		void PlaySfx(string sfxId)
		{
			if (sfxPlayer != null)
			{
				sfxPlayer.Play (sfxId);
			}
		}

		void UpdateTime()
		{
			if (IsCompleted || IsPaused)
				return;
			
			time += Time.deltaTime;

			ShowTime ();
		}

		void ShowTime()
		{
			int minutes = (int)(time / 60);
			int seconds = (int)(time % 60);

			sceneView.ShowTime (minutes, seconds, sceneMode == SceneMode.Word);
		}

		public static bool GetItemsOverlap(Item itemA, Item itemB)
		{			
			return itemA.Bounds.Intersects(itemB.Bounds) || itemB.Bounds.Intersects(itemA.Bounds);
		}

		bool GetIsWithinBounds(Item item)
		{
			var screenPoint = RectTransformUtility.WorldToScreenPoint (Camera.main, item.transform.position);
			var isInside = RectTransformUtility.RectangleContainsScreenPoint (sceneMode != SceneMode.Silhouette ? sceneView.ClipRect : sceneView.ClipRectSilhouette, screenPoint, Camera.main);

			return isInside;
		}

		IEnumerable<Set> FilterInBounds(IEnumerable<Set> sets)
		{
			return sets.Where (set => set.Items.All(GetIsWithinBounds));
		}
		
		[InjectOptional]
		private DebugCheats debugCheats;
		[Inject]
		private SfxPlayer sfxPlayer;
		[Inject]
		GameManager gameManager;
		[Inject]
		CacheSceneLevels cachedSceneLevels;
		[Inject]
		UserSettings userSettings;
		[Inject]
		PlayerProfiles playerProfiles;
		[Inject]
		ViewManager viewManager;
		[Inject]
		ScoreFloatManager scoreFloatManager;
		[SerializeField]
		DialogOptions dialogOptions;
		[SerializeField]
		DialogSettings dialogSettings;
		[SerializeField]
		DialogSceneComplete dialogSceneComplete;
		[SerializeField]
		HudScene sceneView;
		[SerializeField]
		HudPause pausePrefab;
		[SerializeField]
		Flashlight flashlightPrefab;
		[SerializeField]
		GameObject hintEffect;
		[SerializeField]
		GameObject itemFoundEffect;
		[SerializeField]
		GameObject specialTtemFoundEffect;
		[SerializeField]
		GameObject missClickEffect;
		[SerializeField]
		GameObject trailPrefab;
		[SerializeField]
		int totalSets;
		[SerializeField]
		float minSize;
		[SerializeField, Range(0, 1)]
		float splitWeighting;
		[SerializeField, Range(0, 1)]
		float altTextWeighting;
		[SerializeField, Range(0, 1)]
		float amount;
		[SerializeField, Range(0, 30)]
		float hintTimer;
		[SerializeField, Range(0, 5)]
		float missClickTimer;
		[SerializeField]
		GameMode gameMode;
		[Header("Scoring")]
		[SerializeField]
		int itemScore;
		[SerializeField]
		int specialItemScore;
		[SerializeField]
		int hiddenItemScore;
		[SerializeField]
		int accuracyBonus;
		[SerializeField, Range(0, 10)]
		float speedBonusTime;
		[SerializeField]
		int speedBonusInc;
		[SerializeField]
		int speedBonusMax;
	}
}
