/*
 * Serializable puzzle level entry: a puzzle mode and a resource path set in the inspector and
 * read-only in code, the same pair of values GameManager.LoadPuzzleMode takes.
 */
using System;
using UnityEngine;

namespace RoadTrip2017.Game
{
    [Serializable]
    public class PuzzleLevelInfo
    {
        [SerializeField]
        private PuzzleMode puzzleMode;

        [SerializeField]
        private string resourcePath;

        public PuzzleMode PuzzleMode
        {
            get
            {
                return puzzleMode;
            }
        }

        public string ResourcePath
        {
            get
            {
                return resourcePath;
            }
        }
    }
}
