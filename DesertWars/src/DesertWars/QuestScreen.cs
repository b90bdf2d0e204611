/*
 * Quest tab panel. On Start it injects its dependencies, opens the combat missions tab and gives
 * every child button a click sound, active or not. Its other methods switch between the first two
 * tabs or load the level.
 */
using DraviBex.UI;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using DraviBex.SharedLogic.Modules;

namespace DesertWars
{
    public class QuestScreen : TabPanel
    {
        [Dependency]
        private LevelInitializer _levelInitializer;
        [Dependency]
        private AudioMixerSettingsLoader _audioMixer;

        public void Start()
        {
            ContainerHolder.Container.BuildUp(this);

            ShowCombatMissions();

            var buttons = GetComponentsInChildren<Button>(true);

            foreach (var button in buttons)
            {
                button.onClick.AddListener(() =>
                {
					MasterAudio.PlaySound(SoundCatalog.UiClick);
                });
            }
        }

        public void ShowDailyReawards()
        {

        }

        public void ShowCombatMissions()
        {
            // Combat missions sit at tabs[0] and career goals at tabs[1], so the tab list must
            // hold at least two entries.
            ShowTab(tabs[0]);
        }

        public void ShowCareerGoals()
        {
            ShowTab(tabs[1]);
        }

        public void Play()
        {
            _levelInitializer.LoadLevel();
        }
    }
}
