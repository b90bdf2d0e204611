/*
 * Shows the king chest's star progress as a slider, a coloured counter and an icon tint, all
 * refreshed every frame from the injected chest module. Awake injects dependencies and wires the
 * button. A click opens the chest through a shared logic command and shows its rewards when the
 * module allows opening; otherwise it shows the super chest popup.
 */
using System.Text;
using DraviBex.SharedLogicClient;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;
using TMPro;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
    public class KingChestWidget : MonoBehaviour
    {
        [Dependency]
        private DraviBex.SharedLogic.Modules.KingChestModule _kingChestModule;
        [Dependency]
        private Gui _gui;

        [SerializeField]
        private Color _kingChestInactiveColor;
        [SerializeField]
        private Color _kingChestActiveColor;

        [SerializeField]
        private Image _kingChestIcon;

        [SerializeField]
        private Button _kingChestButton;

        [SerializeField]
        private Slider _kingChestSlider;

        [SerializeField]
        private TextMeshProUGUI _kingChestCounter;

        /// <summary>
        /// Capacity and maximum capacity are both 128, so the counter reuses one buffer each frame;
        /// text longer than 128 characters would throw.
        /// </summary>
        StringBuilder _stringBuilder = new StringBuilder(128, 128);

        private void Awake()
        {
            // Injection must run before the listener can fire or Update can read _kingChestModule
            // and _gui.
            ContainerHolder.Container.BuildUp(this);
            _kingChestButton.onClick.AddListener(OnKingChestClick);
        }

        private void OnKingChestClick()
        {
            if (!_kingChestModule.CanOpen())
            {
                _gui.Show<SuperChestPopupScreen>();
            }
            else
            {
                // The rewards returned by the command are passed to the popup under the module's
                // chest tag.
                System.Collections.Generic.List<DraviBex.SharedLogic.Modules.ChestsRewardDef> rewards = SharedLogicCommand.KingChestModule.TryOpenChest();
                ChestPopupScreen popupScreen = _gui.Show<ChestPopupScreen>();
                popupScreen.ShowRewards(KingChestModule.ChestTag, rewards);
            }
        }

        void UpdateKingChest()
        {
            // A full chest takes MaxStars (25) stars; 10 stars gives 0.4.
            _kingChestSlider.value = ((float)_kingChestModule.Stars / KingChestModule.MaxStars);
            // Resetting the length reuses the buffer instead of allocating new text every frame.
            _stringBuilder.Length = 0;
            _stringBuilder.ConcatFormat("<color=#74E3E8FF>{0}</color>/{1}", _kingChestModule.Stars, KingChestModule.MaxStars);
            _kingChestCounter.SetText(_stringBuilder);
            // Uses the same CanOpen check as the click handler, so the active colour means a click
            // opens the chest.
            _kingChestIcon.color = _kingChestModule.CanOpen() ? _kingChestActiveColor : _kingChestInactiveColor;
        }

        /// <summary>
        /// Refreshed every frame instead of through events, so the widget follows star changes with
        /// no subscriptions.
        /// </summary>
        private void Update()
        {
            UpdateKingChest();
        }
    }
}
