// Stand-in for Unity IAP (UnityEngine.Purchasing and .Security): a store that lists the products it is given
// with made-up prices and answers unpaid. A purchase stays pending; only a test's own call (TestStore) completes it.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine.Purchasing.Security;

[assembly: InternalsVisibleTo("DesertWars.Tests")]

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// Initialize turns the builder's product list, with repeated ids dropped, into one
	/// StoreController per call, records it in TestStore.Controllers and calls OnInitialized before
	/// returning. InitiatePurchase only queues the product; TestStore.CompletePendingPurchase
	/// searches the newest controller first, sets the receipt and calls ProcessPurchase.
	/// CrossPlatformValidator checks an HMAC-SHA256 of the receipt's json, keyed with the given
	/// bytes, where Unity checks Google's RSA signature with the licence key.
	/// </summary>
	public enum ProductType
	{
		Consumable,
		Subscription
	}

	public enum InitializationFailureReason
	{
		NoProductsAvailable
	}

	public enum PurchaseFailureReason
	{
		ProductUnavailable
	}

	public enum PurchaseProcessingResult
	{
		Complete
	}

	public enum Result
	{
		True,
		False
	}

	public class ProductDefinition
	{
		public string id { get; }
		public ProductType type { get; }

		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		public decimal localizedPrice { get; }
		public string isoCurrencyCode { get; }

		public ProductMetadata(decimal localizedPrice, string isoCurrencyCode)
		{
			this.localizedPrice = localizedPrice;
			this.isoCurrencyCode = isoCurrencyCode;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		/// <summary>
		/// Always true here, unlike Unity, where it depends on what the store reported for the
		/// product.
		/// </summary>
		public bool availableToPurchase => true;
		public bool hasReceipt => receipt != null;
		public string receipt { get; internal set; }

		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
		}
	}

	public class ProductCollection
	{
		private readonly List<Product> _all;

		internal ProductCollection(List<Product> all)
		{
			_all = all;
		}

		public Product[] all => _all.ToArray();

		public Product WithID(string id) => _all.Find(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }

		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance() => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (Products.Find(p => p.id == id) == null)
			{
				Products.Add(new ProductDefinition(id, type));
			}
			return this;
		}
	}

	public static class UnityPurchasing
	{
		// Answers at once: every product given is listed, with a made-up price and no receipt.
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.Products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			var products = new List<Product>();
			foreach (var definition in builder.Products)
			{
				products.Add(new Product(definition, new ProductMetadata(MadeUpPrice(definition.id), "USD")));
			}
			var controller = new StoreController(listener, new ProductCollection(products));
			TestStore.Controllers.Add(controller);
			listener.OnInitialized(controller);
		}

		private static readonly decimal[] PriceTiers = { 0.99m, 1.99m, 4.99m, 9.99m, 19.99m, 49.99m };

		/// <summary>
		/// The id's character codes are summed and taken modulo the six tiers: "ab" gives 97 + 98 =
		/// 195, and 195 % 6 = 3, so 9.99, always in USD.
		/// </summary>
		private static decimal MadeUpPrice(string id)
		{
			int sum = 0;
			foreach (char c in id)
			{
				sum += c;
			}
			return PriceTiers[sum % PriceTiers.Length];
		}
	}

	internal sealed class StoreController : IStoreController
	{
		internal readonly IStoreListener Listener;
		internal readonly List<Product> Pending = new List<Product>();

		internal StoreController(IStoreListener listener, ProductCollection products)
		{
			Listener = listener;
			this.products = products;
		}

		public ProductCollection products { get; }

		// Nobody pays here: the purchase waits for a payment that never comes.
		public void InitiatePurchase(Product product)
		{
			if (product == null || products.WithID(product.definition.id) != product)
			{
				Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
				return;
			}
			if (!Pending.Contains(product))
			{
				Pending.Add(product);
			}
		}
	}

	public class SubscriptionInfo
	{
		private readonly string _productId;
		private readonly bool _active;

		internal SubscriptionInfo(string productId, bool active)
		{
			_productId = productId;
			_active = active;
		}

		public string getProductId() => _productId;

		public Result isExpired() => _active ? Result.False : Result.True;
	}

	public class SubscriptionManager
	{
		private readonly Product _product;

		/// <summary>
		/// introJson is ignored and no receipt is parsed, unlike Unity, where the subscription
		/// state comes from the receipt's contents.
		/// </summary>
		public SubscriptionManager(Product product, string introJson)
		{
			_product = product;
		}

		// A subscription is active while its product holds a receipt.
		public SubscriptionInfo getSubscriptionInfo() => new SubscriptionInfo(_product.definition.id, _product.hasReceipt);
	}

	// Test-only: not visible to the game or the Player (internal, seen by DesertWars.Tests alone).
	internal static class TestStore
	{
		internal static readonly List<StoreController> Controllers = new List<StoreController>();

		// Pays for the pending purchase of that product: the store hands the listener the given receipt.
		// Returns what the listener answered, or null when no such purchase is pending.
		internal static PurchaseProcessingResult? CompletePendingPurchase(string productId, string receipt)
		{
			var controller = Find(productId);
			if (controller == null)
			{
				return null;
			}
			var product = controller.products.WithID(productId);
			controller.Pending.Remove(product);
			product.receipt = receipt;
			return controller.Listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		private static StoreController Find(string productId)
		{
			for (int i = Controllers.Count - 1; i >= 0; i--)
			{
				if (Controllers[i].Pending.Exists(p => p.definition.id == productId))
				{
					return Controllers[i];
				}
			}
			return null;
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	public interface IPurchaseReceipt
	{
		string productID { get; }
		string transactionID { get; }
	}

	public class GooglePlayReceipt : IPurchaseReceipt
	{
		public string productID { get; }
		public string transactionID { get; }

		internal GooglePlayReceipt(string productID, string transactionID)
		{
			this.productID = productID;
			this.transactionID = transactionID;
		}
	}

	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message)
		{
		}
	}

	public class InvalidPublicKeyException : IAPSecurityException
	{
		public InvalidPublicKeyException() : base("The public key is not valid")
		{
		}
	}

	public class InvalidSignatureException : IAPSecurityException
	{
		public InvalidSignatureException() : base("The receipt signature does not match")
		{
		}
	}

	public class InvalidReceiptDataException : IAPSecurityException
	{
		public InvalidReceiptDataException() : base("The receipt cannot be read")
		{
		}
	}

	public class CrossPlatformValidator
	{
		private readonly byte[] _googlePublicKey;

		// The key is the app's Google Play licence key (base64); a key that does not decode validates nothing.
		public CrossPlatformValidator(byte[] googlePublicKey)
		{
			_googlePublicKey = googlePublicKey;
		}

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			if (_googlePublicKey == null || _googlePublicKey.Length < 16)
			{
				throw new InvalidPublicKeyException();
			}
			string json;
			string signature;
			try
			{
				using (var receipt = JsonDocument.Parse(unityIAPReceipt))
				using (var payload = JsonDocument.Parse(receipt.RootElement.GetProperty("Payload").GetString()))
				{
					json = payload.RootElement.GetProperty("json").GetString();
					signature = payload.RootElement.GetProperty("signature").GetString();
				}
			}
			catch (Exception)
			{
				throw new InvalidReceiptDataException();
			}
			using (var hmac = new HMACSHA256(_googlePublicKey))
			{
				if (string.IsNullOrEmpty(signature) || signature != Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(json))))
				{
					throw new InvalidSignatureException();
				}
			}
			using (var data = JsonDocument.Parse(json))
			{
				return new IPurchaseReceipt[]
				{
					new GooglePlayReceipt(data.RootElement.GetProperty("productId").GetString(), data.RootElement.GetProperty("orderId").GetString())
				};
			}
		}
	}
}
