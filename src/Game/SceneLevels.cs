/*
 * Holds a scene's ordered list of levels as a ScriptableObject asset, plus the player's progress
 * for that scene, which is read from and written to a JSON file in a profile folder. The static
 * Load clones the resource asset, names the clone after the scene and then reads the progress
 * file, so the file name depends on that naming step. Each level entry stores a game mode, a bonus
 * flag and one JSON string that can be parsed into mode settings. Progress values live in UserData
 * and the outer class only forwards them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace RoadTrip2017.Game
{
	[Serializable]
	public class SceneLevelInfo
	{
		[SerializeField]
		private GameMode gameMode;
		[SerializeField]
		private bool isBonus;
		[SerializeField]
		private string data;

		public GameMode GameMode => gameMode;
		public string ResourcePath => data;
		public string Data => data;
		/// <summary>
		/// Parses the data string on every access and returns a fresh struct, so setting a property
		/// on the result does not change the stored level.
		/// </summary>
		public SceneModeInfo ModeInfo => JsonUtility.FromJson<SceneModeInfo>(data);
		public bool IsBonus => isBonus;

		[Serializable]
		public struct SceneModeInfo
		{
			[SerializeField]
			private int totalSets;
			[SerializeField]
			private float splitWeighting; // the weighting for text split up over multiple boxes
			[SerializeField]
			private float altTextWeighting; // the weighting for text that doesn't match against the target. Eg: shirt -> Tshirt
			[SerializeField]
			private float amount;
			[SerializeField]
			private bool specialItem; // should a special item part of this level?
			[SerializeField]
			private bool hiddenItem; // should a hidden object be part of this level?

			public int TotalSets { get { return totalSets; } set { totalSets = value; } }
			public float SplitWeighting { get { return splitWeighting; } set { splitWeighting = value; } }
			public float AltTextWeighting { get { return altTextWeighting; } set { altTextWeighting = value; } }
			public float Amount { get { return amount; } set { amount = value; } }
			public bool SpecialItem { get { return specialItem; } set { specialItem = value; } }
			public bool HiddenItem { get { return hiddenItem; } set { hiddenItem = value; } }
		}

		[Serializable]
		public struct SpotTheDifferenceInfo
		{
			[SerializeField]
			private float cameraSize;
			[SerializeField]
			private float minX;
			[SerializeField]
			private float maxX;
			[SerializeField]
			private float minY;
			[SerializeField]
			private float maxY;
			[SerializeField]
			private int numItemsToFind;

			public float CameraSize { get { return cameraSize; } set { cameraSize = value; } }
			public float MinX { get { return minX; } set { minX = value; } }
			public float MaxX { get { return maxX; } set { maxX = value; } }
			public float MinY { get { return minY; } set { minY = value; } }
			public float MaxY { get { return maxY; } set { maxY = value; } }
			public int NumItemsToFind { get { return numItemsToFind; } set { numItemsToFind = value; } }
		}
	}

	[CreateAssetMenu(menuName = "RoadTrip2017/Scene Levels", fileName = "Assets/Resources/Scenes/_levels")]
	public class SceneLevels : ScriptableObject
	{
		[Serializable]
		public class UserData
		{
			[SerializeField]
			private int levelCount;
			[SerializeField]
			private int completedCount;
			[SerializeField]
			private int numSpecialItems;
			[SerializeField]
			private int bestScore;
			[SerializeField]
			private float bestTime;

			public int LevelCount { get { return levelCount; } set { levelCount = value; } }
			public int CompletedCount { get { return completedCount; } set { completedCount = value; } }
			public int NumSpecialItems { get { return numSpecialItems; } set { numSpecialItems = value; } }
			public int BestScore { get { return bestScore; } set { bestScore = value; } }
			public float BestTime { get { return bestTime; } set { bestTime = value; } }
		}

		[SerializeField]
		private List<SceneLevelInfo> levelInfos = new List<SceneLevelInfo>();
		[SerializeField]
		private UserData userData = new UserData();

		public List<SceneLevelInfo> Levels => levelInfos;

		/// <summary>
		/// Bonus levels do not count. With 4 regular and 2 bonus levels, a LevelCount of 4 or more
		/// counts as completed.
		/// </summary>
		public bool IsCompleted => LevelCount >= levelInfos.Count(info => !info.IsBonus);

		public int LevelCount { get { return userData.LevelCount; } set { userData.LevelCount = value; } }
		public int CompletedCount { get { return userData.CompletedCount; } set { userData.CompletedCount = value; } }
		public int NumSpecialItems { get { return userData.NumSpecialItems; } set { userData.NumSpecialItems = value; } }
		public int BestScore { get { return userData.BestScore; } set { userData.BestScore = value; } }
		public float BestTime { get { return userData.BestTime; } set { userData.BestTime = value; } }

		/// <summary>
		/// Increments CompletedCount and writes the progress file at once. LevelCount is left as it
		/// is.
		/// </summary>
		public void Reset(string profilePath)
		{
			CompletedCount++;
			Save(profilePath);
		}

		public SceneLevelInfo GetCurrentSceneLevelInfo()
		{
			// The modulo wraps past the end. With 5 levels and LevelCount 7 it picks index 2. An
			// empty list makes this divide by zero and throw.
			return levelInfos[LevelCount % levelInfos.Count];
		}

		public int GetCount(GameMode gameMode)
		{
			return levelInfos.Count(info => info.GameMode == gameMode);
		}

		public int GetSpecialItemCount()
		{
			// The empty check comes first because && stops there, so ModeInfo never parses an
			// empty data string.
			return levelInfos.Count(info => !string.IsNullOrEmpty(info.Data) && info.GameMode.GetGameModeType() == GameModeType.Scene &&
				info.ModeInfo.SpecialItem);
		}

		public static SceneLevels Load(string sceneName, string profilePath)
		{
			// Instantiate gives a copy, so progress changes stay off the asset loaded from
			// Resources.
			var sceneLevels = Instantiate(LoadFromResources(sceneName));
			sceneLevels.name = string.Format("{0}_levels", sceneName);
			// The clone is hidden from the hierarchy, locked in the inspector and never saved with
			// a scene.
			sceneLevels.hideFlags = HideFlags.HideInHierarchy |
									HideFlags.NotEditable |
									HideFlags.DontSave;

			sceneLevels.Load(profilePath);

			return sceneLevels;
		}

		public void Load(string profilePath)
		{
			var fileName = GetFileName(profilePath);
			// When there is no progress file yet, userData keeps its serialized defaults.
			if (File.Exists(fileName))
			{
				LoadFromJson(fileName);
			}
		}

		public void Save(string profilePath)
		{
			SaveToJson(GetFileName(profilePath));
		}

		#region Private Methods
		private static SceneLevels LoadFromResources(string sceneName)
		{
			return Resources.Load<SceneLevels>(string.Format("Scenes/{0}_levels", sceneName));
		}

		private string GetFileName(string profilePath)
		{
			// The file name comes from the object's name. After the static Load, scene "beach"
			// gives "beach_levels.json" inside the profile folder.
			return Path.Combine(profilePath, string.Format("{0}.json", name));
		}

		private void LoadFromJson(string fileName)
		{
			var jsonString = File.ReadAllText(fileName);
			// FromJsonOverwrite only replaces the fields present in the JSON; the others keep
			// their current values.
			JsonUtility.FromJsonOverwrite(jsonString, userData);
		}

		private void SaveToJson(string fileName)
		{
			var jsonString = JsonUtility.ToJson(userData, true);
			File.WriteAllText(fileName, jsonString);
		}
		#endregion
	}
}
