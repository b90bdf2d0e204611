using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
    /// <summary>A horizontal list of cards scrolled by its ScrollRect.</summary>
    public class Carousel : MonoBehaviour
    {
        public ScrollRect scrollRect;
    }
}
