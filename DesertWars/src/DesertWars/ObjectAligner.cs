using UnityEngine;

namespace DesertWars
{
    /// <summary>A weapon's shoot slot: keeps its muzzle pointed along the weapon's pitch, so shots leave forward.</summary>
    public class ObjectAligner : MonoBehaviour
    {
        public Transform AlignTo;

        private void LateUpdate()
        {
            if (AlignTo != null)
            {
                transform.rotation = AlignTo.rotation;
            }
        }
    }
}
