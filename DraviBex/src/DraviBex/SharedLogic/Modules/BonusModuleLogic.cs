/*
 * Gives a fixed ten units of ingame money at most once per three-minute cooldown, measured in
 * ticks from the last grant. The cooldown helpers take the time as a parameter, so they can be
 * checked outside a command.
 */
using System;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    public class BonusModuleLogic : SharedLogicModule<BonusModuleState>
    {
        public const int BonusAmount = 10;
        [Dependency] private MoneyModule _moneyModule;

        public readonly TimeSpan CooldownDuration = TimeSpan.FromMinutes(3);

        [SharedCommand]
        internal void GiveBonusToPlayer()
        {
            // A call during cooldown returns without paying and leaves the timestamp unchanged, so
            // retries do not extend the wait.
            if (IsInCooldown(CommandTimestamp))
            {
                return;
            }

            _moneyModule.AddIngame(BonusAmount);
            State.LastBonusTimestamp = CommandTimestamp.Ticks;
        }

        public bool IsInCooldown(DateTime currentTime)
        {
            return NormalizedCooldown(currentTime) < 1.0f;
        }

        /// <summary>
        /// Elapsed time over the cooldown: 90 seconds gives 0.5. With no bonus yet the timestamp is
        /// 0, so the ratio is huge and the first call pays.
        /// </summary>
        public float NormalizedCooldown(DateTime currentTime)
        {
            return (float)GetTimeSinceStartCooldown(currentTime).TotalSeconds / (float)CooldownDuration.TotalSeconds;
        }

        public TimeSpan GetTimeSinceStartCooldown(DateTime currentTime)
        {
            return currentTime - new DateTime(State.LastBonusTimestamp);
        }
    }
}
