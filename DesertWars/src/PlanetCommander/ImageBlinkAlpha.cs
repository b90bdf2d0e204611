/*
 * Awake records the image's starting alpha as the top of the blink. Each frame the alpha swings
 * between _minAlpha and that value, and OnDisable puts the recorded value back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PlanetCommander
{
    /// <summary>Blinks the Image's alpha while enabled; restores it when disabled.</summary>
    public class ImageBlinkAlpha : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private float _minAlpha = 0.2f;
        [SerializeField] private float _period = 1f;

        private float _alpha = 1f;

        private void Awake()
        {
            _alpha = _image.color.a;
        }

        private void Update()
        {
            var color = _image.color;
            // PingPong of time × 2 / period runs 0→1→0 once per _period seconds. With a period of
            // 1, the alpha peaks at 0.5 seconds.
            color.a = Mathf.Lerp(_minAlpha, _alpha, Mathf.PingPong(Time.time * 2f / _period, 1f));
            _image.color = color;
        }

        private void OnDisable()
        {
            var color = _image.color;
            color.a = _alpha;
            _image.color = color;
        }
    }
}
