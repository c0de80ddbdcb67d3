/*
 * Records which bonus puzzle paths the current player profile has played, kept as a JSON string
 * array in bonus_puzzles.json in that profile's data folder. Load must run after a profile switch,
 * and SetPlayed writes the whole set back at once.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using RoadTrip2017.User;
using UnityEngine;
using Zenject;

namespace RoadTrip2017.Game
{
	public class BonusPuzzles : MonoBehaviour
	{
		[Inject] private PlayerProfiles playerProfiles;
		private HashSet<string> puzzlesPlayed = new HashSet<string>();

		public void Load()
		{
			var fileName = GetFileName(playerProfiles.GetPlayerProfileDataPath());
			// With no file the profile has played none, whatever a profile loaded earlier had.
			puzzlesPlayed.Clear();
			if (File.Exists(fileName))
			{
				LoadFromJson(fileName);
			}
		}

		public void Save()
		{
			SaveToJson(GetFileName(playerProfiles.GetPlayerProfileDataPath()));
		}

		public bool GetHasBeenPlayed(string puzzlePath)
		{
			return puzzlesPlayed.Contains(puzzlePath);
		}

		public void SetPlayed(string puzzlePath)
		{
			puzzlesPlayed.Add(puzzlePath);
			Save();
		}

		private void LoadFromJson(string fileName)
		{
			// Replaces the set with the file's contents, so only the paths stored in the file
			// remain.
			puzzlesPlayed = JsonConvert.DeserializeObject<HashSet<string>>(File.ReadAllText(fileName));
		}

		private void SaveToJson(string fileName)
		{
			File.WriteAllText(fileName, JsonConvert.SerializeObject(puzzlesPlayed));
		}

		private static string GetFileName(string profilePath)
		{
			return Path.Combine(profilePath, "bonus_puzzles.json");
		}
	}
}
