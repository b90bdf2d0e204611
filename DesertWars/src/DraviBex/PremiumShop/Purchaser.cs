/*
 * Registers the bank cards and offer bank ids as consumables and the premium packs as
 * subscriptions with Unity IAP, then waits for the store's IStoreListener callbacks. OnInitialized
 * keeps the controller, which IsInitialized, GetPriceString and BuyProductID all need, and
 * rebuilds the list of validated subscriptions. ProcessPurchase validates the receipt, stores it
 * in _receipt, and only then calls AddPurchasedItemById, which reads that field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using DraviBex.SharedLogic;
using DraviBex.SharedLogicClient;
using UnityDI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace DraviBex.PremiumShop
{
	/// <summary>
	/// The client's side of the store: lists the bank, premium and offer products, starts purchases,
	/// and hands a completed purchase to the shared logic only when its receipt validates against the
	/// app's licence key.
	/// </summary>
	public class Purchaser : MonoBehaviour, IStoreListener
	{
		private const string UnknownPrice = "- -";

		[Dependency] private Definitions _definitions;

		private IStoreController _controller;
		/// <summary>
		/// Set by ProcessPurchase just before AddPurchasedItemById runs; overrides of the claim
		/// step read it from here.
		/// </summary>
		private S.UnityPurchaseReceipt _receipt;
		private readonly List<SubscriptionInfo> _subscriptions = new List<SubscriptionInfo>();

		public event Action OnProductsLoaded;

		/// <summary>The subscriptions whose receipts validate.</summary>
		protected IEnumerable<SubscriptionInfo> subscriptions => _subscriptions;

		private void Start()
		{
			if (_definitions == null)
			{
				// The dependencies are injected here if nothing injected them before Start.
				ContainerHolder.Container.BuildUp(this);
			}
			if (_definitions == null)
			{
				Debug.LogError("Purchaser: no definitions, the store is not initialised");
				return;
			}
			var builder = ConfigurationBuilder.Instance();
			foreach (var def in _definitions.BankCardsDefs)
			{
				builder.AddProduct(def.Id, ProductType.Consumable);
			}
			foreach (var def in _definitions.PremiumPackDefs)
			{
				builder.AddProduct(def.Id, ProductType.Subscription);
			}
			foreach (var def in _definitions.OfferDefs)
			{
				// An offer with no bank id has no store product and is skipped.
				if (!string.IsNullOrEmpty(def.BankId))
				{
					builder.AddProduct(def.BankId, ProductType.Consumable);
				}
			}
			// The result comes later, through OnInitialized or OnInitializeFailed; until then
			// _controller is null and purchases are refused.
			UnityPurchasing.Initialize(this, builder);
		}

		public bool IsInitialized()
		{
			return _controller != null;
		}

		/// <summary>"amount currency", the amount scaled by multiplier; "- -" while the price is unknown.</summary>
		public string GetPriceString(string id, decimal multiplier = 1)
		{
			var product = _controller != null ? _controller.products.WithID(id) : null;
			if (product == null || product.metadata == null)
			{
				return UnknownPrice;
			}
			// Math.Round uses banker's rounding, so 4.99 × 3 gives "14.97 USD", and an exact
			// midpoint such as 1.125 becomes 1.12.
			decimal amount = Math.Round(product.metadata.localizedPrice * multiplier, 2);
			return amount.ToString("0.00", CultureInfo.InvariantCulture) + " " + product.metadata.isoCurrencyCode;
		}

		public void BuyProductID(string productId)
		{
			if (!IsInitialized())
			{
				Debug.Log("Purchaser: the store is not initialised, cannot buy " + productId);
				return;
			}
			var product = _controller.products.WithID(productId);
			if (product == null || !product.availableToPurchase)
			{
				Debug.Log("Purchaser: product not available: " + productId);
				return;
			}
			Debug.Log("Purchaser: buying " + productId);
			_controller.InitiatePurchase(product);
		}

		/// <summary>
		/// Subclasses return the licence key as a Base64 string; DecodeKey turns it into the bytes
		/// the validator takes.
		/// </summary>
		protected virtual string GooglePublicLicenseKey()
		{
			return null;
		}

		/// <summary>Claims the item in the shared logic, with the store's validated receipt.</summary>
		protected virtual void AddPurchasedItemById(string sku, PurchaseEventArgs args)
		{
			SharedLogicCommand.PremiumShopModule.ClaimItem(sku, _receipt);
		}

		public void OnInitialized(IStoreController controller)
		{
			_controller = controller;
			UpdateSubscriptions();
			if (OnProductsLoaded != null)
			{
				OnProductsLoaded();
			}
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.Log("Purchaser: store initialisation failed: " + error);
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			string sku = e.purchasedProduct.definition.id;
			_receipt = ValidatedReceipt(e.purchasedProduct);
			if (_receipt == null)
			{
				Debug.Log("Purchaser: the receipt of " + sku + " did not validate, nothing is given");
				// Complete is returned for a receipt that fails validation as well, so the store
				// finishes the transaction without anything being claimed.
				return PurchaseProcessingResult.Complete;
			}
			// The list is rebuilt before the claim, so a newly bought subscription is already in
			// it.
			UpdateSubscriptions();
			AddPurchasedItemById(sku, e);
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			Debug.Log("Purchaser: purchase of " + (product != null ? product.definition.id : null) + " failed: " + reason);
		}

		private void UpdateSubscriptions()
		{
			_subscriptions.Clear();
			foreach (var product in _controller.products.all)
			{
				if (product.definition.type == ProductType.Subscription && ValidatedReceipt(product) != null)
				{
					// No introductory-price data is passed to the subscription manager.
					_subscriptions.Add(new SubscriptionManager(product, null).getSubscriptionInfo());
				}
			}
		}

		// The receipt as the shared logic takes it, or null unless the store's receipt validates for this product.
		private S.UnityPurchaseReceipt ValidatedReceipt(Product product)
		{
			if (product == null || !product.hasReceipt)
			{
				return null;
			}
			try
			{
				var validator = new CrossPlatformValidator(DecodeKey(GooglePublicLicenseKey()));
				// A receipt can validate for several products; only the one whose id matches this
				// product produces a result.
				foreach (var valid in validator.Validate(product.receipt))
				{
					if (valid.productID != product.definition.id)
					{
						continue;
					}
					// The product's receipt is a JSON document with Store and Payload fields,
					// which the shared logic receives unchanged.
					using (var unified = JsonDocument.Parse(product.receipt))
					{
						return new S.UnityPurchaseReceipt
						{
							Store = unified.RootElement.GetProperty("Store").GetString(),
							TransactionID = valid.transactionID,
							ProductId = valid.productID,
							Payload = unified.RootElement.GetProperty("Payload").GetString()
						};
					}
				}
			}
			catch (IAPSecurityException e)
			{
				Debug.Log("Purchaser: invalid receipt for " + product.definition.id + ": " + e.Message);
			}
			return null;
		}

		private static byte[] DecodeKey(string key)
		{
			try
			{
				return Convert.FromBase64String(key ?? "");
			}
			catch (FormatException)
			{
				// A key that is not Base64 yields null instead of an exception.
				return null;
			}
		}
	}
}
