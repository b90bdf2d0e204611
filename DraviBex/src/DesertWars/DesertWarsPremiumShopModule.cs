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

		[Dependency]
		private OffersModule _offersModule;

		/// <summary>
		/// Grants the reward for a completed store purchase; which def list holds the sku decides
		/// whether the money, the premium or the offers module handles it.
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
				// Any other sku is an offer's bank id: the offer grants its prizes and ends. BuyOffer
				// throws for a sku of no offer, or of an offer not yet given or already bought.
				this._offersModule.BuyOffer(skuId);
				break;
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
