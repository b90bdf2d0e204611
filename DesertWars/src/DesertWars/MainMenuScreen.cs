/*
 * Takes its gui and level initializer from the container on Awake, before Start numbers the chest
 * slots in child order. Each open button asks the gui to show one screen, and Play hands over to
 * the level initializer to start a battle.
 */
using DraviBex.UI;
using UnityDI;
using UnityEngine;

namespace DesertWars
{
    /// <summary>The main menu: the chest slots and the buttons to the other screens and the battle.</summary>
    public class MainMenuScreen : MonoBehaviour, IScreen
    {
        [Dependency] private Gui _gui;
        [Dependency] private LevelInitializer _levelInitializer;

        private void Awake()
        {
            ContainerHolder.Container.BuildUp(this);
        }

        private void Start()
        {
            // Inactive slots are counted too, so a slot's number does not depend on which slots
            // are shown.
            var slots = GetComponentsInChildren<ChestSlot>(true);
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i].Init(i);
            }
        }

        /// <summary>Coming back to the menu slides the garage camera out.</summary>
        public void OnScreenEvent(ScreenEvent evt)
        {
            if (evt == ScreenEvent.Enable)
            {
                ContainerHolder.Container.Resolve<SwitchCamerasWithAnim>().Hide();
            }
        }

        public void OpenGarage()
        {
            _gui.Show<SetupCarScreen>();
        }

        public void OpenQuests()
        {
            _gui.Show<QuestScreen>();
        }

        public void OpenOffers()
        {
            _gui.Show<OffersScreen>();
        }

        public void OpenProfile()
        {
            _gui.Show<ProfileScreen>();
        }

        public void Play()
        {
            _levelInitializer.LoadLevel();
        }
    }
}
