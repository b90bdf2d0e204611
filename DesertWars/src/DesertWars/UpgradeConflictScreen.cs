/*
 * Shows a dialog comparing the upgrade already running with a newly requested one and offers to
 * speed up the running one. After Awake injects the dependencies, a caller passes the requested
 * upgrade to ShowUpgrade. ShowUpgrade fills both panels once. The running upgrade is taken from
 * UpgradesModule.CurrentUpgrade. Update then refreshes only the running upgrade's countdown every
 * frame. SpeedUpCurrent sends the speed-up command to the shared logic and closes the screen
 * through Gui.
 */
using System;
using System.Globalization;
using DarkTonic.MasterAudio;
using DraviBex.Localization;
using DraviBex.ServerClientUtils;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicClient;
using DraviBex.UI;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
    public class UpgradeConflictScreen : MonoBehaviour
    {

        [Dependency] private SharedTime _sharedTime;
        [Dependency] private UpgradesModule _upgradesModule;
        [Dependency] private LocalizationData _localizationData;
        [Dependency] private SpritesDatabase _spritesDatabase;
        [Dependency] private Definitions _definitions;
        [Dependency] private Gui _gui;

        [Header("Current item")]
        [SerializeField] private Image _currentItemIcon;
        [SerializeField] private Text _currentItemName;
        [SerializeField] private Text _currentItemLevel;
        [SerializeField] private Text _currentUpgradeDuration;
        [SerializeField] private Text _speedUpPrice;

        [Header("New item")]
        [SerializeField] private Image _newItemIcon;
        [SerializeField] private Text _newItemName;
        [SerializeField] private Text _newItemLevel;
        [SerializeField] private Text _newUpgradeDuration;

        [Header("Common")]
        [SerializeField] private Text _upgradeConflictText;
        
        private UpgradeDef _def;
        private UpgradeInfo _upgradeInfo;

        private void Awake()
        {
            // Fills the [Dependency] fields from the shared container; ShowUpgrade and Update read
            // them, so this has to happen before either runs.
            ContainerHolder.Container.BuildUp(this);

            // Passing true includes inactive children, so buttons that start hidden still get the
            // click sound.
            foreach (var button in GetComponentsInChildren<Button>(true))
                button.onClick.AddListener(() => MasterAudio.PlaySound("UiClick"));
        }

        public void ShowUpgrade(UpgradeInfo upgradeInfo)
        {
            _upgradeInfo = upgradeInfo;
            _def = upgradeInfo.Def;
            
            // The running upgrade is read with .Value and no check, so a current upgrade has to
            // exist whenever this screen is shown.
            var upgradeDef = _upgradesModule.CurrentUpgrade.Value.Def;
            var itemName = UpgradeUtils.GetItemName(upgradeDef, _localizationData, _definitions);

            // In the localized format string, {0} is the running item's name and {1} is the level
            // of the requested upgrade.
            _upgradeConflictText.text = string.Format(_localizationData.Get("upgrade_conflict"), itemName, _def.Level);

            _currentItemIcon.sprite = UpgradeUtils.GetItemIcon(upgradeDef, _spritesDatabase, _definitions);
            _currentItemName.text = itemName;
            _currentItemLevel.text = upgradeDef.Level.ToString(CultureInfo.InvariantCulture);
            // The speed-up price belongs to the running upgrade, because that is the one
            // SpeedUpCurrent accelerates.
            _speedUpPrice.text = upgradeDef.SpeedUpRealPrice.ToString(CultureInfo.InvariantCulture);

            _newItemIcon.sprite = UpgradeUtils.GetItemIcon(_def, _spritesDatabase, _definitions);
            _newItemName.text = UpgradeUtils.GetItemName(_def, _localizationData, _definitions);
            _newItemLevel.text = _def.Level.ToString(CultureInfo.InvariantCulture);
            _newUpgradeDuration.text = OfferScreenItem.FormatTime(_localizationData, TimeSpan.FromSeconds(_def.Duration));
        }

        private void Update()
        {
            var remainUpgradeTime = _upgradesModule.RemainUpgradeTime(_sharedTime.Now);
            // Once the running upgrade is past its end time, the remaining time goes negative; it
            // is clamped so the label shows zero instead of a negative duration.
            if (remainUpgradeTime.TotalSeconds < 0)
                remainUpgradeTime = TimeSpan.Zero;
            _currentUpgradeDuration.text = OfferScreenItem.FormatTime(_localizationData, remainUpgradeTime);
        }

        public void SpeedUpCurrent()
        {
            // Sends the command first and then closes, so the request goes out even though the
            // screen disappears.
            SharedLogicCommand.UpgradesModule.SpeedUpUpgrade();
            Close();
        }
        
        public void Close()
        {
            _gui.Close(gameObject);
        }
    }
}
