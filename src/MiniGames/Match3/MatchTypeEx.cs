/*
 * Extension reporting whether a MatchType is MatchV, MatchH, MatchAll, MatchBomb or MatchNuke.
 * Every other value gives false.
 */
namespace RoadTrip2017.MiniGames.Match3
{
    public static class MatchTypeEx
    {
        public static bool GetIsPowerUp(this MatchType matchType)
        {
            return matchType == MatchType.MatchV ||
                   matchType == MatchType.MatchH ||
                   matchType == MatchType.MatchAll ||
                   matchType == MatchType.MatchBomb ||
                   matchType == MatchType.MatchNuke;
        }
    }
}
