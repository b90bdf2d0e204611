/*
 * Holds one integer random seed, serialized under MessagePack key 0.
 */
using System;
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    [MessagePackObject(false)]
    public class RandomModuleState
    {
        [Key(0)] public int RandomSeed;
    }
}
