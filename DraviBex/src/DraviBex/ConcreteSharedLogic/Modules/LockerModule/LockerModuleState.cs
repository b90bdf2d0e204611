/*
 * Saved locker state: the ids unlocked by command, serialized with MessagePack under key 0.
 */
using System.Collections.Generic;
using MessagePack;
using DraviBex.SharedLogicBase;
using DraviBex.SharedLogic.Modules;
using System;

namespace DraviBex.ConcreteSharedLogic.Modules.LockerModule
{
    [Serializable]
    [MessagePackObject(false)]
    public class LockerModuleState
	{
        [Key(0)]
        public List<string> UnlockedLockers = new List<string>();
    }
}
