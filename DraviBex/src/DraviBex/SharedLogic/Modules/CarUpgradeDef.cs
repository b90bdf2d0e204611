/*
 * Plain serializable definition records for upgrades. UpgradeDef carries the identity, level,
 * timing and price fields, and CarUpgradeDef inherits them and adds car driving and combat stats.
 */
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    [System.Serializable]
    public class CarUpgradeDef : UpgradeDef
    {
        /// <summary>
        /// The integer stats come first, then the float driving limits; the class has no
        /// MessagePack keys, so only the [Serializable] attribute marks it for serialization.
        /// </summary>
        public int Speed;
        public int HitPoints;
        public int RegenPerSecond;
        public int RegenCooldown;
        
        public float MaxSpeedForward;
        public float MaxSpeedReverse;
        public float MaxSteerAngle;
        public float MaxDriveForce;
        public float DriveForceToMaxSlip;
        public float MaxDriveSlip;

        public float DamageKoeff;
    }

    [System.Serializable]
    public class UpgradeDef
    {
        public string  Id;
        public int Level;
        public UpgradeType UpgradeType;
        public string ItemId;
        
        public int Duration;

        public int IngamePrice;
        public int TokenPrice;
        public int RealPrice;
        public int SpeedUpRealPrice;
        public int ExpGain;
    }

}
