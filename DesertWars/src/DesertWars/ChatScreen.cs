using DraviBex.UI;
using UnityDI;
using UnityEngine;

namespace DesertWars
{
    /// <summary>The chat screen, opened from the menu header.</summary>
    public class ChatScreen : MonoBehaviour
    {
        [Dependency] private Gui _gui;

        private void Awake()
        {
            ContainerHolder.Container.BuildUp(this);
        }

        public void Close()
        {
            _gui.Close(gameObject);
        }
    }
}
