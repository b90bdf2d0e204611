// Stands in for the Unity player's chest prefabs (main-menu chest slots and crown chest, chest popup, reward reveal): component types and named children only.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace UnityPlayer
{
	internal static partial class Scenes
	{
		static partial void RegisterChests()
		{
			// One chest's popup: its timer and sliders while opening, and each button with its label inside it.
			EngineHost.RegisterPrefab("ChestPopupScreen", () =>
			{
				var screen = SceneBuilder.Root("ChestPopupScreen");
				var popup = SceneBuilder.Add(screen, "DesertWars.ChestPopupScreen");
				var opening = SceneBuilder.Child(screen, "_isOpeningContainer");
				ChestLink(popup, "_isOpeningContainer", opening);
				ChestLink(popup, "_timeLeft", ChestPart<TextMeshProUGUI>(opening, "_timeLeft"));
				ChestLink(popup, "_timeLeftSlider", ChestPart<Slider>(opening, "_timeLeftSlider"));
				ChestLink(popup, "_timeLeftPremiumSlider", ChestPart<Slider>(opening, "_timeLeftPremiumSlider"));
				var description = SceneBuilder.Child(screen, "_rewardsDescriptionContainer");
				ChestLink(popup, "_rewardsDescriptionContainer", description.transform);
				ChestLink(popup, "_rewardsText", ChestPart<TextMeshProUGUI>(description, "_rewardsText"));
				ChestButton(popup, "_openButton", "_openButtonTime");
				ChestButton(popup, "_openNowButton", "_openNowButtonCost");
				ChestButton(popup, "_reduceTimeButton", "_reduceTimeButtonTime");
				ChestButton(popup, "_premiumTimeButton", "_premiumTime");
				return screen;
			});

			// The reveal: the chest's name over one card at a time in the reward block, then the grid of all rewards, whose inactive tile is the template.
			EngineHost.RegisterPrefab("RewardsPopupScreen", () =>
			{
				var screen = SceneBuilder.Root("RewardsPopupScreen");
				var rewards = SceneBuilder.Add(screen, "RewardsPopupScreen");
				screen.AddComponent<Animator>();
				ChestLink(rewards, "lootBoxName", ChestPart<TextMeshProUGUI>(screen, "lootBoxName"));
				var card = SceneBuilder.Child(screen, "rewardBlock");
				ChestLink(rewards, "rewardBlock", card);
				foreach (var text in new[] { "rewardType", "rewardName", "moneyAmount", "_amount" })
				{
					ChestLink(rewards, text, ChestPart<TextMeshProUGUI>(card, text));
				}
				// The token progress, with the level it leads to, hides for the other cards.
				var slider = ChestPart<Slider>(card, "slider");
				ChestLink(rewards, "slider", slider);
				ChestLink(rewards, "tokensAmount", ChestPart<TextMeshProUGUI>(slider.gameObject, "tokensAmount"));
				ChestLink(rewards, "nextLevel", ChestPart<TextMeshProUGUI>(slider.gameObject, "nextLevel"));
				ChestLink(rewards, "claimButton", ChestPart<Button>(card, "claimButton"));
				var all = SceneBuilder.Child(screen, "allRewardsBlock");
				ChestLink(rewards, "allRewardsBlock", all);
				ChestLink(rewards, "scrollRect", ChestPart<ScrollRect>(all, "scrollRect"));
				var grid = ChestPart<GridLayoutGroup>(all, "allRewardsGrid");
				ChestLink(rewards, "allRewardsGrid", grid);
				ChestLink(rewards, "okButton", ChestPart<Button>(all, "okButton"));
				ChestLink(rewards, "speedupSmallRewards", ChestPart<Button>(all, "speedupSmallRewards"));
				var tile = SceneBuilder.Child(grid.gameObject, "ChestRewardItem");
				tile.SetActive(false);
				tile.AddComponent<RectTransform>();
				tile.AddComponent<Animator>();
				ChestLink(rewards, "rewardItemPrefab", SceneBuilder.Add(tile, "DesertWars.ChestRewardItem"));
				return screen;
			});
		}

		// One main-menu chest slot (the slot is its button): the plus when empty; the chest with its open time while
		// waiting, its time left while opening, its glow when ready. One blank chest description a chest rarity (0-4).
		private static void ChestSlot(GameObject menu, string name)
		{
			var go = SceneBuilder.Child(menu, name);
			var slot = SceneBuilder.Add(go, "ChestSlot");
			ChestLink(slot, "SlotButton", go.AddComponent<Button>());
			ChestLink(slot, "Plus", SceneBuilder.Child(go, "Plus"));
			var chest = SceneBuilder.Child(go, "ChestBlock");
			ChestLink(slot, "ChestBlock", chest);
			ChestLink(slot, "Icon", ChestPart<Image>(chest, "Icon"));
			ChestLink(slot, "Glow", SceneBuilder.Child(chest, "Glow"));
			var waiting = SceneBuilder.Child(chest, "NotOpening");
			ChestLink(slot, "NotOpening", waiting);
			ChestLink(slot, "OpenTime", ChestPart<TextMeshProUGUI>(waiting, "OpenTime"));
			var opening = SceneBuilder.Child(chest, "IsOpening");
			ChestLink(slot, "IsOpening", opening);
			ChestLink(slot, "TimeLeft", ChestPart<TextMeshProUGUI>(opening, "TimeLeft"));
			ChestLink(slot, "SpeedUpButton", SceneBuilder.Child(chest, "SpeedUpButton"));
			var infoType = SceneBuilder.GameType("LootboxContentDescription");
			var infos = Array.CreateInstance(infoType, 5);
			for (var i = 0; i < infos.Length; i++)
			{
				infos.SetValue(ScriptableObject.CreateInstance(infoType), i);
			}
			ChestLink(slot, "ChestInfos", infos);
		}

		// A button of the popup with its label inside it.
		private static void ChestButton(Component popup, string button, string label)
		{
			var go = SceneBuilder.Child(popup.gameObject, button);
			ChestLink(popup, button, go.AddComponent<Button>());
			ChestLink(popup, label, ChestPart<TextMeshProUGUI>(go, label));
		}

		private static T ChestPart<T>(GameObject parent, string name) where T : Component
		{
			return SceneBuilder.Child(parent, name).AddComponent<T>();
		}

		// Sets a serialized field to an object of the prefab, as the inspector would.
		private static void ChestLink(Component component, string fieldName, object value)
		{
			component.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
		}
	}
}
