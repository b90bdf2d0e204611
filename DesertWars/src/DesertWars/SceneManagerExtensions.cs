/*
 * Names the active scene and tells whether it is the menu scene, MenuInitializer.MenuScene.
 */
using UnityEngine.SceneManagement;

namespace DesertWars
{
    public static class SceneManagerExtensions
    {
        public static string CurrentSceneName
        {
            get { return SceneManager.GetActiveScene().name; }
        }

        public static bool IsInMainMenu
        {
            get { return CurrentSceneName == MenuInitializer.MenuScene; }
        }
    }
}
