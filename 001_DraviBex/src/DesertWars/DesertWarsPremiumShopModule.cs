using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicBase;
using DraviBex.Serialization;
using UnityDI;

namespace DesertWars
{
	public class DesertWarsPremiumShopModule : PremiumShopModule
	{
		[GooglePageRef("BankCardsDefs"), Dependency]
		private List<BankCardsDef> _bankCards;

		[GooglePageRef("Premium"), Dependency]
		private List<PremiumPackDef> _premiumPacks;

		[Dependency]
		private MoneyModule _moneyModule;

		[Dependency]
		private PremiumModule _premiumModule;

		/// <summary>
		/// Grants the reward for a completed store purchase; which def list holds the sku decides
		/// whether the money or the premium module handles it.
		/// </summary>
		protected override void ClaimItemReward(string skuId)
		{
			switch (this.GetPurchaseType(skuId))
			{

			case PurchaseType.Pack:
				this._moneyModule.ProceedPack(skuId);
				break;

			case PurchaseType.Premium:
				this._premiumModule.OnBuyPremiumPackage(skuId);
				break;

			default:
				// A sku found in neither list throws here instead of granting nothing.
				throw new NotImplementedException(GetPurchaseType(skuId).ToString());
			}
		}

		private PurchaseType GetPurchaseType(string id)
		{
			// Bank cards are checked first, so an id present in both lists counts as a pack.
			if (_bankCards.Any(x => x.Id == id))
			{
				return PurchaseType.Pack;
			}

			if (_premiumPacks.Any(x => x.Id == id))
			{
				return PurchaseType.Premium;
			}

			return PurchaseType.Unknown;
		}

		private enum PurchaseType
		{
			Unknown = 0,
			Pack = 1,
			Premium = 2
		}

	}
}
