/*
 * Saved experience state, serialized with MessagePack: total experience, matches won and current
 * loss streak.
 */
using System;
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
	[Serializable]
    [MessagePackObject(false)]
    public class ExperienceModuleState
	{
        [Key(0)]
        public int Experience;

        [Key(1)]
        public int MatchesWon;

        [Key(2)]
        public int LoseStreak;

	}
}
