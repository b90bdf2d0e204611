/*
 * MessagePack state holding a single week index, with no behavior of its own.
 */
using DraviBex.Serialization;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    [MessagePack.MessagePackObject(false)]
    public class QuestEventsState
    {
        [MessagePack.Key(0)]
        public int WeekIndex;
    }
}
