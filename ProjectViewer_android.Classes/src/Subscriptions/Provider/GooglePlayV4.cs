using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.BillingClient.Api;
using Android.Content;
using Android.Widget;
using static ProjectViewer_android.AppActivity;
using ValdeTra.src.support.Tracking;

namespace ProjectViewer_android.Classes.Subscriptions.Provider
{   
    /// <summary>
    /// Handles a GooglePlay subscription
    /// </summary>
    public class GooglePlayV4 : IProvider
    {
        private BillingClient _billingClient;

        private const string AdvancedViewerSubscriptionString = "advanced_viewer";
        private const string CompleteEditorSubscriptionString = "complete_editor";

        private ProductDetails _advancedViewOnlySubscriptionProductDetails;
        private ProductDetails _completeEditorSubscriptionProductDetails;

        private Subscription _currentActiveSubscription;

        private Action<Subscription> _onReceivedActiveSubscription;
        private Action<Subscription> _onPurchaseCompleted;

        private ProductDetailsResponseListener _productDetailsResponseListener;
        private PurchasesUpdatedListener _purchasesUpdatedListener;

        private bool _availableSubsFetched;

        public void Initialize(Action<Subscription> onReceivedActiveSubscription, Action<Subscription> onPurchaseCompleted)
        {
            if (_productDetailsResponseListener == null)
                _productDetailsResponseListener = new ProductDetailsResponseListener(this);
            _onReceivedActiveSubscription = onReceivedActiveSubscription;
            _onPurchaseCompleted = onPurchaseCompleted;
            InitBillingClient();
        }

        void InitBillingClient()
        {
            if (_purchasesUpdatedListener == null)
                _purchasesUpdatedListener = new PurchasesUpdatedListener(this);
            _billingClient = BillingClient.NewBuilder(AppActivity.GlobalContext)
                .SetListener(_purchasesUpdatedListener)
                .EnablePendingPurchases()
                .Build();
            ConnectBillingClient();
        }

        void ConnectBillingClient()
        {
            _availableSubsFetched = false;
            _billingClient.StartConnection(BillingClient_Connect_SetupFinished, BillingClient_Connect_OnDisconnected);
        }

        void BillingClient_Connect_SetupFinished(BillingResult result)
        {
            DebugLog($"[DEBUG] Google Play setup finished ({result.ResponseCode.ToString()})");

            // The BillingClient is ready. You can query purchases here.
            if (result.ResponseCode == BillingResponseCode.Ok)
            {
                GetAvailableSubs();
            }
            else
            {
                DebugLog($"[DEBUG] Google Play error: {result.DebugMessage}");
            }
        }

        void BillingClient_Connect_OnDisconnected()
        {
            DebugLog("[DEBUG] Disconnected from Google Play");
        }

        void GetAvailableSubs()
        {
            if (!IsConnected())
                return;

            var productList = new List<QueryProductDetailsParams.Product>();

            if (AppActivity.IsProjectViewer)
            {
                QueryProductDetailsParams.Product product = QueryProductDetailsParams.Product.NewBuilder()
                .SetProductId(AdvancedViewerSubscriptionString)
                .SetProductType(BillingClient.SkuType.Subs)
                .Build();
                productList.Add(product);
            }

            QueryProductDetailsParams.Product product1 = QueryProductDetailsParams.Product.NewBuilder()
                .SetProductId(CompleteEditorSubscriptionString)
                .SetProductType(BillingClient.SkuType.Subs)
                .Build();
            productList.Add(product1);

            QueryProductDetailsParams queryProductDetailsParams = QueryProductDetailsParams.NewBuilder()
                .SetProductList(productList)
                .Build();

            _billingClient.QueryProductDetails(queryProductDetailsParams, _productDetailsResponseListener);
        }

        public void BuySubscription(Subscription.Types type)
        {
            if (!IsConnected())
            {
                Toast.MakeText(AppActivity.GlobalContext, "Google Play unavailable at this moment. Please try again later!", ToastLength.Long).Show();
                ConnectBillingClient();
                return;
            }
            if (!_availableSubsFetched)
            {
                Toast.MakeText(AppActivity.GlobalContext, "Subscriptions are unavailable at this moment. Please try again later!", ToastLength.Long).Show();
                return;
            }

            BillingFlowParams.Builder billingFlowParamsBuilder = BillingFlowParams.NewBuilder();

            if (type == Subscription.Types.AdvancedView)
            {
                // this can happen when _advancedViewOnlySubscriptionProductDetails was null, so
                // it wasn't even fetched from play store (i.e. played billing error)
                if (_advancedViewOnlySubscriptionProductDetails == null)
                {
                    Toast.MakeText(AppActivity.GlobalContext, "The selected subscription is not available at this moment!", ToastLength.Long).Show();
                    return;
                }

                // For subscription purchases, the selected offer token must be set.
                ProductDetails.SubscriptionOfferDetails selectedOfferDetails = _advancedViewOnlySubscriptionProductDetails.GetSubscriptionOfferDetails()[0];

                BillingFlowParams.ProductDetailsParams productDetailsParams = BillingFlowParams.ProductDetailsParams.NewBuilder()
                    .SetProductDetails(_advancedViewOnlySubscriptionProductDetails)
                    .SetOfferToken(selectedOfferDetails.OfferToken)
                    .Build();

                billingFlowParamsBuilder.SetProductDetailsParamsList(new BillingFlowParams.ProductDetailsParams[] { productDetailsParams });
            }
            else if (type == Subscription.Types.Editor)
            {
                // this can happen when _completeEditorSubscriptionProductDetails was null, so
                // it wasn't even fetched from play store (i.e. played billing error)
                if (_completeEditorSubscriptionProductDetails == null)
                {
                    Toast.MakeText(AppActivity.GlobalContext, "The selected subscription is not available at this moment!", ToastLength.Long).Show();
                    return;
                }

                var selectedOfferDetails = _completeEditorSubscriptionProductDetails.GetSubscriptionOfferDetails()[0];

                var productDetailsParams = BillingFlowParams.ProductDetailsParams.NewBuilder()
                    .SetProductDetails(_completeEditorSubscriptionProductDetails)
                    .SetOfferToken(selectedOfferDetails.OfferToken)
                    .Build();

                billingFlowParamsBuilder.SetProductDetailsParamsList(new BillingFlowParams.ProductDetailsParams[] { productDetailsParams });
            }
            else
            {
                Toast.MakeText(AppActivity.GlobalContext, "Invalid subscription! Please try again later!", ToastLength.Long).Show();
                return;
            }
            _billingClient.LaunchBillingFlow(AppActivity.GetActivity(), billingFlowParamsBuilder.Build());
        }

        public void Cleanup()
        {
            if (_billingClient == null || !_billingClient.IsReady)
                return;

            _billingClient.Dispose();
            _billingClient = null;
        }

        public void GetActiveSubscription()
        {
            GetActiveSubscription(false);
        }

        public void GetActiveSubscription(bool isFromPurchase)
        {
            if (!IsConnected())
            {
                SetActiveSubscription(null);
                Toast.MakeText(AppActivity.GlobalContext, "Google Play unavailable at this moment. Please try again later!", ToastLength.Long).Show();
                ConnectBillingClient();
                return;
            }

            var purchasesParams = QueryPurchasesParams.NewBuilder().SetProductType(BillingClient.SkuType.Subs).Build();
            QueryPurchasesResult result = _billingClient.QueryPurchasesAsync(purchasesParams).Result;
            if (result == null || result.Result.ResponseCode != BillingResponseCode.Ok)
            {
                Toast.MakeText(AppActivity.GlobalContext, $"Failed to fetch purchases ({result?.Result.ResponseCode.ToString()}).", ToastLength.Long).Show();
                SetActiveSubscription(null);
                return;
            }

            DateTime creationDate = DateTime.MinValue;
            DateTime expirationDate = DateTime.MinValue;
            Subscription.Types subType = Subscription.Types.Free;
            // just incase there are multiple subscriptions/transactions for whatever reason
            foreach (var purchase in result.Purchases)
            {
                if (purchase.PurchaseState == PurchaseState.Purchased &&
                        purchase.Products.Count > 0)
                {
                    creationDate = SubscriptionsManager.FromMilliseconds(purchase.PurchaseTime);
                    string prod = purchase.Products[0];
                    if (prod == AdvancedViewerSubscriptionString)
                    {
                        if (subType < Subscription.Types.AdvancedView)
                        {
                            subType = Subscription.Types.AdvancedView;
                            expirationDate = SubscriptionsManager.FromMilliseconds(purchase.PurchaseTime);
                            expirationDate = expirationDate.AddYears(1).AddDays(30);
                        }
                    }
                    else if (prod == CompleteEditorSubscriptionString)
                    {
                        if (subType < Subscription.Types.Editor)
                        {
                            subType = Subscription.Types.Editor;
                            expirationDate = SubscriptionsManager.FromMilliseconds(purchase.PurchaseTime);
                            expirationDate = expirationDate.AddYears(1).AddDays(30);
                        }
                    }
                }
            }
            SetActiveSubscription(new Subscription(subType, creationDate, 
                    expirationDate, false), isFromPurchase);
        }

        public void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
            
        }

        public bool IsConnected()
        {
            if (_billingClient == null)
                return false;
            return _billingClient.IsReady;
        }

        void SetActiveSubscription(Subscription sub, bool purchase = false)
        {
            _currentActiveSubscription = sub;
            if (!purchase)
                _onReceivedActiveSubscription?.Invoke(sub);
            else
                _onPurchaseCompleted?.Invoke(sub);
        }

        /// <summary>
        /// Simulates a Google Play purchase/subscription. Used only for debug
        /// purposes
        /// </summary>
        /// <param name="type"></param>
        public void SimulatePurchase(Subscription.Types type)
        {
            SetActiveSubscription(new Subscription(type, DateTime.Now, DateTime.Now.AddYears(1), false), true);
            _onPurchaseCompleted?.Invoke(_currentActiveSubscription);
        }

        private class ProductDetailsResponseListener : Java.Lang.Object, IProductDetailsResponseListener
        {
            GooglePlayV4 _manager;

            public ProductDetailsResponseListener(GooglePlayV4 manager)
            {
                _manager = manager;
            }

            public void OnProductDetailsResponse(BillingResult billingResult, IList<ProductDetails> details)
            {
                var responseCode = billingResult.ResponseCode;
                // The billing client returns an object containing a list of ProductDetails objects.

                if (responseCode == BillingResponseCode.Ok)
                {
                    foreach (ProductDetails details1 in details)
                    {   
                        if (details1.ProductId == AdvancedViewerSubscriptionString)
                            _manager._advancedViewOnlySubscriptionProductDetails = details1;
                        else if (details1.ProductId == CompleteEditorSubscriptionString)
                            _manager._completeEditorSubscriptionProductDetails = details1;
                    }
                    RunOnUiThreadHelper.Execute(() => {
                        _manager._availableSubsFetched = true;
                        _manager.GetActiveSubscription();
                    });
                }
                else
                {
                    DebugLog($@"[DEBUG] Fetch Product Details failed ({responseCode.ToString()}).");
                }
            }
        }

        #region PurchasesUpdatedListener
        private class PurchasesUpdatedListener : Java.Lang.Object, IPurchasesUpdatedListener
        {
            GooglePlayV4 _manager;

            public PurchasesUpdatedListener(GooglePlayV4 manager)
            {
                _manager = manager;
            }

            public async void OnPurchasesUpdated(BillingResult billingResult, IList<Purchase> purchases)
            {
                try
                {
                    var respCode = billingResult.ResponseCode;
                    if (respCode == BillingResponseCode.Ok)
                    {
                        var purchasesArr = purchases.ToArray();
                        foreach (Purchase purchase in purchasesArr)
                        {
                            await AcknowledgePurchase(purchase);
                        }
                    }
                    RunOnUiThreadHelper.Execute(() =>
                    {
                        if (respCode != BillingResponseCode.Ok)
                            DebugLog($"Purchase update ({respCode.ToString()}).");
                        else
                            _manager.GetActiveSubscription(true);
                    });
                }
                catch (Exception ex)
                {
                    Tracking.TrackError(ex);
                }
            }

            async System.Threading.Tasks.Task AcknowledgePurchase(Purchase purchase)
            {
                if (purchase == null)
                    throw new ArgumentNullException(nameof(purchase));

                // Check if the transaction was successfully processed.
                if (purchase.IsAcknowledged)
                    return;

                AcknowledgePurchaseParams.Builder builder = AcknowledgePurchaseParams.NewBuilder();
                builder.SetPurchaseToken(purchase.PurchaseToken);

                AcknowledgePurchaseParams acknowledgePurchaseParams = builder.Build();

                BillingResult result = await _manager._billingClient.AcknowledgePurchaseAsync(acknowledgePurchaseParams);
                if (result == null || result.ResponseCode != BillingResponseCode.Ok)
                {
                    DebugLog($"[DEBUG] Failed to acknowledge purchase ({result?.ResponseCode.ToString()})");
                }
            }
        }
        #endregion // PurchasesUpdatedListener

        static void DebugLog(string message)
        {
            try
            {
#if DEBUG
                RunOnUiThreadHelper.Execute(() =>
                {
                    Toast.MakeText(AppActivity.GlobalContext, message, ToastLength.Long).Show();
                });
#endif
            }
            catch (Exception)
            {
            }
        }

    }
}
