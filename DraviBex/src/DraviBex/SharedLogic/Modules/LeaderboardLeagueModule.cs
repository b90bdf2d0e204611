using System.Collections.Generic;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    /// <summary>
    /// Honor points and the league they reach: a league is reached at its HonorPoints, and each
    /// promotion gives the league's revenue.
    /// </summary>
    public abstract class LeaderboardLeagueModule : SharedLogicModule<LeaderboardLeagueState>
    {
        [Dependency]
        private List<LeaderboardLeague> _leagues;

        public ScheduledAction OnHonorPointsChanged;

        protected LeaderboardLeagueModule()
        {
            OnHonorPointsChanged = new ScheduledAction(ScheduledActionCaller);
        }

        public int HonorPoints => State.HonorPoints;

        public LeaderboardLeague League => _leagues[State.LeagueIndex];

        public int GetMinHonorPointsForLeague(LeaderboardLeague league) => league.HonorPoints;

        /// <summary>The points at which the next league begins; the last league ends at its own.</summary>
        public int GetMaxHonorPointForLeague(LeaderboardLeague league)
        {
            var index = _leagues.IndexOf(league);
            return index + 1 < _leagues.Count ? _leagues[index + 1].HonorPoints : league.HonorPoints;
        }

        internal void SetHonorPoints(int points)
        {
            State.HonorPoints = LordaraMathf.Max(0, points);
            var leagueIndex = 0;
            while (leagueIndex + 1 < _leagues.Count && _leagues[leagueIndex + 1].HonorPoints <= State.HonorPoints)
                leagueIndex++;
            var promoted = leagueIndex > State.LeagueIndex;
            State.LeagueIndex = leagueIndex;
            if (promoted)
                GiveReward(League.RevenueId);
            OnHonorPointsChanged.Schedule();
        }

        /// <summary>Called on promotion with the new league's revenue; the game pays it.</summary>
        protected virtual void GiveReward(string revenueId)
        {
        }
    }
}
