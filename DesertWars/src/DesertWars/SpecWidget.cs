/*
 * Sets one stat's caption, number and icon in a single call.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
    /// <summary>One stat on an item tile: caption, value and icon.</summary>
    public class SpecWidget : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _caption;
        [SerializeField] private TextMeshProUGUI _value;
        [SerializeField] private Image _icon;

        public void Show(string caption, int value, Sprite icon)
        {
            _caption.text = caption;
            // The invariant culture keeps the number's text, a minus sign included, the same under
            // every device locale.
            _value.text = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            _icon.sprite = icon;
        }
    }
}
