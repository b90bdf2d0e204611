/*
 * Popup that shows one reward icon and amount, and hides itself when any of its three buttons is
 * pressed. Awake injects dependencies and gives every child button a click sound once. The hide
 * handler is attached in OnEnable and removed in OnDisable, so each activation adds exactly one
 * handler per button. SetRewards fills the icon and amount.
 */
using DraviBex.UI;
using DraviBex.Localization;
using TMPro;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using DraviBex.SharedLogic.Modules;

namespace DesertWars
{
    public class QuestRewardPopupScreen : MonoBehaviour
    {
        [Dependency]
        private Gui _gui;
        [Dependency]
        private LocalizationData _localizationData;
        [SerializeField]
        private Button _closeOnTapAnywhere;
        [SerializeField]
        private Button _closeButton;
        [SerializeField]
        private Button _button;
        [SerializeField]
        private Sprite[] _sprites;
        [SerializeField]
        private Image _icon;
        [SerializeField]
        private TextMeshProUGUI _amount;

        private void Awake()
        {
            ContainerHolder.Container.BuildUp(this);

            // Passing true also collects buttons on inactive children, so buttons that are hidden
            // at Awake still get the click sound.
            var buttons = GetComponentsInChildren<Button>(true);

            foreach (var button in buttons)
            {
                button.onClick.AddListener(() =>
                {
                    MasterAudio.PlaySound(SoundCatalog.UiClick);
                });
            }
        }

        private void OnEnable()
        {
            // Attaching here and removing in OnDisable keeps repeated show and hide cycles from
            // stacking duplicate close handlers.
            _closeOnTapAnywhere.onClick.AddListener(CloseOnTapAnywhere);
            _closeButton.onClick.AddListener(CloseOnTapAnywhere);
            _button.onClick.AddListener(CloseOnTapAnywhere);
        }

        private void OnDisable()
        {
            // Only the close handlers go; the click-sound listeners added in Awake stay.
            _closeOnTapAnywhere.onClick.RemoveListener(CloseOnTapAnywhere);
            _closeButton.onClick.RemoveListener(CloseOnTapAnywhere);
            _button.onClick.RemoveListener(CloseOnTapAnywhere);
        }

        public void SetRewards(string rewardType, int amount)
        {
            int index;
            // The type picks a slot in _sprites: "ingame" is 0, "real" is 1, and anything else,
            // including null, falls to 2, so _sprites needs at least three entries.
            switch (rewardType)
            {
                case "ingame":
                    index = 0;
                    break;
                case "real":
                    index = 1;
                    break;
                default:
                    index = 2;
                    break;
            }

            _icon.sprite = _sprites[index];
            _amount.text = amount.ToString();
        }

        private void CloseOnTapAnywhere()
        {
            _gui.Hide(gameObject);
        }
    }
}
