/*
 * Garage screen that starts the level, opens the car and weapon selection screens, and shows badge
 * objects for the current upgrade's type and for cars or weapons ready to upgrade or unlock. Awake
 * injects dependencies and adds a click sound to every child button. OnEnable refreshes the badges
 * each time the screen is shown, relying on that injection.
 */
using UnityEngine;
using UnityEngine.UI;
using DraviBex.UI;
using DraviBex.SharedLogic;
using UnityDI;
using DraviBex.SharedLogic.Modules;
using DarkTonic.MasterAudio;

namespace DesertWars
{
    public class SetupCarScreen : MonoBehaviour, IScreen
    {
        [Dependency] private Gui _gui;
        [Dependency] private LevelInitializer _levelInitializer;
        [Dependency] private SwitchCamerasWithAnim _switchCamerasWithAnim;
        [Dependency] private AudioMixerSettingsLoader _audioMixer;
        [Dependency] private UpgradesModule _upgradesModule;
        [Dependency] private CarsModule _carsModule;
        [Dependency] private WeaponsModule _weaponsModule;

        /// <summary>
        /// Shared statically across screens: the garage scene's cars, set by MenuInitializer.
        /// </summary>
        public static BodyChanger GarageCar;
        public static BodyChanger CurrentCar;

        [SerializeField] private GameObject _carUpgradeSign;
        [SerializeField] private GameObject _weaponUpgradeSign;
        [SerializeField] private GameObject _carUnlockSign;
        [SerializeField] private GameObject _weaponUnlockSign;

        private void Awake()
        {
            // Awake runs before OnEnable on the same object, so the modules read in OnEnable are
            // already injected on the first enable.
            ContainerHolder.Container.BuildUp(this);
            var buttons = GetComponentsInChildren<Button>(true);
            foreach (var button in buttons)
            {
                button.onClick.AddListener(() =>
                {
                    MasterAudio.PlaySound("UiClick");
                });
            }
        }

        public void OnEnable()
        {
            GarageCameraController.instance.ResetPosition();


            // CurrentUpgrade is nullable: with no current upgrade both upgrade badges are hidden;
            // otherwise at most the one matching its UpgradeType shows.
            if (_upgradesModule.CurrentUpgrade != null)
            {
                _carUpgradeSign.SetActive(_upgradesModule.CurrentUpgrade.Value.Def.UpgradeType == UpgradeType.Car);
                _weaponUpgradeSign.SetActive(_upgradesModule.CurrentUpgrade.Value.Def.UpgradeType == UpgradeType.Weapon);
            }
            else
            {
                _carUpgradeSign.SetActive(false);
                _weaponUpgradeSign.SetActive(false);
            }

            // A badge shows when any item is ready for upgrade or the ready-for-unlock array is
            // non-empty.
            _carUnlockSign.SetActiveFast(_carsModule.HasCarReadyForUpgrade() || _carsModule.HasCarReadyForUnlock().Length > 0);
            _weaponUnlockSign.SetActiveFast(_weaponsModule.HasWeaponReadyForUpgrade() || _weaponsModule.HasWeaponReadyForUnlock().Length > 0);
        }

        public void Play()
        {
            _levelInitializer.LoadLevel();
        }

        public void MainGun()
        {
            DoChangeMainGun();
        }

        /// <summary>
        /// MainGun and ChangeCar return nothing and discard the screen that DoChangeMainGun and
        /// DoChangeCar hand to callers that need it.
        /// </summary>
        public void ChangeCar()
        {
            DoChangeCar();
        }

        public CarSelectScreen DoChangeCar()
        {
            return _gui.Show<CarSelectScreen>(GuiScreenType.ShowPlay);
        }

        public WeaponSelectScreen DoChangeMainGun()
        {
            return _gui.Show<WeaponSelectScreen>(GuiScreenType.ShowPlay);
        }

        public void OnScreenEvent(ScreenEvent evt)
        {
            // The field is resolved again from the container on every event, replacing the
            // injected reference. Only Enable switches cameras; other events do nothing.
            _switchCamerasWithAnim = ContainerHolder.Container.Resolve<SwitchCamerasWithAnim>();

            switch (evt)
            {
                case ScreenEvent.Enable:
                    _switchCamerasWithAnim.Show();
                    break;
                default:
                    break;
            }
        }
    }
}
