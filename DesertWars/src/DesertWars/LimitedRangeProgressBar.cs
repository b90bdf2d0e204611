/*
 * Sets a bar's fill and label from one value: the value is placed within MinValue..MaxValue, then
 * remapped into MinRange..MaxRange, so the fill never drops below MinRange. Either UI reference
 * may be left unset.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
	public class LimitedRangeProgressBar : MonoBehaviour
	{
		[SerializeField] private Image _bar;
		[SerializeField] private TextMeshProUGUI _text;
		public float MinValue = 0f;
		public float MaxValue = 100f;
		public float MinRange = 0.2f;
		public float MaxRange = 1f;

	    public float Value
	    {
            set
            {
                var normalized = Mathf.InverseLerp(MinValue, MaxValue, value);
                if (_bar != null)
                {
                    _bar.fillAmount = Mathf.Lerp(MinRange, MaxRange, normalized);
                }
                if (_text != null)
                {
                    _text.text = value.ToString();
                }
            }
	    }
    }
}
