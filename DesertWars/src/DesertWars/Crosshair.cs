/*
 * Keeps the last crosshair widget to wake in a static field, so other code can reach it, and shows
 * the chosen crosshair type as text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
    /// <summary>The player's crosshair widget: shows the look of the mounted weapon's crosshair type.</summary>
    public class Crosshair : MonoBehaviour
    {
        public static Crosshair instance;

        [SerializeField] private Text _type;

        public CrosshairType CurrentCrosshair { get; private set; }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            // Clears the static field only while it still points here, so a newer instance that
            // has already replaced it is kept.
            if (instance == this)
            {
                instance = null;
            }
        }

        public void SetCurrentCrosshair(CrosshairType type)
        {
            CurrentCrosshair = type;
            _type.text = type.ToString();
        }
    }
}
