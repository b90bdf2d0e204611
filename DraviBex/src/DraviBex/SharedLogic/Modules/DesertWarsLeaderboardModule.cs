/*
 * Converts match results into league honor points and adds in-game and real currency to the base
 * league reward for a revenue id.
 */
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using S;
using UnityDI;

namespace DraviBex.SharedLogic.Modules {
    public class DesertWarsLeaderboardModule : LeaderboardLeagueModule{

        [GooglePageRef("Revenues"), Dependency]
        private List<RevenueDef> _revenueDefs;
        [Dependency] private Dictionary<string, RevenueDef> _revenueDefsDict;
        [Dependency] private MoneyModule _moneyModule;

        protected override void GiveReward(string revenueId){
            base.GiveReward(revenueId);

            // The dictionary indexer throws when revenueId has no RevenueDef.
            var revenueDef = _revenueDefsDict[revenueId];

            _moneyModule.AddIngame(revenueDef.Ingame);
            _moneyModule.AddReal(revenueDef.Real);

        }


        internal void ProcessResults(bool victory, int kills){
            var victoryPoints = victory ? 5 : 0;

            // Kills count up to 10 and a win adds 5, then the sum is scaled by the league
            // coefficient. Example: 12 kills and a win with Coeff 2 give (10 + 5) * 2 = 30 points.
            var pointsForAction = (LordaraMathf.Min(kills, 10) + victoryPoints) * League.Coeff;

            SetHonorPoints(HonorPoints + LordaraMathf.RoundToInt(pointsForAction));
        }

        [SharedCommand]
        internal void DebugSetHonorPoints(int points){
            // Outside debug builds this command does nothing.
            if (!SharedLogicSettings.IsDebug)
            {
                return;
            }
            SetHonorPoints(points);
        }
    }
}
