/*
 * Holds the player's ingame and real money and named token counts, and applies purchases, rewards
 * and store packs to them. Each add or spend schedules the matching changed event; a failed
 * purchase or conversion spends nothing and schedules OnOutOfMoney with a currency and an amount
 * instead. The static Buy checks all prices before spending any, and ProceedPack routes a store
 * sku by its bank card's money type. Debug commands act only when SharedLogicSettings.IsDebug is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using DraviBex.ConcreteSharedLogic;
using DraviBex.SharedLogicBase;
using DraviBex.Serialization;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
	/// <summary>
	/// One store pack: MoneyType picks which balance Amount goes to; for token packs ItemId names
	/// the token.
	/// </summary>
	[Serializable]
	public class BankCardsDef
	{
		public string Id;
		public MoneyType MoneyType;
		public int Amount;
		public int FreeAmount;
		public string Name;
		public string Icon;
		public string ItemId;
	}

	[MessagePackObject(false)]
	public class MoneyModuleState
	{
		[Key(0)]
		public int Real { get; set; }

		[Key(1)]
		public int Ingame { get; set; }

		/// <summary>
		/// Token id to count; MakeDefaultState creates it empty.
		/// </summary>
		[Key(2)]
		public Dictionary<string, int> Tokens { get; set; }
	}

	public class MoneyModule : SharedLogicModule<MoneyModuleState>
	{
		[GooglePageRef("BankCardsDefs"), Dependency]
		List<BankCardsDef> _bankCards;

		public ScheduledAction OnIngameChanged;
		public ScheduledAction OnRealChanged;
		public ScheduledAction OnTokenChanged;

		public ScheduledAction<MoneyType, int> OnOutOfMoney;
		/// <summary>
		/// Ingame money received per unit of real money in ConvertHardToSoft.
		/// </summary>
		public const int Hard2Soft = 15;

		public MoneyModule()
		{
			OnIngameChanged = new ScheduledAction(ScheduledActionCaller);
			OnRealChanged = new ScheduledAction(ScheduledActionCaller);
			OnOutOfMoney = new ScheduledAction<MoneyType, int>(ScheduledActionCaller);
			OnTokenChanged = new ScheduledAction(ScheduledActionCaller);
		}

		/// <summary>
		/// A new player starts with 100 ingame, 10 real and no tokens.
		/// </summary>
		public override void MakeDefaultState()
		{
			base.MakeDefaultState();

			this.State.Ingame = 100;
			this.State.Real = 10;

			this.State.Tokens = new Dictionary<string, int>();
		}

		//==========================================Soft Money============================================
		public int Ingame { get { return State.Ingame; }}

		/// <summary>
		/// Checks ingame, then real, then tokens; the first shortfall stops further checks and its
		/// currency and missing amount are reported. Prices of zero or less are skipped, and a null
		/// tokensCount means no token price.
		/// </summary>
		public static bool Buy(ScheduledAction onFailedToBuy, MoneyModule moneyModule, int priceIngame, int priceReal, KeyValuePair<string, int>? tokensCount = null)
		{
			var buyAccepted = true;
			var type = MoneyType.Ingame;
			var count = 0;
			if (priceIngame > 0)
			{
				type = MoneyType.Ingame;
				// With 30 ingame and a price of 50, count is 20 and the buy is refused.
				count = priceIngame - moneyModule.Ingame;
				if (count > 0)
				{
					buyAccepted = false;
				}
			}

			if (buyAccepted && priceReal > 0)
			{
				type = MoneyType.Real;
				count = priceReal - moneyModule.Real;
				if (count > 0)
				{
					buyAccepted = false;
				}
			}

			if (buyAccepted && tokensCount != null)
			{
				type = MoneyType.Token;
				count = tokensCount.Value.Value - moneyModule.Tokens(tokensCount.Value.Key);
				if (count > 0)
				{
					buyAccepted = false;
				}
			}

			// Spending happens only after every check passed, so a refused buy changes no balance.
			if (buyAccepted)
			{
				if (priceIngame > 0)
				{
					moneyModule.SpendIngame(priceIngame);
				}

				if (priceReal > 0)
				{
					moneyModule.SpendReal(priceReal);
				}

				if (tokensCount != null)
				{
					moneyModule.SpendTokens(tokensCount.Value.Key, tokensCount.Value.Value);
				}
			}
			else
			{
				// Also schedules the caller's own failure action when one is given.
				moneyModule.OnOutOfMoney.Schedule(type, count);
				if (onFailedToBuy != null)
				{
					onFailedToBuy.Schedule();
				}
			}

			return buyAccepted;
		}

		/// <summary>
		/// Unknown ids read as 0.
		/// </summary>
		public int Tokens(string id)
		{
			return State.Tokens.ContainsKey(id) ? State.Tokens[id] : 0;
		}

		internal void AddIngame(int ingame)
		{
			State.Ingame += ingame;

			OnIngameChanged.Schedule();
		}

		internal void SpendIngame(int ingame)
		{
			State.Ingame -= ingame;

			OnIngameChanged.Schedule();
		}

		internal void SpendTokens(string id, int count)
		{
			State.Tokens[id] -= count;

			OnTokenChanged.Schedule();
		}

		internal void SpendReal(int real)
		{
			State.Real -= real;

			OnRealChanged.Schedule();
		}

		//==========================================Hard Money============================================
		public int Real { get { return State.Real; } }

		internal void AddReal(int real)
		{
			State.Real += real;

			OnRealChanged.Schedule();
		}

		//==========================================Other Tokens============================================
		internal void AddTokens(string id, int count)
		{
			// Creates the entry at 0 first so an unseen token id can be added.
			if (!State.Tokens.ContainsKey(id))
			{
				State.Tokens[id] = 0;
			}
			State.Tokens[id] += count;

			OnTokenChanged.Schedule();
		}

		//================== Commands ========================\\

		[SharedCommand]
		internal bool ConvertHardToSoft(int toConvert)
		{
			// A negative amount is refused without scheduling OnOutOfMoney.
			if (toConvert < 0)
			{
				return false;
			}

			if (this.Real >= toConvert)
			{
				SpendReal(toConvert);
				// Converting 2 real gives 2 * 15 = 30 ingame.
				AddIngame(toConvert*Hard2Soft);

				return true;
			}

			// Reports the full requested amount, not the shortfall.
			OnOutOfMoney.Schedule(MoneyType.Real, toConvert);
			
			return false;
		}

		internal void ProceedPack(string packetId)
		{
			// First throws when the sku has no bank card.
			var pack = _bankCards.First(x => x.Id == packetId);
			switch (pack.MoneyType)
			{
				case MoneyType.Token:
					BuyTokenPack(packetId);
					break;

				case MoneyType.Ingame:
				case MoneyType.Real:
					BuyMoneyPack(packetId);
					break;

				default:
					throw new ArgumentOutOfRangeException(pack.MoneyType.ToString());
			}
		}

		private void BuyTokenPack(string packetId)
		{
			var pack = _bankCards.First(x => x.Id == packetId);
			if (!State.Tokens.ContainsKey(pack.ItemId))
			{
				// The first pack of a token creates its entry with the pack amount.
				State.Tokens.Add(pack.ItemId, pack.Amount);
			}
			else
			{
				State.Tokens[pack.ItemId] += pack.Amount;
			}

			OnTokenChanged.Schedule();
		}

		private void BuyMoneyPack(string packetId)
		{
			// Only Ingame and Real reach here through ProceedPack; other types change nothing.
			var pack = _bankCards.First(x => x.Id == packetId);
			switch (pack.MoneyType)
			{
				case MoneyType.Ingame:
					State.Ingame += pack.Amount;
					OnIngameChanged.Schedule();
					break;
				case MoneyType.Real:
					State.Real += pack.Amount;
					OnRealChanged.Schedule();
					break;
			}
		}

		[SharedCommand]
		internal void DebugAddSoft(int count)
		{
			if (!SharedLogicSettings.IsDebug)
				return;

			AddIngame(count);
		}

		[SharedCommand]
		internal void DebugAddHard(int count)
		{
			if (!SharedLogicSettings.IsDebug)
				return;

			AddReal(count);
		}

		[SharedCommand]
		internal void DebugAddTokens(string id, int count)
		{
			if (!SharedLogicSettings.IsDebug)
				return;

			AddTokens(id, count);
		}
	}
}

namespace S
{
    /// <summary>
    /// Payload for MoneyModule.ConvertHardToSoft; key 1 carries the amount of real money.
    /// </summary>
    [MessagePackObject(false)]
    public class MoneyModule_ConvertHardToSoft
    {
        [Key(1)]
        public int toConvert { get; set; }
    }
}
namespace S
{
    [MessagePackObject(false)]
    public class MoneyModule_DebugAddSoft
    {
        [Key(1)]
        public int count { get; set; }
    }
}
namespace S
{
    [MessagePackObject(false)]
    public class MoneyModule_DebugAddHard
    {
        [Key(1)]
        public int count { get; set; }
    }
}
namespace S
{
    [MessagePackObject(false)]
    public class MoneyModule_DebugAddTokens
    {
        /// <summary>
        /// Keys 1 and 2 carry DebugAddTokens' id and count in parameter order.
        /// </summary>
        [Key(1)]
        public string id { get; set; }

        [Key(2)]
        public int count { get; set; }
    }
}
