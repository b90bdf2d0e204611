namespace DesertWars
{
    /// <summary>The kinds of effect a car can carry; each shows as an icon on the HUD.</summary>
    public enum EffectType
    {
        Fire,
        Repair,
        Burning,
        ActiveMagnet,
        Heal,
        Invisible,
        SlowImmunity,
        StrongArmor,
        StrongGun,
        Silence,
        Barrier,
        Slow,
        Focus,
        Rage,
        FastStart
    }

    /// <summary>
    /// An effect on a car: its kind and its progress (0..1, or a countdown below 0 for heals).
    /// Effects are compared by reference.
    /// </summary>
    public class Effect
    {
        public EffectType type;
        public bool isCooldown;
        public float progress;

        public Effect(EffectType type)
        {
            this.type = type;
        }
    }
}
