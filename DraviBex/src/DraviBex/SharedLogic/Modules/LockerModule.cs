/*
 * Gates content behind lockers defined in the Lockers sheet. A locker opens either by an explicit
 * Unlock, which records its id in state, or once the player's experience level reaches the
 * locker's Level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using DraviBex.ConcreteSharedLogic.Modules.LockerModule;
using DraviBex.SharedLogicBase;
using DraviBex.Serialization;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class LockerDef
    {
        public string Id;
        public int Level;
        public string Message;
    }

	public class LockerModule : SharedLogicModule<LockerModuleState>
	{
		[GooglePageRef("Lockers"), Dependency]
		private List<LockerDef> _lockerDefs;

		[Dependency]
		private ExperienceModule _experienceModule;

		public ScheduledAction<string> OnLockerUnlocked;
		public ScheduledAction OnItemSpotted;

		public LockerModule()
		{
			OnLockerUnlocked = new ScheduledAction<string>(ScheduledActionCaller);
			OnItemSpotted = new ScheduledAction(ScheduledActionCaller);
		}

        /// <summary>
        /// Null, empty and already unlocked ids count as open; any other id must exist in the defs.
        /// </summary>
        public bool IsLocked(string lockerId)
		{
			if (string.IsNullOrEmpty(lockerId)) return false;

			if (this.State.UnlockedLockers.Contains(lockerId)) return false;

            LockerDef lockerDef;
            try
            {
                lockerDef = this._lockerDefs.First(x => x.Id == lockerId);
            }
            catch (InvalidOperationException e)
            {
                // First throws when no def matches; the id is added to the message and the
                // original exception kept as the inner one.
                throw new Exception("Problem with locker: " + lockerId, e);
            }

            // A Level of 0 or less means no level gate, so such a locker is open unless this check
            // returns true.
            if (lockerDef.Level > 0)
			    return _experienceModule.Level < lockerDef.Level;

			return false;
        }

        //================== Commands ========================\\

		[SharedCommand]
        internal void Unlock(string lockerId)
		{
			// Unknown ids throw before any state change.
			if (this._lockerDefs.All(x => x.Id != lockerId))
			{
				throw new Exception("Locker " + lockerId + " doesn't exist in defs!");
			}

			// Unlocking twice is a no-op: no duplicate entry and no second OnLockerUnlocked.
			if (!this.State.UnlockedLockers.Contains(lockerId))
			{
				this.State.UnlockedLockers.Add(lockerId);
				OnLockerUnlocked.Schedule(lockerId);
			}
        }
    }
}

namespace S
{
    /// <summary>
    /// Payload for LockerModule.Unlock; key 1 carries the locker id.
    /// </summary>
    [MessagePackObject(false)]
    public class LockerModule_Unlock
    {
        [Key(1)]
        public string lockerId { get; set; }
    }
}
