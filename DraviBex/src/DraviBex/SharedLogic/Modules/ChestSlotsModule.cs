/*
 * Manages a fixed row of four chest slots. Chests enter the first free slot in an order taken from
 * the chest-order table, and only one chest may count down at a time. A chest can be opened when
 * its timer ends, opened at once for money, or have its timer cut by watching an ad. Every change
 * to the slots schedules OnSlotsChanged. Opening clears the slot, advances the tutorial quest and
 * hands the tag to DesertWarsChestModule, which rolls and grants the rewards. Time values are
 * DateTime ticks taken from CommandTimestamp.
 */
namespace DraviBex.SharedLogic.Modules
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using MessagePack;
	using DraviBex.Serialization;
	using DraviBex.SharedLogicBase;
	using S;
	using UnityDI;

	public class ChestSlotsModule : SharedLogicModule<ChestsSlotsState>
	{
		[GooglePageRef("ChestsOrder")] [Dependency]
		private List<ChestOrderDef> _chestOrders;

		[Dependency] private Dictionary<string, ChestOrderDef> _chestOrdersDict;
		[Dependency] private List<ChestDef> _chestDefs;
		[Dependency] private DesertWarsChestModule _chestModule;
		[Dependency] private MoneyModule _moneyModule;
		[Dependency] private ExperienceModule _experienceModule;
		[Dependency] private RandomModule _randomModule;
		[Dependency] private QuestModule _questModule;
		[Dependency] private PremiumModule _premiumModule;

		/// <summary>
		/// Each ad moves a chest's end time 30 minutes earlier, and ads are allowed again only
		/// after a 15-second cooldown; both values are in ticks.
		/// </summary>
		private long _reducingByAdTicks = 30 * TimeSpan.TicksPerMinute;
		private long _adCoolDown = 15L * TimeSpan.TicksPerSecond;

		private const byte MaxSlotsCount = 4;

		public ScheduledAction OnSlotsChanged;
		public ScheduledAction OnFailedToReduceTimeByMoney;


		public ChestSlotsModule()
		{
			OnSlotsChanged = new ScheduledAction(ScheduledActionCaller);
			OnFailedToReduceTimeByMoney = new ScheduledAction(ScheduledActionCaller);
		}

		public override void MakeDefaultState()
		{
			// Only the slot array is set here. The order index, lap and LastTimeAdWatched stay 0,
			// so the chest sequence starts at key "0" on lap 0 and the first ad is available at
			// once.
			State = new ChestsSlotsState
			{
				ChestsSlotsInfo = new ChestSlotInfo[MaxSlotsCount]
			};
		}

		public bool IsOpeningChest(int slotIndex)
		{
			return State.ChestsSlotsInfo[slotIndex].IsOpening;
		}

		public bool IsAnyOpeningChests()
		{
			return State.ChestsSlotsInfo.Any(c => c.IsOpening);
		}

		[SharedCommand]
		internal void AddChest()
		{
			// Uses the lowest-index empty slot; when all four hold chests the call does nothing
			// and schedules no change.
			var index = Array.FindIndex(State.ChestsSlotsInfo, s => !s.HasChest);
			if (index != -1)
			{
				State.ChestsSlotsInfo[index].HasChest = true;
				State.ChestsSlotsInfo[index].IsOpening = false;
				State.ChestsSlotsInfo[index].ChestTag = GetNextChestTag();
				OnSlotsChanged.Schedule();
			}
		}

		[SharedCommand]
		internal bool StartOpeningChest(int slotIndex)
		{
			// Refuses an empty slot and refuses while any slot is already opening, so at most one
			// countdown runs at a time.
			if (SlotIsEmpty(slotIndex) || State.ChestsSlotsInfo.Any(c => c.HasChest && c.IsOpening))
			{
				return false;
			}

			State.ChestsSlotsInfo[slotIndex].IsOpening = true;
			// End time is the command time plus the def's OpenTimeSeconds in ticks; Single throws
			// unless exactly one ChestDef has this tag.
			State.ChestsSlotsInfo[slotIndex].OpenEndTimeStamp = CommandTimestamp.Ticks +
																_chestDefs
																	.Single(c => c.Tag ==
																				State.ChestsSlotsInfo[slotIndex]
																					.ChestTag).OpenTimeSeconds *
																TimeSpan.TicksPerSecond;
			OnSlotsChanged.Schedule();
			return true;
		}


		[SharedCommand]
		internal List<ChestsRewardDef> TryOpenChest(int slotIndex, bool isPremium)
		{
			// Premium timing applies only when the caller asks for it and the subscription check
			// also passes.
			isPremium = _premiumModule.SubscriptionCheck() && isPremium;
			// A chest that has not started reports its full open time, so this normally passes
			// only for an opening chest whose end time has been reached. Otherwise it returns null
			// and changes nothing; an empty slot throws inside RemainingToOpenTime.
			if (RemainingToOpenTime(slotIndex, new DateTime(CommandTimestamp.Ticks), isPremium).TotalSeconds <= 0)
			{
				// The tag is read before the slot is cleared, because the rewards are granted from
				// it afterwards.
				var chestTag = State.ChestsSlotsInfo[slotIndex].ChestTag;
				State.ChestsSlotsInfo[slotIndex].HasChest = false;
				State.ChestsSlotsInfo[slotIndex].IsOpening = false;
				OnSlotsChanged.Schedule();

				_questModule.IncrementQuestById("tutorial_quest_1", 1);


				return _chestModule.GiveChestByTag(chestTag);
			}

			return null;
		}

		[SharedCommand]
		internal List<ChestsRewardDef> TryInstantOpenAndGiveRewardsFromChest(int slotIndex, bool isPremium)
		{
			isPremium = _premiumModule.SubscriptionCheck() && isPremium;
			if (SlotIsEmpty(slotIndex))
			{
				throw new Exception("Nothing to open in slot: " + slotIndex);
			}

			// The price is fixed before payment and scales with the time still remaining.
			int price = GetPriceForReducingByMoney(slotIndex, CommandTimestamp, isPremium);

			if (MoneyModule.Buy(OnFailedToReduceTimeByMoney, _moneyModule, 0, price))
			{
				var chestTag = State.ChestsSlotsInfo[slotIndex].ChestTag;
				_chestModule.GetChestByTag(chestTag);


				State.ChestsSlotsInfo[slotIndex].HasChest = false;
				State.ChestsSlotsInfo[slotIndex].IsOpening = false;
				OnSlotsChanged.Schedule();


				_questModule.IncrementQuestById("tutorial_quest_1", 1);

				return _chestModule.GiveChestByTag(chestTag);
			}

			return null;
		}

		[SharedCommand]
		internal void ReduceTimeByAd(int slotIndex)
		{
			// An empty slot or a chest that is not opening throws, while an unfinished cooldown
			// returns quietly with no change.
			if (SlotIsEmpty(slotIndex) || !State.ChestsSlotsInfo[slotIndex].IsOpening)
			{
				throw new Exception($"Try to reduce Time in chest from non existed slot {slotIndex} or slot which not started opening");
			}

			if (!AdReduceAvailable(new DateTime(CommandTimestamp.Ticks)))
			{
				return;
			}

			// The end time may fall before now; RemainingToOpenTime then goes negative and
			// TryOpenChest accepts the chest.
			State.ChestsSlotsInfo[slotIndex].OpenEndTimeStamp -= _reducingByAdTicks;
			State.LastTimeAdWatched = CommandTimestamp.Ticks;
			OnSlotsChanged.Schedule();
		}


		/// <summary>
		/// Walks the order table by string keys "0", "1", and so on, starting from the stored
		/// index. A missing key wraps to 0 and starts a new lap, and IsOneTime entries are served
		/// only on lap 0. Example with keys 0 to 2 where key 1 is one-time: lap 0 gives 0, 1, 2;
		/// then key 3 is missing, so lap 1 gives 0, skips 1 and gives 2.
		/// </summary>
		private string GetNextChestTag()
		{
			int order = State.CurrentChestOrderIndex;

			while (true)
			{
				if (_chestOrdersDict.ContainsKey(order.ToString()))
				{
					if (!_chestOrdersDict[order.ToString()].IsOneTime || State.CurrentLapInChestMap == 0)
					{
						State.CurrentChestOrderIndex = order + 1;
						return _chestOrdersDict[order.ToString()].ChestOrder;
					}
					else
					{
						order++;
					}
				}
				else
				{
					order = 0;
					State.CurrentLapInChestMap++;
				}
			}
		}

		public List<ChestSlotInfo> GetChestSlotsInfo()
		{
			return State.ChestsSlotsInfo.ToList();
		}

		public ChestSlotInfo GetSlotInfo(int slotId)
		{
			return State.ChestsSlotsInfo[slotId];
		}

		/// <summary>
		/// Example: ImmediatelyOpenCost 100, OpenTimeSeconds 3600, 900 s remaining gives a ratio of
		/// 0.25 and a price of 25. A chest not yet started has a ratio of 1 (without premium), so
		/// it costs the full price. Once the time is used up the ratio clamps to 0, but Max still
		/// keeps the price at 1.
		/// </summary>
		public int GetPriceForReducingByMoney(int slotIndex, DateTime now, bool isPremium)
		{
			if (SlotIsEmpty(slotIndex))
			{
				throw new Exception($"Try to reduce Time in chest from non existed slot ");
			}

			var chestDef = _chestModule.GetChestByTag(State.ChestsSlotsInfo[slotIndex].ChestTag);

			return LordaraMathf.Max(
				(int) (chestDef.ImmediatelyOpenCost *
					   LordaraMathf.Clamp(
						   (float) RemainingToOpenTime(slotIndex, now, isPremium).TotalSeconds *
						   1f / chestDef.OpenTimeSeconds, 0, 1))
				, 1);
		}

		private TimeSpan GetAdCoolDownRemaining(DateTime now)
		{
			// A positive result means the cooldown is still running; LastTimeAdWatched starts at
			// 0, so no cooldown applies before the first ad.
			return TimeSpan.FromTicks(State.LastTimeAdWatched + _adCoolDown - now.Ticks);
		}

		public bool AdReduceAvailable(DateTime now)
		{
			return GetAdCoolDownRemaining(now).TotalSeconds <= 0;
		}

		/// <summary>
		/// A chest that has not started returns its whole duration, shortened by the premium factor
		/// when premium applies. An opening chest returns its end time minus now, which can be
		/// negative. Under premium, the share of the duration that the factor removes is also
		/// subtracted, so the premium saving holds during the countdown too.
		/// </summary>
		public TimeSpan RemainingToOpenTime(int slotIndex, DateTime now, bool isPremium)
		{
			if (SlotIsEmpty(slotIndex))
			{
				throw new ArgumentOutOfRangeException(nameof(slotIndex));
			}

			bool isOpening = State.ChestsSlotsInfo[slotIndex].IsOpening;
			var chestDef =
				_chestDefs.Single(c => c.Tag == State.ChestsSlotsInfo[slotIndex].ChestTag);
			int sec = chestDef.OpenTimeSeconds;

			if (!isOpening)
			{
				if (isPremium) {
					sec = (int)(sec * PremiumModule.ChestOpenTimeFactor);
				}
				return TimeSpan.FromSeconds(sec);
			}

			var remainingTime = new DateTime(State.ChestsSlotsInfo[slotIndex].OpenEndTimeStamp) - now;

			if (isPremium)
			{
				remainingTime -= TimeSpan.FromSeconds(sec * (1f - PremiumModule.ChestOpenTimeFactor));
			}

			return remainingTime;
		}

		public bool SlotIsEmpty(int slotIndex)
		{
			return !State.ChestsSlotsInfo[slotIndex].HasChest;
		}

		[SharedCommand]
		internal void DebugOpenChestByTag(string tag)
		{
			// Outside debug builds this command does nothing. In debug it grants rewards for the
			// tag directly, leaving the slots untouched.
			if (!SharedLogicSettings.IsDebug)
			{
				return;
			}

			_chestModule.GiveChestByTag(tag);
		}
	}
}
