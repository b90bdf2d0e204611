// Stands in for the tutorial's part of the battle scene "Desert_Cosmodrome" and its mission panel: component types,
// named children, where the course's points and rings stand, and the links the inspector would set (nothing else).
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
	internal static partial class Scenes
	{
		// The course lies beside the arena, along +z at this x: the player's start, the rings to drive through, then the
		// bot and its barrel.
		private const float TutorialCourseX = 120f;

		static partial void RegisterTutorial()
		{
			// The mission panel: the step's text and the pointer on the control that the step asks for.
			EngineHost.RegisterPrefab("TutorialMissionHud", () =>
			{
				var screen = SceneBuilder.Root("TutorialMissionHud");
				screen.AddComponent<RectTransform>();
				var hud = SceneBuilder.Add(screen, "DesertWars.TutorialMissionHud");
				var step = SceneBuilder.Child(screen, "Step");
				step.AddComponent<RectTransform>();
				SceneBuilder.Link(hud, "_stepText", step.AddComponent<Text>());
				var pointer = SceneBuilder.Child(screen, "Pointer");
				pointer.AddComponent<RectTransform>();
				SceneBuilder.Link(hud, "_pointer", pointer);
				screen.SetActive(true);
				return screen;
			});
		}

		// The tutorial mode's root: its connector and game mode, the course, and the scene's world labels (the widgets'
		// layer, which the tutorial hides until the shooting starts).
		static partial void BuildBattleTutorial(GameObject tutorial)
		{
			SceneBuilder.Add(tutorial, "ConnectAndJoinTutorial");
			var mode = SceneBuilder.Add(tutorial, "DesertWars.TutorialGameMode");
			SceneBuilder.Link(mode, "playerStawnPoint", TutorialPoint(tutorial, "PlayerSpawnPoint", 0f, -60f, 0f));
			// The bot waits off to the left of the course's end, where the player's car turns while the bot takes its barrel;
			// the barrel waits where the bot stands, which takes it at once (no animation moves the bot here).
			SceneBuilder.Link(mode, "botStawnPoint", TutorialPoint(tutorial, "BotSpawnPoint", -45f, 27f, 90f));
			SceneBuilder.Link(mode, "cubeSpawnPoint", TutorialPoint(tutorial, "CubeSpawnPoint", -45f, 27f, 0f));

			// Rings across the course (x across, z along, heading, width): the first straight ahead; the next, wider, after
			// the turn to the left that the tutorial asks for.
			var path = SceneBuilder.Child(tutorial, "WaypointsPath");
			var rings = new[] { new Vector4(0f, -40f, 0f, 20f), new Vector4(-5f, -10f, -10f, 30f), new Vector4(-10f, 20f, -10f, 40f) };
			for (int i = 0; i < rings.Length; i++)
			{
				var ring = TutorialPoint(path, "Ring" + i, rings[i].x, rings[i].y, rings[i].z).gameObject;
				var collider = ring.AddComponent<BoxCollider>();
				collider.isTrigger = true;
				collider.size = new Vector3(rings[i].w, 6f, 2f);
				SceneBuilder.Add(ring, "DesertWars.Trigger");
			}
			SceneBuilder.Link(mode, "waypointsPath", path.transform);

			var labels = SceneBuilder.Root("HudLabels");
			var registry = SceneBuilder.Add(labels, "DesertWars.TagRegistry");
			registry.GetType().GetField("registryTag").SetValue(registry, "HudLabels");
			labels.SetActive(true);
		}

		// A point of the course: x across it (from its middle line), z along it, yaw its heading.
		private static Transform TutorialPoint(GameObject parent, string name, float x, float z, float yaw)
		{
			var point = SceneBuilder.Child(parent, name);
			point.transform.position = new Vector3(TutorialCourseX + x, 0.5f, z);
			point.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
			return point.transform;
		}
	}
}
