using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
    /// <summary>
    /// The marker over an enemy car: shown while the car is on screen, and filling as the player
    /// locks on. It registers itself under its car, found through the spawner it follows.
    /// </summary>
    public class TargetMarker : MonoBehaviour
    {
        public static Dictionary<CarScript, TargetMarker> TargetMarkers = new Dictionary<CarScript, TargetMarker>();

        [SerializeField] private GameObject _visual;
        [SerializeField] private GameObject _locked;
        [SerializeField] private Image _lockAmount;

        private CarScript _car;

        private void Start()
        {
            var align = GetComponent<AlignToWorldObject>();
            _car = align != null && align.Target != null ? align.Target.GetComponentInParent<CarScript>() : null;
            if (_car != null)
            {
                TargetMarkers[_car] = this;
            }
            SetVisible(false);
        }

        private void OnDestroy()
        {
            TargetMarker marker;
            if (_car != null && TargetMarkers.TryGetValue(_car, out marker) && marker == this)
            {
                TargetMarkers.Remove(_car);
            }
        }

        public void SetVisible(bool visible)
        {
            _visual.SetActive(visible);
        }

        public void SetLocked(bool locked)
        {
            _locked.SetActive(locked);
        }

        public void SetLockAmount(float amount)
        {
            _lockAmount.fillAmount = Mathf.Clamp01(amount);
        }
    }
}
