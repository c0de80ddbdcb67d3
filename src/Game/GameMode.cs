/*
 * Maps GameMode enum members to their settings through a GameModeAttribute placed on each member.
 * The settings are whether it plays as a puzzle or a scene, whether it uses a resource path, a
 * scene mode and a puzzle scene file name. Each getter reads the attribute by reflection on every
 * call through GetAttributeOfType, and falls back to a default, or null, when the member has none.
 * GetIsNightMode and GetIsScrambleOrMissingLetters test fixed member lists instead.
 */
using System;
using System.Reflection;

namespace RoadTrip2017.Game
{
    /// <summary>
    /// Only fields can carry it, and enum members are fields; the properties other than
    /// GameModeType are set as named arguments.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class GameModeAttribute : Attribute
    {
        public GameModeAttribute(GameModeType gameModeType)
        {
            GameModeType = gameModeType;
        }

        public GameModeType GameModeType { get; set; }
        public bool UseResourcePath { get; set; }
        public SceneMode SceneMode { get; set; }
        public string FileName { get; set; }
    }

    /// <summary>
    /// game mode type - play as a puzzle or a scene
    /// </summary>
    public static class GameModeEx
    {
        /// <summary>
        /// The ref arguments are left unchanged when no attribute is found, so the caller's
        /// starting values act as defaults; the return value tells which case applied.
        /// </summary>
        public static bool TryGetAttributeProperties(this GameMode gameMode, ref GameModeType gameModeType, ref bool useResourcePath)
        {
            var gameModeAttr = GetAttributeOfType<GameModeAttribute>(gameMode);
            if (gameModeAttr != null)
            {
                gameModeType = gameModeAttr.GameModeType;
                useResourcePath = gameModeAttr.UseResourcePath;
            }

            return gameModeAttr != null;
        }

        public static GameModeType GetGameModeType(this GameMode gameMode, GameModeType defaultGameModeType = GameModeType.Scene)
        {
            var gameModeAttr = GetAttributeOfType<GameModeAttribute>(gameMode);
            return gameModeAttr != null ? gameModeAttr.GameModeType : defaultGameModeType;
        }

        public static bool GetUseResourcePath(this GameMode gameMode, bool defaultValue = false)
        {
            var gameModeAttr = GetAttributeOfType<GameModeAttribute>(gameMode);
            return gameModeAttr != null ? gameModeAttr.UseResourcePath : defaultValue; 
        }

        public static SceneMode GetSceneMode(this GameMode gameMode, SceneMode defaultSceneMode = SceneMode.Word)
        {
            var gameModeAttr = GetAttributeOfType<GameModeAttribute>(gameMode);
            return gameModeAttr != null ? gameModeAttr.SceneMode : defaultSceneMode;
        }

        public static string GetFileName(this GameMode gameMode)
        {
            var gameModeAttr = GetAttributeOfType<GameModeAttribute>(gameMode);
            return gameModeAttr != null ? gameModeAttr.FileName : null;
        }

        public static T GetAttributeOfType<T>(this Enum enumVal) where T:Attribute
        {
            var type = enumVal.GetType();
            // GetMember looks the member up by its ToString name. A value that is no single
            // defined member, such as an out-of-range cast, prints as a number; GetMember then
            // returns an empty array and memInfo[0] throws IndexOutOfRangeException.
            var memInfo = type.GetMember(enumVal.ToString());
            // Passing false skips inherited attributes, and only the first match is returned.
            var attributes = memInfo[0].GetCustomAttributes(typeof(T), false);
            return attributes.Length > 0 ? (T)attributes[0] : null;
        }

        public static bool GetIsNightMode(this GameMode gameMode)
        {
            return gameMode == GameMode.NightScramble

                || gameMode == GameMode.NightSilhouette

                || gameMode == GameMode.NightWord

                || gameMode == GameMode.NightMissingLetters

                || gameMode == GameMode.NightRiddle;
        }

        public static bool GetIsScrambleOrMissingLetters(this GameMode gameMode)
        {
            return gameMode == GameMode.MissingLetters
                || gameMode == GameMode.NightMissingLetters
                || gameMode == GameMode.Scramble
                || gameMode == GameMode.NightScramble;
        }
    }
}
