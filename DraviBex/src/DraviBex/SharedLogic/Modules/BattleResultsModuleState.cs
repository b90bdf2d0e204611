/*
 * Persisted state of the battle results module, written with MessagePack; the key numbers fix each
 * field's place in the stored data.
 */
namespace DraviBex.SharedLogic.Modules
{
    using System.Collections.Generic;
    using MessagePack;
    using S;

    [MessagePackObject]
    public class BattleResultsModuleState
    {
        [Key(0)]
        public BattleResult BattleResult;

        /// <summary>
        /// Start of the current first-wins bonus window, in DateTime ticks.
        /// </summary>
        [Key(1)]
        public long FirstBattlesBonusTimestamp;

        [Key(2)]
        public int FirstBattlesBonusCounter;

        [Key(3)]
        public int PremiumChestStars;

        /// <summary>
        /// Oldest outcome first, capped at ten entries by RegisterResult.
        /// </summary>
        [Key(4)]
        public List<bool> LastTenMatchesResults = new List<bool>();

        [Key(5)]
        public int HonorPoints;
        [Key(6)]
        public int League;
    }

}
