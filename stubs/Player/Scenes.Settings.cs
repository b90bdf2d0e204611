// Stands in for the Unity player's settings prefabs: component types and named children only.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
	internal static partial class Scenes
	{
		static partial void RegisterSettings()
		{
			// The settings, with their settings and language tabs, and one quality toggle a level (lowest first).
			// Its mixer is the project's one mixer asset, which the scene's AudioMixerSettingsLoader also holds.
			EngineHost.RegisterPrefab("SettingsScreen", () =>
			{
				var screen = SceneBuilder.Root("SettingsScreen");
				var settings = SceneBuilder.Add(screen, "DesertWars.SettingsScreen");
				var settingsTab = SceneBuilder.Child(screen, "SettingsTab");
				SceneBuilder.SetArray(settings, "tabs",
					SceneBuilder.Add(settingsTab, "DesertWars.TabElement"),
					SceneBuilder.Add(SceneBuilder.Child(screen, "LanguageTab"), "DesertWars.TabElement"));
				SceneBuilder.SetArray(settings, "_qualityToggles",
					SceneBuilder.Child(settingsTab, "QualityVeryLow").AddComponent<Toggle>(),
					SceneBuilder.Child(settingsTab, "QualityLow").AddComponent<Toggle>(),
					SceneBuilder.Child(settingsTab, "QualityMedium").AddComponent<Toggle>(),
					SceneBuilder.Child(settingsTab, "QualityHigh").AddComponent<Toggle>());
				var loader = Object.FindObjectOfType(SceneBuilder.GameType("DesertWars.AudioMixerSettingsLoader"));
				if (loader != null)
				{
					SetSettingsField(settings, "_audioMixer", SettingsField(loader, "_audioMixer"));
				}
				return screen;
			});
		}

		private static object SettingsField(object owner, string name)
		{
			return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
		}

		private static void SetSettingsField(object owner, string name, object value)
		{
			owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(owner, value);
		}
	}
}
