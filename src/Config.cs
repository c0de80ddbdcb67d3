/*
 * Loads one settings object from config.json in the folder that contains the Unity data folder,
 * using Json.NET on the first read of Instance and caching the result. If the file is missing,
 * Load returns null, so Instance stays null and every later read checks the disk again. Splash
 * entries read their background color from a hex string through the nested converter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RoadTrip2017
{
    public class Config
    {
        private static readonly ILogger log = Debug.unityLogger;

        private static Config instance;

        [JsonProperty("isLocalizedBuild")]
        public bool IsLocalizedBuild { get; set; }

        [JsonProperty("languageCode")]
        public string LanguageCode { get; set; }

        [JsonProperty("splashScreens")]
        public List<SplashInfo> SplashInfos { get; set; }

        public static Config Instance {
            get {
                if (instance == null)
                {
                    instance = Load();
                }
                return instance;
            }
        }

        public static string GetPath()
        {
            // Application.dataPath is the game's data folder, so its parent is the folder that
            // holds it.
            return Directory.GetParent(Application.dataPath).FullName;
        }

        private static Config Load()
        {
            var configFileName = GetFileName();
            log.LogFormat(LogType.Log, "configFileName {0} exists {1}", configFileName, File.Exists(configFileName));
            // A malformed file makes DeserializeObject throw, and the exception leaves Instance
            // uncaught.
            return File.Exists(configFileName) ? JsonConvert.DeserializeObject<Config>(File.ReadAllText(configFileName)) : null;
        }

        private static string GetFileName()
        {
            return Path.Combine(GetPath(), "config.json");
        }

        public class SplashInfo
        {
            [JsonProperty("backgroundColor")]
            [JsonConverter(typeof(HexColorConverter))]
            public Color BackgroundColor { get; set; }

            [JsonProperty("imagePath")]
            public string ImagePath { get; set; }

            [JsonProperty("duration")]
            public float Duration { get; set; }
        }

        public class HexColorConverter : JsonConverter
        {
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var color = (Color)value;
                // Writes the color as "#" plus eight hex digits in RGBA order.
                writer.WriteValue("#" + ColorUtility.ToHtmlStringRGBA(color));
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                string hexString = reader.Value as string;
                Color color;
                // A token that is not a string, or a string that does not parse, gives black
                // instead of an error.
                return hexString != null && ColorUtility.TryParseHtmlString(hexString, out color) ? color : Color.black;
            }

            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(Color);
            }
        }
    }
}
