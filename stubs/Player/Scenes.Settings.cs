// Stands in for the Unity player's settings prefabs: component types and named children only.
using UnityEngine;

namespace UnityPlayer
{
	internal static partial class Scenes
	{
		static partial void RegisterSettings()
		{
			// The settings, with their settings and language tabs.
			EngineHost.RegisterPrefab("SettingsScreen", () =>
			{
				var screen = SceneBuilder.Root("SettingsScreen");
				var settings = SceneBuilder.Add(screen, "DesertWars.SettingsScreen");
				SceneBuilder.SetArray(settings, "tabs",
					SceneBuilder.Add(SceneBuilder.Child(screen, "SettingsTab"), "DesertWars.TabElement"),
					SceneBuilder.Add(SceneBuilder.Child(screen, "LanguageTab"), "DesertWars.TabElement"));
				return screen;
			});
		}
	}
}
