using UnityEngine;

namespace DesertWars
{
    /// <summary>What the player's car recalls of one enemy: its recent damage, direction and fade timer.</summary>
    public struct DamagerInfo
    {
        public int damagerViewId;
        public float recentDamage;
        public Vector2 dir;
        public float timer;
    }
}
