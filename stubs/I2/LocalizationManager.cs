// Stand-in for I2 Localization: LocalizationManager, the language source and ScriptLocalization.
// The terms come from one data file in the game's Resources, read with Newtonsoft.Json:
//   <Application.dataPath>/Resources/I2Languages.json
// Format:
//   {
//     "languages": [ { "name": "English", "code": "en" }, { "name": "French", "code": "fr" } ],
//     "terms": { "TERM_KEY": [ "English text", "French text" ], ... }
//   }
// A term's array holds one text per language, in the order of "languages"; a missing, null or empty
// entry falls back to the first language's text (the first language is the default one). A language
// name may carry a region as I2 writes it ("English (Canada)") and a code a region code ("en-US").
// The file is read at first use, and again by Sources[0].Import_Google (the game's reimport cheat).
// At first use the language stored in PlayerPrefs "I2 Language" (a language name, as I2 stores it)
// is restored if the data has it; otherwise the first language is used (and nothing is stored).
// Setting CurrentLanguageCode to another known language stores its name under "I2 Language" and
// re-localizes every active Localize component; an unknown one changes nothing.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private const string LanguagePrefKey = "I2 Language";

        private static List<LanguageSourceData> sources;
        private static string currentLanguage = "";
        private static string currentLanguageCode = "";
        private static readonly HashSet<string> warnedTerms = new HashSet<string>();

        /// <summary>The term sources; this stand-in has one, read from I2Languages.json.</summary>
        public static List<LanguageSourceData> Sources
        {
            get
            {
                InitializeIfNeeded();
                return sources;
            }
        }

        /// <summary>The current language's name, e.g. "English".</summary>
        public static string CurrentLanguage
        {
            get
            {
                InitializeIfNeeded();
                return currentLanguage;
            }
        }

        /// <summary>The current language's code, e.g. "en".</summary>
        public static string CurrentLanguageCode
        {
            get
            {
                InitializeIfNeeded();
                return currentLanguageCode;
            }
            set
            {
                InitializeIfNeeded();
                var index = Source.FindLanguageByCode(value);
                if (index >= 0)
                    SetLanguage(index, true);
            }
        }

        /// <summary>The region in the language name ("Canada" for "English (Canada)"), else "".</summary>
        public static string CurrentRegion
        {
            get
            {
                var name = CurrentLanguage;
                var open = name.IndexOfAny(new[] { '(', '[' });
                var close = name.LastIndexOfAny(new[] { ')', ']' });
                return open > 0 && close > open ? name.Substring(open + 1, close - open - 1).Trim() : "";
            }
        }

        /// <summary>The region part of the language code ("US" for "en-US"), else "".</summary>
        public static string CurrentRegionCode
        {
            get
            {
                var code = CurrentLanguageCode;
                var sep = code.IndexOfAny(new[] { '-', '_' });
                return sep < 0 ? "" : code.Substring(sep + 1);
            }
        }

        /// <summary>
        /// The term's text in the current language, else in the first language; null when the term is
        /// not in the data (as I2 returns), with a warning logged once per term.
        /// </summary>
        public static string GetTranslation(string Term)
        {
            InitializeIfNeeded();
            if (string.IsNullOrEmpty(Term))
                return null;
            var text = Source.GetTranslation(Term, Source.FindLanguage(currentLanguage));
            if (text == null && warnedTerms.Add(Term))
                Debug.LogWarning(string.Format("I2 Localization: term '{0}' not found in I2Languages.json", Term));
            return text;
        }

        private static LanguageSourceData Source
        {
            get { return sources[0]; }
        }

        private static void InitializeIfNeeded()
        {
            if (sources != null)
                return;
            var source = new LanguageSourceData();
            sources = new List<LanguageSourceData> { source };
            source.Load();

            // The stored language wins; the default choice is not stored.
            var index = -1;
            if (PlayerPrefs.HasKey(LanguagePrefKey))
                index = source.FindLanguage(PlayerPrefs.GetString(LanguagePrefKey));
            if (index < 0 && source.Languages.Count > 0)
                index = 0;
            if (index >= 0)
                SetLanguage(index, false);
        }

        /// <summary>Called after the terms were re-read: keep the language if it is still there.</summary>
        internal static void OnSourceReloaded(LanguageSourceData source)
        {
            if (sources == null || source != Source)
                return;
            var index = source.FindLanguage(currentLanguage);
            if (index < 0 && source.Languages.Count > 0)
                index = 0;
            if (index >= 0)
            {
                currentLanguage = source.Languages[index].Name;
                currentLanguageCode = source.Languages[index].Code;
            }
            LocalizeAll();
        }

        private static void SetLanguage(int index, bool remember)
        {
            var language = Source.Languages[index];
            if (language.Name == currentLanguage && language.Code == currentLanguageCode)
                return;
            currentLanguage = language.Name;
            currentLanguageCode = language.Code;
            if (remember)
            {
                PlayerPrefs.SetString(LanguagePrefKey, currentLanguage);
                PlayerPrefs.Save();
            }
            LocalizeAll();
        }

        /// <summary>Re-localizes every active Localize component.</summary>
        internal static void LocalizeAll()
        {
            foreach (var localize in UnityEngine.Object.FindObjectsOfType<Localize>())
                localize.OnLocalize(true);
        }

        /// <summary>Forgets the loaded terms and language, so the next use starts over (for the host/tests).</summary>
        internal static void Reset()
        {
            sources = null;
            currentLanguage = "";
            currentLanguageCode = "";
            warnedTerms.Clear();
        }
    }

    /// <summary>One language of a source: its name ("English") and code ("en").</summary>
    internal class LanguageData
    {
        public string Name;
        public string Code;
    }

    /// <summary>A source of terms: the languages and, per term, one text per language.</summary>
    public class LanguageSourceData
    {
        private readonly Dictionary<string, string[]> terms = new Dictionary<string, string[]>();

        private readonly List<LanguageData> mLanguages = new List<LanguageData>();

        internal List<LanguageData> Languages
        {
            get { return mLanguages; }
        }

        internal static string DataFilePath
        {
            get { return Path.Combine(Application.dataPath, "Resources", "I2Languages.json"); }
        }

        /// <summary>
        /// Stands in for the reimport from the online Google sheet: re-reads I2Languages.json and
        /// re-localizes the active Localize components.
        /// </summary>
        public void Import_Google(bool ForceUpdate = false)
        {
            Load();
            LocalizationManager.OnSourceReloaded(this);
        }

        /// <summary>Reads the data file; a missing or unreadable file leaves no languages and no terms.</summary>
        internal void Load()
        {
            mLanguages.Clear();
            terms.Clear();
            var path = DataFilePath;
            if (!File.Exists(path))
            {
                Debug.LogWarning(string.Format("I2 Localization: no terms file at {0}", path));
                return;
            }
            JObject root;
            try
            {
                root = JObject.Parse(File.ReadAllText(path));
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("I2 Localization: can't read {0}: {1}", path, e.Message));
                return;
            }
            var languages = root["languages"] as JArray;
            if (languages != null)
            {
                foreach (var item in languages)
                {
                    mLanguages.Add(new LanguageData
                    {
                        Name = (string)item["name"] ?? "",
                        Code = (string)item["code"] ?? "",
                    });
                }
            }
            var termsObject = root["terms"] as JObject;
            if (termsObject != null)
            {
                foreach (var property in termsObject.Properties())
                {
                    var texts = new string[mLanguages.Count];
                    var array = property.Value as JArray;
                    if (array != null)
                    {
                        for (var i = 0; i < texts.Length && i < array.Count; i++)
                            texts[i] = array[i].Type == JTokenType.Null ? null : (string)array[i];
                    }
                    else if (property.Value.Type == JTokenType.String && texts.Length > 0)
                    {
                        texts[0] = (string)property.Value;
                    }
                    terms[property.Name] = texts;
                }
            }
        }

        /// <summary>The text for languageIndex, else the first language's; null if the term is unknown.</summary>
        internal string GetTranslation(string term, int languageIndex)
        {
            string[] texts;
            if (term == null || !terms.TryGetValue(term, out texts))
                return null;
            if (languageIndex >= 0 && languageIndex < texts.Length && !string.IsNullOrEmpty(texts[languageIndex]))
                return texts[languageIndex];
            return texts.Length > 0 && texts[0] != null ? texts[0] : "";
        }

        /// <summary>Index of a language by name (case-insensitive, or its name before a region
        /// "English (Canada)" → "English"), else by code; -1 if none.</summary>
        internal int FindLanguage(string name)
        {
            if (string.IsNullOrEmpty(name))
                return -1;
            for (var i = 0; i < mLanguages.Count; i++)
            {
                if (string.Equals(mLanguages[i].Name, name, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            var baseName = BaseName(name);
            for (var i = 0; i < mLanguages.Count; i++)
            {
                if (string.Equals(BaseName(mLanguages[i].Name), baseName, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return FindLanguageByCode(name);
        }

        /// <summary>Index of a language by code (case-insensitive, or without the region "en-US" → "en"); -1 if none.</summary>
        internal int FindLanguageByCode(string code)
        {
            if (string.IsNullOrEmpty(code))
                return -1;
            for (var i = 0; i < mLanguages.Count; i++)
            {
                if (string.Equals(mLanguages[i].Code, code, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            var baseCode = BaseCode(code);
            for (var i = 0; i < mLanguages.Count; i++)
            {
                if (string.Equals(BaseCode(mLanguages[i].Code), baseCode, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        private static string BaseName(string name)
        {
            var cut = name.IndexOfAny(new[] { '(', '[', '/', '\\' });
            return (cut > 0 ? name.Substring(0, cut) : name).Trim();
        }

        private static string BaseCode(string code)
        {
            var cut = code.IndexOfAny(new[] { '-', '_' });
            return cut > 0 ? code.Substring(0, cut) : code;
        }
    }

    /// <summary>The script-facing term lookup.</summary>
    public static class ScriptLocalization
    {
        /// <summary>LocalizationManager.GetTranslation(Term).</summary>
        public static string Get(string Term)
        {
            return LocalizationManager.GetTranslation(Term);
        }
    }
}
