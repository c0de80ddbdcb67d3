/*
 * Shows one item name in the word list and disguises it by game mode. Scramble modes shuffle the
 * letters in each word, missing-letter modes swap vowels for a replacement character, and other
 * modes show the text as is. Assigning Text renders it at once, so GameMode and the amount must be
 * set first. ShowNextItem fades the label out, raises NextItemEvent so the owning list can assign
 * the next text, then fades back in. ShowSetComplete shows the plain text dimmed and draws the
 * stroke across it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GameKit.Collections;
using I2.Loc;
using RoadTrip2017.Game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
    public class ItemLabel : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI label;
        [SerializeField] private Image stroke;
        [SerializeField] [Range(0f, 2f)] private float fadeIn;
        [SerializeField] [Range(0f, 2f)] private float fadeOut;
        [SerializeField] [Range(0f, 2f)] private float strokeOut;
        [SerializeField] [Range(0f, 1f)] private float strokeAlpha;
        [SerializeField] [Range(0f, 1f)] private float scrambleAmount;
        [SerializeField] [Range(0f, 1f)] private float alternateAmount;
        [SerializeField] private bool useOdd;
        [SerializeField] private char replacement;

        private readonly System.Random random = new System.Random();
        private string text;

        /// <summary>
        /// Keys are matched exactly against the current language code, and entries are lowercase
        /// because Alternate lowercases each letter before the lookup.
        /// </summary>
        private static readonly Dictionary<string, char[]> vowels = new Dictionary
            <string, char[]>
        {
            {"en-US", "aeiou".ToCharArray()},
            {"en-GB", "aeiou".ToCharArray()},
            {"fr", "aeiouyâêîôûàèùé".ToCharArray()},
            {"it", "aeiouyâêîôû".ToCharArray()},
            {"es", "aeiouyáéíóú".ToCharArray()},
            {"nl", "aeiouyâêîôû".ToCharArray()},
            {"pt-BR", "aeiouyâêîôû".ToCharArray()},
            {"de", "aeiouäöü".ToCharArray()}
        };

        public event Action<ItemLabel> NextItemEvent;

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                SetText();
            }
        }

        public TextMeshProUGUI Label
        {
            get { return label; }
        }

        public Image Stroke
        {
            get { return stroke; }
        }

        public Set Set { get; set; }
        public GameMode GameMode { get; set; }

        /// <summary>
        /// The stroke stays hidden until ShowSetComplete.
        /// </summary>
        public void Start()
        {
            stroke.gameObject.SetActive(false);
        }

        public void ShowNextItem()
        {
            label.DOFade(0f, fadeOut).OnComplete(OnNextItem);
        }

        public void ShowSetComplete()
        {
            // The completed set shows the plain text, undoing any scramble or missing letters.
            label.text = text;
            label.DOFade(strokeAlpha, strokeOut);

            // The fill restarts from empty so the stroke draws across over strokeOut seconds.
            stroke.fillAmount = 0;
            stroke.gameObject.SetActive(true);
            stroke.DOFillAmount(1f, strokeOut);
        }

        private void SetText()
        {
            switch (GameMode)
            {
                case GameMode.Scramble:
                case GameMode.NightScramble:
                    Scramble();
                    break;
                case GameMode.MissingLetters:
                case GameMode.NightMissingLetters:
                    Alternate();
                    break;
                default:
                    label.text = text;
                    break;
            }
        }

        /// <summary>
        /// The amount goes to the scramble or missing-letter setting by mode, and other modes
        /// ignore it; it takes effect on the next Text assignment.
        /// </summary>
        public void SetAmount(float amount)
        {
            switch (GameMode)
            {
                case GameMode.Scramble:
                case GameMode.NightScramble:
                    scrambleAmount = amount;
                    break;
                case GameMode.MissingLetters:
                case GameMode.NightMissingLetters:
                    alternateAmount = amount;
                    break;
            }
        }

        public void Scramble()
        {
            // Spaces split words and empty entries are dropped, so runs of spaces collapse to one
            // on rejoin.
            var words = text.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
            var scrambledWords = words.Select(ScrambleWord).ToArray();

            label.text = string.Join(" ", scrambledWords);
        }

        private string ScrambleWord(string word)
        {
            var chars = word.ToCharArray();
            // The characters are swapped in place and persist across retries, so each retry
            // shuffles further from the last attempt.
            var scrambleLength = GetScrambleLength(chars.Length);
            string newWord;
            var retryCount = 10;

            // Up to 10 attempts are made to get a word that differs from the original; after that
            // the last attempt is kept even if unchanged, as with one-letter words or an amount of
            // 0.
            do
            {
                // A random permutation of all indices; position i is swapped with range[i] for the
                // first scrambleLength positions.
                var range = GetUniqueRandom(0, chars.Length - 1).ToList();
                for (var i = 0; i < scrambleLength; i++)
                {
                    var j = range[i];
                    var tmp = chars[i];
                    chars[i] = chars[j];
                    chars[j] = tmp;
                }

                newWord = new string(chars);
                retryCount--;
            } while (word.Equals(newWord) && retryCount > 0);

            // At full scramble the result is lowercased, so a capital no longer marks the first
            // letter.
            if (Mathf.Approximately(scrambleAmount, 1f))
            {
                return newWord.ToLower();
            }

            return newWord;
        } 

        /// <summary>
        /// Example: amount 0.5 and an 8-letter word give floor(4.0) = 4 swaps; words of 4 letters
        /// or fewer swap every position unless the amount is 0.
        /// </summary>
        private int GetScrambleLength(int length)
        {
            if (Mathf.Approximately(scrambleAmount, 1f))
            {
                return length;
            }

            if (Mathf.Approximately(scrambleAmount, 0f))
            {
                return 0;
            }

            if (length <= 4)
            {
                return length;
            }

            return Mathf.FloorToInt(length * scrambleAmount);
        }

        public void Alternate()
        {
            var chars = text.ToCharArray();

            // If the current language has no vowel table, the label shows the plain text.
            if (vowels.ContainsKey(LocalizationManager.CurrentLanguageCode))
            {
                var vowel = vowels[LocalizationManager.CurrentLanguageCode];

                for (var i = 0; i < chars.Length; i++)
                {
                    // Comparing the lowercase letter lets capitals match the lowercase table.
                    if (char.IsLetter(chars[i]) && vowel.Contains(char.ToLower(chars[i])))
                    {
                        chars[i] = replacement;
                    }
                }
            }

            label.text = new string(chars);
        }

        private List<int> GetRandomSequence(int length, int minValue, int maxValue)
        {
            switch (length)
            {
                case 1:
                    return new List<int> {0};
                case 2:
                    return new List<int> {1, 1};
                case 3:
                    return new List<int> {1, 2, 1};
                case 4:
                    return new List<int> {2, 2, 3, 1};
                default:
                    return Enumerable.Range(minValue, maxValue - minValue).Shuffle(random).ToList();
            }
        }

        private void OnNextItem()
        {
            // The event fires while the label is fully faded, so the new text swaps in unseen
            // before the fade in.
            OnNextItemEvent();
            label.DOFade(1f, fadeIn);
        }

        protected virtual void OnNextItemEvent()
        {
            var handler = NextItemEvent;
            if (handler != null)
            {
                handler(this);
            }
        }

        /// <summary>
        /// Draws without replacement, lazily: each int from min to max comes out once in random
        /// order, and if max is below min, as for an empty word, it yields nothing.
        /// </summary>
        private static IEnumerable<int> GetUniqueRandom(int minInclusive, int maxInclusive)
        {
            var candidates = new List<int>();
            for (var i = minInclusive; i <= maxInclusive; i++)
                candidates.Add(i);

            while (candidates.Count > 0)
            {
                var index = UnityEngine.Random.Range(0, candidates.Count);
                yield return candidates[index];
                candidates.RemoveAt(index);
            }
        }
    }
}
