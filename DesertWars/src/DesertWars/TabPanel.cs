/*
 * Holds a set of TabElements; showing one first hides them all, so only the chosen tab stays
 * visible.
 */
using UnityEngine;

namespace DesertWars
{
    public class TabPanel : MonoBehaviour
    {
        public TabElement[] tabs;

        public void HideAll()
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].Hide();
            }
        }

        public void ShowTab(TabElement tab)
        {
            HideAll();

            tab.Show();
        }

        public void ShowTab(int tabIndex)
        {
            HideAll();
            // tabIndex must be within tabs; index 0 is the first tab.
            ShowTab(tabs[tabIndex]);
        }
    }
}
