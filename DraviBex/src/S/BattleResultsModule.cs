/*
 * MessagePack argument types for the battle results commands. The RegisterResult type carries its
 * two parameters under keys 1 and 2, and the rest are empty because their commands take no
 * arguments.
 */
namespace S
{
    using MessagePack;

    [MessagePackObject]
    public class BattleResultsModule_RegisterResult
    {
        [Key(1)]
        public BattleResult battleResult { get; set; }
        [Key(2)]
        public bool isPremium { get; set; }
    }

    [MessagePackObject]
    public class BattleResultsModule_GivePremiumAccountBonus
    {
    }

    [MessagePackObject]
    public class BattleResultsModule_TryOpenPremiumChest
    {
    }

    [MessagePackObject]
    public class BattleResultsModule_CleanResult
    {
    }
}
