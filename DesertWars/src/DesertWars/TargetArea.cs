/*
 * Drives the HUD's ammo and reload bars and ammo count through a static instance, set on Awake and
 * cleared on destroy only while it still points here.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
    /// <summary>
    /// The screen area inside which targets can be locked, with the weapon's ammo and reload bars.
    /// </summary>
    public class TargetArea : MonoBehaviour
    {
        public static TargetArea instance;

        public GameObject ammoBlock;
        [SerializeField] private Image _ammo;
        [SerializeField] private Image _reload;
        [SerializeField] private Text _ammoText;

        private int _maxAmmo;
        /// <summary>
        /// Starts at -1, outside 0..1, so the first real percent always writes the count text.
        /// </summary>
        private float _ammoPercent = -1f;

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public void SetMaxAmmo(int maxAmmo)
        {
            _maxAmmo = maxAmmo;
        }

        public float AmmoPercent
        {
            set
            {
                _ammo.fillAmount = Mathf.Clamp01(value);
                if (value != _ammoPercent)
                {
                    _ammoPercent = value;
                    // A max of 30 and a value of 0.5 give "15/30", while 1.2 clamps to "30/30". A
                    // new max shows only once the percent changes.
                    _ammoText.text = Mathf.RoundToInt(Mathf.Clamp01(value) * _maxAmmo) + "/" + _maxAmmo;
                }
            }
        }

        public float ReloadPercent
        {
            set { _reload.fillAmount = Mathf.Clamp01(value); }
        }
    }
}
