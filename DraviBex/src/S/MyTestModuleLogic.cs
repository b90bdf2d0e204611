/*
 * A small module for trying the command path: two counters, a name and one command that takes an
 * id. Each S payload class pairs with the command of the same name, its Key(1) property carrying
 * the command's parameter.
 */
using System;
using MessagePack;
using DraviBex.SharedLogic;
using DraviBex.SharedLogicBase;
using DraviBex.Serialization;

namespace S
{
    /// <summary>
    /// Empty because IncrementMoney takes no arguments.
    /// </summary>
    [MessagePackObject(false)]
    public class MyTestModuleLogic_IncrementMoney
    {
    }
}
namespace S
{
    /// <summary>
    /// Empty because AnotherTestCommand takes no arguments.
    /// </summary>
    [MessagePackObject(false)]
    public class MyTestModuleLogic_AnotherTestCommand
    {
    }
}
namespace S
{
    [MessagePackObject(false)]
    public class MyTestModuleLogic_AddByDefinition
    {
        [Key(1)]
        public string id { get; set; }
    }
}
namespace S
{
    [MessagePackObject(false)]
    public class MyTestModuleLogic_SetPlayerName
    {
        [Key(1)]
        public string newName { get; set; }
    }
}
namespace DraviBex.SharedLogic.Modules
{
	[Serializable]
	public class MyTestModuleDef
	{
		public string Id;
		public int Amount;
	}

	/// <summary>
	/// Saved state for the test module, with its own counters apart from MoneyModule.
	/// </summary>
	[MessagePackObject(false)]
	public class MyTestModuleState
	{
		[Key(0)]
		public int Ingame { get; set; }

		[Key(1)]
		public int Real { get; set; }

		[Key(2)]
		public string PlayerName { get; set; }
	}

	/// <summary>A module for trying the command path: money counters and a name.</summary>
	public class MyTestModuleLogic : SharedLogicModule<MyTestModuleState>
	{
		[SharedCommand]
		internal void IncrementMoney()
		{
			// Adds one each call with no upper bound.
			State.Ingame++;
		}

		[SharedCommand]
		internal void AnotherTestCommand()
		{
			State.Real++;
		}

		/// <summary>Definitions hold no sheet for this module, so no id adds anything.</summary>
		[SharedCommand]
		internal void AddByDefinition(string id)
		{
		}

		[SharedCommand]
		internal void SetPlayerName(string newName)
		{
			// Any string, null included, is stored as given.
			State.PlayerName = newName;
		}
	}
}
