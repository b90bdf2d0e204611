using System;
using UnityEngine;

namespace Forge3D
{
    /// <summary>A weapon model for one weapon kind.</summary>
    [Serializable]
    public class F3DWeaponPreset
    {
        public DesertWars.F3DFXType Type;
        public GameObject Prefab;
    }
}
