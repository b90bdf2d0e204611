using DesertWars;
using UnityEngine;

namespace DraviBex.UI
{
    /// <summary>
    /// Spawns a screen widget (health bar, crosshair, target frame, marker) that follows this
    /// object, and removes it again.
    /// </summary>
    public class Widget3dSpawner : MonoBehaviour
    {
        [SerializeField] private GameObject _widgetPrefab;

        public GameObject Widget { get; private set; }

        public void ForceSpawn()
        {
            if (Widget != null)
            {
                return;
            }
            Widget = Instantiate(_widgetPrefab);
            Widget.name = _widgetPrefab.name;
            // A widget that follows its object (a health bar, a marker) follows this one.
            var align = Widget.GetComponent<AlignToWorldObject>();
            if (align != null)
            {
                align.Target = transform;
            }
            Widget.SetActive(true);
        }

        public void ForceDestroy()
        {
            if (Widget != null)
            {
                Destroy(Widget);
            }
            Widget = null;
        }

        private void OnDestroy()
        {
            ForceDestroy();
        }
    }
}
