// Stands in for the Unity player's camera rig, visual effects and chat: the shake and speed effects of the battle camera
// under the "CameraController" rig, the battle scene's shadow renderer and team-tinted props, the car's flares, propeller
// and tracks, and the chat screen with its chat client (component types and named children only; inspector numbers from Resources/Effects.json).
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

namespace UnityPlayer
{
	internal static partial class Scenes
	{
		static partial void RegisterEffects()
		{
			// The chat screen holds the chat client and the maker's test initer, which joins the channel and posts every 6 s.
			EngineHost.RegisterPrefab("ChatScreen", () =>
			{
				var screen = SceneBuilder.Root("ChatScreen");
				screen.AddComponent<RectTransform>();
				SceneBuilder.Add(screen, "DesertWars.ChatScreen");
				SceneBuilder.Add(screen, "DraviBex.ChatClient.ChatClientUnity");
				SceneBuilder.Add(screen, "DesertWars.Assets.DesertWars.scripts.Chat.ChatIniter");
				return screen;
			});
		}

		// The battle scene's effects: the camera rig's shake and speed effects, the planar shadows' light camera, and props
		// tinted by team, culled by distance, with scattered rocks.
		static partial void BuildBattleEffects(GameObject level)
		{
			var rig = EngineHost.GetRootObjects(false).Find(go => go.CompareTag("CameraController"));
			var mainCamera = rig != null ? rig.transform.Find("MainCamera") : null;
			if (mainCamera != null)
			{
				// The shake moves its own object; the speed effects move the camera under it.
				var shake = SceneBuilder.Child(rig, "CameraShake");
				SceneBuilder.Add(shake, "CameraShake");
				mainCamera.SetParent(shake.transform, false);
				var cameraObject = mainCamera.gameObject;
				SceneBuilder.Add(cameraObject, "Vignette");
				SetEffectValues(SceneBuilder.Add(cameraObject, "CameraSpeedEffects"), "CameraSpeedEffects");
				// Each flare is drawn as a quad facing the camera.
				var quad = new Mesh { name = "FlareQuad" };
				quad.vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f) };
				quad.SetTriangles(new List<int> { 0, 2, 1, 0, 3, 2 }, 0);
				quad.SetUVs(0, new List<Vector2> { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f) });
				SceneBuilder.Link(SceneBuilder.Add(cameraObject, "FlaresRenderer"), "_flareMesh", quad);
			}

			var shadows = SceneBuilder.Child(level, "PlanarShadowRenderer");
			shadows.transform.rotation = Quaternion.Euler(60f, 30f, 0f);
			shadows.AddComponent<Camera>();
			SceneBuilder.Add(shadows, "PlanarShadowRenderer");

			var props = SceneBuilder.Child(level, "Props");
			foreach (var team in new[] { "Alpha", "Beta" })
			{
				var prop = SceneBuilder.Child(props, "TeamBase" + team);
				var renderer = prop.AddComponent<MeshRenderer>();
				var tint = SceneBuilder.Add(prop, "DesertWars.SwitchMaterial");
				SetEffectValues(tint, "TeamBase" + team);
				SceneBuilder.Link(tint, "_renderer", renderer);
				SceneBuilder.Link(SceneBuilder.Add(prop, "DistanceCull"), "_renderer", renderer);
			}
			var rocks = SceneBuilder.Child(props, "Rocks");
			SceneBuilder.Add(rocks, "ScatterRoot");
			SceneBuilder.Add(SceneBuilder.Child(rocks, "Rock"), "ScatteredObject");
		}

		// The car's flares on its lights, its propeller and its tracks; for the car prefab's builder, while the car is
		// still inactive.
		internal static void AddCarEffects(GameObject car)
		{
			var lights = car.transform.Find("CarFlares");
			if (lights != null)
			{
				AddFlare(lights.Find("BrakeLights"), new Color(1f, 0f, 0f));
				AddFlare(lights.Find("ReverseLights"), Color.white);
			}

			var propeller = SceneBuilder.Child(car, "Propeller");
			SceneBuilder.Add(propeller, "DesertWars.PropellerScript");
			foreach (var blade in new[] { "propeller_normal", "propeller_blur" })
			{
				var material = new Material(Shader.Find("Particles/Additive")) { name = blade };
				material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
				SceneBuilder.Child(propeller, blade).AddComponent<MeshRenderer>().sharedMaterial = material;
			}

			var tracks = SceneBuilder.Child(car, "Tracks");
			var tracksRenderer = tracks.AddComponent<MeshRenderer>();
			tracksRenderer.sharedMaterial = new Material(Shader.Find("Mobile/Diffuse")) { name = "tracks" };
			SceneBuilder.Link(SceneBuilder.Add(tracks, "DesertWars.TracksScript"), "Renderer", tracksRenderer);
		}

		// A light's flare, shown while the car lights it.
		private static void AddFlare(Transform light, Color color)
		{
			if (light == null)
			{
				return;
			}
			var flare = SceneBuilder.Add(light.gameObject, "FlareProxy");
			flare.GetType().GetField("_color", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(flare, color);
		}

		// The inspector's numbers for that object, from Resources/Effects.json ({"Object": {"field": value}}).
		private static void SetEffectValues(Component component, string objectName)
		{
			var asset = Resources.Load<TextAsset>("Effects");
			if (component == null || asset == null || !JsonDocument.Parse(asset.text).RootElement.TryGetProperty(objectName, out var values))
			{
				return;
			}
			foreach (var value in values.EnumerateObject())
			{
				var field = component.GetType().GetField(value.Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				field.SetValue(component, JsonSerializer.Deserialize(value.Value.GetRawText(), field.FieldType, new JsonSerializerOptions { Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() } }));
			}
		}
	}
}
