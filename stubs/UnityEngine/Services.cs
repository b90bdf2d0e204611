// Stand-in for the Unity engine (services): Debug, Application, Screen, PlayerPrefs in a JSON file, Resources from files and host builders, Input fed by the host, scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) => Write("", message);
		public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
		public static void LogWarning(object message) => Write("[Warning] ", message);
		public static void LogError(object message) => Write("[Error] ", message);
		public static void LogException(Exception exception) => Write("[Exception] ", Describe(exception));

		// The exception and its stack, without the reflection frames of the message call.
		private static string Describe(Exception e)
		{
			if (e == null)
			{
				return null;
			}
			var lines = new List<string>();
			foreach (var line in e.ToString().Split('\n'))
			{
				string l = line.Trim();
				if (!l.StartsWith("at System.Reflection.") && !l.StartsWith("at System.RuntimeMethodHandle.") && !l.StartsWith("at UnityEngine.Engine.") && l.Length > 0)
				{
					lines.Add(l);
				}
			}
			return string.Join(" | ", lines);
		}

		private static void Write(string prefix, object message)
		{
			string text = prefix + (message?.ToString() ?? "Null");
			EngineHost.LogSink?.Invoke(text.Replace("\r", "").Replace("\n", " | "));
		}
	}

	public enum SystemLanguage
	{
		Catalan, Chinese, English, French, German, Japanese, Korean, Portuguese, Russian, Spanish, ChineseSimplified, ChineseTraditional
	}

	public static class Application
	{
		internal static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-stand-in-" + Environment.ProcessId);
		internal static string DataPath = AppContext.BaseDirectory;

		public static string persistentDataPath => PersistentDataPath;
		public static string dataPath => DataPath;
		public static SystemLanguage systemLanguage => EngineHost.SystemLanguage;

		/// <summary>
		/// This stub only logs the address, whereas Unity opens it with the system's browser or
		/// handler.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

		/// <summary>
		/// This stub only logs and sets the host's quit flag, whereas a Unity player shuts down.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineHost.QuitRequested = true;
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
	}

	public static class Screen
	{
		/// <summary>
		/// This stub fixes the size at 1280 by 720, and currentResolution at 60 Hz, whereas Unity
		/// reports the actual window and display.
		/// </summary>
		public static int width => 1280;
		public static int height => 720;
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
	}

	public struct LayerMask
	{
		private static readonly List<string> _layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		private int _mask;

		public int value { get => _mask; set => _mask = value; }

		// A name the project would have defined gets the next free layer, so lookups stay consistent.
		public static int NameToLayer(string layerName)
		{
			// A name with no layer is added here while fewer than 32 exist, whereas Unity returns
			// -1 for a layer name that is not defined.
			int i = _layers.IndexOf(layerName);
			if (i < 0 && !string.IsNullOrEmpty(layerName) && _layers.Count < 32)
			{
				_layers.Add(layerName);
				i = _layers.Count - 1;
			}
			return i;
		}
	}

	public static class PlayerPrefs
	{
		private sealed class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		private static Store _store;
		private static string _loadedFrom;

		private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		private static Store Data
		{
			get
			{
				if (_store == null || _loadedFrom != FilePath)
				{
					_loadedFrom = FilePath;
					_store = File.Exists(_loadedFrom) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(_loadedFrom)) ?? new Store() : new Store();
				}
				return _store;
			}
		}

		/// <summary>
		/// Each setter here rewrites the whole JSON file at once, whereas Unity keeps changes in
		/// memory until Save or quit.
		/// </summary>
		public static void SetInt(string key, int value) { Remove(key); Data.Ints[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Remove(key); Data.Floats[key] = value; Save(); }
		public static void SetString(string key, string value) { Remove(key); Data.Strings[key] = value ?? ""; Save(); }
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => Data.Ints.TryGetValue(key, out var v) ? v : defaultValue;
		public static float GetFloat(string key) => GetFloat(key, 0f);
		public static float GetFloat(string key, float defaultValue) => Data.Floats.TryGetValue(key, out var v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue) => Data.Strings.TryGetValue(key, out var v) ? v : defaultValue;
		public static bool HasKey(string key) => Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key);

		public static void DeleteAll()
		{
			_store = new Store();
			_loadedFrom = FilePath;
			Save();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
		}

		private static void Remove(string key)
		{
			Data.Ints.Remove(key);
			Data.Floats.Remove(key);
			Data.Strings.Remove(key);
		}
	}

	public class TextAsset : Object
	{
		private readonly byte[] _bytes;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			_bytes = Encoding.UTF8.GetBytes(text ?? "");
		}

		internal TextAsset(byte[] bytes)
		{
			_bytes = bytes;
		}

		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(_bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public override string ToString() => text;
	}

	public static class Resources
	{
		private static readonly string[] _extensions = { ".json", ".txt", ".bytes", ".csv", ".xml", ".yaml", ".html", "" };
		internal static readonly Dictionary<string, Func<GameObject>> PrefabBuilders = new Dictionary<string, Func<GameObject>>();
		private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
		internal static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static Object Load(string path, Type systemTypeInstance)
		{
			path = (path ?? "").Replace('\\', '/').Trim('/');
			string shortName = path.Substring(path.LastIndexOf('/') + 1);
			var type = systemTypeInstance ?? typeof(Object);
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var prefab = LoadPrefab(path) ?? LoadPrefab(shortName);
				if (prefab != null)
				{
					return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
				}
			}
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				if (_cache.TryGetValue("text:" + path, out var cached))
				{
					return cached;
				}
				foreach (var ext in _extensions)
				{
					string file = Path.Combine(Root ?? "", path + ext);
					if (Root != null && File.Exists(file))
					{
						var asset = new TextAsset(File.ReadAllBytes(file)) { name = shortName };
						_cache["text:" + path] = asset;
						return asset;
					}
				}
			}
			// For other concrete Object types this stub returns a blank instance named after the
			// path even when nothing was found, whereas Unity returns null.
			if (type != typeof(Object) && type != typeof(TextAsset) && !type.IsAbstract && typeof(Object).IsAssignableFrom(type)
				&& type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
			{
				var blank = (Object)Activator.CreateInstance(type, true);
				blank.name = shortName;
				return blank;
			}
			return null;
		}

		private static GameObject LoadPrefab(string name)
		{
			if (_cache.TryGetValue("prefab:" + name, out var cached) && cached != null)
			{
				return (GameObject)cached;
			}
			if (!PrefabBuilders.TryGetValue(name, out var build))
			{
				return null;
			}
			GameObject prefab;
			Engine.PrefabDepth++;
			try
			{
				prefab = build();
			}
			finally
			{
				Engine.PrefabDepth--;
			}
			_cache["prefab:" + name] = prefab;
			return prefab;
		}

		internal static void ClearCache() => _cache.Clear();
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter = 271,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}

	public static class Input
	{
		private static readonly Dictionary<KeyCode, int> _holds = new Dictionary<KeyCode, int>();
		private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		private static HashSet<KeyCode> _current = new HashSet<KeyCode>();
		private static HashSet<KeyCode> _previous = new HashSet<KeyCode>();
		private static Dictionary<string, KeyCode> _names;

		/// <summary>
		/// This is always the zero vector in this stub, whereas Unity gives the current mouse
		/// position in pixels.
		/// </summary>
		public static Vector3 mousePosition { get; }

		public static bool GetKey(KeyCode key) => _current.Contains(key);
		public static bool GetKeyDown(KeyCode key) => _current.Contains(key) && !_previous.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !_current.Contains(key) && _previous.Contains(key);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		/// <summary>
		/// An axis that was never set gives 0 here, whereas Unity throws ArgumentException for an
		/// axis not defined in the Input Manager.
		/// </summary>
		public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out var v) ? v : 0f;

		internal static void SetAxis(string name, float value) => _axes[name] = value;

		internal static void Press(KeyCode key, int frames)
		{
			_holds[key] = Math.Max(frames, _holds.TryGetValue(key, out var f) ? f : 0);
		}

		internal static KeyCode ParseKey(string name)
		{
			if (_names == null)
			{
				_names = new Dictionary<string, KeyCode>();
				foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
				{
					_names[k.ToString().ToLowerInvariant()] = k;
				}
				for (int i = 0; i <= 9; i++)
				{
					_names[i.ToString()] = KeyCode.Alpha0 + i;
				}
				_names["up"] = KeyCode.UpArrow;
				_names["down"] = KeyCode.DownArrow;
				_names["left"] = KeyCode.LeftArrow;
				_names["right"] = KeyCode.RightArrow;
				_names["enter"] = KeyCode.Return;
				_names["esc"] = KeyCode.Escape;
				_names["leftctrl"] = KeyCode.LeftControl;
				_names["rightctrl"] = KeyCode.RightControl;
			}
			string n = (name ?? "").Replace(" ", "").ToLowerInvariant();
			if (_names.TryGetValue(n, out var key))
			{
				return key;
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		internal static void BeginFrame()
		{
			_previous = _current;
			_current = new HashSet<KeyCode>();
			foreach (var key in new List<KeyCode>(_holds.Keys))
			{
				_current.Add(key);
				if (--_holds[key] <= 0)
				{
					_holds.Remove(key);
				}
			}
		}

		internal static void EndFrame()
		{
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0
	}

	public struct Scene
	{
		internal string _name;
		internal int _buildIndex;

		public string name => _name;
		public int buildIndex => _buildIndex;
	}

	public static class SceneManager
	{
		internal static readonly List<(string name, Action build)> Scenes = new List<(string, Action)>();
		private static Scene _active = new Scene { _name = "", _buildIndex = -1 };

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() => _active;

		// As in Unity, the load happens at the end of the current frame.
		public static void LoadScene(string sceneName) => Engine.PendingScene = sceneName;

		internal static void LoadNow(string sceneName)
		{
			int index = Scenes.FindIndex(s => s.name == sceneName);
			if (index < 0)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (var go in Engine.Objects.ToArray())
			{
				if (!go._destroyed && go._transform._parent == null && !go._dontDestroyOnLoad)
				{
					Engine.DestroyNow(go);
				}
			}
			_active = new Scene { _name = sceneName, _buildIndex = index };
			Scenes[index].build?.Invoke();
			sceneLoaded?.Invoke(_active, LoadSceneMode.Single);
		}
	}
}
