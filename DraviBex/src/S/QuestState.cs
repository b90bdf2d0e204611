/*
 * Defines the serialized quest state and the command payloads for quest actions. QuestModuleState
 * holds the active QuestState list, purchase counters in QuestStats and reroll tracking. The
 * payload classes carry a quest id or quest type plus an amount or flag. QuestType lists the
 * string identifiers used to match quest progress.
 */
using System.Collections.Generic;
using MessagePack;
using DraviBex.SharedLogic.Modules;

namespace S
{
 [MessagePackObject(false)]
 public class QuestModuleState
 {
     [Key(0)]
     public List<QuestState> Quests = new List<QuestState>();

     [Key(1)]
     public QuestStats QuestStats = new QuestStats();

     /// <summary>
     /// The reroll counter and the time of the last reroll are stored together, so any limit on
     /// rerolls can be checked against both.
     /// </summary>
     [Key(2)]
     public int QuestRerollCounter = 0;
     [Key(3)]
     public long LastQuestRerollTimestamp = 0;
 }

 [MessagePackObject(false)]
 public class QuestEventsModule_UpdateEvent
 {
 }
 
 [MessagePackObject(false)]
 public class QuestModule_IncrementQuestByTypeSL
 {
     /// <summary>
     /// Keys in these payload classes start at 1, and each key must stay the same for data that is
     /// already serialized to still be read.
     /// </summary>
     [Key(1)] public string questType { get; set; }

     [Key(2)] public int increment { get; set; }
 }
}

namespace DraviBex.SharedLogic.Modules
{
 public class QuestType
 {
     public const string WIN_BATTLE = "win_battle";
     public const string EARN_TROPHIES = "earn_trophies";
     public const string EARN_EXP = "earn_exp";
     public const string REACH_LEVEL = "reach_level";
     /// <summary>
     /// Unlike the other constants, this one contains a {0} placeholder, so it has to be formatted
     /// with a league value before it names a quest type.
     /// </summary>
     public const string REACH_LEAGUE = "reach_league_{0}";
     public const string OPEN_CHESTS = "open_chests";
     public const string COMPLETE_MISSIONS = "complete_missions";
 }
}

namespace S
{
 [MessagePackObject(false)]
 public class QuestModule_IncrementQuestById
 {
     [Key(1)] public string questId { get; set; }

     [Key(2)] public int delta { get; set; }
 }

 [MessagePackObject(false)]
 public class QuestModule_GiveQuestRevenue
 {
     [Key(1)] public string questId { get; set; }

     [Key(2)] public bool doubleRevenue { get; set; }
 }

 [MessagePackObject(false)]
 public class QuestModule_RerollQuest
 {
     [Key(1)] public string questId { get; set; }
 }

 [MessagePackObject(false)]
 public class QuestModule_QuestWatchAds
 {
     [Key(1)] public string id { get; set; }
 }

 [MessagePackObject(false)]
 public class QuestState
 {

     [Key(0)] public string Id;
     [Key(1)] public long Timestamp;
     [Key(2)] public bool CompleteRegistered;
     [Key(3)] public bool RevenueUsed;
     [Key(4)] public int Completed;


     /// <summary>
     /// Keys jump from 4 to 6; renumbering them would break reading existing serialized states.
     /// </summary>
     [Key(6)] public List<ChestsRewardDef> Rewards = new List<ChestsRewardDef>();
 }

 [MessagePackObject(false)]
 public class QuestStats
 {
     [Key(0)] public int BuyItem = 0;
     [Key(1)] public int BuyNewShip = 0;
     [Key(2)] public int BuyEmblem = 0;
     [Key(3)] public int UpgradeShip = 0;
 }
}
