/*
 * Draws a two-layer bar that compares a current stat value with a new one, with both mapped into
 * the same min–max range. When the values differ, the top bar shows the smaller value and the
 * bottom bar the larger. The bottom bar is tinted with the positive or negative colour for the
 * direction of change, and a signed, rounded difference label is shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
	public class ComparsionProgressBar : MonoBehaviour
	{
		[SerializeField] private Text _name;
		[SerializeField] private Text _currentValue;
		[SerializeField] private Text _deltaValue;
		[SerializeField] private Image _bottonBar;
		[SerializeField] private Image _topBar;
		[SerializeField] private Image _icon;

		[SerializeField] private Color _positiveDeltaColor = Color.green;
		[SerializeField] private Color _negativeDeltaColor = Color.red;

		//set non-zero minimal range to avoid cases when bars looks empty despite existing data
		[SerializeField] private float _minimalNormalizedValue = 0.2f;

		public void SetData(Sprite iconSprite, string barName, float currentValue, float newValue, float minValue, float maxValue)
		{
			_icon.sprite = iconSprite;
			_name.text = barName;
			var currentValueNormalized = Mathf.InverseLerp(minValue, maxValue, currentValue);
			// Remaps the 0..1 position into _minimalNormalizedValue..1: with the default 0.2,
			// minValue fills 20% and a value halfway fills 0.2 + 0.5 * 0.8 = 0.6. InverseLerp
			// clamps, so values outside minValue..maxValue pin to the ends.
			currentValueNormalized = Mathf.Lerp(_minimalNormalizedValue, 1f, currentValueNormalized);

			var newValueNormalized = Mathf.InverseLerp(minValue, maxValue, newValue);
			newValueNormalized = Mathf.Lerp(_minimalNormalizedValue, 1f, newValueNormalized);

			_currentValue.text = Mathf.RoundToInt(currentValue).ToString();

			// Approximately keeps tiny float differences from producing a "+0" or "-0" label; the
			// bottom bar is emptied so only the top bar shows.
			if (Mathf.Approximately(currentValue, newValue))
			{
				_topBar.fillAmount = currentValueNormalized;
				_bottonBar.fillAmount = 0f;

				_deltaValue.enabled = false;
			}
			else if (currentValue < newValue)
			{
				// The increase shows as the bottom bar reaching past the top bar; e.g. current 30
				// and new 50 over 0..100 give top 0.44, bottom 0.6 and label "+20".
				_topBar.fillAmount = currentValueNormalized;
				_bottonBar.fillAmount = newValueNormalized;
				_bottonBar.color = _positiveDeltaColor;

				_deltaValue.color = _positiveDeltaColor;
				_deltaValue.text = string.Format("+{0}", Mathf.RoundToInt(newValue - currentValue));
				_deltaValue.enabled = true;
			}
			else
			{
				// For a decrease the roles swap: the top bar shrinks to the new value and the
				// bottom bar keeps the old length, exposing the lost part in the negative colour.
				_topBar.fillAmount = newValueNormalized;
				_bottonBar.fillAmount = currentValueNormalized;
				_bottonBar.color = _negativeDeltaColor;

				_deltaValue.color = _negativeDeltaColor;
				_deltaValue.text = string.Format("-{0}", Mathf.RoundToInt(currentValue - newValue));
				_deltaValue.enabled = true;
			}
		}

	}
}
