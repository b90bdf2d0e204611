/*
 * Keeps four lifetime counters (kills, deaths, travelled distance, played games) in one
 * MessagePack state object, with a payload class for each shared command that changes them. Only
 * the commands write the counters and the getters only read them. No command schedules a change
 * event, so code showing these totals must read them again itself.
 */
using MessagePack;
using DraviBex.SharedLogicBase;

namespace S
{
    /// <summary>
    /// Payloads mirror command parameters, so parameterless commands have empty payloads.
    /// </summary>
    [MessagePackObject(false)]
    public class GameStatisticsModule_AddKill
    {
    }
}
namespace S
{
    [MessagePackObject(false)]
    public class GameStatisticsModule_AddDeath
    {
    }
}
namespace S
{
    [MessagePackObject(false)]
    public class GameStatisticsModule_AddTravelledDistance
    {
        /// <summary>
        /// Key 1 carries the command's first parameter.
        /// </summary>
        [Key(1)]
        public int distance { get; set; }
    }
}
namespace S
{
    [MessagePackObject(false)]
    public class GameStatisticsModule_AddPlayedGames
    {
    }
}
namespace DraviBex.SharedLogic.Modules
{
    [MessagePackObject(false)]
    public class GameStatisticModuleState
    {
        /// <summary>
        /// Keys 0 to 3 set the stored order of the counters, so a new counter needs the next unused
        /// key for saved state to still read.
        /// </summary>
        [Key(0)]
        public int TotalKills;

        [Key(1)]
        public int TotalDeaths;

        [Key(2)]
        public int TravelledDistance;

		[Key(3)]
		public int PlayedGames;
    }

    /// <summary>
    /// Each command bumps one lifetime counter by one; distance is added as passed.
    /// </summary>
    public class GameStatisticsModule : SharedLogicModule<GameStatisticModuleState>
    {
        public int TotalKills { get { return State.TotalKills; } }

        public int TotalDeaths { get { return State.TotalDeaths; } }

        public int TravelledDistance { get { return State.TravelledDistance; } }

        public int PlayedGames { get { return State.PlayedGames; } }

        //================== Commands ========================\\

        [SharedCommand]
        internal void AddKill()
        {
            this.State.TotalKills += 1;
        }

        [SharedCommand]
        internal void AddDeath()
        {
            this.State.TotalDeaths += 1;
        }

        [SharedCommand]
        internal void AddTravelledDistance(int distance)
        {
            // The value is not checked here, so zero or a negative distance is added unchanged.
            this.State.TravelledDistance += distance;
        }

		[SharedCommand]
		internal void AddPlayedGames()
		{
			this.State.PlayedGames += 1;
		}
    }
}
