/*
 * MessagePack-serialized pair of an honor point total and a league index.
 */
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    [MessagePackObject]
    public class LeaderboardLeagueState
    {
        [Key(0)]
        public int HonorPoints;

        [Key(1)]
        public int LeagueIndex;
    }
}
