/*
 * Turns calls to static methods into serialized commands and hands each one to a shared
 * CommandProcessor. Each nested class groups the commands of one logic module. Each method builds
 * a payload object from its arguments and serializes it with MessagePack. It then stores those
 * bytes with a fixed integer id in a container, serializes the container, and passes the bytes to
 * ExecuteCommand. Methods with a result return ExecuteCommand's typed value, and the others
 * request object and discard it. The only state kept is the processor, which is resolved once and
 * cached in a static field that every method reads.
 */
using System.Collections.Generic;
using MessagePack;
using UnityEngine;

namespace DraviBex.SharedLogicClient
{
	/// <summary>
	/// Client entry point for shared-logic commands. Each nested class mirrors one logic module,
	/// and each static method packs its arguments into one numbered command. Nothing runs locally
	/// here apart from serialization and the hand-off to the processor.
	/// </summary>
	public class SharedLogicCommand
	{
		/// <summary>
		/// Cached after the first lookup, so every later command reuses the same processor. If the
		/// container is rebuilt or the processor re-registered, this class keeps the old instance.
		/// </summary>
		private static CommandProcessor _commandProcessor;
		/// <summary>
		/// Every command method goes through this accessor rather than the field, so the lazy
		/// lookup lives in one place.
		/// </summary>
		private static CommandProcessor CommandProcessor
		{
			get
			{
				// The processor is resolved on the first command sent, not at type load.
				// UnityDI.ContainerHolder.Container must therefore be built before any method here
				// runs. The check is not synchronized, so two threads sending a first command
				// together could each resolve once.
				if(_commandProcessor == null)
				{
					// If Resolve throws, the assignment never happens and the field stays null.
					// The next command then tries the lookup again instead of reusing a failed
					// result.
					_commandProcessor = UnityDI.ContainerHolder.Container.Resolve<CommandProcessor>();
				}
				// After the first successful lookup this returns the cached instance without
				// touching the DI container again.
				return _commandProcessor;
			}
		}
		/// <summary>BattleResultsModule command 'RegisterResult'</summary>
		public class BattleResultsModule
		{
			/// <summary>
			/// Both arguments travel inside a single payload object. A null battleResult is
			/// serialized by MessagePack as nil rather than rejected here.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void RegisterResult(S.BattleResult battleResult, bool isPremium)
			{
				// Serialization happens in two layers. The argument object is serialized on its
				// own into CommandData, then the whole container is serialized again. The receiver
				// reads CommandId first to learn which payload type to deserialize CommandData
				// into. The id and the payload type must therefore stay paired exactly as the
				// shared logic registers them. Reusing or changing a number would send the bytes
				// to the wrong handler or fail to decode.
				var container = new S.CommandContainer
				{
					CommandId = 234276661,
					CommandData = MessagePackSerializer.Serialize(new S.BattleResultsModule_RegisterResult { battleResult = battleResult, isPremium = isPremium })
				};

				// This byte array is the only thing handed to the processor. The payload object
				// and container are not passed along, so anything set on them after this line has
				// no effect.
				byte[] sendData = MessagePackSerializer.Serialize(container);
				// The result is requested as object and dropped. Commands with no return value
				// still go through the same typed call. The second argument is always null in this
				// class.
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// Sends a command and discards whatever the processor yields. The caller gets no
			/// signal back except an exception, because no method in this class catches one.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void GivePremiumAccountBonus()
			{
				// Commands without arguments still send an empty payload object. The receiver
				// expects CommandData to decode into this type even though it carries no fields.
				var container = new S.CommandContainer
				{
					CommandId = -1214200239,
					CommandData = MessagePackSerializer.Serialize(new S.BattleResultsModule_GivePremiumAccountBonus())
				};

				// The container bytes are built fresh on every call, so two calls in a row send
				// two separate, identical byte arrays.
				byte[] sendData = MessagePackSerializer.Serialize(container);
				// An exception from serialization or from ExecuteCommand leaves this method and
				// reaches the caller unchanged.
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// The list is whatever ExecuteCommand yields for this id. No empty list is substituted
			/// here, so a null result reaches the caller as null.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static System.Collections.Generic.List<DraviBex.SharedLogic.Modules.ChestsRewardDef> TryOpenPremiumChest()
			{
				// The payload type has no fields, so CommandData holds only the encoding of an
				// empty object.
				var container = new S.CommandContainer
				{
					CommandId = -656720877,
					CommandData = MessagePackSerializer.Serialize(new S.BattleResultsModule_TryOpenPremiumChest())
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				// The type parameter must match what the shared logic returns for this command id.
				// The reward list reaches the caller only through this return value.
				return CommandProcessor.ExecuteCommand<System.Collections.Generic.List<DraviBex.SharedLogic.Modules.ChestsRewardDef>>(sendData, null);
			}
			/// <summary>
			/// Built exactly like GivePremiumAccountBonus, with no arguments and a discarded
			/// result. Only the id and payload type differ, and those alone decide which handler
			/// runs.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void CleanResult()
			{
				var container = new S.CommandContainer
				{
					CommandId = 995583957,
					CommandData = MessagePackSerializer.Serialize(new S.BattleResultsModule_CleanResult())
				};

				// Same two-step encoding as the rest of this class. Only this id keeps the command
				// apart from the other argument-less ones.
				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>BonusModuleLogic command 'GiveBonusToPlayer'</summary>
		public class BonusModuleLogic
		{
			/// <summary>
			/// This nested class holds one command. Adding another means a new payload type and an
			/// id that no method in this class already uses. Every id here is currently distinct.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void GiveBonusToPlayer()
			{
				// The payload object is created inline and dropped after serialization, so there
				// is nothing to reuse between calls.
				var container = new S.CommandContainer
				{
					CommandId = 313204739,
					CommandData = MessagePackSerializer.Serialize(new S.BonusModuleLogic_GiveBonusToPlayer())
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>CarsModule command 'SetActiveCar'</summary>
		public class CarsModule
		{
			/// <summary>
			/// For SetActiveCar("x"), a payload with carId "x" is serialized and stored with
			/// CommandId 402261067. The container is then serialized and the bytes go to
			/// ExecuteCommand, with the result dropped.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void SetActiveCar(string carId)
			{
				// The car id is passed as given. A null string is encoded as nil, and no check
				// runs on this side.
				var container = new S.CommandContainer
				{
					CommandId = 402261067,
					CommandData = MessagePackSerializer.Serialize(new S.CarsModule_SetActiveCar { carId = carId })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				// The result is requested as object only to satisfy the generic call. No value is
				// read from it.
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// Sends weaponId under its own id and payload type. It is independent of SetActiveCar
			/// even though both take one string.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void SetActiveWeapon(string weaponId)
			{
				// The weaponId string goes in unchecked, and a null value is encoded as nil like
				// the other string arguments.
				var container = new S.CommandContainer
				{
					CommandId = -1229499786,
					CommandData = MessagePackSerializer.Serialize(new S.CarsModule_SetActiveWeapon { weaponId = weaponId })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// Uses the same carId field name as SetActiveCar but a different id and payload type,
			/// so the receiver routes it to a different handler.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void UnlockCar(string carId)
			{
				var container = new S.CommandContainer
				{
					CommandId = 1779160073,
					CommandData = MessagePackSerializer.Serialize(new S.CarsModule_UnlockCar { carId = carId })
				};

				// Like every void command here, no return value confirms the unlock. Any effect is
				// visible only through state the logic changes.
				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>ChestModule command 'GiveChestById'</summary>
		public class ChestModule
		{
			/// <summary>
			/// Forwards the chest id string unchanged. A null or unrecognized id is left to the
			/// logic, and its reply is returned as is.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static System.Collections.Generic.List<DraviBex.SharedLogic.Modules.ChestsRewardDef> GiveChestById(string chestId)
			{
				// Same reward-list shape as the other chest commands, so one caller-side handler
				// can treat the results alike.
				var container = new S.CommandContainer
				{
					CommandId = 19103018,
					CommandData = MessagePackSerializer.Serialize(new S.ChestModule_GiveChestById { chestId = chestId })
				};

				// This container differs from GiveChestByRarity's only in id and payload type. A
				// swap of the two ids would make each receiver decode the other's payload.
				byte[] sendData = MessagePackSerializer.Serialize(container);
				return CommandProcessor.ExecuteCommand<System.Collections.Generic.List<DraviBex.SharedLogic.Modules.ChestsRewardDef>>(sendData, null);
			}
			/// <summary>
			/// Returns the same reward list type as GiveChestById. The argument is an int rarity
			/// instead of a string id.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static System.Collections.Generic.List<DraviBex.SharedLogic.Modules.ChestsRewardDef> GiveChestByRarity(int chestRarity)
			{
				// The rarity is a plain int with no range check here. Any value, including
				// negative ones, is forwarded unchanged.
				var container = new S.CommandContainer
				{
					CommandId = 2097082761,
					CommandData = MessagePackSerializer.Serialize(new S.ChestModule_GiveChestByRarity { chestRarity = chestRarity })
				};

				// The int goes into the payload as given, so for example -1 is encoded as -1, not
				// clamped.
				byte[] sendData = MessagePackSerializer.Serialize(container);
				// The type argument must match what the logic returns for this id, or decoding the
				// result would not produce this list.
				return CommandProcessor.ExecuteCommand<System.Collections.Generic.List<DraviBex.SharedLogic.Modules.ChestsRewardDef>>(sendData, null);
			}
		}
		/// <summary>ChestSlotsModule command 'AddChest'</summary>
		public class ChestSlotsModule
		{
			/// <summary>
			/// Takes no slot index or chest id, so nothing on this side chooses which chest or slot
			/// is affected.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void AddChest()
			{
				// An empty payload again. The id is the only information this command carries.
				var container = new S.CommandContainer
				{
					CommandId = -868424020,
					CommandData = MessagePackSerializer.Serialize(new S.ChestSlotsModule_AddChest())
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// slotIndex is not bounds-checked here. An index past the last slot, or a negative
			/// one, reaches the logic unchanged.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static bool StartOpeningChest(int slotIndex)
			{
				// Only the slot index is packed, with no premium flag, unlike TryOpenChest and
				// TryInstantOpenAndGiveRewardsFromChest.
				var container = new S.CommandContainer
				{
					CommandId = 1620688362,
					CommandData = MessagePackSerializer.Serialize(new S.ChestSlotsModule_StartOpeningChest { slotIndex = slotIndex })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				// Returns the logic's success flag. The caller must check it, because nothing else
				// here reports whether opening started for this slot index.
				return CommandProcessor.ExecuteCommand<bool>(sendData, null);
			}
			/// <summary>
			/// Uses the same slot index convention as StartOpeningChest. The reward list comes
			/// straight from ExecuteCommand.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static System.Collections.Generic.List<DraviBex.SharedLogic.Modules.ChestsRewardDef> TryOpenChest(int slotIndex, bool isPremium)
			{
				// slotIndex and isPremium are sent together. The logic alone decides what
				// isPremium changes for this slot.
				var container = new S.CommandContainer
				{
					CommandId = 1167031912,
					CommandData = MessagePackSerializer.Serialize(new S.ChestSlotsModule_TryOpenChest { slotIndex = slotIndex, isPremium = isPremium })
				};

				// The payload carries two fields. Both must be set on the object initializer,
				// because an unset field would go out with its default value.
				byte[] sendData = MessagePackSerializer.Serialize(container);
				// A null or empty list is passed through unchanged, so callers have to handle
				// both.
				return CommandProcessor.ExecuteCommand<System.Collections.Generic.List<DraviBex.SharedLogic.Modules.ChestsRewardDef>>(sendData, null);
			}
			/// <summary>
			/// Takes the same arguments and returns the same list type as TryOpenChest. The id
			/// alone makes it a separate operation.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static System.Collections.Generic.List<DraviBex.SharedLogic.Modules.ChestsRewardDef> TryInstantOpenAndGiveRewardsFromChest(int slotIndex, bool isPremium)
			{
				// Uses a different command id from TryOpenChest. The two are separate operations
				// in the shared logic even though they take the same arguments.
				var container = new S.CommandContainer
				{
					CommandId = 1318206679,
					CommandData = MessagePackSerializer.Serialize(new S.ChestSlotsModule_TryInstantOpenAndGiveRewardsFromChest { slotIndex = slotIndex, isPremium = isPremium })
				};

				// Encoded the same way as TryOpenChest. Only the CommandId and payload type
				// differ.
				byte[] sendData = MessagePackSerializer.Serialize(container);
				// The result of the instant variant reaches the caller only through this return.
				// Nothing is stored on this side.
				return CommandProcessor.ExecuteCommand<System.Collections.Generic.List<DraviBex.SharedLogic.Modules.ChestsRewardDef>>(sendData, null);
			}
			/// <summary>
			/// Only the slot index travels. Nothing about the ad is included in the payload.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void ReduceTimeByAd(int slotIndex)
			{
				// The result is not returned. Callers learn whether the time was reduced only from
				// state the logic updates.
				var container = new S.CommandContainer
				{
					CommandId = -1510750099,
					CommandData = MessagePackSerializer.Serialize(new S.ChestSlotsModule_ReduceTimeByAd { slotIndex = slotIndex })
				};

				// The slot index is the only variable part of these bytes, so repeated calls for
				// one slot send identical data.
				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// The tag string is the sole argument and is not validated before sending.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void DebugOpenChestByTag(string tag)
			{
				var container = new S.CommandContainer
				{
					CommandId = 2056184350,
					CommandData = MessagePackSerializer.Serialize(new S.ChestSlotsModule_DebugOpenChestByTag { tag = tag })
				};

				// The send step is the same as in the other void commands, so the result is
				// discarded here as well.
				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>DesertWarsChestModule command 'BuyChestByTag'</summary>
		public class DesertWarsChestModule
		{
			/// <summary>
			/// Shares a tag-style argument with ChestSlotsModule.DebugOpenChestByTag but has a
			/// different id, and it returns the reward list instead of nothing.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static System.Collections.Generic.List<DraviBex.SharedLogic.Modules.ChestsRewardDef> BuyChestByTag(string chestTag)
			{
				// chestTag is copied into the payload as given, with no trimming or case change.
				var container = new S.CommandContainer
				{
					CommandId = 1438882687,
					CommandData = MessagePackSerializer.Serialize(new S.DesertWarsChestModule_BuyChestByTag { chestTag = chestTag })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				// The returned list is not cached, so calling this twice sends two separate
				// commands.
				return CommandProcessor.ExecuteCommand<System.Collections.Generic.List<DraviBex.SharedLogic.Modules.ChestsRewardDef>>(sendData, null);
			}
			/// <summary>
			/// rewardId is forwarded unchanged and the result is discarded.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void DebugGiveReward(string rewardId)
			{
				var container = new S.CommandContainer
				{
					CommandId = -351923932,
					CommandData = MessagePackSerializer.Serialize(new S.DesertWarsChestModule_DebugGiveReward { rewardId = rewardId })
				};

				// The same encoding steps apply as for the non-debug commands. The name of the
				// method changes nothing in how it is sent.
				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>KingChestModule command 'TryOpenChest'</summary>
		public class KingChestModule
		{
			/// <summary>
			/// Same name as ChestSlotsModule.TryOpenChest, but it takes no arguments and has a
			/// different id. Callers must qualify it by the nested class to pick the right one.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static System.Collections.Generic.List<DraviBex.SharedLogic.Modules.ChestsRewardDef> TryOpenChest()
			{
				// No argument identifies a chest, so the payload is empty.
				var container = new S.CommandContainer
				{
					CommandId = -1569100049,
					CommandData = MessagePackSerializer.Serialize(new S.KingChestModule_TryOpenChest())
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				// Same reward list type as the other chest commands, so one handler on the calling
				// side can process them alike.
				return CommandProcessor.ExecuteCommand<System.Collections.Generic.List<DraviBex.SharedLogic.Modules.ChestsRewardDef>>(sendData, null);
			}
			/// <summary>
			/// Takes no arguments and returns nothing, so the caller sees any effect only through
			/// state the logic exposes.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void DebugGetAllStars()
			{
				var container = new S.CommandContainer
				{
					CommandId = -1170177928,
					CommandData = MessagePackSerializer.Serialize(new S.KingChestModule_DebugGetAllStars())
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>DesertWarsLeaderboardModule command 'DebugSetHonorPoints'</summary>
		public class DesertWarsLeaderboardModule
		{
			/// <summary>
			/// The points value is sent unchanged, with no range check here.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void DebugSetHonorPoints(int points)
			{
				// A single int field makes up the whole payload.
				var container = new S.CommandContainer
				{
					CommandId = 331091440,
					CommandData = MessagePackSerializer.Serialize(new S.DesertWarsLeaderboardModule_DebugSetHonorPoints { points = points })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>ExperienceModule command 'DebugSetLevel'</summary>
		public class ExperienceModule
		{
			/// <summary>
			/// The level int is forwarded unchanged, so zero or negative levels reach the logic as
			/// given.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void DebugSetLevel(int level)
			{
				var container = new S.CommandContainer
				{
					CommandId = 1724868901,
					CommandData = MessagePackSerializer.Serialize(new S.ExperienceModule_DebugSetLevel { level = level })
				};

				// Nothing here checks a build setting or mode before sending, so the command goes
				// out whenever it is called.
				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>GameStatisticsModule command 'AddKill'</summary>
		public class GameStatisticsModule
		{
			/// <summary>
			/// The payload has no count field. Recording several kills from here takes one call per
			/// kill.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void AddKill()
			{
				// An empty payload, so every call produces the same bytes.
				var container = new S.CommandContainer
				{
					CommandId = -2032899146,
					CommandData = MessagePackSerializer.Serialize(new S.GameStatisticsModule_AddKill())
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// Mirrors AddKill with its own id and payload type. Keep the two ids apart, or deaths
			/// and kills would reach each other's handler.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void AddDeath()
			{
				var container = new S.CommandContainer
				{
					CommandId = 194373126,
					CommandData = MessagePackSerializer.Serialize(new S.GameStatisticsModule_AddDeath())
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// One distance value per call. Several calls send several separate commands, and
			/// nothing is summed locally.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void AddTravelledDistance(int distance)
			{
				// The distance is a signed int. Summing large values happens in the logic, and
				// nothing here guards against overflow.
				var container = new S.CommandContainer
				{
					CommandId = 1569198213,
					CommandData = MessagePackSerializer.Serialize(new S.GameStatisticsModule_AddTravelledDistance { distance = distance })
				};

				// The distance is the only varying part of the encoded container.
				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// Like AddKill, this carries no count, so repeats require repeated calls.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void AddPlayedGames()
			{
				var container = new S.CommandContainer
				{
					CommandId = -1172960345,
					CommandData = MessagePackSerializer.Serialize(new S.GameStatisticsModule_AddPlayedGames())
				};

				// The bytes are identical on every call, since the payload is empty.
				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>LockerModule command 'Unlock'</summary>
		public class LockerModule
		{
			/// <summary>
			/// lockerId is forwarded as given, and the result is dropped.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void Unlock(string lockerId)
			{
				// A null lockerId is encoded as nil, like the other string arguments here.
				var container = new S.CommandContainer
				{
					CommandId = -2047417023,
					CommandData = MessagePackSerializer.Serialize(new S.LockerModule_Unlock { lockerId = lockerId })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>MessagesModule command 'RegisterMessage'</summary>
		public class MessagesModule
		{
			/// <summary>
			/// Sends fbId unchanged as the only field of its payload.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void RegisterMessage(string fbId)
			{
				var container = new S.CommandContainer
				{
					CommandId = -1144706171,
					CommandData = MessagePackSerializer.Serialize(new S.MessagesModule_RegisterMessage { fbId = fbId })
				};

				// The processor receives just these bytes. The fbId string is not kept anywhere in
				// this class.
				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>MoneyModule command 'ConvertHardToSoft'</summary>
		public class MoneyModule
		{
			/// <summary>
			/// For ConvertHardToSoft(10), a payload with toConvert 10 under id 1957550344 is sent,
			/// and the bool from ExecuteCommand&lt;bool&gt; is handed back to the caller.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static bool ConvertHardToSoft(int toConvert)
			{
				// The int goes into the payload unscaled and unchecked.
				var container = new S.CommandContainer
				{
					CommandId = 1957550344,
					CommandData = MessagePackSerializer.Serialize(new S.MoneyModule_ConvertHardToSoft { toConvert = toConvert })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				// The amount is sent unchanged as a signed int, including zero or negative values.
				// Only the returned flag shows whether the conversion happened.
				return CommandProcessor.ExecuteCommand<bool>(sendData, null);
			}
			/// <summary>
			/// DebugAddSoft and DebugAddHard have the same shape and differ only in id and payload
			/// type. Swapping their ids would route each to the other's handler.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void DebugAddSoft(int count)
			{
				var container = new S.CommandContainer
				{
					CommandId = 1862611487,
					CommandData = MessagePackSerializer.Serialize(new S.MoneyModule_DebugAddSoft { count = count })
				};

				// count is forwarded unchanged, so a negative count is sent as is.
				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// Same single int count as DebugAddSoft, under a separate id.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void DebugAddHard(int count)
			{
				var container = new S.CommandContainer
				{
					CommandId = -513299317,
					CommandData = MessagePackSerializer.Serialize(new S.MoneyModule_DebugAddHard { count = count })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// Sends the token id and the count together in one payload. Neither is checked here.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void DebugAddTokens(string id, int count)
			{
				// Both fields must be set in the initializer. An omitted one would go out as null
				// or zero.
				var container = new S.CommandContainer
				{
					CommandId = 1448584898,
					CommandData = MessagePackSerializer.Serialize(new S.MoneyModule_DebugAddTokens { id = id, count = count })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>MyTestModuleLogic command 'IncrementMoney'</summary>
		public class MyTestModuleLogic
		{
			/// <summary>
			/// Argument-less. The empty payload and the id are all the logic receives.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void IncrementMoney()
			{
				var container = new S.CommandContainer
				{
					CommandId = 1555876551,
					CommandData = MessagePackSerializer.Serialize(new S.MyTestModuleLogic_IncrementMoney())
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// Same empty-payload pattern as IncrementMoney, told apart only by its id.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void AnotherTestCommand()
			{
				var container = new S.CommandContainer
				{
					CommandId = -1644153916,
					CommandData = MessagePackSerializer.Serialize(new S.MyTestModuleLogic_AnotherTestCommand())
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// The id string is forwarded unchanged to the logic.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void AddByDefinition(string id)
			{
				var container = new S.CommandContainer
				{
					CommandId = -1424647763,
					CommandData = MessagePackSerializer.Serialize(new S.MyTestModuleLogic_AddByDefinition { id = id })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// Same method name as PlayerIdentity.SetPlayerName but a different id, payload type
			/// and field name (newName versus name). Which one runs depends on the nested class the
			/// caller names.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void SetPlayerName(string newName)
			{
				// newName is not trimmed or length-checked before packing.
				var container = new S.CommandContainer
				{
					CommandId = 1883073716,
					CommandData = MessagePackSerializer.Serialize(new S.MyTestModuleLogic_SetPlayerName { newName = newName })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>NotificationModule command 'AddNotification'</summary>
		public class NotificationModule
		{
			/// <summary>
			/// The notification object is serialized whole inside the payload, and a null
			/// notification goes out as nil.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void AddNotification(S.NotificationContainer notification)
			{
				// Every field of the notification object is encoded as MessagePack handles that
				// type. Nothing is filtered on this side.
				var container = new S.CommandContainer
				{
					CommandId = 1365639986,
					CommandData = MessagePackSerializer.Serialize(new S.NotificationModule_AddNotification { notification = notification })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// Takes no identifier, so which notification is removed is not chosen here.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void RemoveNotification()
			{
				var container = new S.CommandContainer
				{
					CommandId = 1610553206,
					CommandData = MessagePackSerializer.Serialize(new S.NotificationModule_RemoveNotification())
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>OffersModule command 'UpdateOffers'</summary>
		public class OffersModule
		{
			/// <summary>
			/// No arguments. Whatever is updated is decided entirely by the logic.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void UpdateOffers()
			{
				var container = new S.CommandContainer
				{
					CommandId = -2003849834,
					CommandData = MessagePackSerializer.Serialize(new S.OffersModule_UpdateOffers())
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// offerBankId is forwarded as given, and no purchase result comes back to the caller.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void BuyOffer(string offerBankId)
			{
				// The single string field is the whole payload.
				var container = new S.CommandContainer
				{
					CommandId = -679743735,
					CommandData = MessagePackSerializer.Serialize(new S.OffersModule_BuyOffer { offerBankId = offerBankId })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>PlayerIdentity command 'SetPlayerName'</summary>
		public class PlayerIdentity
		{
			/// <summary>
			/// name is sent in the payload's name field under this id.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void SetPlayerName(string name)
			{
				var container = new S.CommandContainer
				{
					CommandId = 1686338708,
					CommandData = MessagePackSerializer.Serialize(new S.PlayerIdentity_SetPlayerName { name = name })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// Has the same argument shape as SetPlayerName in this class. Only the id and payload
			/// type tell them apart, so mixing the two up sends the name to the other handler.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void SetSocialNetworkName(string name)
			{
				// The name string is packed unchanged, including an empty or null value.
				var container = new S.CommandContainer
				{
					CommandId = -427294511,
					CommandData = MessagePackSerializer.Serialize(new S.PlayerIdentity_SetSocialNetworkName { name = name })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>PremiumShopModule command 'ClaimItem'</summary>
		public class PremiumShopModule
		{
			/// <summary>
			/// The SKU id and the receipt object are serialized together. No field of the receipt
			/// is read or checked on this side.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void ClaimItem(string skuId, S.UnityPurchaseReceipt receipt)
			{
				// The receipt is encoded whole as a nested object inside the payload.
				var container = new S.CommandContainer
				{
					CommandId = 1201249400,
					CommandData = MessagePackSerializer.Serialize(new S.PremiumShopModule_ClaimItem { skuId = skuId, receipt = receipt })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>PropertyModule command 'BuyProperty'</summary>
		public class PropertyModule
		{
			/// <summary>
			/// Sends propertyId with the result discarded. Whether the purchase happened is visible
			/// only through state the logic updates.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void BuyProperty(string propertyId)
			{
				var container = new S.CommandContainer
				{
					CommandId = -1031356253,
					CommandData = MessagePackSerializer.Serialize(new S.PropertyModule_BuyProperty { propertyId = propertyId })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// Takes the same propertyId argument as BuyProperty under a different id, so the two
			/// are separate operations in the logic.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void SetPropertyAsOwned(string propertyId)
			{
				var container = new S.CommandContainer
				{
					CommandId = -1022893558,
					CommandData = MessagePackSerializer.Serialize(new S.PropertyModule_SetPropertyAsOwned { propertyId = propertyId })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// The id string is the only argument and is forwarded unchanged.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void SetSpotted(string id)
			{
				var container = new S.CommandContainer
				{
					CommandId = 2100917234,
					CommandData = MessagePackSerializer.Serialize(new S.PropertyModule_SetSpotted { id = id })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>QuestEventsModule command 'UpdateEvent'</summary>
		public class QuestEventsModule
		{
			/// <summary>
			/// No arguments. The logic decides what changes.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void UpdateEvent()
			{
				var container = new S.CommandContainer
				{
					CommandId = -628731018,
					CommandData = MessagePackSerializer.Serialize(new S.QuestEventsModule_UpdateEvent())
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>QuestModule command 'IncrementQuestByTypeSL'</summary>
		public class QuestModule
		{
			/// <summary>
			/// questType and increment travel together. increment is signed and has no range check.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void IncrementQuestByTypeSL(string questType, int increment)
			{
				var container = new S.CommandContainer
				{
					CommandId = -1393022317,
					CommandData = MessagePackSerializer.Serialize(new S.QuestModule_IncrementQuestByTypeSL { questType = questType, increment = increment })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// Targets a quest by id rather than by type, with delta forwarded unchanged.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void IncrementQuestById(string questId, int delta)
			{
				var container = new S.CommandContainer
				{
					CommandId = -804880763,
					CommandData = MessagePackSerializer.Serialize(new S.QuestModule_IncrementQuestById { questId = questId, delta = delta })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// doubleRevenue is a plain flag in the payload, and what it changes is decided by the
			/// logic.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void GiveQuestRevenue(string questId, bool doubleRevenue)
			{
				var container = new S.CommandContainer
				{
					CommandId = 1035387044,
					CommandData = MessagePackSerializer.Serialize(new S.QuestModule_GiveQuestRevenue { questId = questId, doubleRevenue = doubleRevenue })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// Only the quest id travels, and no replacement quest is returned to the caller.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void RerollQuest(string questId)
			{
				var container = new S.CommandContainer
				{
					CommandId = 1294315259,
					CommandData = MessagePackSerializer.Serialize(new S.QuestModule_RerollQuest { questId = questId })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// The id string is forwarded unchanged, and nothing comes back.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void QuestWatchAds(string id)
			{
				var container = new S.CommandContainer
				{
					CommandId = 1540732612,
					CommandData = MessagePackSerializer.Serialize(new S.QuestModule_QuestWatchAds { id = id })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>TutorialModule command 'NextStep'</summary>
		public class TutorialModule
		{
			/// <summary>
			/// Takes no step argument, unlike SetStep, so the logic alone decides which step comes
			/// next.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void NextStep()
			{
				var container = new S.CommandContainer
				{
					CommandId = 756608060,
					CommandData = MessagePackSerializer.Serialize(new S.TutorialModule_NextStep())
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// step is a type declared at the global namespace root. It is serialized inside the
			/// payload the way MessagePack encodes that type.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void SetStep(global::TutorialStep step)
			{
				var container = new S.CommandContainer
				{
					CommandId = 1106822301,
					CommandData = MessagePackSerializer.Serialize(new S.TutorialModule_SetStep { step = step })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// Argument-less. The command id is the only content besides the empty payload.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void SetTutorialMissionFinished()
			{
				var container = new S.CommandContainer
				{
					CommandId = 1044629707,
					CommandData = MessagePackSerializer.Serialize(new S.TutorialModule_SetTutorialMissionFinished())
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>UpgradesModule command 'BuyUpgrade'</summary>
		public class UpgradesModule
		{
			/// <summary>
			/// upgradeInfo is forwarded as one string. Nothing here parses or checks its contents.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void BuyUpgrade(string upgradeInfo)
			{
				var container = new S.CommandContainer
				{
					CommandId = 1873632470,
					CommandData = MessagePackSerializer.Serialize(new S.UpgradesModule_BuyUpgrade { upgradeInfo = upgradeInfo })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// Takes no argument, so nothing on this side chooses which upgrade is affected.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void SpeedUpUpgrade()
			{
				var container = new S.CommandContainer
				{
					CommandId = -1432991162,
					CommandData = MessagePackSerializer.Serialize(new S.UpgradesModule_SpeedUpUpgrade())
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
			/// <summary>
			/// Same empty-payload pattern as SpeedUpUpgrade, with its own id.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void UseReadyUpgrade()
			{
				var container = new S.CommandContainer
				{
					CommandId = -1909697591,
					CommandData = MessagePackSerializer.Serialize(new S.UpgradesModule_UseReadyUpgrade())
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
		/// <summary>WeaponsModule command 'UnlockWeapon'</summary>
		public class WeaponsModule
		{
			/// <summary>
			/// Not the same command as CarsModule.SetActiveWeapon, though both take a weaponId. It
			/// has its own id and payload type under WeaponsModule.
			/// </summary>
			[DraviBex.SharedLogicBase.SharedCommand("")]
			public static void UnlockWeapon(string weaponId)
			{
				var container = new S.CommandContainer
				{
					CommandId = 1868674639,
					CommandData = MessagePackSerializer.Serialize(new S.WeaponsModule_UnlockWeapon { weaponId = weaponId })
				};

				byte[] sendData = MessagePackSerializer.Serialize(container);
				// As in every void command here, the processor's result is dropped and exceptions
				// reach the caller.
				CommandProcessor.ExecuteCommand<object>(sendData, null);
			}
		}
	}
}
