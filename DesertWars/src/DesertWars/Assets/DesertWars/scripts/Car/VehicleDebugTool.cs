/*
 * A MonoBehaviour with one private boolean field and no methods.
 */
using UnityEngine;

namespace DesertWars.Assets.DesertWars.scripts.Car
{
    class VehicleDebugTool : MonoBehaviour
    {
        private bool _show;
    }
}
