using DraviBex.Analytics;
using DraviBex.LocalNotifications;
using DraviBex.ServerShared;
using DraviBex.ServerShared.AutoLogic;
using DraviBex.Serialization;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicBase;
using DraviBex.SharedLogicBase.AutoLogicErrors;
using DraviBex.SharedLogicBase.FailRecords;
using DraviBex.UserSpecific;
using UnityDI;
using ComponentAce.Compression.Libs.zlib;

namespace DraviBex.SharedLogic.Modules
{
    [MessagePack.MessagePackObject(false)]
    public class QuestEventsState
    {
        [MessagePack.Key(0)]
        public int WeekIndex;
    }
}
