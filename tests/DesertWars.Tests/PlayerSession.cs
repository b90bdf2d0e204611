using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DraviBex.ServerClientUtils;
using DraviBex.SharedLogicBase;
using DraviBex.SharedLogicClient;
using UnityDI;
using UnityEngine;
using UnityEngine.Advertisements;

namespace DesertWars.Tests
{
	/// <summary>
	/// Starts the game in this process as stubs/Player starts it, on a fresh engine and container,
	/// and types the given lines; an Action among them is a test's own call, run between two lines.
	/// </summary>
	public sealed class PlayerSession : IDisposable
	{
		public readonly string DataPath = Path.Combine(Path.GetTempPath(), "desertwars-" + Guid.NewGuid().ToString("N"));

		public string Run(params object[] steps)
		{
			foreach (var root in EngineHost.GetRootObjects(false))
				UnityEngine.Object.DestroyImmediate(root);
			ContainerHolder.Container = new Container();
			typeof(SharedLogicCommand).GetField("_commandProcessor", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			EngineHost.QuitRequested = false;
			// As a fresh start of the Player: the clock at zero, the sticks at rest, no ad ready.
			Time.timeScale = 1f;
			Time.TimeD = Time.UnscaledTimeD = Time.RealtimeD = Time.FixedTimeD = 0;
			Time.FrameCount = 0;
			EngineHost.SetAxis("Vertical", 0f);
			EngineHost.SetAxis("Horizontal", 0f);
			TestAds.Reset();
			UnityEngine.Random.InitState(0);

			var input = Console.In;
			var output = Console.Out;
			var written = new StringWriter();
			Console.SetIn(new StepReader(steps));
			Console.SetOut(written);
			try
			{
				UnityPlayer.Program.Main(new[] { "--data", DataPath });
			}
			finally
			{
				Console.SetIn(input);
				Console.SetOut(output);
			}
			return written.ToString();
		}

		public static T Module<T>() => ContainerHolder.Container.Resolve<T>();

		/// <summary>A test's own call: a shared-logic debug command, run while debug commands are allowed.</summary>
		public static Action Debug(Action command) => () =>
		{
			SharedLogicSettings.IsDebug = true;
			command();
			SharedLogicSettings.IsDebug = false;
		};

		/// <summary>A test's own call: the server's time moves on.</summary>
		public static Action Later(int seconds) => () => Module<SharedTime>().Offset += TimeSpan.FromSeconds(seconds);

		public void Dispose()
		{
			if (Directory.Exists(DataPath))
				Directory.Delete(DataPath, true);
		}

		private sealed class StepReader : TextReader
		{
			private readonly Queue<object> _steps;

			public StepReader(object[] steps) => _steps = new Queue<object>(steps);

			public override string ReadLine()
			{
				while (_steps.Count > 0)
				{
					var step = _steps.Dequeue();
					if (step is Action call)
						call();
					else
						return (string)step;
				}
				return null;
			}
		}
	}
}
