using DraviBex.SharedLogic.Modules;
using UnityEngine;

namespace Forge3D
{
    /// <summary>Plays a car's weapon effects; weaponDef is the weapon mounted.</summary>
    public class F3DFXController : MonoBehaviour
    {
        public WeaponDef weaponDef;
    }
}
