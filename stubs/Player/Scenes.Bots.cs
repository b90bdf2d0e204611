// Stands in for the bots' objects of the Unity player's battle scene: the dispatcher that updates the bots' target
// selectors in turn, and the points that bots patrol between, around the arena's centre (component types only).
using UnityEngine;

namespace UnityPlayer
{
	internal static partial class Scenes
	{
		static partial void BuildBattleBots(GameObject level)
		{
			SceneBuilder.Add(SceneBuilder.Child(level, "TargetSelectionDispatcher"), "DesertWars.TargetSelectionDispatcher");

			var points = SceneBuilder.Child(level, "BotRandomPoints");
			Vector3[] positions =
			{
				new Vector3(-35f, 0.5f, -25f), new Vector3(35f, 0.5f, -25f),
				new Vector3(-35f, 0.5f, 25f), new Vector3(35f, 0.5f, 25f),
				new Vector3(-45f, 0.5f, 0f), new Vector3(45f, 0.5f, 0f)
			};
			for (int i = 0; i < positions.Length; i++)
			{
				var point = SceneBuilder.Child(points, "BotRandomPoint" + i);
				point.transform.position = positions[i];
				SceneBuilder.Add(point, "DesertWars.BotRandomPoint");
			}
		}
	}
}
