using System;
using MessagePack;
using DraviBex.Analytics;
using DraviBex.ServerShared;
using DraviBex.ServerShared.AutoLogic;
using DraviBex.SharedDomain;
using DraviBex.SharedLogicBase;
using DraviBex.Shop;
using ComponentAce.Compression.Libs.zlib;
using DraviBex.Serialization;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
	[MessagePackObject]
	public class PremiumShopState
	{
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
	[MessagePackObject]
	public class PremiumShopModule_ClaimItem
	{
		[Key(1)]
		public string skuId { get; set; }
		[Key(2)]
		public UnityPurchaseReceipt receipt { get; set; }
	}
}
