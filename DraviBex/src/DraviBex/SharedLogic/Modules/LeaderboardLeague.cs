/*
 * Plain serializable record describing one leaderboard league; it holds data only and has no
 * behavior.
 */
using System;
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class LeaderboardLeague
    {
        public string Id;
        public int HonorPoints;
        public string Name;
        public float Coeff;
        public string RevenueId;
    }
}
