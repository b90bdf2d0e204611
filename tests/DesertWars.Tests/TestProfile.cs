using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using DraviBex.ServerClientUtils;
using DraviBex.SharedLogic;
using DraviBex.SharedLogicClient;
using UnityDI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DesertWars.Tests
{
	/// <summary>A profile made from the definitions file, with the client's command path joined to it.</summary>
	public class TestProfile
	{
		public readonly Definitions Defs = LoadDefinitions();
		public readonly SharedTime Time = new SharedTime();
		public S.UserProfile Profile;
		public SharedLogicCore Core;

		public TestProfile(S.UserProfile profile = null)
		{
			Load(profile ?? new S.UserProfile());
		}

		public T Module<T>() => Core.GetModule<T>();

		/// <summary>Builds the logic over the profile and joins the client's command sender to it.</summary>
		public void Load(S.UserProfile profile)
		{
			Profile = profile;
			Core = new SharedLogicCore(profile, Defs);
			ContainerHolder.Container = new Container();
			ContainerHolder.Container.RegisterInstance(new CommandProcessor(Core, Time));
			typeof(SharedLogicCommand).GetField("_commandProcessor", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		/// <summary>Saves the profile as bytes and builds the logic again from them.</summary>
		public void Reload() => Load(MessagePack.MessagePackSerializer.Deserialize<S.UserProfile>(MessagePack.MessagePackSerializer.Serialize(Profile)));

		public static Definitions LoadDefinitions()
		{
			var json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Definitions.json"));
			var options = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
			var defs = JsonSerializer.Deserialize<Definitions>(json, options);
			defs.OnAfterDeserialize();
			return defs;
		}
	}
}
