using System.Collections.Generic;
using UnityDI;
using UnityEngine;

namespace DraviBex.CrossplatfomInput
{
    /// <summary>
    /// Hit-tests the pressed pointer against the on-screen buttons each frame: AllRaycasts holds
    /// the button objects under it, which the buttons read as held. Registers itself in the
    /// container so the buttons find it.
    /// </summary>
    public class CustomButtonManager : MonoBehaviour
    {
        public readonly List<RectTransform> Buttons = new List<RectTransform>();
        public readonly List<GameObject> AllRaycasts = new List<GameObject>();

        private void Awake()
        {
            ContainerHolder.Container.RegisterInstance(this);
        }

        private void Update()
        {
            AllRaycasts.Clear();
            if (!Input.GetMouseButton(0))
            {
                return;
            }
            Vector2 point = Input.mousePosition;
            foreach (var button in Buttons)
            {
                if (button != null && RectTransformUtility.RectangleContainsScreenPoint(button, point))
                {
                    AllRaycasts.Add(button.gameObject);
                }
            }
        }
    }
}
