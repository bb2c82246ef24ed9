/*
 * Wraps the Play Billing client as an IProvider for two subscription products. Initialize stores
 * two callbacks and builds a client. When connection setup succeeds, it queries SKU details; the
 * details listener stores them, marks them fetched and, on the UI thread, queries owned purchases
 * to build the active Subscription. BuySubscription launches the billing flow with the stored
 * details. The purchases listener acknowledges returned purchases and queries again with the
 * purchase flag set, so that result goes to the purchase callback instead of the received one.
 * BuySubscription and GetActiveSubscription start a new connection whenever they find the client
 * not ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.BillingClient.Api;
using Android.Content;
using Android.Widget;
using Android.App;

namespace ProjectViewer_android.Classes.Subscriptions.Provider
{

    public class GooglePlayV4 : IProvider
    {
        #region Private fields
        /// <summary>
        /// Null until InitBillingClient runs and again after Cleanup disposes it; IsConnected
        /// reports false while it is null.
        /// </summary>
        BillingClient _billingClient;
        /// <summary>
        /// Product ids, matched both against SKU detail ids and against the first SKU of each owned
        /// purchase.
        /// </summary>
        const string AdvancedViewerSubscriptionString = "advanced_viewer";
        const string CompleteEditorSubscriptionString = "complete_editor";

        /// <summary>
        /// Set only by SkuDetailsResponseListener; while null, BuySubscription refuses that type
        /// with a toast.
        /// </summary>
        SkuDetails _advancedViewOnlySubscriptionSkuDetails;
        SkuDetails _completeEditorSubscriptionSkuDetails;

        /// <summary>
        /// Last value passed to a callback; it is null when the client was unavailable or the
        /// purchase query failed.
        /// </summary>
        Subscription _currentActiveSubscription;

        /// <summary>
        /// SetActiveSubscription picks one of these by its flag: the received callback for plain
        /// queries, the purchase callback after a purchase update.
        /// </summary>
        Action<Subscription> _onReceivedActiveSubscription;
        Action<Subscription> _onPurchaseCompleted;

        /// <summary>
        /// Created once and reused by every rebuilt client, since each listener only holds a
        /// reference back to this provider.
        /// </summary>
        SkuDetailsResponseListener _skuDetailsReponseListener;
        PurchasesUpdatedListener _purchasesUpdatedListener;

        /// <summary>
        /// Cleared on every connection attempt and set only by the details listener, so
        /// BuySubscription waits for a fresh details query after each reconnect.
        /// </summary>
        bool _availableSubsFetched;
        #endregion

        #region IProvider interface
        /// <summary>
        /// A repeated call keeps the existing listener but replaces both callbacks and builds a
        /// brand-new client.
        /// </summary>
        public void Initialize(Action<Subscription> onReceivedActiveSubscription, Action<Subscription> onPurchaseCompleted)
        {
            if (_skuDetailsReponseListener is null)
                _skuDetailsReponseListener = new SkuDetailsResponseListener(this);


            _onReceivedActiveSubscription = onReceivedActiveSubscription;
            _onPurchaseCompleted = onPurchaseCompleted;
            InitBillingClient();
        }

        /// <summary>
        /// The purchases listener is attached here, which is how results of LaunchBillingFlow come
        /// back to this class.
        /// </summary>
        private void InitBillingClient()
        {
            if (_purchasesUpdatedListener is null)
                _purchasesUpdatedListener = new PurchasesUpdatedListener(this);

            var builder = BillingClient.NewBuilder(AppActivity.GlobalContext);
            builder.SetListener(_purchasesUpdatedListener);
            builder.EnablePendingPurchases();

            _billingClient = builder.Build();

            ConnectBillingClient();
        }

        /// <summary>
        /// The first delegate receives the setup result; the second is called if the service
        /// connection drops later.
        /// </summary>
        private void ConnectBillingClient()
        {
            _availableSubsFetched = false;
            _billingClient.StartConnection(BillingClient_Connect_SetupFinished, BillingClient_Connect_OnDisconnected);
        }

        private void BillingClient_Connect_SetupFinished(BillingResult result)
        {
            DebugLog($"[DEBUG] Google Play setup finished ({result.ResponseCode.ToString()})");

            // Only an Ok code leads to the SKU query; any other code leaves _availableSubsFetched
            // false, so purchases stay refused until a later reconnect succeeds.
            if(result.ResponseCode == BillingResponseCode.Ok)
            {
                GetAvailableSubs();
            }
            else
            {
                DebugLog($"[DEBUG] Google Play error: {result.DebugMessage}");
            }
        }

        /// <summary>
        /// Nothing reconnects here; a new connection starts only when BuySubscription or
        /// GetActiveSubscription next finds the client not ready.
        /// </summary>
        private void BillingClient_Connect_OnDisconnected()
        {
            DebugLog("[DEBUG] Disconnected from Google Play");
        }

        private void GetAvailableSubs()
        {
            if (!IsConnected()) return;

            var skuList = new List<string>();
            // The advanced viewer id is requested only when IsProjectViewer is true; otherwise the
            // list holds just the editor id and the advanced details stay null.
            if (AppActivity.IsProjectViewer)
                skuList.Add(AdvancedViewerSubscriptionString);
            skuList.Add(CompleteEditorSubscriptionString);

            var skuParams = SkuDetailsParams.NewBuilder();
            skuParams.SetSkusList(skuList).SetType(BillingClient.SkuType.Subs);

            _billingClient.QuerySkuDetails(skuParams.Build(), _skuDetailsReponseListener);
        }

        /// <summary>
        /// Checks run in order: connection, then fetched details, then details for the requested
        /// type; any failure shows a toast and returns without launching a flow.
        /// </summary>
        public void BuySubscription(Subscription.Types type)
        {
            if (!IsConnected())
            {
                Toast.MakeText(AppActivity.GlobalContext, "Google Play unavailable at this moment. Please try again later!", ToastLength.Long).Show();
                // The purchase is not resumed once connected; the user has to tap again.
                ConnectBillingClient();
                return;
            }

            if (!_availableSubsFetched)
            {
                Toast.MakeText(AppActivity.GlobalContext, "Subscriptions are unavailable at this moment. Please try again later!", ToastLength.Long).Show();
                return;
            }


            var flowParamsBuilder = BillingFlowParams.NewBuilder();

            // Types other than AdvancedView and Editor, such as Free, fall to the last branch and
            // are rejected.
            if (type == Subscription.Types.AdvancedView)
            {
                if (_advancedViewOnlySubscriptionSkuDetails == null)
                {
                    Toast.MakeText(AppActivity.GlobalContext, "The selected subscription is not available at this moment!", ToastLength.Long).Show();
                    return;
                }

                flowParamsBuilder.SetSkuDetails(_advancedViewOnlySubscriptionSkuDetails);
            }
            else if (type == Subscription.Types.Editor)
            {
                if (_completeEditorSubscriptionSkuDetails == null)
                {
                    Toast.MakeText(AppActivity.GlobalContext, "The selected subscription is not available at this moment!", ToastLength.Long).Show();
                    return;
                }

                flowParamsBuilder.SetSkuDetails(_completeEditorSubscriptionSkuDetails);
            }
            else
            {
                Toast.MakeText(AppActivity.GlobalContext, "Invalid subscription! Please try again later!", ToastLength.Long).Show();
                return;
            }

            // The outcome arrives later in PurchasesUpdatedListener, not as a return value.
            _billingClient.LaunchBillingFlow(AppActivity.GetActivity(), flowParamsBuilder.Build());
        }

        public void Cleanup()
        {
            // A client that is not ready is left in place and not disposed.
            if (_billingClient == null) return;
            if (!_billingClient.IsReady) return;

            _billingClient.Dispose();
            _billingClient = null;
        }

        public void GetActiveSubscription()
        {
            GetActiveSubscription(false);
        }

        public void GetActiveSubscription(bool isFromPurchase)
        {
            // Reports null to the received callback, because isFromPurchase is not consulted on
            // this path, and then starts reconnecting.
            if(!IsConnected())
            {
                SetActiveSubscription(null);
                Toast.MakeText(AppActivity.GlobalContext, "Google Play unavailable at this moment. Please try again later!", ToastLength.Long).Show();
                ConnectBillingClient();
                return;
            }

            var purchasesResult = _billingClient.QueryPurchases(BillingClient.SkuType.Subs);
            if(purchasesResult.BillingResult.ResponseCode != BillingResponseCode.Ok)
            {
                Toast.MakeText(AppActivity.GlobalContext, $"Failed to fetch purchases ({purchasesResult.BillingResult.ResponseCode.ToString()}).", ToastLength.Long).Show();
                SetActiveSubscription(null);
                return;
            }

            // With no qualifying purchase, the result is Free with both times at
            // DateTime.MinValue.
            var currentPurchaseTime = DateTime.MinValue;
            var currentExpiryTime = DateTime.MinValue;
            var currentSubType = Subscription.Types.Free;

            // Only purchases in Purchased state with at least one SKU count, and only their first
            // SKU is examined.
            foreach(var purchase in purchasesResult.PurchasesList)
            {
                if (purchase.PurchaseState == PurchaseState.Purchased && purchase.Skus.Count > 0)
                {
                    // Overwritten by every qualifying purchase, whatever its SKU, so it ends as
                    // the last one's time while the type and expiry follow the highest-ranked SKU.
                    currentPurchaseTime = SubscriptionsManager.FromMilliseconds(purchase.PurchaseTime);

                    var sku = purchase.Skus[0];
                    if(sku == AdvancedViewerSubscriptionString)
                    {
                        // A type replaces the current one only when it ranks higher in
                        // Subscription.Types order, so a later AdvancedView purchase cannot
                        // displace an Editor already found.
                        if(currentSubType < Subscription.Types.AdvancedView)
                        {
                            currentSubType = Subscription.Types.AdvancedView;
                            // Expiry is the purchase time plus one calendar year plus 30 days; a
                            // purchase at time T yields T + 1 year + 30 days.
                            currentExpiryTime = SubscriptionsManager.FromMilliseconds(purchase.PurchaseTime).AddYears(1).AddDays(30);
                        }
                    }
                    else if(sku == CompleteEditorSubscriptionString)
                    {
                        if(currentSubType < Subscription.Types.Editor)
                        {
                            currentSubType = Subscription.Types.Editor;
                            currentExpiryTime = SubscriptionsManager.FromMilliseconds(purchase.PurchaseTime).AddYears(1).AddDays(30);
                        }
                    }
                }
            }


            var sub = new Subscription(currentSubType, currentPurchaseTime, currentExpiryTime);

            SetActiveSubscription(sub, isFromPurchase);
        }

        /// <summary>
        /// Left empty because billing results arrive through PurchasesUpdatedListener.
        /// </summary>
        public void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public bool IsConnected()
        {
            if (_billingClient == null) return false;
            return _billingClient.IsReady;
        }

        /// <summary>
        /// Stores the value before invoking, so a callback reading the current subscription sees
        /// the new one.
        /// </summary>
        private void SetActiveSubscription(Subscription sub, bool purchase = false)
        {
            _currentActiveSubscription = sub;

            if (!purchase)
                _onReceivedActiveSubscription?.Invoke(sub);
            else
                _onPurchaseCompleted?.Invoke(sub);
        }

        /// <summary>
        /// Builds a subscription lasting one year from now and reports it through the purchase path
        /// without contacting the billing service.
        /// </summary>
        public void SimulatePurchase(Subscription.Types type)
        {
            SetActiveSubscription(new Subscription(type, DateTime.Now, DateTime.Now.AddYears(1)), purchase: true);
            _onPurchaseCompleted?.Invoke(_currentActiveSubscription);
        }

        #endregion

        #region BillingClient callbacks
        /// <summary>
        /// Derives from Java.Lang.Object so the Java billing library can call it as a listener.
        /// </summary>
        private class SkuDetailsResponseListener : Java.Lang.Object, ISkuDetailsResponseListener
        {
            GooglePlayV4 _manager;
            public SkuDetailsResponseListener(GooglePlayV4 manager)
            {
                _manager = manager;
            }

            public void OnSkuDetailsResponse(BillingResult billingResult, IList<SkuDetails> skus)
            {
                var code = billingResult.ResponseCode;

                if (code == BillingResponseCode.Ok)
                {
                    // Other ids are ignored; an id missing from the response leaves any previously
                    // stored details unchanged.
                    foreach(var sku in skus)
                    {
                        if (sku.Sku == AdvancedViewerSubscriptionString)
                        {
                            _manager._advancedViewOnlySubscriptionSkuDetails = sku;
                        }
                        else if(sku.Sku == CompleteEditorSubscriptionString)
                        {
                            _manager._completeEditorSubscriptionSkuDetails = sku;
                        }
                    }

                    // Runs on the UI thread because GetActiveSubscription may show toasts.
                    AppActivity.RunOnUiThreadHelper.Execute(() =>
                    {
                        _manager._availableSubsFetched = true;
                        _manager.GetActiveSubscription();
                    });
                }
                else
                {
                    DebugLog($"[DEBUG] Fetch Sku Details failed ({code.ToString()}).");
                }

            }
        }

        private class PurchasesUpdatedListener : Java.Lang.Object, IPurchasesUpdatedListener
        {
            GooglePlayV4 _manager;
            public PurchasesUpdatedListener(GooglePlayV4 manager)
            {
                _manager = manager;
            }

            /// <summary>
            /// Purchases are acknowledged one after another before the requery, so the query sees
            /// the acknowledged state; a non-Ok code, such as a cancelled flow, only logs and
            /// invokes no callback.
            /// </summary>
            public async void OnPurchasesUpdated(BillingResult billingResult, IList<Purchase> purchases)
            {
                var respCode = billingResult.ResponseCode;

                if (respCode == BillingResponseCode.Ok)
                {
                    foreach (var purchase in purchases)
                    {
                        await AcknowledgePurchase(purchase);
                    }
                }

                AppActivity.RunOnUiThreadHelper.Execute(() =>
                {
                    if (respCode != BillingResponseCode.Ok)
                    {
                        DebugLog($"Purchase update ({respCode.ToString()}).");
                    }
                    else
                    {
                        _manager.GetActiveSubscription(true);
                    }
                });
            }

            private async System.Threading.Tasks.Task AcknowledgePurchase(Purchase purchase)
            {
                if (purchase is null)
                    throw new ArgumentNullException(nameof(purchase));

                // Purchases already acknowledged are skipped; others are acknowledged by their
                // purchase token.
                if (purchase.IsAcknowledged) return;

                var acknowledgePurchaseParams = AcknowledgePurchaseParams.NewBuilder();
                acknowledgePurchaseParams.SetPurchaseToken(purchase.PurchaseToken);
                var acknowledgePurchaseParamsToken = acknowledgePurchaseParams.Build();

                var result = await _manager._billingClient.AcknowledgePurchaseAsync(acknowledgePurchaseParamsToken);
                DebugLog($"[DEBUG] Failed to acknowledge purchase ({result.ResponseCode.ToString()})");
            }
        }

        #endregion
        /// <summary>
        /// Has an empty body, so every message logged in this class is discarded.
        /// </summary>
        private static void DebugLog(string message)
        {
        }
    }
}
