/*
 * A single tab that switches visibility through its CanvasGroup: Show makes it opaque and
 * clickable and turns its Image off, and Hide does the reverse. TabPanel calls these to switch
 * tabs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityDI;
namespace DesertWars
{
    public class TabElement : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private Image _image;

        private void OnValidate()
        {
            // In the editor this takes the Image on this same GameObject, replacing any other
            // assigned one.
            _image = GetComponent<Image>();
        }

        private void Awake()
        {
            ContainerHolder.Container.BuildUp(this);
        }

        public void Show()
        {
            _canvasGroup.alpha = 1;
            _canvasGroup.blocksRaycasts = true;
            _image.enabled = false;
        }

        public void Hide()
        {
            _canvasGroup.alpha = 0;
            _canvasGroup.blocksRaycasts = false;
            _image.enabled = true;
        }
    }
}
