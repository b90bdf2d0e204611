/*
 * Tracks a premium subscription as a start stamp and an expiry stamp, both in DateTime ticks.
 * Buying a pack restarts the period at the command time and sets the expiry to that time plus the
 * pack's days, adding any time still left from an earlier purchase. Activity, remaining time and
 * progress are then read from those two stamps.
 */
using System;
using MessagePack;
using System.Collections.Generic;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    public class PremiumModule : SharedLogicModule<PremiumModuleState>
    {
        [GooglePageRef("Premium")]
        [Dependency]
        private List<PremiumPackDef> _premiumPacks;

        [Dependency]
        private Dictionary<string, PremiumPackDef> _premiumPackDefsDict;

        public ScheduledAction OnBuyPremium;

        public static float ChestOpenTimeFactor = 0.8f;

        public PremiumModule()
        {
            OnBuyPremium = new ScheduledAction(ScheduledActionCaller);
        }

        internal void OnBuyPremiumPackage(string packageId)
        {
            var pack = _premiumPackDefsDict[packageId];
            // This is computed before the expiry is overwritten. It is zero or negative when the
            // old premium has lapsed, and then it is dropped. For example, 2 days left plus a
            // 30-day pack gives an expiry 32 days from now.
            var remainingTicks = State.PremiumExpireTimestamp - CommandTimestamp.Ticks;
            State.PremiumExpireTimestamp = (CommandTimestamp + TimeSpan.FromDays(pack.Duration)).Ticks;
            if (remainingTicks > 0)
            {
                State.PremiumExpireTimestamp += remainingTicks;
            }
            // The start moves to now even when time is carried over, so progress measures the
            // whole extended span.
            State.PremiumStartTimestamp = CommandTimestamp.Ticks;
            State.EverSubscribed = true;
            OnBuyPremium.Schedule();
        }

        public bool SubscriptionCheck()
        {
            return State.EverSubscribed;
        }

        public bool IsPremiumActive(DateTime currentTime)
        {
            // With the default expiry of zero this is false for every date, because DateTime ticks
            // are never negative.
            return currentTime.Ticks < State.PremiumExpireTimestamp;
        }

        public TimeSpan TimeToFinish(DateTime currentTime)
        {
            return new DateTime(State.PremiumExpireTimestamp) - currentTime;
        }

        public float NormalizedProgress(DateTime currentTime)
        {
            var totalTicks = State.PremiumExpireTimestamp - State.PremiumStartTimestamp;
            // Gives the fraction of the span that has elapsed, without clamping: 8 days into a
            // 32-day span gives 0.25, and the value goes above 1 after expiry.
            return (float)((double)(currentTime - new DateTime(State.PremiumStartTimestamp)).Ticks / totalTicks);
        }
    }

    [MessagePackObject(false)]
    public class PremiumModuleState
    {
        [Key(0)]
        public long PremiumExpireTimestamp;
        [Key(1)]
        public long PremiumStartTimestamp;
        [Key(2)]
        public bool EverSubscribed;
        [Key(3)]
        public bool EverPurchased;
    }

    [Serializable]
    public class PremiumPackDef
    {
        public string Id;
        public string Name;
        public string Icon;
        public int Duration; // In Days
    }
}

namespace S
{
    [MessagePackObject(false)]
    public class PremiumModule_BuyPremiumPackage
    {
        [Key(1)]
        public string packageId { get; set; }
    }
}
