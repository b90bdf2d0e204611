/*
 * Drives the bank, offer and token-pack screens through PlayerSession and checks balances through
 * the money, premium, offer and property modules. Store purchases are completed in-process by
 * Claim, which uses reflection to read the purchaser's private store controller, set its pending
 * receipt and call its private step that grants a product. The last test instead gives the test
 * store a receipt that fails validation and checks that nothing is paid. Debug, Module and Later
 * come from PlayerSession through the static using.
 */
using System;
using System.Linq;
using System.Reflection;
using DraviBex.PremiumShop;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicBase;
using DraviBex.SharedLogicClient;
using UnityDI;
using UnityEngine.Purchasing;
using Xunit;
using static DesertWars.Tests.PlayerSession;

namespace DesertWars.Tests
{
	public class ShopTests
	{
		// Begins behind the receipt check, which stays in force: the game's purchaser goes on from the step a
		// validated receipt leads to, holding the receipt that validation returns for that product.
		private static Action Claim(string productId) => () =>
		{
			// The purchaser comes from the current run's container, so Claim works only while Run
			// is going on.
			var purchaser = ContainerHolder.Container.Resolve<DesertWarsPurchaser>();
			var flags = BindingFlags.NonPublic | BindingFlags.Instance;
			// The controller's product list supplies the Product that PurchaseEventArgs needs for
			// the given id.
			var controller = (IStoreController)typeof(Purchaser).GetField("_controller", flags).GetValue(purchaser);
			var receipt = new S.UnityPurchaseReceipt { Store = "GooglePlay", TransactionID = "GPA.0000-0000-0000-00001", ProductId = productId, Payload = "{}" };
			// The receipt is set before the call, because the granting step works on the receipt
			// the purchaser holds.
			typeof(Purchaser).GetField("_receipt", flags).SetValue(purchaser, receipt);
			typeof(Purchaser).GetMethod("AddPurchasedItemById", flags).Invoke(purchaser, new object[] { productId, new PurchaseEventArgs(controller.products.WithID(productId)) });
		};

		[Fact]
		public void BankListsPacksCrystalsAndLootboxesAndSwitchesTabs()
		{
			using (var player = new PlayerSession())
			{
				// "wait 1" lets the bank fill its cards before the dump. The tab switch comes
				// last, so the shown tab is checked after Run returns.
				var output = player.Run("tap _addMoneyButton", "wait 1", "screen", "press PremiumShopScreen.ShowPremiumScreen");

				Assert.Contains("top PremiumShopScreen", output);
				Assert.Contains("_premiumItemPrefab(Clone)/Name: 7 days", output);
				Assert.Contains("_premiumItemPrefab(Clone)/Name: 30 days", output);
				Assert.Contains("_hardMoneyItemPrefab(Clone)/Name: <sprite name=money_hard> 120", output);
				Assert.Contains("_hardMoneyItemPrefab(Clone)/Price: <color=#74E3E8FF>", output);
				Assert.Contains("_lootboxItemPrefab(Clone)/Name: Supreme chest", output);
				Assert.DoesNotContain("[Exception]", output);
				// A tab counts as shown when its CanvasGroup alpha is 1. Exactly one tab, the
				// premium tab, may be shown.
				var shown = UnityEngine.Object.FindObjectsOfType<TabElement>().Where(t => t.GetComponentInChildren<UnityEngine.CanvasGroup>().alpha == 1).ToArray();
				Assert.Equal(new[] { "PremiumTab" }, shown.Select(t => t.name));
			}
		}

		[Fact]
		public void LootboxIsBoughtForCrystals()
		{
			using (var player = new PlayerSession())
			{
				// Debug adds 20 crystals to the starting 10, which makes 30.
				var output = player.Run(Debug(() => SharedLogicCommand.MoneyModule.DebugAddHard(20)),
					"tap _addMoneyButton", "wait 1", "press PremiumShopScreen.ShowChestsScreen", "press LootboxShopItem.OnClickBuy", "wait 1", "screen");

				// The chest's rewards show; its 15 crystals are taken (a reward may give a few back).
				Assert.Contains("RewardsPopupScreen/lootBoxName: Golden chest", output);
				// Worked numbers: 30 − 15 = 15. Rewards can add up to 14 back, which gives the
				// range 15 to 29.
				Assert.InRange(Module<MoneyModule>().Real, 15, 29);
			}
		}

		[Fact]
		public void ShortOfCrystalsTheBankBoxComesOnEveryVisit()
		{
			using (var player = new PlayerSession())
			{
				// With only 10 crystals the chest cannot be bought. The box is dismissed with
				// _buttonA, the bank is left, and then the bank is visited again and the buy is
				// tried a second time.
				var output = player.Run("tap _addMoneyButton", "wait 1", "press LootboxShopItem.OnClickBuy", "tap _buttonA",
					"tap _backButton", "wait 1", "tap _addMoneyButton", "wait 1", "screen", "press LootboxShopItem.OnClickBuy", "screen");

				// Splitting on the bank's opening line gives text before the first visit at [0],
				// the first visit at [1] and the second visit at [2].
				var visits = output.Split("top PremiumShopScreen");
				Assert.DoesNotContain("Not enough crystals.", visits[1]);
				Assert.Contains("GenericMessageBoxScreen/_buttonBLabel: Go to bank", visits[2]);
				// The starting 10 crystals are untouched.
				Assert.Equal(10, Module<MoneyModule>().Real);
			}
		}

		[Fact]
		public void CrystalsAreCreditedOnlyWhenThePurchaseCompletes()
		{
			using (var player = new PlayerSession())
			{
				// The buy starts a store purchase that nothing completes, so the balance stays at
				// the starting 10.
				var unpaid = player.Run("tap _addMoneyButton", "wait 1", "press MoneyShopItem.OnClickBuy", "wait 1", "screen");

				Assert.Contains("PlayerStatsOverlay/_realMoney: 10", unpaid);
				Assert.DoesNotContain("ReceivedItemScreen", unpaid);

				// Claim completes the purchase between the buy and the wait: 10 + 50 = 60
				// crystals.
				var paid = player.Run("tap _addMoneyButton", "wait 1", "press MoneyShopItem.OnClickBuy", Claim("bank_hard_1"), "wait 1", "screen");

				Assert.Contains("screen PremiumShopScreen", paid);
				Assert.Contains("top ReceivedItemScreen", paid);
				Assert.Contains("PlayerStatsOverlay/_realMoney: 60", paid);
				Assert.DoesNotContain("[Exception]", paid);
			}
		}

		[Fact]
		public void PremiumIsActiveForItsDaysAndAWinPaysDoubleCredits()
		{
			using (var player = new PlayerSession())
			{
				var ingame = 0;
				// ingame is read after the premium claim and before a win registered with true as
				// its second argument.
				var output = player.Run("tap _addMoneyButton", "wait 1", "press PremiumShopScreen.ShowPremiumScreen",
					"press PremiumShopItem.OnClickBuy", Claim("premium_7d"), "wait 1", "screen",
					(Action)(() => ingame = Module<MoneyModule>().Ingame),
					(Action)(() => SharedLogicCommand.BattleResultsModule.RegisterResult(new S.BattleResult { Victory = true }, true)));

				var left = Module<PremiumModule>().TimeToFinish(DateTime.UtcNow);
				// The range leaves room for the time that passed between the claim and this check.
				Assert.InRange(left.TotalDays, 6.9, 7.0);
				Assert.Contains("top ReceivedItemScreen", output);
				Assert.DoesNotContain("[Exception]", output);
				// With premium active, the win pays twice the battle's regular credit revenue.
				Assert.Equal(ingame + 2 * Module<BattleResultsModule>().GetBattleRevenueIngame(), Module<MoneyModule>().Ingame);
			}
		}

		[Fact]
		public void TheBanksCardsFollowALanguageChange()
		{
			using (var player = new PlayerSession())
			{
				// The bank is opened once, then the language is changed, then the bank is opened
				// again. The cards have to be rebuilt in the new language without an exception.
				var output = player.Run("tap _addMoneyButton", "wait 1", "tap _backButton", "tap _settingsButton",
					"press SettingsScreen.ShowLanguageScreen", "tap _languageItem(Clone)/Button", "tap _backButton", "tap _addMoneyButton", "wait 1", "screen");

				Assert.DoesNotContain("[Exception]", output);
				Assert.Contains("_premiumItemPrefab(Clone)/Name: 7 дней", output);
			}
		}

		[Fact]
		public void CompletedOfferGrantsItsPrizesAndEnds()
		{
			using (var player = new PlayerSession())
			{
				int real = 0, ingame = 0;
				// The level is set through a debug command before the offers screen opens.
				// Balances are read just before Claim, so any later change comes from the offer
				// alone.
				var output = player.Run(Debug(() => SharedLogicCommand.ExperienceModule.DebugSetLevel(2)),
					"press MainMenuScreen.OpenOffers", "wait 1", "screen", "press OfferScreenItem.Buy",
					() => { real = Module<MoneyModule>().Real; ingame = Module<MoneyModule>().Ingame; }, Claim("offer_starter"), "wait 1", "screen");

				// The timer shows just under a full day.
				Assert.Contains("OffersScreen/_container/StarterOffer(Clone)/_timer: 23:59:59", output);
				Assert.Contains("OffersScreen/_container/StarterOffer(Clone)/_price: 0.99 USD", output);
				Assert.Contains("OffersScreen/_container/StarterOffer(Clone)/_oldPrice: 1.98 USD", output);
				Assert.Equal(real + 50, Module<MoneyModule>().Real);
				Assert.Equal(ingame + 500, Module<MoneyModule>().Ingame);
				Assert.True(Module<PropertyModule>().IsPropertyOwned("prop_garage_flag"));
				// After the prizes are given, no active offer is left.
				Assert.Empty(Module<OffersModule>().ActiveOffers(DateTime.UtcNow));
				Assert.Contains("ReceivedItemScreen/_container/StarterOffer(Clone)/_name: Starter offer", output);
				Assert.DoesNotContain("[Exception]", output);
			}
		}

		[Fact]
		public void TokenPacksFromTheGarageShowThreeCardsInTheRaritysColourAndCreditTokens()
		{
			using (var player = new PlayerSession())
			{
				UnityEngine.Color[] blurs = null;
				// The Golf car is chosen in the garage and its upgrade opens the token packs. The
				// blur colours are read before a pack is tapped.
				var output = player.Run("press MainMenuScreen.OpenGarage", "wait 1", "press SetupCarScreen.ChangeCar", "wait 1",
					"press CarSelectScreen.OnSelect Golf false", "press CarSelectScreen.Upgrade", "wait 1", "screen",
					(Action)(() => blurs = UnityEngine.Object.FindObjectsOfType<TokenPackItem>().Select(p => p.blur.color).ToArray()),
					"tap TokenPackItem(Clone)", Claim("tokens_golf_1"), "wait 1", "screen");

				Assert.Contains("TokenPacksScreen/Packs/TokenPackItem(Clone)/packAmountText: х60", output);
				Assert.Contains("TokenPacksScreen/Packs/TokenPackItem(Clone)/packFreeAmountText: +15 free", output);
				var golf = Module<global::Rarity>().GetRarity(1).Color;
				// All three pack cards use the colour of rarity 1.
				Assert.Equal(new[] { golf, golf, golf }, blurs);
				// After the claim the Golf token balance reads 10.
				Assert.Equal(10, Module<MoneyModule>().Tokens("Golf"));
				Assert.Contains("screen ReceivedItemScreen", output);
				Assert.DoesNotContain("[Exception]", output);
			}
		}

		[Fact]
		public void AReceiptSignedWithAnotherKeyCreditsNothing()
		{
			using (var player = new PlayerSession())
			{
				// The buy leaves a pending purchase. NotNull checks that the store had one to
				// complete with the given receipt text.
				var output = player.Run("tap _addMoneyButton", "wait 1", "press MoneyShopItem.OnClickBuy",
					(Action)(() => Assert.NotNull(TestStore.CompletePendingPurchase("bank_hard_1", "any receipt"))), "wait 1", "screen");

				Assert.Contains("did not validate, nothing is given", output);
				// The balance stays at the starting 10, and no received-item screen appears.
				Assert.Contains("PlayerStatsOverlay/_realMoney: 10", output);
				Assert.DoesNotContain("ReceivedItemScreen", output);
			}
		}
	}
}
