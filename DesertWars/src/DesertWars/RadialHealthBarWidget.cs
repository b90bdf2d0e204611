/*
 * Recolours every image in the inspector-assigned segment array with a single colour. An empty
 * array changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
    public class RadialHealthBarWidget : MonoBehaviour
    {
        [SerializeField]
        private Image[] _segments;

        public void SetColor(Color color)
        {
            foreach (var image in _segments)
            {
                image.color = color;
            }
        }
    }
}
