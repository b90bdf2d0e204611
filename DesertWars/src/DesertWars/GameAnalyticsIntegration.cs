/*
 * Logs a store purchase with the product id, its localized price and currency code, and the screen
 * it came from.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing;

namespace DesertWars
{
    /// <summary>GameAnalytics events: each one is only written as a log line.</summary>
    public static class GameAnalyticsIntegration
    {
        public static void OnInAppPurchase(PurchaseEventArgs args, string screen)
        {
            var product = args.purchasedProduct;
            // The invariant culture keeps the decimal separator a dot whatever the device locale.
            Debug.Log("GameAnalytics: InAppPurchase sku=" + product.definition.id
                + " price=" + product.metadata.localizedPrice.ToString(CultureInfo.InvariantCulture) + " " + product.metadata.isoCurrencyCode
                + " screen=" + screen);
        }
    }
}
