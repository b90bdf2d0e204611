using DraviBex.SharedLogic.Modules;
using DraviBex.UI;
using UnityDI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DesertWars
{
    /// <summary>
    /// Starts a battle: picks the game mode, loads the battle scene and registers its services (its
    /// canvas among them), which the scene's behaviours take as dependencies from their Start on.
    /// </summary>
    public class LevelInitializer
    {
        public const string BattleScene = "Desert_Cosmodrome";

        [Dependency] private DesertWarsConfig _config;
        [Dependency] private TutorialModule _tutorialModule;
        [Dependency] private Gui _gui;

        public void LoadLevel()
        {
            ContainerHolder.Container.BuildUp(this);
            // The tutorial mission is played until it is finished, unless the tutorial is off.
            GameModePicker.GameMode = !_config.DisableTutorial && !_tutorialModule.TutorialMissionFinished
                ? GameMode.Skirmish
                : GameMode.GrabPoints;
            // The battle has a canvas of its own; the menu's is off until the menu comes back.
            _gui.gameObject.SetActive(false);
            ReloadLevel(BattleScene);
        }

        public void ReloadLevel(string scene)
        {
            SceneManager.sceneLoaded += OnLevelLoaded;
            SceneManager.LoadScene(scene);
        }

        private void OnLevelLoaded(Scene scene, LoadSceneMode mode)
        {
            SceneManager.sceneLoaded -= OnLevelLoaded;
            var container = ContainerHolder.Container;
            var gui = Object.FindObjectOfType<Gui>();
            container.RegisterInstance(gui);
            container.RegisterInstance(gui.Get<HUD>());
            container.RegisterInstance(Object.FindObjectOfType<PhotonServerInterface>());
            container.RegisterInstance(Object.FindObjectOfType<ScoreboardStateHolder>());
            container.RegisterInstance(Object.FindObjectOfType<GrabPointsGameMode>());
            container.RegisterInstance(Object.FindObjectOfType<SpawnPoints>());
            container.RegisterInstance(Object.FindObjectOfType<TargetSelectionDispatcher>());
            container.RegisterInstance(Object.FindObjectOfType<BattleResultsCollector>());
            container.RegisterInstance(Object.FindObjectOfType<MusicController>());
            container.RegisterInstance(new NamesHolderRegistry());
        }
    }
}
