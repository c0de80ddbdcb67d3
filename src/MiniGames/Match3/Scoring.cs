/*
 * Asset listing a ScoreInfo for each match type.
 */
namespace RoadTrip2017.MiniGames.Match3
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    #region Enums
    #endregion

    [CreateAssetMenu(menuName = "RoadTrip2017/Match3/Scoring", fileName = "Assets/Resources/MiniGames/Match3/scoring")]
    public class Scoring : ScriptableObject
    {
        [SerializeField] private List<ScoreInfo> scoreInfos = new List<ScoreInfo>();

        public List<ScoreInfo> ScoreInfos
        {
            get
            {
                return this.scoreInfos;
            }
        }
       
        public ScoreInfo GetScoreInfo(MatchType matchType)
        {
            // Returns null when no entry has the type. SingleOrDefault throws if two entries share
            // a type.
            return this.scoreInfos.SingleOrDefault(info => info.MatchType.Equals(matchType));
        }
    }

}
