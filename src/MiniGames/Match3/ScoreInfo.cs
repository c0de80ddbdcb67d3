/*
 * Serializable per-match-type entry giving the score awarded and a color. It is read-only once set
 * in the inspector.
 */
namespace RoadTrip2017.MiniGames.Match3
{
    using System;
    using UnityEngine;

    [Serializable]
    public class ScoreInfo
    {
        [SerializeField] private MatchType matchType;
        [SerializeField] private int score;
        [SerializeField] private Color color;

        public MatchType MatchType { get { return this.matchType; } }
        public int Score { get { return this.score; } }
        public Color Color { get { return this.color; } }
    }
}
