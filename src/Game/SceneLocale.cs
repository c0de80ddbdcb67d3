/*
 * Reads a flat string-to-string JSON map for one language and scene from streaming assets, named
 * "{languageId}.{sceneName}.json", and answers lookups by key. A missing file makes the
 * constructor throw.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace RoadTrip2017.Game
{
	public class SceneLocale
	{
		private readonly Dictionary<string, string> localeDict;

		public SceneLocale(string languageId, string sceneName)
		{
			var path = Path.Combine(Application.streamingAssetsPath, string.Format("{0}.{1}.json", languageId, sceneName));
			var jsonStr = File.ReadAllText(path);
			localeDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonStr);
		}

		#region Public Methods
		public bool ContainsKey(string key)
		{
			return localeDict.ContainsKey(key);
		}

		public string GetText(string key)
		{
			string text;
			// A missing key leaves text null, so the caller gets null rather than an exception.
			localeDict.TryGetValue(key, out text);
			return text;
		}
		#endregion
	}
}
