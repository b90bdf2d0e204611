using UnityEngine.SceneManagement;

namespace DesertWars
{
	/// <summary>Starts a battle by loading the battle scene.</summary>
	public class LevelInitializer
	{
		public const string BattleScene = "Desert_Cosmodrome";

		public void LoadLevel()
		{
			ReloadLevel(BattleScene);
		}

		public void ReloadLevel(string scene)
		{
			SceneManager.LoadScene(scene);
		}
	}
}
