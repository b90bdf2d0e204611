/*
 * Turns a finished battle into rewards. RegisterResult stores the result, GiveRewards pays it out
 * through the money, experience, chest slot, king chest, tutorial and quest modules, then the
 * leaderboard is updated and a rolling history of the last ten outcomes is kept. Active premium
 * subscribers get a second payout and, on wins, stars toward a premium chest that
 * TryOpenPremiumChest opens at three stars. Payout amounts come from the BattleRevenues row
 * matching the player's current level. CleanResult drops the stored result.
 */
using System;
using System.Collections.Generic;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using S;
using System.Linq;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    public class BattleResultsModule : SharedLogicModule<BattleResultsModuleState>
    {
        /// <summary>
        /// Rows of the BattleRevenues table, searched by PlayerLevel in GetBattleRewardDef.
        /// </summary>
        [GooglePageRef("BattleRevenues")] [Dependency] private List<BattleRevenueDef> _battleRevenueDefs;

        [Dependency] private MoneyModule _moneyModule;

        [Dependency] private ExperienceModule _experienceModule;

        [Dependency] private PremiumModule _premiumModule;

        [Dependency] private ChestSlotsModule _chestSlotsModule;

        [Dependency] private KingChestModule _kingChestModule;

        [Dependency] private QuestModule _questModule;
        [Dependency] private TutorialModule _tutorialModule;

        [Dependency] private DesertWarsChestModule _chestModule;

        [Dependency] private DesertWarsLeaderboardModule _desertWarsLeaderboardModule;

        private const float PremiumAccountCoeff = 2f;
        public const string ChestTag = "chest_premium";

        public BattleResult Results => CloneMessagePackObject(State.BattleResult);

        public int PremiumChestStars => State.PremiumChestStars;

        /// <summary>
        /// Always divides by ten, even when fewer matches are stored: 3 wins out of 4 recorded
        /// matches gives 0.3.
        /// </summary>
        public float RecentWinRate => State.LastTenMatchesResults.Count(r => r) / 10f;

        [SharedCommand]
        internal void RegisterResult(BattleResult battleResult, bool isPremium)
        {
            // GiveRewards and GivePremiumAccountBonus read the result from State, so it must be
            // stored before they run.
            State.BattleResult = battleResult;
            GiveRewards(isPremium);

            _desertWarsLeaderboardModule.ProcessResults(battleResult.Victory, battleResult.Destroyed);

            // Appends the newest outcome and drops the oldest at index 0, so the list never holds
            // more than ten entries.
            State.LastTenMatchesResults.Add(battleResult.Victory);
            if (State.LastTenMatchesResults.Count > 10)
            {
                State.LastTenMatchesResults.RemoveAt(0);
            }
        }

        private void GiveRewards(bool isPremium)
        {
            var result = State.BattleResult;
            // The caller's premium flag only counts while the subscription check passes.
            isPremium = _premiumModule.SubscriptionCheck() && isPremium;

            // A loss is paid like a win while no match has been won yet, and it then also goes
            // through IncrementVictories.
            if (result.Victory || _experienceModule.MatchesWon == 0)
            {
                // Bonus window of 12 hours: when it has lapsed, the counter resets and this win
                // opens a new window flagged true; otherwise the counter is pre-incremented,
                // giving 1 and 2 (true), then 3 (false). So three wins per window are flagged. The
                // timestamp starts at 0, so the first win always opens a window.
                var firstBattlesBonusDate = new DateTime(State.FirstBattlesBonusTimestamp);
                var victoryBonusTimeSpan = CommandTimestamp - firstBattlesBonusDate;
                if (victoryBonusTimeSpan > TimeSpan.FromHours(12))
                {
                    State.FirstBattlesBonusCounter = 0;
                    State.FirstBattlesBonusTimestamp = CommandTimestamp.Ticks;
                    result.FirstVictory = true;
                }
                else
                {
                    result.FirstVictory = ++State.FirstBattlesBonusCounter < 3;
                }
                _chestSlotsModule.AddChest();
                _kingChestModule.AddStar();
                _experienceModule.IncrementVictories();
                _tutorialModule.SetFirstBattleFinished();
                var ingame = GetBattleRevenueIngame();
                _moneyModule.AddIngame(ingame);

                if (isPremium)
                {
                    // Runs inside this command, after the base payout, and re-checks the
                    // subscription itself.
                    GivePremiumAccountBonus();
                }
            }
            else
            {
                _experienceModule.IncrementLosses();
            }

            // Most kills and most pickups each add a king chest star whether or not the battle was
            // won.
            if (result.MostKills)
            {
                _kingChestModule.AddStar();
            }

            if (result.MostPickups)
            {
                _kingChestModule.AddStar();
            }

            // Each quest tier of a kind gets the same amount: kills from Destroyed, cubes from
            // Collected, and one per win.
            _questModule.IncrementQuestById("kills_quest_1", result.Destroyed);
            _questModule.IncrementQuestById("kills_quest_2", result.Destroyed);
            _questModule.IncrementQuestById("kills_quest_3", result.Destroyed);

            _questModule.IncrementQuestById("cubes_quest_1", result.Collected);
            _questModule.IncrementQuestById("cubes_quest_2", result.Collected);
            _questModule.IncrementQuestById("cubes_quest_3", result.Collected);

            if (result.Victory)
            {
                _questModule.IncrementQuestById("victories_quest_1", 1);
                _questModule.IncrementQuestById("victories_quest_2", 1);
                _questModule.IncrementQuestById("victories_quest_3", 1);
            }
        }

        [SharedCommand]
        internal void GivePremiumAccountBonus()
        {
            // Without an active subscription this pays nothing, even when called as its own
            // command.
            if (_premiumModule.SubscriptionCheck())
            {
                // Passing false pays the base amount again rather than doubling it, so a premium
                // win earns twice the base ingame amount in total plus the real amount.
                var ingame = GetBattleRevenueIngame(false);
                _moneyModule.AddIngame(ingame);

                var real = GetBattleRevenueReal();
                _moneyModule.AddReal(real);

                // A loss paid out while MatchesWon is 0 gives the money but no chest star.
                if (State.BattleResult.Victory)
                {
                    State.PremiumChestStars++;
                }
            }
        }

        [SharedCommand]
        internal List<ChestsRewardDef> TryOpenPremiumChest()
        {
            // Stars reset to 0 before the chest is given; below three stars, or without a
            // subscription, the result is null.
            if (_premiumModule.SubscriptionCheck() && State.PremiumChestStars >= 3)
            {
                State.PremiumChestStars = 0;
                return _chestModule.GiveChestByTag(ChestTag);
            }

            return null;
        }

        /// <summary>
        /// Picks the first row whose PlayerLevel equals the current level and falls back to the
        /// last row, so levels beyond the table use its final row. An empty table throws on index
        /// -1.
        /// </summary>
        BattleRevenueDef GetBattleRewardDef()
        {
            var playerLevel = _experienceModule.Level;
            var battleRevenueDef = _battleRevenueDefs[_battleRevenueDefs.Count -1];
            for (int i = 0; i < _battleRevenueDefs.Count; i++)
            {
                BattleRevenueDef def = _battleRevenueDefs[i];
                if (def.PlayerLevel == playerLevel)
                {
                    battleRevenueDef = def;
                    break;
                }
            }

            return battleRevenueDef;
        }

        /// <summary>
        /// With true the amount doubles, for example 50 becomes 100.
        /// </summary>
        public int GetBattleRevenueIngame(bool isPremium = false)
        {
            var rewardDef = GetBattleRewardDef();

            var ingame = rewardDef.VictoryIngame;
            if (isPremium)
            {
                ingame *= 2;
            }

            return ingame;
        }

        public int GetBattleRevenueReal()
        {
            var rewardDef = GetBattleRewardDef();

            return rewardDef.VictoryReal;
        }

        [SharedCommand]
        internal void CleanResult()
        {
            State.BattleResult = null;
        }
    }
}
