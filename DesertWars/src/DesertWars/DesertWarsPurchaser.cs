/*
 * Extends Purchaser for this game. It reports unexpired store subscriptions, supplies the Google
 * license key from config, and after a purchase is credited it sends analytics and shows what was
 * received. The sku to show arrives through OnItemClaimed, which is subscribed in Awake.
 * AddPurchasedItemById clears it, lets the base class credit the purchase, and shows a
 * ReceivedItemScreen only if a claim was recorded by the time the base call returns. A
 * first-purchase event is sent once per device, guarded by a PlayerPrefs flag.
 */
namespace DesertWars
{
    using UnityEngine;
    using UnityEngine.Purchasing;
    using DraviBex.PremiumShop;
    using DraviBex.SharedLogic.Modules;
    using DraviBex.UI;

    public class DesertWarsPurchaser : Purchaser
    {
        [UnityDI.Dependency] private PremiumModule _premiumModule;
        [UnityDI.Dependency] private DesertWarsPremiumShopModule _premiumShopModule;
        [UnityDI.Dependency] private MoneyModule _moneyModule;
        [UnityDI.Dependency] private BattleResultsModule _battleResultsModule;
        [UnityDI.Dependency] private Gui _gui;
        [UnityDI.Dependency] private DesertWarsConfig _config;
        [UnityDI.Dependency] private DraviBex.SharedLogic.Definitions _definitions;

        // The sku that the last purchase credited, shown once the purchase is recorded.
        private string _claimedSkuId;

        void Awake()
        {
            UnityDI.ContainerHolder.Container.BuildUp(this);
            _premiumShopModule.OnItemClaimed.Subscribe(skuId => _claimedSkuId = skuId);
        }

		public bool IsAnySubscriptionActive()
        {
            foreach (SubscriptionInfo item in subscriptions)
            {
                // Only Result.False counts as active; an expired or unsupported result does not.
                if (item.isExpired() == Result.False)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the first unexpired subscription, or null when there is none.
        /// </summary>
        public SubscriptionInfo GetActiveSubscriptionInfo()
        {
            foreach (SubscriptionInfo item in subscriptions)
            {
                if (item.isExpired() == Result.False)
                {
                    return item;
                }
            }
            return null;
        }
        protected override string GooglePublicLicenseKey()
        {
            return this._config.GooglePublicKey;
        }

        public static string GetProductFamilyFromProductId(string productId)
        {
            // The checks are case-sensitive and run in order, so an id containing both "crystal"
            // and "pack" counts as Crystals.
            if (productId.Contains("crystal"))
                return "Crystals";
            if (productId.Contains("pack"))
                return "Tokens";
            if (productId.Contains("premium"))
                return "Premium";
            return "Unknown";
        }

        protected override void AddPurchasedItemById(string skuId, PurchaseEventArgs args)
        {
            // Cleared first so a claim left over from an earlier purchase is not shown for this
            // one.
            _claimedSkuId = null;
            base.AddPurchasedItemById(skuId, args);
            // The screen or dialog on top is sent to analytics as the place where the purchase
            // happened, with a dialog taking precedence.
            string name = this._gui.TopScreen.name;
            if (this._gui.TopDialog != null)
                name = this._gui.TopDialog.name;
            // GetInt returns 0 for a missing key, so the first purchase on a device sends the
            // event before the flag is set to 1.
            if (PlayerPrefs.GetInt("FirstPurchse") == 0)
            {
                GameStatistics.OnFirstPurchase(skuId,
                    args.purchasedProduct.metadata.localizedPrice,
                    args.purchasedProduct.metadata.isoCurrencyCode,
                    GetProductFamilyFromProductId(skuId),
                    name,
                    this._moneyModule.Ingame,
                    this._moneyModule.Real,
                    this._battleResultsModule.RecentWinRate,
                    SessionStatistics.SessionNumber);
                PlayerPrefs.SetInt("FirstPurchse", 1);
            }
            GameAnalyticsIntegration.OnInAppPurchase(args, name);
            if (_claimedSkuId != null)
                ShowReceivedItem(_claimedSkuId);
        }

        /// <summary>
        /// Shows what a credited purchase brought: a premium pack, an offer, or a bank card.
        /// </summary>
        private void ShowReceivedItem(string skuId)
        {
            var screen = this._gui.Show<ReceivedItemScreen>(GuiScreenType.Dialog);
            // Premium packs are matched first, then offers by BankId; any other sku is shown as a
            // money packet.
            if (this._definitions.PremiumPackDefDict.ContainsKey(skuId))
                screen.AddPremiumPacket(skuId);
            else if (this._definitions.OfferDefs.Exists(x => x.BankId == skuId))
                screen.AddOffer(skuId);
            else
                screen.AddMoneyPacket(skuId);
        }
    }
}
