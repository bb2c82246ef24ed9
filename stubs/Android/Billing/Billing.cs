// Stand-in for the Android platform (Google Play Billing and the Xamarin in-app billing plug-in): nothing is ever purchased here; see README.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.BillingClient.Api
{
	public enum BillingResponseCode { ServiceTimeout = -3, FeatureNotSupported = -2, ServiceDisconnected = -1, Ok = 0, UserCancelled = 1, ServiceUnavailable = 2, BillingUnavailable = 3, ItemUnavailable = 4, DeveloperError = 5, Error = 6, ItemAlreadyOwned = 7, ItemNotOwned = 8 }

	public enum PurchaseState { UnspecifiedState = 0, Purchased = 1, Pending = 2 }

	public class BillingResult : Java.Lang.Object
	{
		internal BillingResult (BillingResponseCode code, string message) { ResponseCode = code; DebugMessage = message; }
		public BillingResponseCode ResponseCode { get; }
		public string DebugMessage { get; }
	}

	public class Purchase : Java.Lang.Object
	{
		internal Purchase (string productId)
		{
			Products = new List<string> { productId };
			PurchaseToken = Guid.NewGuid ().ToString ("N");
			PurchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();
		}
		public IList<string> Products { get; }
		public string PurchaseToken { get; }
		public long PurchaseTime { get; }
		/// <summary>
		/// Every purchase reports Purchased here, while Play Billing can also report Pending or
		/// UnspecifiedState.
		/// </summary>
		public PurchaseState PurchaseState => PurchaseState.Purchased;
		public bool IsAcknowledged { get; internal set; }
	}

	public class ProductDetails : Java.Lang.Object
	{
		readonly IList<SubscriptionOfferDetails> offers;
		internal ProductDetails (string productId, string productType)
		{
			ProductId = productId;
			ProductType = productType;
			// Every product, including a one-time product, gets exactly one offer whose token is
			// the product id plus ":base"; Play Billing returns the offers set up in the store and
			// null for one-time products.
			offers = new List<SubscriptionOfferDetails> { new SubscriptionOfferDetails (productId + ":base") };
		}
		public string ProductId { get; }
		public string ProductType { get; }
		public IList<SubscriptionOfferDetails> GetSubscriptionOfferDetails () => offers;

		public sealed class SubscriptionOfferDetails : Java.Lang.Object
		{
			internal SubscriptionOfferDetails (string offerToken) { OfferToken = offerToken; }
			public string OfferToken { get; }
		}
	}

	public interface IPurchasesUpdatedListener
	{
		void OnPurchasesUpdated (BillingResult billingResult, IList<Purchase> purchases);
	}

	public interface IProductDetailsResponseListener
	{
		void OnProductDetailsResponse (BillingResult billingResult, IList<ProductDetails> productDetailsList);
	}

	public class QueryPurchasesResult : Java.Lang.Object
	{
		internal QueryPurchasesResult (BillingResult result, IList<Purchase> purchases) { Result = result; Purchases = purchases; }
		public BillingResult Result { get; }
		public IList<Purchase> Purchases { get; }
	}

	public sealed class QueryProductDetailsParams : Java.Lang.Object
	{
		internal IList<Product> products;
		public static Builder NewBuilder () => new Builder ();

		public sealed class Builder : Java.Lang.Object
		{
			readonly QueryProductDetailsParams p = new QueryProductDetailsParams ();
			public Builder SetProductList (IList<Product> productList) { p.products = productList; return this; }
			public QueryProductDetailsParams Build () => p;
		}

		public sealed class Product : Java.Lang.Object
		{
			internal string id, type;
			public static Builder NewBuilder () => new Builder ();

			public sealed class Builder : Java.Lang.Object
			{
				readonly Product p = new Product ();
				public Builder SetProductId (string productId) { p.id = productId; return this; }
				public Builder SetProductType (string productType) { p.type = productType; return this; }
				public Product Build () => p;
			}
		}
	}

	public sealed class QueryPurchasesParams : Java.Lang.Object
	{
		internal string type;
		public static Builder NewBuilder () => new Builder ();

		public sealed class Builder : Java.Lang.Object
		{
			readonly QueryPurchasesParams p = new QueryPurchasesParams ();
			public Builder SetProductType (string productType) { p.type = productType; return this; }
			public QueryPurchasesParams Build () => p;
		}
	}

	public sealed class AcknowledgePurchaseParams : Java.Lang.Object
	{
		internal string token;
		public static Builder NewBuilder () => new Builder ();

		public sealed class Builder : Java.Lang.Object
		{
			readonly AcknowledgePurchaseParams p = new AcknowledgePurchaseParams ();
			public Builder SetPurchaseToken (string purchaseToken) { p.token = purchaseToken; return this; }
			public AcknowledgePurchaseParams Build () => p;
		}
	}

	public sealed class BillingFlowParams : Java.Lang.Object
	{
		internal IList<ProductDetailsParams> products;
		public static Builder NewBuilder () => new Builder ();

		public sealed class Builder : Java.Lang.Object
		{
			readonly BillingFlowParams p = new BillingFlowParams ();
			public Builder SetProductDetailsParamsList (IList<ProductDetailsParams> productDetailsParamsList) { p.products = productDetailsParamsList; return this; }
			public BillingFlowParams Build () => p;
		}

		public sealed class ProductDetailsParams : Java.Lang.Object
		{
			internal ProductDetails details;
			internal string offerToken;
			public static Builder NewBuilder () => new Builder ();

			public sealed class Builder : Java.Lang.Object
			{
				readonly ProductDetailsParams p = new ProductDetailsParams ();
				public Builder SetProductDetails (ProductDetails productDetails) { p.details = productDetails; return this; }
				public Builder SetOfferToken (string offerToken) { p.offerToken = offerToken; return this; }
				public ProductDetailsParams Build () => p;
			}
		}
	}

	/// <summary>The Play store: it knows the products asked for, but a purchase flow always ends with the user cancelling,
	/// so nothing is owned unless a test itself calls AddTestPurchase.</summary>
	public class BillingClient : Java.Lang.Object
	{
		static readonly List<Purchase> testPurchases = new List<Purchase> ();
		readonly IPurchasesUpdatedListener listener;

		BillingClient (IPurchasesUpdatedListener listener) { this.listener = listener; }

		/// <summary>For tests only: makes the store report a purchase of the product.</summary>
		public static void AddTestPurchase (string productId) { lock (testPurchases) testPurchases.Add (new Purchase (productId)); }

		public bool IsReady { get; private set; }

		public static Builder NewBuilder (Context context) => new Builder ();

		/// <summary>
		/// Setup always succeeds here and onDisconnected is never invoked, while a Play Billing
		/// connection can fail or be lost.
		/// </summary>
		public void StartConnection (Action<BillingResult> setupFinished, Action onDisconnected)
		{
			UiQueue.Post (() => {
				IsReady = true;
				setupFinished (new BillingResult (BillingResponseCode.Ok, ""));
			});
		}

		public void QueryProductDetails (QueryProductDetailsParams @params, IProductDetailsResponseListener listener)
		{
			// Details come back for every requested id, even an id the store does not know, unlike
			// Play Billing, which returns only configured products.
			var details = @params.products.Select (p => new ProductDetails (p.id, p.type)).ToList ();
			Task.Run (() => listener.OnProductDetailsResponse (Ok (), details));
		}

		public Task<QueryPurchasesResult> QueryPurchasesAsync (QueryPurchasesParams @params)
		{
			// The product type in the params is ignored, so every test purchase comes back
			// whatever type is asked for.
			List<Purchase> owned;
			lock (testPurchases)
				owned = testPurchases.ToList ();
			return Task.FromResult (new QueryPurchasesResult (Ok (), owned));
		}

		public Task<BillingResult> AcknowledgePurchaseAsync (AcknowledgePurchaseParams @params)
		{
			lock (testPurchases) {
				var purchase = testPurchases.FirstOrDefault (p => p.PurchaseToken == @params.token);
				if (purchase == null)
					return Task.FromResult (new BillingResult (BillingResponseCode.ItemNotOwned, "Unknown purchase token"));
				purchase.IsAcknowledged = true;
			}
			return Task.FromResult (Ok ());
		}

		/// <summary>Opens the purchase screen; the user cancels it.</summary>
		public BillingResult LaunchBillingFlow (Activity activity, BillingFlowParams @params)
		{
			if (!IsReady)
				return new BillingResult (BillingResponseCode.ServiceDisconnected, "Not connected");
			UiQueue.Post (() => listener.OnPurchasesUpdated (new BillingResult (BillingResponseCode.UserCancelled, "User canceled"), null));
			return Ok ();
		}

		static BillingResult Ok () => new BillingResult (BillingResponseCode.Ok, "");

		protected override void Dispose (bool disposing) => IsReady = false;

		public static class SkuType
		{
			public const string Subs = "subs";
		}

		public sealed class Builder : Java.Lang.Object
		{
			IPurchasesUpdatedListener listener;
			public Builder SetListener (IPurchasesUpdatedListener listener) { this.listener = listener; return this; }
			/// <summary>
			/// This has no effect here; Play Billing's Build refuses a client on which it was not
			/// called.
			/// </summary>
			public Builder EnablePendingPurchases () => this;
			public BillingClient Build () => new BillingClient (listener ?? throw new ArgumentException ("Please provide a valid listener for purchases updates."));
		}
	}
}

namespace Xamarin.InAppBilling
{
	public enum InAppBillingErrorType { UnknownError, BillingNotSupported, SubscriptionsNotSupported, VerificationError }

	public static class ItemType
	{
		public const string Subscription = "subs";
	}

	public class Product
	{
		public string ProductId { get; set; }
		public string Type { get; set; }
	}

	public class Purchase
	{
		public string ProductId { get; set; }
		public long PurchaseTime { get; set; }
		public int PurchaseState { get; set; }
		public string PurchaseToken { get; set; }
		public string OrderId { get; set; }
	}

	public delegate void OnConnectedDelegate ();
	public delegate void OnDisconnectedDelegate ();
	public delegate void OnInAppBillingErrorDelegate (InAppBillingErrorType error, string message);
	public delegate void OnProductPurchasedDelegate (int response, Purchase purchase, string purchaseData, string purchaseSignature);
	public delegate void OnProductPurchaseErrorDelegate (int responseCode, string sku);
	public delegate void OnPurchaseConsumedDelegate (string token);
	public delegate void OnPurchaseConsumedErrorDelegate (int responseCode, string token);
	public delegate void OnPurchaseFailedValidationDelegate (Purchase purchase, string purchaseData, string purchaseSignature);
	public delegate void OnInvalidOwnedItemsBundleReturnedDelegate (Bundle ownedItems);
	public delegate void OnGetProductsErrorDelegate (int responseCode, Bundle ownedItems);
	public delegate void InAppBillingProcessingErrorDelegate (string message);

	/// <summary>The store's answers: products are known, nothing is owned, and a purchase is cancelled by the user.</summary>
	public class InAppBillingHandler
	{
		const int UserCanceled = 1;
		internal static readonly List<Purchase> testPurchases = new List<Purchase> ();

		public event OnProductPurchasedDelegate OnProductPurchased;
		public event OnProductPurchaseErrorDelegate OnProductPurchasedError;
		public event OnPurchaseConsumedDelegate OnPurchaseConsumed;
		public event OnPurchaseConsumedErrorDelegate OnPurchaseConsumedError;
		public event OnPurchaseFailedValidationDelegate OnPurchaseFailedValidation;
		public event OnInvalidOwnedItemsBundleReturnedDelegate OnInvalidOwnedItemsBundleReturned;
		public event OnGetProductsErrorDelegate OnGetProductsError;
		public event InAppBillingProcessingErrorDelegate InAppBillingProcesingError;

		/// <summary>
		/// Every requested sku comes back as a product, even one the store does not know.
		/// </summary>
		public Task<IList<Product>> QueryInventoryAsync (IList<string> skuList, string itemType)
			=> Task.FromResult<IList<Product>> (skuList.Select (sku => new Product { ProductId = sku, Type = itemType }).ToList ());

		public IList<Purchase> GetPurchases (string itemType)
		{
			// itemType is ignored, so every test purchase added through
			// InAppBillingServiceConnection.AddTestPurchase is returned.
			lock (testPurchases)
				return testPurchases.ToList ();
		}

		public void BuyProduct (Product product) => UiQueue.Post (() => OnProductPurchasedError?.Invoke (UserCanceled, product.ProductId));

		/// <summary>
		/// The activity result is dropped, so no purchase can complete through it.
		/// </summary>
		public void HandleActivityResult (int requestCode, Result resultCode, Intent data) { }
	}

	public class InAppBillingServiceConnection : IDisposable
	{
		/// <summary>
		/// The activity and the public key are not used.
		/// </summary>
		public InAppBillingServiceConnection (Activity activity, string publicKey) { }

		/// <summary>For tests only: makes the store report a purchase of the product.</summary>
		public static void AddTestPurchase (string productId)
		{
			lock (InAppBillingHandler.testPurchases)
				InAppBillingHandler.testPurchases.Add (new Purchase { ProductId = productId, PurchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds (), PurchaseToken = Guid.NewGuid ().ToString ("N") });
		}

		public bool Connected { get; private set; }
		public InAppBillingHandler BillingHandler { get; private set; }
		public event OnConnectedDelegate OnConnected;
		public event OnDisconnectedDelegate OnDisconnected;
		public event OnInAppBillingErrorDelegate OnInAppBillingError;

		public void Connect ()
		{
			UiQueue.Post (() => {
				BillingHandler = new InAppBillingHandler ();
				Connected = true;
				OnConnected?.Invoke ();
			});
		}

		public void Disconnect ()
		{
			Connected = false;
			OnDisconnected?.Invoke ();
		}

		public void Dispose () { }
	}
}

namespace Xamarin.InAppBilling.Utilities { static class NamespaceMarker { } }
