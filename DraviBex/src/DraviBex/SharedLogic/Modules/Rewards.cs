/*
 * Grants revenue definitions to the player and records what was given. RevenueDef rows describe
 * one grant each and are grouped by GroupId. RewardsModule picks a revenue by id or at random
 * within a group, then pays money through MoneyModule, grants a property through PropertyModule
 * and unlocks a locker through LockerModule. A Rewards object gathers the totals of each grant so
 * a caller can show or combine them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    
    [Serializable]
    public class RevenueDef
    {
        public string  Id;
        public string GroupId;
        public string Description;
        public string Icon;
        public RewardType RewardType;
        public int AntiFailIngame;
        public int Exp;
        public int Ingame;
        public int Real;
        public string LockerId;
        public string PropertyId;
        public string QuestId;
    }
    
    public class Rewards
    {
        public int SoftMoney;
        public int HardMoney;
        public int HonorPoints;
        public List<string> PropertyIds = new List<string>();
        public List<string> LockerIds = new List<string>();
        public List<string> BikePartIds = new List<string>();
        public List<string> TricksIds = new List<string>();
        public List<string> QuestIds = new List<string>();
        public List<string> ChestIds = new List<string>();
    }
    
    public class RewardsModule : SharedLogicModule<EmptyState>
    {
        [GooglePageRef("Revenues")] [Dependency]
        private List<RevenueDef> _revenueDefs;

        [Dependency] private Dictionary<string, RevenueDef> _revenueDefsDict;
        [Dependency] private RandomModule _randomModule;
        [Dependency] private MoneyModule _moneyModule;
        [Dependency] private PropertyModule _propertyModule;
        [Dependency] private LockerModule _lockerModule;

        /// <summary>
        /// The group must match at least one definition, because element 0 is read before the
        /// length is checked.
        /// </summary>
        internal void GiveRandomRevenue(string groupId, Rewards rewards = null)
        {
            var possibleRevenues = _revenueDefs.Where(x => x.GroupId == groupId).ToArray();
            var revenue = possibleRevenues[0];
            
            // With exactly one match the random module is not called, so a single-entry group
            // never draws a random value.
            if(possibleRevenues.Length > 1)
                revenue = possibleRevenues[_randomModule.RandomInt(possibleRevenues.Length)];
                
            GiveRevenue(revenue, rewards);
        }
        
        internal void GiveRevenue(string revenueId, Rewards rewards = null)
        {
            // The dictionary indexer throws KeyNotFoundException for an unknown id.
            var revenue = _revenueDefsDict[revenueId];
            GiveRevenue(revenue, rewards);
        }

        internal void GiveRevenue(RevenueDef revenue, Rewards rewards = null)
        {
            // Passing the same Rewards into several calls sums their results, because fields are
            // added to and lists are appended to, never reset.
            if (rewards == null)
                rewards = new Rewards();

            // Both amounts go to MoneyModule even when they are zero; only the Rewards totals
            // below are guarded.
            _moneyModule.AddIngame(revenue.Ingame);
            _moneyModule.AddReal(revenue.Real);

            if (revenue.Ingame > 0 || revenue.Real > 0)
            {
                rewards.HardMoney += revenue.Real;
                rewards.SoftMoney += revenue.Ingame;  
            }
            
            if (!string.IsNullOrEmpty(revenue.PropertyId))
            {
                // An already owned property is not granted again. The AntiFailIngame amount is
                // paid instead, so with Ingame 10 and AntiFailIngame 50 the player receives 60
                // soft money in total.
                if (!_propertyModule.IsPropertyOwned(revenue.PropertyId))
                {
                    _propertyModule.SetPropertyAsOwned(revenue.PropertyId);
                    rewards.PropertyIds.Add(revenue.PropertyId);
                }
                else
                {
                    _moneyModule.AddIngame(revenue.AntiFailIngame);
                    rewards.SoftMoney += revenue.AntiFailIngame;
                }
            }

            // Lockers are unlocked and listed without an ownership check, so a repeated grant adds
            // the same id to LockerIds again.
            if (!string.IsNullOrEmpty(revenue.LockerId))
            {
                _lockerModule.Unlock(revenue.LockerId);
                rewards.LockerIds.Add(revenue.LockerId);
            }
        }
    }
}
