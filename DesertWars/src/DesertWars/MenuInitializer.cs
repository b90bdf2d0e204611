/*
 * Runs once at the game's start: it reads or creates the player profile file, builds the shared
 * logic, makes its container the global one with every client service, then shows the main menu.
 * The first instance survives scene loads, and each later copy that comes with the menu scene only
 * hands over its scene objects and destroys itself. GotoMainMenu leaves a battle by disconnecting
 * and loading the menu scene; once it has loaded, it restores the menu canvas and any pending
 * results screen.
 */
using System.IO;
using DraviBex.ClientConfig;
using DraviBex.Localization;
using DraviBex.PremiumShop;
using DraviBex.QualitySwitcher;
using DraviBex.ServerClientUtils;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicClient;
using DraviBex.UI;
using DraviBex.Utils;
using MessagePack;
using UnityDI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DesertWars
{
    /// <summary>
    /// The game's start: builds the container once — definitions, the profile kept under
    /// persistentDataPath, the shared logic and the client services — then shows the main menu.
    /// It lives across scenes and brings the player back to the menu.
    /// </summary>
    public class MenuInitializer : MonoBehaviour
    {
        /// <summary>
        /// SceneManagerExtensions.IsInMainMenu also reads this to tell whether the menu is the
        /// active scene.
        /// </summary>
        public const string MenuScene = "Menu";
        private const string ProfileFile = "profile.bytes";

        [SerializeField] private DesertWarsConfig _config;
        [SerializeField] private Gui _gui;
        [SerializeField] private DesertWarsPurchaser _purchaser;
        [SerializeField] private Rarity _rarity;
        [SerializeField] private AdsManager _adsManager;
        [SerializeField] private AudioMixerSettingsLoader _audioMixerSettingsLoader;
        [SerializeField] private SwitchCamerasWithAnim _switchCamerasWithAnim;
        [SerializeField] private BodyChanger _garageCar;
        [SerializeField] private BodyChanger _currentCar;
        [SerializeField] private CarsAbilitiesSettings _carsAbilitiesSettings;

        private string ProfilePath => Path.Combine(Application.persistentDataPath, ProfileFile);

        private void Awake()
        {
            // A MenuInitializer already in the container means the menu scene has been loaded
            // again, since only the first instance registers itself.
            var running = ContainerHolder.Container.Resolve<MenuInitializer>();
            if (running != null)
            {
                // The menu scene came back with its own cameras and cars.
                running.SetupScene(_switchCamerasWithAnim, _garageCar, _currentCar);
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
            // BuildContainer must come before SetupScene, which resolves the definitions and the
            // car module from the container.
            BuildContainer(FindObjectOfType<DefinitionsContainer>());
            SetupScene(_switchCamerasWithAnim, _garageCar, _currentCar);
        }

        /// <summary>Hands the menu scene's garage to the screens and shows the driven car behind the menu.</summary>
        private void SetupScene(SwitchCamerasWithAnim switchCamerasWithAnim, BodyChanger garageCar, BodyChanger currentCar)
        {
            ContainerHolder.Container.RegisterInstance(switchCamerasWithAnim);
            SetupCarScreen.GarageCar = garageCar;
            SetupCarScreen.CurrentCar = currentCar;
            var definitions = ContainerHolder.Container.Resolve<Definitions>();
            // The car behind the menu is the profile's active car, looked up by its id in the
            // definitions.
            currentCar.LoadCarModel(definitions.CarDefDict[ContainerHolder.Container.Resolve<CarsModule>().ActiveCarId]);
        }

        private void Start()
        {
            ShowMainMenu();
        }

        public void GotoMainMenu()
        {
            PhotonNetwork.Disconnect();
            // The one-shot handler is added before the load, so it is in place when the menu scene
            // reports loaded.
            SceneManager.sceneLoaded += OnMenuLoaded;
            SceneManager.LoadScene(MenuScene);
        }

        private void OnMenuLoaded(Scene scene, LoadSceneMode mode)
        {
            // Unsubscribing at once makes the handler run for this load only; the next
            // GotoMainMenu adds it again.
            SceneManager.sceneLoaded -= OnMenuLoaded;
            // The battle's screens went with its scene: the menu's canvas comes back.
            ContainerHolder.Container.RegisterInstance(_gui);
            _gui.gameObject.SetActive(true);
            ShowMainMenu();
            // A battle's result stays registered until its results screen is closed.
            if (ContainerHolder.Container.Resolve<BattleResultsModule>().Results != null)
            {
                _gui.Show<ResultsScreen>();
            }
        }

        private void ShowMainMenu()
        {
            _gui.Show<PlayerStatsOverlay>();
            _gui.Show<MainMenuScreen>();
        }

        private void BuildContainer(DefinitionsContainer definitions)
        {
            // A missing file gives a fresh profile, which is written back right after the shared
            // logic is built, so the file exists from the first start on.
            var profile = File.Exists(ProfilePath)
                ? MessagePackSerializer.Deserialize<S.UserProfile>(File.ReadAllBytes(ProfilePath))
                : new S.UserProfile();
            var sharedLogic = new SharedLogicCore(profile, definitions.Defs);
            SaveProfile(profile);
            var sharedTime = new SharedTime();
            var commandProcessor = new CommandProcessor(sharedLogic, sharedTime);
            // From here on, every profile change the command processor reports rewrites the whole
            // file.
            commandProcessor.OnProfileChanged += SaveProfile;

            var container = sharedLogic.Container;
            // Everything registered below goes into the shared logic's own container, which is now
            // the one ContainerHolder hands out.
            ContainerHolder.Container = container;
            container.RegisterInstance(this);
            container.RegisterInstance(definitions);
            container.RegisterInstance(sharedLogic);
            container.RegisterInstance(sharedTime);
            container.RegisterInstance(commandProcessor);
            // The config is registered under both its base type and its own type, so
            // Resolve<Config> and Resolve<DesertWarsConfig> find the same object; the purchaser
            // and localization follow the same pattern.
            container.RegisterInstance<Config>(_config);
            container.RegisterInstance(_config);
            container.RegisterInstance(_gui);
            container.RegisterInstance<Purchaser>(_purchaser);
            container.RegisterInstance(_purchaser);
            container.RegisterInstance(_rarity);
            container.RegisterInstance(_adsManager);
            container.RegisterInstance(_audioMixerSettingsLoader);
            container.RegisterInstance(_carsAbilitiesSettings);
            container.RegisterInstance(new CameraStack());
            // The update provider is added to this object, so it lives across scene loads along
            // with it.
            container.RegisterInstance(gameObject.AddComponent<UpdateProvider>());
            container.RegisterInstance(new SessionStatistics());
            container.RegisterInstance(new LevelInitializer());
            container.RegisterInstance(new SpritesDatabase());
            container.RegisterInstance(new QualitySettingsManager());
            container.RegisterInstance(new RequestQueue());
            container.RegisterInstance(new DialogUtils());
            container.RegisterInstance(new DesertWarsNotificationsManager());
            container.RegisterInstance(new AndroidNotifications());
            container.RegisterInstance(new GooglePlayLoginIntegration());
            var localization = new DesertWarsLocalizationData();
            localization.Init(definitions.LocalizationDefContainer);
            container.RegisterInstance<LocalizationData>(localization);
            container.RegisterInstance(localization);
        }

        private void SaveProfile(S.UserProfile profile)
        {
            File.WriteAllBytes(ProfilePath, MessagePackSerializer.Serialize(profile));
        }
    }
}
