// Stands in for the Unity player's quest prefabs (the quest screen and the reward popup): component types and named children only.
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
	internal static partial class Scenes
	{
		static partial void RegisterQuests()
		{
			// The quests, with the combat missions (regular) and career goals (achievement) tabs, in that order;
			// each page lists its class from one quest item template.
			EngineHost.RegisterPrefab("QuestScreen", () =>
			{
				var screen = SceneBuilder.Root("QuestScreen");
				var quests = SceneBuilder.Add(screen, "DesertWars.QuestScreen");
				var item = QuestItem();
				SceneBuilder.SetArray(quests, "tabs",
					QuestTab(screen, "CombatMissions", "Regular", item),
					QuestTab(screen, "CareerGoals", "Achievement", item));
				return screen;
			});

			// The reward popup, with the soft, hard and token icons (in that order).
			EngineHost.RegisterPrefab("QuestRewardPopupScreen", () =>
			{
				var screen = SceneBuilder.Root("QuestRewardPopupScreen");
				var popup = SceneBuilder.Add(screen, "DesertWars.QuestRewardPopupScreen");
				SetQuestField(popup, "_sprites", new[] { new Sprite { name = "SoftIcon" }, new Sprite { name = "HardIcon" }, new Sprite { name = "TokenIcon" } });
				return screen;
			});
		}

		// A tab (its image on the tab itself) and the page it shows through the page's canvas group.
		private static Component QuestTab(GameObject screen, string name, string questClass, Component item)
		{
			var tab = SceneBuilder.Child(screen, name + "Tab");
			var tabElement = SceneBuilder.Add(tab, "DesertWars.TabElement");
			SetQuestField(tabElement, "_image", tab.AddComponent<Image>());
			var page = SceneBuilder.Child(screen, name + "Page");
			SetQuestField(tabElement, "_canvasGroup", page.AddComponent<CanvasGroup>());
			var questPage = SceneBuilder.Add(page, "DesertWars.QuestPage");
			SetQuestField(questPage, "_questClass", questClass);
			SetQuestField(questPage, "_questPrefab", item);
			SetQuestField(questPage, "_questContainer", SceneBuilder.Child(page, "Content").transform);
			return tabElement;
		}

		// The quest item template: a prefab of its own, outside the screen; the three reward slots hold the ingame, real
		// and token amounts (in that order).
		private static Component QuestItem()
		{
			var item = SceneBuilder.Root("QuestPageItem");
			var questItem = SceneBuilder.Add(item, "DesertWars.QuestPageItem");
			SceneBuilder.SetArray(questItem, "_rewards",
				SceneBuilder.Child(SceneBuilder.Child(item, "IngameReward"), "Amount").AddComponent<TextMeshProUGUI>(),
				SceneBuilder.Child(SceneBuilder.Child(item, "RealReward"), "Amount").AddComponent<TextMeshProUGUI>(),
				SceneBuilder.Child(SceneBuilder.Child(item, "TokensReward"), "Amount").AddComponent<TextMeshProUGUI>());
			item.SetActive(true);
			return questItem;
		}

		// Sets a serialized field, as the inspector would.
		private static void SetQuestField(Component component, string fieldName, object value)
		{
			component.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
		}
	}
}
