/*
 * Grants a store purchase by SKU. ClaimItem passes the SKU to the subclass's ClaimItemReward and
 * then schedules an item-claimed event with it. The receipt travels with the command, but this
 * code does not read it. The shop state has no fields, and the item and claim definitions are
 * plain serializable records.
 */
using System;
using MessagePack;
using DraviBex.SharedLogicBase;
using DraviBex.Serialization;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
	[MessagePackObject]
	public class PremiumShopState
	{
	}

	/// <summary>Grants store purchases, whose receipts the client has validated.</summary>
	public abstract class PremiumShopModule : SharedLogicModule<PremiumShopState>
	{
		public ScheduledAction<string> OnItemClaimed;

		protected PremiumShopModule()
		{
			OnItemClaimed = new ScheduledAction<string>(ScheduledActionCaller);
		}

		[SharedCommand]
		internal void ClaimItem(string skuId, S.UnityPurchaseReceipt receipt)
		{
			// The subclass reward runs first, so the event is scheduled only if it returns without
			// throwing.
			ClaimItemReward(skuId);
			OnItemClaimed.Schedule(skuId);
		}

		protected abstract void ClaimItemReward(string skuId);
	}

	[Serializable]
	public class PremiumShopClaimDef
	{
		public string Tag;
		public string ChestRewardId;
	}

	[Serializable]
	public class PremiumShopItemDef
	{
		public string Id;
		public string TabId;
		public string Name;
		public string Description;
		public string SkuId;

		public string Icon;

		public string ClaimGroupId;
	}
}

namespace S
{
	/// <summary>What the store hands over for a completed purchase.</summary>
	[MessagePackObject]
	public class UnityPurchaseReceipt
	{
		[Key(0)]
		public string Store { get; set; }
		[Key(1)]
		public string TransactionID { get; set; }
		[Key(2)]
		public string ProductId { get; set; }
		[Key(3)]
		public string Payload { get; set; }
	}

	[MessagePackObject]
	public class PremiumShopModule_ClaimItem
	{
		[Key(1)]
		public string skuId { get; set; }
		/// <summary>
		/// Carries ClaimItem's receipt parameter under key 2, next to the SKU under key 1.
		/// </summary>
		[Key(2)]
		public UnityPurchaseReceipt receipt { get; set; }
	}
}
