// Stands in for the Unity player: sets the paths, builds the first scene, runs frames and takes touches from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DraviBex.SharedLogic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace UnityPlayer
{
	internal static class Program
	{
		private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public static int Main(string[] args)
		{
			string data = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--data" && i + 1 < args.Length)
				{
					data = args[++i];
				}
				else
				{
					Console.WriteLine("error: unknown argument " + args[i]);
				}
			}
			data = Path.GetFullPath(data ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DesertWars"));
			Directory.CreateDirectory(data);
			EngineHost.SetPaths(data, data, Path.Combine(AppContext.BaseDirectory, "Resources"));
			// The servers that the game's settings point at, when they are this machine.
			var config = System.Text.Json.JsonDocument.Parse(Resources.Load<TextAsset>("DesertWarsConfig").text).RootElement;
			ChatServerStub.ChatServer.EnsureListening(config.GetProperty("ChatIp").GetString(), config.GetProperty("ChatPort").GetInt32());
			RequestServerStub.RequestServer.EnsureListening(config.GetProperty("RequestServerIp").GetString(), config.GetProperty("RequestServerPort").GetInt32());

			Scenes.Register();
			EngineHost.LoadScene("Menu");
			EngineHost.RunSeconds(1f);

			string line;
			while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
			{
				var words = Split(line);
				if (words.Count == 0)
				{
					continue;
				}
				if (words[0] == "quit")
				{
					break;
				}
				string error = Run(words[0], words.Skip(1).ToArray());
				if (error != null)
				{
					Console.WriteLine("error: " + error);
				}
			}
			PlayerPrefs.Save();
			return 0;
		}

		// Runs one command; returns a line saying what went wrong, or null.
		private static string Run(string command, string[] a)
		{
			switch (command)
			{
				case "press" when a.Length >= 1:
					return Press(a[0], a.Skip(1).ToArray());
				case "tap" when a.Length == 1:
					return Tap(a[0]);
				case "key" when a.Length == 1 || a.Length == 2:
				{
					float seconds = 0f;
					if (a.Length == 2 && !float.TryParse(a[1], NumberStyles.Float, Inv, out seconds))
					{
						return "key: bad seconds " + a[1];
					}
					int frames = Math.Max(1, (int)Math.Ceiling(seconds / EngineHost.FrameStep - 1e-4));
					try
					{
						EngineHost.PressKey(a[0], frames);
					}
					catch (ArgumentException e)
					{
						return "key: " + e.Message;
					}
					EngineHost.RunFrames(frames);
					return null;
				}
				case "axis" when a.Length == 2:
				{
					if (!float.TryParse(a[1], NumberStyles.Float, Inv, out float value))
					{
						return "axis: bad value " + a[1];
					}
					EngineHost.SetAxis(a[0], value);
					EngineHost.RunFrame();
					return null;
				}
				case "wait" when a.Length == 1:
				{
					if (!float.TryParse(a[0], NumberStyles.Float, Inv, out float seconds) || seconds < 0f)
					{
						return "wait: bad seconds " + a[0];
					}
					EngineHost.RunSeconds(seconds);
					return null;
				}
				case "screen" when a.Length == 0:
					PrintScreen();
					return null;
				case "press": case "tap": case "key": case "axis": case "wait": case "screen":
					return "usage: press Type.Method [args] | tap Name | key Name [Seconds] | axis Name Value | wait Seconds | screen | quit";
				default:
					return "unknown command: " + command + (a.Length > 0 ? " " + string.Join(" ", a) : "");
			}
		}

		// press Type.Method [args]: the public method on the first active, enabled component of that type, as a wired button calls it.
		private static string Press(string target, string[] args)
		{
			int dot = target.LastIndexOf('.');
			if (dot <= 0 || dot == target.Length - 1)
			{
				return "press: expected Type.Method, got " + target;
			}
			string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
			var component = Behaviours().FirstOrDefault(b => b.isActiveAndEnabled && IsOfType(b.GetType(), typeName));
			if (component == null)
			{
				return "press: no active component " + typeName;
			}
			foreach (var method in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
			{
				var ps = method.GetParameters();
				if (method.Name != methodName || ps.Length != args.Length)
				{
					continue;
				}
				var values = new object[ps.Length];
				bool ok = true;
				for (int i = 0; i < ps.Length && ok; i++)
				{
					ok = TryConvert(args[i], ps[i].ParameterType, out values[i]);
				}
				if (!ok)
				{
					continue;
				}
				try
				{
					method.Invoke(component, values);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
				EngineHost.RunFrame();
				return null;
			}
			return "press: " + component.GetType().Name + " has no public method " + methodName + " taking " + args.Length + " argument(s) like " + string.Join(" ", args);
		}

		// tap Name: a click on the active, interactable Button (or Toggle) of that object name (or path end), sent to the object's click handlers.
		private static string Tap(string name)
		{
			var button = Object.FindObjectsOfType<Selectable>().FirstOrDefault(b => (b is Button || b is Toggle) && b.IsActive() && b.IsInteractable()
				&& (b.gameObject.name == name || (name.Contains('/') && ("/" + EngineHost.GetPath(b.gameObject)).EndsWith("/" + name))));
			if (button == null)
			{
				return "tap: no active interactable button " + name;
			}
			var go = button.gameObject;
			var click = new PointerEventData(EventSystem.current) { pointerPress = go };
			foreach (var handler in go.GetComponents<Component>().OfType<IPointerClickHandler>().ToArray())
			{
				try
				{
					handler.OnPointerClick(click);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			EngineHost.RunFrame();
			return null;
		}

		// screen: the top screen of the Gui, the active screens, then every active text, slider and toggle with its object path.
		private static void PrintScreen()
		{
			var guiType = typeof(SharedLogicCore).Assembly.GetType("DraviBex.UI.Gui");
			var gui = guiType != null && typeof(Object).IsAssignableFrom(guiType) ? Object.FindObjectOfType(guiType) : null;
			var topProperty = guiType?.GetProperty("TopScreen", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			var top = gui != null && topProperty != null ? topProperty.GetValue(gui) : null;
			if (top != null)
			{
				Console.WriteLine("top " + ((top as Object)?.name ?? top.GetType().Name));
			}
			var behaviours = Behaviours();
			foreach (var b in behaviours)
			{
				var name = b.GetType().Name;
				if (name.EndsWith("Screen") || name.EndsWith("Overlay") || name == "HUD" || b.GetType().GetInterface("IScreen") != null)
				{
					Console.WriteLine("screen " + name + " " + EngineHost.GetPath(b.gameObject));
				}
			}
			foreach (var b in behaviours)
			{
				string text = !b.isActiveAndEnabled ? null : b is Text t ? t.text : b is TMP_Text tmp ? tmp.text : null;
				if (!string.IsNullOrEmpty(text))
				{
					Console.WriteLine("text " + EngineHost.GetPath(b.gameObject) + ": " + text.Replace("\r", "").Replace("\n", "\\n"));
				}
			}
			foreach (var b in behaviours)
			{
				if (b.isActiveAndEnabled && b is Slider slider)
				{
					Console.WriteLine("slider " + EngineHost.GetPath(b.gameObject) + ": " + slider.value.ToString(Inv));
				}
				else if (b.isActiveAndEnabled && b is Toggle toggle)
				{
					Console.WriteLine("toggle " + EngineHost.GetPath(b.gameObject) + ": " + (toggle.isOn ? "on" : "off"));
				}
			}
		}

		// The behaviours on active objects, in object creation order.
		private static MonoBehaviour[] Behaviours() => Object.FindObjectsOfType<MonoBehaviour>();

		private static bool IsOfType(Type type, string name)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				if (t.Name == name || t.FullName == name)
				{
					return true;
				}
			}
			return false;
		}

		private static bool TryConvert(string s, Type type, out object value)
		{
			value = null;
			try
			{
				if (type == typeof(string))
				{
					value = s;
				}
				else if (type == typeof(bool))
				{
					value = bool.Parse(s);
				}
				else if (type.IsEnum)
				{
					value = Enum.Parse(type, s, true);
				}
				else
				{
					value = Convert.ChangeType(s, type, Inv);
				}
				return true;
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
			{
				return false;
			}
		}

		// Words split on blanks; "double quotes" keep blanks inside one word.
		private static List<string> Split(string line)
		{
			var words = new List<string>();
			var word = new StringBuilder();
			bool quoted = false, any = false;
			foreach (char c in line)
			{
				if (c == '"')
				{
					quoted = !quoted;
					any = true;
				}
				else if (char.IsWhiteSpace(c) && !quoted)
				{
					if (any)
					{
						words.Add(word.ToString());
					}
					word.Clear();
					any = false;
				}
				else
				{
					word.Append(c);
					any = true;
				}
			}
			if (any)
			{
				words.Add(word.ToString());
			}
			return words;
		}
	}
}
