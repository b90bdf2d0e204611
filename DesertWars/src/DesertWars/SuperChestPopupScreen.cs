/*
 * Popup showing king chest star progress that hides itself when either its close button or the
 * full-screen tap area is pressed.
 */
using DraviBex.Localization;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;
using DraviBex.Utils;
using TMPro;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
    public class SuperChestPopupScreen : MonoBehaviour
    {
        [SerializeField] private Button _closeOnTapAnywhere;
        [SerializeField] private Button _closeButton;

        [SerializeField] private TextMeshProUGUI _progressText;

        [Dependency] private Gui _gui;
        [Dependency] private LocalizationData _localizationData;
        [Dependency] private KingChestModule _kingChestModule;

        private void Awake()
        {
            ContainerHolder.Container.BuildUp(this);
        }

        /// <summary>
        /// The progress text is computed only here, so it reflects the star count at the moment the
        /// popup becomes enabled.
        /// </summary>
        private void OnEnable()
        {
            // Listeners are added on each enable and cleared on disable, so reopening the popup
            // does not stack duplicate handlers.
            _closeOnTapAnywhere.onClick.AddListener(CloseOnTapAnywhere);
            _closeButton.onClick.AddListener(CloseOnTapAnywhere);
            // Shows the current star count against the fixed MaxStars (25).
            _progressText.text = string.Format("<color=#74E3E8FF>{0}</color>/{1}", _kingChestModule.Stars, KingChestModule.MaxStars);
        }

        private void OnDisable()
        {
            // RemoveAllListeners clears every listener added from script, including the ones added
            // in OnEnable.
            _closeOnTapAnywhere.onClick.RemoveAllListeners();
            _closeButton.onClick.RemoveAllListeners();
        }

        private void CloseOnTapAnywhere()
        {
            _gui.Hide(gameObject);
        }
    }
}
