/*
 * Serialisable description of one language choice, holding its code, a term, a sprite id and a
 * localised flag, all set in the inspector and read-only at run time through properties.
 */
using System;
using UnityEngine;

namespace RoadTrip2017.Views
{
    [Serializable]
    public class LanguageInfo
    {
        [SerializeField] private string code;
        [SerializeField] private string term;
        [SerializeField] private string spriteId;
        [SerializeField] private bool isLocalized;

        public string Code
        {
            get { return code; }
        }

        public string Term
        {
            get { return term; }
        }

        public string SpriteId
        {
            get { return spriteId; }
        }

        public bool IsLocalized
        {
            get { return isLocalized; }
        }
    }
}
