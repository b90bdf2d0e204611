/*
 * Orders enemy cars from the owner's point of view, so that sorting a list puts the preferred
 * target first. Each comparison falls through three tiers: the hit chance of the owner's weapon at
 * each car's distance, then the recent damage each car dealt to the owner, then the car's combined
 * hitpoints and barrier points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DesertWars
{
    public class TargetComparer : Comparer<CarScript>
    {
        CarScript _owner;

        public TargetComparer(CarScript owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// A negative result puts x first. Hit chances decide only when they differ by more than
        /// 0.1: with 0.8 against 0.75 the damage tier decides, while with 0.8 against 0.6 x comes
        /// first.
        /// </summary>
        public override int Compare(CarScript x, CarScript y)
        {
            float xDist = (x.transform.position - _owner.transform.position).magnitude;
            float yDist = (y.transform.position - _owner.transform.position).magnitude;

            float xRecentDamage = 0;
            float yRecentDamage = 0; 

            var yViewId = y.photonView.viewID;
            var xViewId = x.photonView.viewID;

            // A car with no entry in damagerInfos keeps a recent damage of 0; if several entries
            // match one car, the last one wins.
            var damagerInfos = _owner.damageable.damagerInfos;

            for(int i = 0; i < damagerInfos.Count; i++)
            {
                if (xViewId == damagerInfos[i].damagerViewId)
                {
                    xRecentDamage = damagerInfos[i].recentDamage;
                }

                if (yViewId == damagerInfos[i].damagerViewId)
                {
                    yRecentDamage = damagerInfos[i].recentDamage;
                }
            }
        
            
            //сравниваем по вероятности попадания!!!!
            Forge3D.F3DFXController fx = _owner.weaponController;
            var hitChanceDelta = Mathf.Abs(fx.GetHitChance(xDist) - fx.GetHitChance(yDist));
            if (hitChanceDelta > 0.1f)
                return fx.GetHitChance(xDist) > fx.GetHitChance(yDist) ? -1 : 1;

            if (xRecentDamage != yRecentDamage)
            {
                return xRecentDamage > yRecentDamage ? -1 : 1;
            }
            else
            {
                // The car with the lower total of hitpoints plus barrier points sorts first, so
                // weaker cars are preferred; equal totals return 0.
                if ((x.damageable.hitpoints + x.damageable.barierPoints) != (y.damageable.hitpoints + y.damageable.barierPoints))
                {
                    return (x.damageable.hitpoints + x.damageable.barierPoints) < (y.damageable.hitpoints + y.damageable.barierPoints) ? -1 : 1;
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}
