using UnityEngine;

namespace DesertWars
{
    /// <summary>The translucent look an invisible car shows to its allies.</summary>
    public class CarInvisibilityEffect : MonoBehaviour
    {
        [SerializeField] private GameObject _effect;

        public void SetActive(bool active)
        {
            _effect.SetActive(active);
        }

        public void Disable()
        {
            SetActive(false);
        }
    }
}
