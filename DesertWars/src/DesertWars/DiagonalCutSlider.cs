/*
 * Shows a value as a bar with a diagonal corner piece, plus a "value / max" label. The filled
 * width is the value's share of the parent fill's width. While that width fits inside the corner
 * image, only the corner fills, partly. Beyond that, the corner is full and the rectangular fill
 * stretches. The parameterless overload, also reachable from the context menu, feeds in the public
 * fields with zero as the minimum.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DesertWars
{
    public class DiagonalCutSlider : MonoBehaviour
    {
        public float MyValue;
        public float MaxValue = 530;
        [SerializeField]
        private RectTransform _parentFill;
        [SerializeField]
        private RectTransform _parentCorner;
        [SerializeField]
        private RectTransform _fill;
        [SerializeField]
        private Image _corner;
        [SerializeField]
        private TextMeshProUGUI _points;

        private float _partWidth;

        [ContextMenu("OnValueChange")]

        public void OnValueChange()
        {
            OnValueChange(MyValue, 0, MaxValue);
        }

        public void OnValueChange(float value, float minValue, float maxValue)
        {
            // The format placeholders receive both numbers rounded to whole units.
            _points.SetText("{0} / {1}", Mathf.RoundToInt(value), Mathf.RoundToInt(maxValue));

            float width;
            // minValue is not used. Example: a parent 400 wide showing 265 of 530 gives 200. A
            // maxValue of zero yields an infinite or NaN width.
            width = _parentFill.rect.width * value / maxValue;

            float cornerWidth = _corner.rectTransform.rect.width;
            // Example: with a corner 40 wide, a width of 20 sets the fill to zero and the corner's
            // fillAmount to 0.5.
            if (width <= cornerWidth)
            {
                _fill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);

                _corner.fillAmount = width / cornerWidth;
            }
            else
            {
                _corner.fillAmount = 1;
                _fill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width + 1);

                // This runs after sizing and moves only the left edge, to 8 units left of its
                // anchor, while the right edge stays. The final width therefore comes from both
                // steps.
                _fill.offsetMin = new Vector2(-8f, _fill.offsetMin.y);
            }
        }
    }
}
