using System;
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class QuestDef
    {
        /// <summary>
        /// NextLevelQuestId names another quest by this Id.
        /// </summary>
        public string Id;
        public string RevenueId;

        public int Amount;       // Amount of required quests
        /// <summary>
        /// QuestType is separate from QuestClass, which takes one of the S.QuestClass constants.
        /// </summary>
        public string QuestType; // General quest type any-to-any

        // Specialized options:
        // Regular - basic quests
        // Achievement - achievement type quests
        // Weekly - weekly offerings from developers, different every week
        public string QuestClass;

        public bool AddToDefaultState; // Whether quest gets added to initial state

        public int CooldownTime; // Time in hours when new quest have some chance to appear
        
        // Quest can be shown to player only between [MinLevel, MaxLevel]
        // If player level is outside range, quest will not be given or returned to cooldown state
        public int MinLevel;
        public int MaxLevel;

        // Defines next level after achievement is passed,
        // otherwise MaxLevel is max level for achievement quest
        public string NextLevelQuestId;

        // Quests that can be given to player once they already had it.
        // Otherwise will return to cooldown state.
        public bool KeepInState;

        // Always shows even after completion. Without this quest will be returned to cooldown
        public bool AlwaysVisible;
        public bool CanBeGivenByRandom;

        public string Name;
        public string Description;
        public string Icon;

        public int AmountOffset;
        public int AchievementLevel;

        public bool IsTutorial;
        public int QuestGroupIndex;
    }
}
