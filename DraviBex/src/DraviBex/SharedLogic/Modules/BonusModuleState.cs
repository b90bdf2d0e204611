/*
 * Tick count of the last bonus granted; 0 means none has been given yet.
 */
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    [MessagePackObject]
    public class BonusModuleState
    {
        [Key(1)]
        public long LastBonusTimestamp;
    }
}
