// Stands in for the Unity player's garage: the menu scene's cameras and cars, the car models, and the garage screens' prefabs (component types and named children only).
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
	internal static partial class Scenes
	{
		// The garage in the menu scene, a root of its own that goes with the scene: the main camera, the garage camera that slides
		// over it, the garage car and the menu's background car.
		static partial void BuildGarage(GameObject game)
		{
			var initializer = game.GetComponent(SceneBuilder.GameType("DesertWars.MenuInitializer"));
			var garage = SceneBuilder.Root("Garage");
			var mainCamera = SceneBuilder.Child(garage, "MainCamera");
			mainCamera.tag = "MainCamera";
			mainCamera.AddComponent<Camera>();
			var garageCamera = SceneBuilder.Child(garage, "GarageCamera");
			var camera = garageCamera.AddComponent<Camera>();
			SceneBuilder.Add(garageCamera, "DesertWars.GarageCameraController");
			var switcher = SceneBuilder.Add(garageCamera, "DesertWars.SwitchCamerasWithAnim");
			SetField(switcher, "_camera", camera);
			SetField(initializer, "_switchCamerasWithAnim", switcher);
			SetField(initializer, "_garageCar", GarageCar(garage, "GarageCar"));
			SetField(initializer, "_currentCar", GarageCar(garage, "MenuBackgroundCar"));
			garage.SetActive(true);
		}

		static partial void RegisterGarage()
		{
			// One body model a car, by the Cars table's ModelName.
			var definitions = Resources.Load<TextAsset>("Definitions");
			if (definitions != null)
			{
				foreach (var car in JsonDocument.Parse(definitions.text).RootElement.GetProperty("CarDefs").EnumerateArray())
				{
					var model = car.GetProperty("ModelName").GetString();
					EngineHost.RegisterPrefab(model, () =>
					{
						var body = SceneBuilder.Root(model);
						body.SetActive(true);
						return body;
					});
				}
			}

			// A car or weapon tile: the tier sits in its own block, the stats in a widget; the tutorial pointer is off until the tutorial turns it on.
			EngineHost.RegisterPrefab("ItemView", () =>
			{
				var tile = SceneBuilder.Root("ItemView");
				tile.AddComponent<RectTransform>();
				tile.AddComponent<Button>();
				var view = SceneBuilder.Add(tile, "DesertWars.ItemView");
				SetField(view, "_tier", SceneBuilder.Child(SceneBuilder.Child(tile, "Tier"), "_tier").AddComponent<TMPro.TextMeshProUGUI>());
				SceneBuilder.FillFromResources(view, ("_rarityContainers", "Rarity"));
				((Behaviour)SceneBuilder.Add(tile, "DesertWars.Tutorial")).enabled = false;
				tile.SetActive(true);
				return tile;
			});

			EngineHost.RegisterPrefab("CarSelectScreen", () => SelectScreen("CarSelectScreen"));
			EngineHost.RegisterPrefab("WeaponSelectScreen", () => SelectScreen("WeaponSelectScreen"));

			// The upgrade dialog: each stat sits in its own row, which shows for cars or weapons only.
			EngineHost.RegisterPrefab("UpgradeScreen", () =>
			{
				var screen = SceneBuilder.Root("UpgradeScreen");
				var upgrade = SceneBuilder.Add(screen, "DesertWars.UpgradeScreen");
				foreach (var stat in new[] { "_speed", "_armour", "_damage", "_reloading" })
				{
					SetField(upgrade, stat, SceneBuilder.Child(SceneBuilder.Child(screen, stat + "Row"), stat).AddComponent<TMPro.TextMeshProUGUI>());
				}
				return screen;
			});
		}

		// The car and weapon pickers: tiles in a grid inside a scroll view, the lock button with its texts, and the equip buttons that the screen hides and shows.
		private static GameObject SelectScreen(string name)
		{
			var screen = SceneBuilder.Root(name);
			var select = SceneBuilder.Add(screen, "DesertWars." + name);
			var scroll = SceneBuilder.Child(screen, "_scrollRectTransform");
			SetField(select, "_scrollRectTransform", scroll.AddComponent<RectTransform>());
			var scrollRect = scroll.AddComponent<ScrollRect>();
			var viewport = SceneBuilder.Child(scroll, "Viewport");
			scrollRect.viewport = viewport.AddComponent<RectTransform>();
			var grid = SceneBuilder.Child(viewport, "Grid");
			scrollRect.content = grid.AddComponent<RectTransform>();
			SetField(select, "_grid", grid.AddComponent<GridLayoutGroup>());
			SetField(select, "_container", grid.transform);
			SetField(select, "_itemViewPrefab", Resources.Load<GameObject>("ItemView").GetComponent(SceneBuilder.GameType("DesertWars.ItemView")));

			var lockButton = SceneBuilder.Child(screen, "_lockByTokensButton");
			var button = lockButton.AddComponent<Button>();
			button.targetGraphic = lockButton.AddComponent<Image>();
			SetField(select, "_lockByTokensButton", button);
			SetField(select, "_lockByTokensButtonText", SceneBuilder.Child(lockButton, "_lockByTokensButtonText").AddComponent<TMPro.TextMeshProUGUI>());
			SetField(select, "_lockByTokensText", SceneBuilder.Child(lockButton, "_lockByTokensText").AddComponent<TMPro.TextMeshProUGUI>());

			var buttons = new System.Collections.Generic.List<GameObject> { lockButton };
			foreach (var action in new[] { "_equipButton", "_equippedButton" })
			{
				var go = SceneBuilder.Child(screen, action);
				SetField(select, action, go.AddComponent<Button>());
				buttons.Add(go);
			}
			SetField(select, "_buttons", buttons);
			return screen;
		}

		// Sets a serialized field to an object of the scene or prefab, as the inspector would.
		private static void SetField(Component component, string fieldName, object value)
		{
			component.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
		}

		// A car body in the garage: where its weapon sits and the weapon's effects.
		private static Component GarageCar(GameObject parent, string name)
		{
			var car = SceneBuilder.Child(parent, name);
			var body = SceneBuilder.Add(car, "DesertWars.BodyChanger");
			SetField(body, "_weaponRight", SceneBuilder.Child(car, "_weaponRight").transform);
			SceneBuilder.Add(SceneBuilder.Child(car, "Weapon"), "Forge3D.F3DFXController");
			return body;
		}
	}
}
