/*
 * Orders damager entries by recent damage, largest first, so List.Sort puts the strongest attacker
 * at index 0; ties compare as equal.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DesertWars {

    public class DamagerInfoComparer : Comparer<DamagerInfo> {
        public override int Compare (DamagerInfo x, DamagerInfo y) {
            if (x.recentDamage > y.recentDamage) {
                return -1;
            } else if (x.recentDamage < y.recentDamage) {
                return 1;
            }

            return 0;
        }
    }
}
