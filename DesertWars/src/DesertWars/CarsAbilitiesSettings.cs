using UnityEngine;

namespace DesertWars
{
    /// <summary>
    /// The cars' ability values, kept as a data asset (Resources/CarsAbilitiesSettings) and
    /// registered in the container. Names are spelled as the callers use them.
    /// </summary>
    public class CarsAbilitiesSettings : ScriptableObject
    {
        public float MagnetRadius;
        public float MagnetMoveSpeed;
        public float HealerRegenRadius;
        public float HealerRegenPerSec;
        public float BoomBoxRadius;
        public float BommBoxMaxSpeed;
        public float PctHealthBarierOnPickUp;
        public float InvisibilityCooldown;
        public float FocusDamageFactor;
        public float RadeDamageFactor;
        public float SedanChangeSpeedOnStartKoeff;
        public float SedanForceChangeOnStartKoeff;
        public float SedanTimeIncreaseSpeedOnStart;
        public float PctHealthBombDamage;
        public float PctHealthMaxBarrier;
    }
}
