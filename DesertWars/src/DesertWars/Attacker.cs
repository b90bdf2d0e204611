/*
 * Records which car last attacked and when, and reports the seconds elapsed since that attack.
 */
namespace DesertWars
{
    using System;
    using UnityEngine;

    [Serializable]
    public class Attacker
    {
        public CarScript Player;
        public float LastAttackTimestamp;

        public float TimeSinceLastAttack
        {
            get { return Time.time - LastAttackTimestamp; }
        }
    }
}
