/*
 * Car definition rows. BaseItem holds the Id, display text, icon and rarity shared by item tables,
 * and CarDef adds its model name, default weapon and handling tuning values. The inherited Id is
 * the key in CarDefDict.
 */
using System;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class BaseItem
    {
        public string Id;
        public string Name;
        public string Icon;
        public string Description;
        public int Rarity;
    }

    [Serializable]
    public class CarDef : BaseItem
    {
        public bool IsDefault;
        public bool IsInGame;
        public string DefaultMainWeapon;
        public string ModelName;

        public bool ApplyRotationToWheelVisuals;
        public float WheelRadiusOverride;
        public float HandlingBiasOffset;
        public float TireFriction;
        public float MassCenterOffset;
    }
}
