/*
 * Holds a player's audio, display, progress and bonus-map settings as a Unity asset whose
 * serialized fields are also the JSON save format. Load and Save read and write user_settings.json
 * under a given profile folder with JsonUtility, overwriting this instance's fields in place.
 * LoadFromDefault copies the fields of the user_settings asset in Resources onto this instance.
 * Every property setter writes its field only when the value differs. Volume values use a 0–1
 * scale, and ConvertToDb and ConvertFromDb map between that scale and the decibel span from
 * minVolume to maxVolume.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace RoadTrip2017.User
{

    /// <summary>
    /// The menu's default file name puts the asset in a Resources folder as user_settings, the same
    /// name LoadFromDefault passes to Resources.Load.
    /// </summary>
    [CreateAssetMenu(
        menuName = "RoadTrip2017/User Settings", 
		fileName = "Assets/Resources/user_settings")]
    public class UserSettings : ScriptableObject
    {
        /// <summary>
        /// Used only by SaveToJson, to report write failures as warnings.
        /// </summary>
        private static readonly ILogger log = Debug.unityLogger;
        
        [SerializeField] [Range(0, 1)]
        private float sfxVolume;

        [SerializeField] [Range(0, 1)]
        private float musicVolume;

        /// <summary>
        /// minVolume and maxVolume are the decibel ends used by ConvertToDb and ConvertFromDb. A
        /// volume of 0.1 or less maps to minVolume, and a volume of 1 maps to maxVolume.
        /// </summary>
        [SerializeField] [Range(-80, 20)]
        private float minVolume;

        [SerializeField] [Range(-80, 20)]
        private float maxVolume;

        /// <summary>
        /// Each scene name appears at most once, because SetSceneLevelsCompleted adds a name only
        /// when it is absent; the list is saved with the rest of the JSON.
        /// </summary>
        [SerializeField]
        private List<string> completedScenes = new List<string>();

        /// <summary>
        /// Holds dialog names without duplicates, for the same reason as completedScenes.
        /// </summary>
        [SerializeField]
        private List<string> openedDialogs = new List<string>();

        [SerializeField]
        private bool isFullScreen;

        [SerializeField]
        private int graphicsQuality;

        [SerializeField]
        private int maxSpecialItems;

        [SerializeField]
        private int totalScore;

        [SerializeField]
        private int mapScreen;

        [SerializeField]
        private float bonusMapContainer;

        [SerializeField]
        private bool isBonusPuzzlesUnlocked;

        [SerializeField]
        private bool isPinchZoomEnabled;

        /// <summary>
        /// This is an auto-property with no SerializeField on its backing field, so JsonUtility
        /// does not save it and Load does not restore it.
        /// </summary>
        public string CurrentSceneName { get; set; }

        public int MaxSpecialItems
        {
            get { return maxSpecialItems; }
        }

        public bool IsBonusPuzzlesUnlocked
        {
            get { return isBonusPuzzlesUnlocked; }
            set
            {
                if (isBonusPuzzlesUnlocked.Equals(value))
                    return;
                isBonusPuzzlesUnlocked = value;
            }
        }

        public int TotalScore
        {
            get { return totalScore; }
            set
            {
                if (totalScore.Equals(value))
                    return;
                totalScore = value;
            }
        }

        public int MapScreen
        {
            get { return mapScreen; }
            set
            {
                if (mapScreen.Equals(value))
                    return;
                mapScreen = value;
            }
        }

        public float BonusMapContainer
        {
            get { return bonusMapContainer; }
            set
            {
                if (bonusMapContainer.Equals(value))
                    return;
                bonusMapContainer = value;
            }
        }

        public float SfxVolume
        {
            get { return sfxVolume; }
            set
            {
                if (sfxVolume.Equals(value))
                    return;
                sfxVolume = value;
            }
        }

        public float MusicVolume
        {
            get { return musicVolume; }
            set
            {
                if (musicVolume.Equals(value))
                    return;
                musicVolume = value;
            }
        }

        public bool IsPinchZoomEnabled
        {
            get { return isPinchZoomEnabled; }
            set
            {
                if (isPinchZoomEnabled.Equals(value))
                    return;
                isPinchZoomEnabled = value;
            }
        }

        public bool IsFullScreen
        {
            get { return isFullScreen; }
            set
            {
                if (isFullScreen.Equals(value))
                    return;
                isFullScreen = value;
            }
        }

        public int GraphicsQuality
        {
            get { return graphicsQuality; }
            set
            {
                if (graphicsQuality.Equals(value))
                    return;
                graphicsQuality = value;
            }
        }

        /// <summary>
        /// The volume's log10 plus one is the lerp factor, which Mathf.Lerp clamps to 0–1. For
        /// example, with minVolume -80 and maxVolume 0, a volume of 0.5 gives log10 = -0.301 and t
        /// = 0.699, so the result is about -24.1 dB. A volume of 0 gives negative infinity, which
        /// clamps to minVolume.
        /// </summary>
        public float ConvertToDb(float value)
        {
            var intensity = Mathf.Log10(value);
            return Mathf.Lerp(minVolume, maxVolume, intensity + 1);
        }

        /// <summary>
        /// This inverts ConvertToDb: InverseLerp gives a clamped 0–1 position t, and the result is
        /// 10^(t-1). Because of the clamp the result never falls below 0.1, so a volume under 0.1
        /// comes back as 0.1 after a round trip.
        /// </summary>
        public float ConvertFromDb(float value)
        {
            var intensity = Mathf.InverseLerp(minVolume, maxVolume, value);
            return Mathf.Pow(10, intensity - 1);
        }

        /// <summary>
        /// Returns true only after SetSceneLevelsCompleted has recorded this exact name, or after a
        /// loaded JSON file or the default asset has supplied it.
        /// </summary>
        public bool GetIsSceneLevelsCompleted(string sceneName)
        {
            return completedScenes.Contains(sceneName);
        }

        /// <summary>
        /// Marking a scene twice has no further effect.
        /// </summary>
        public void SetSceneLevelsCompleted(string sceneName)
        {
            if (completedScenes.Contains(sceneName) == false)
                completedScenes.Add(sceneName);
        }

        public bool GetIsFirstTimeDialogOpened(string dialogName)
        {
            return openedDialogs.Contains(dialogName);
        }

        public void SetIsFirstTimeDialogOpened(string dialogName)
        {
            if (openedDialogs.Contains(dialogName) == false)
                openedDialogs.Add(dialogName);
        }
        /// <summary>
        /// Copies Unity's current fullscreen state and quality level into the settings and leaves
        /// every other field unchanged.
        /// </summary>
        public void NewSettings()
        {
            IsFullScreen = Screen.fullScreen;
            GraphicsQuality = QualitySettings.GetQualityLevel();
        }

        /// <summary>
        /// The Resources asset is serialized to JSON and then written over this instance, so every
        /// serialized field takes the asset's value.
        /// </summary>
        public void LoadFromDefault()
        {
            var userSettings = Resources.Load<UserSettings>("user_settings");
            var json = JsonUtility.ToJson(userSettings, true);
            JsonUtility.FromJsonOverwrite(json, this);
        }

        /// <summary>
        /// ScriptableObjects are made with CreateInstance rather than a constructor. The new
        /// instance holds field initializer values until Load or LoadFromDefault fills it.
        /// </summary>
        public static UserSettings CreateNew()
        {
            return CreateInstance<UserSettings>();
        }

        /// <summary>
        /// A missing file leaves the current values untouched. Exceptions from reading or parsing
        /// are not caught here and reach the caller, unlike SaveToJson, which logs its own
        /// failures.
        /// </summary>
        public void Load(string profilePath)
        {
            var fileName = GetFileName(profilePath);
            if (System.IO.File.Exists(fileName))
            {
                LoadFromJson(fileName);
            }
        }

        public void Save(string profilePath)
        {
            SaveToJson(GetFileName(profilePath));
        }

        /// <summary>
        /// The file name is fixed, so each profile folder holds a single settings file.
        /// </summary>
        private string GetFileName(string profilePath)
        {
            return System.IO.Path.Combine(profilePath, "user_settings.json");
        }

        private void LoadFromJson(string fileName)
        {
            var json = System.IO.File.ReadAllText(fileName);
            // FromJsonOverwrite changes only the fields present in the JSON, so fields missing
            // from an older file keep their current values.
            JsonUtility.FromJsonOverwrite(json, this);
        }

        /// <summary>
        /// Any exception from serializing or writing is logged as a warning and not rethrown, so
        /// Save does not throw to its caller.
        /// </summary>
        private void SaveToJson(string fileName)
        {
            try
            {
                var json = JsonUtility.ToJson(this, true);
                System.IO.File.WriteAllText(fileName, json);
            }
            catch (Exception e)
            {
                log.LogFormat(LogType.Warning, e.Message);
            }
        }
    }
}
