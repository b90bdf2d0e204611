/*
 * Gathers one player's battle statistics into an S.BattleResult: counters for kills, pickups and
 * deaths, flags for victory, most kills and most pickups, and damage dealt and received. Damage is
 * kept as float sums that are rounded into the result on every call. OnNewBattleStarted replaces
 * the result and clears both sums.
 */
namespace DesertWars
{
    using UnityEngine;

    public class BattleResultsCollector : MonoBehaviour
    {
        S.BattleResult _result;
        float _damageAccumulator;
        float _damageReceivedAccumulator;

        void Start()
        {
            UnityDI.ContainerHolder.Container.BuildUp(this);
            _result = new S.BattleResult();
        }

        public S.BattleResult BattleResult
        {
            get { return this._result; }
        }

        public void OnNewBattleStarted()
        {
            this._result = new S.BattleResult();
            _damageAccumulator = 0;
            _damageReceivedAccumulator = 0;
        }

        public void OnKill()
        {
            this._result.Destroyed++;
        }

        public void OnDamage(float amount)
        {
            // The running float sum is rounded, not each hit, so three hits of 0.4 give sums 0.4,
            // 0.8 and 1.2 and a Damage of 1 rather than 0.
            _damageAccumulator += amount;
            this._result.Damage = Mathf.RoundToInt(_damageAccumulator);
        }

        public void OnPickup()
        {
            this._result.Collected++;
        }

        public void OnDamageReceived(float amount)
        {
            _damageReceivedAccumulator += amount;
            this._result.DamageReceived = Mathf.RoundToInt(_damageReceivedAccumulator);
        }

        public void SetMostKills(bool mostKills)
        {
            this._result.MostKills = mostKills;
        }

        public void SetMostPickups(bool mostPickups)
        {
            this._result.MostPickups = mostPickups;
        }

        public void OnBattleEnd(bool win)
        {
            this._result.Victory = win;
        }

        public void OnDeath()
        {
            this._result.Deaths++;
        }
    }
}
