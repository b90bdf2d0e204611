using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
    /// <summary>A HUD icon of one effect: its name, and its progress as the fill of the cooldown image.</summary>
    public class EffectIcon : MonoBehaviour
    {
        [SerializeField] private Text _name;
        [SerializeField] private Image _progress;

        public Effect effect;

        public void SetEffect(Effect e)
        {
            effect = e;
            _name.text = e.type.ToString();
            UpdateProgress();
        }

        private void Update()
        {
            UpdateProgress();
        }

        private void UpdateProgress()
        {
            if (effect != null)
            {
                _progress.fillAmount = effect.isCooldown ? 1f - Mathf.Clamp01(effect.progress) : Mathf.Clamp01(effect.progress);
            }
        }
    }
}
