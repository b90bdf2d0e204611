using TMPro;
using UnityEngine;

namespace DesertWars
{
    /// <summary>A team's score widget on the HUD.</summary>
    public class TeamPoints : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _points;

        public void SetPoints(int points)
        {
            _points.text = points.ToString();
        }
    }
}
