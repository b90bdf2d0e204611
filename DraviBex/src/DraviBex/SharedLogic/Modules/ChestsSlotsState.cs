/*
 * Serialized slot state: the chest-order cursor and lap, the tick of the last ad watched, and the
 * slot array.
 */
namespace DraviBex.SharedLogic.Modules
{
    using MessagePack;
    
    [MessagePackObject]
    public class ChestsSlotsState
    {
		[Key(0)] public int CurrentChestOrderIndex;
		[Key(1)] public int CurrentLapInChestMap;
		[Key(2)] public long LastTimeAdWatched;
        [Key(3)] public ChestSlotInfo[] ChestsSlotsInfo;
    }
}
