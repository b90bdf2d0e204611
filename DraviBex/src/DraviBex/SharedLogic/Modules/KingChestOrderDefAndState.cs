/*
 * Order rows for the crown chest, reusing ChestOrderDef unchanged, and the serialized star count
 * with its order cursor and lap.
 */
namespace DraviBex.SharedLogic.Modules
{
    using System;
    using MessagePack;
    
    [Serializable]
    public class KingChestOrderDef : ChestOrderDef {
	}


    [MessagePackObject]
    public class KingChestState{
		[Key(0)] public int Stars;
		[Key(1)] public int CurrentChestOrderIndex;
		[Key(2)] public int CurrentLapInChestMap;
    }
}
