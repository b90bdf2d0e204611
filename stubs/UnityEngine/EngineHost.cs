// Stand-in for the Unity engine (host side): what the console Player calls in place of the Unity player.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		// Where Debug.Log lines go (one line each). Default: standard output.
		public static Action<string> LogSink = Console.WriteLine;

		// Seconds of game time per frame (scaled by Time.timeScale); realtime advances by this too.
		public static float FrameStep = 1f / 30f;

		// Empty serialized fields get blank objects when a component comes alive.
		public static bool FillSerializedFields = true;

		// Asked first for each empty serialized field; return null to get the blank default.
		public static Func<Component, FieldInfo, Object> FieldResolver;

		public static SystemLanguage SystemLanguage = SystemLanguage.English;

		// Set by Application.Quit.
		public static bool QuitRequested;

		public static void SetPaths(string persistentDataPath, string dataPath, string resourcesRoot)
		{
			if (persistentDataPath != null)
			{
				Application.PersistentDataPath = persistentDataPath;
			}
			if (dataPath != null)
			{
				Application.DataPath = dataPath;
			}
			if (resourcesRoot != null)
			{
				Resources.Root = resourcesRoot;
				Resources.ClearCache();
			}
		}

		public static void RegisterScene(string name, Action build)
		{
			SceneManagement.SceneManager.Scenes.RemoveAll(s => s.name == name);
			SceneManagement.SceneManager.Scenes.Add((name, build));
		}

		// The builder runs once, on the first Resources.Load of that name; what it creates is an asset (no life) until instantiated.
		public static void RegisterPrefab(string name, Func<GameObject> build) => Resources.PrefabBuilders[name] = build;

		// Loads at once (outside a frame): destroys the roots not kept by DontDestroyOnLoad and runs the scene's builder.
		public static void LoadScene(string name) => SceneManagement.SceneManager.LoadNow(name);

		public static void RunFrame() => Engine.RunFrame();

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count && !QuitRequested; i++)
			{
				Engine.RunFrame();
			}
		}

		// Runs frames until that many unscaled seconds have passed.
		public static void RunSeconds(float seconds) => RunFrames((int)Math.Ceiling(seconds / FrameStep - 1e-4));

		// Holds a key from the next frame on, for that many frames (down on the first, up on the frame after the last).
		public static void PressKey(KeyCode key, int frames = 1) => Input.Press(key, Math.Max(1, frames));
		public static void PressKey(string keyName, int frames = 1) => PressKey(Input.ParseKey(keyName), frames);

		public static void SetAxis(string axisName, float value) => Input.SetAxis(axisName, value);

		// Scene root objects, in creation order.
		public static List<GameObject> GetRootObjects(bool activeOnly = true)
		{
			return Engine.Objects.FindAll(go => !go._destroyed && go._transform._parent == null && (!activeOnly || go._activeSelf));
		}

		// "Root/Child/Leaf".
		public static string GetPath(GameObject go)
		{
			string path = go.name;
			for (var t = go.transform.parent; t != null; t = t.parent)
			{
				path = t.name + "/" + path;
			}
			return path;
		}
	}
}
