/*
 * Connects to Google Play in-app billing and turns its subscription purchases into the app's
 * Subscription values for two products, an advanced viewer and a complete editor. Initialize
 * stores two callbacks, picks the license key for the running app and opens the service
 * connection. Once connected, the billing handler events are hooked up, product details are
 * queried and the owned subscriptions are read and reported through the received-subscription
 * callback. Purchases started by BuySubscription come back through the purchase handler and are
 * reported through the purchase-completed callback. Both paths store their result in one shared
 * current-subscription field, and errors reach the user as toasts.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Xamarin.InAppBilling;
using Xamarin.InAppBilling.Utilities;
using System;
using System.Collections.Generic;

namespace ProjectViewer_android.Classes.Subscriptions.Provider
{
    /// <summary>
    /// Initialize must run before any other member, because it stores the callbacks and creates the
    /// connection that the rest of the class checks for.
    /// </summary>
    class GooglePlay : IProvider
    {
        /// <summary>
        /// Passed to the connection only when it is first created, so Initialize sets it before
        /// calling ConnectToGooglePlay; if neither app flag is set it keeps its initial value.
        /// </summary>
        string _publicKey = "";

        //Your subscriptions IDs - Must match the ids inserted in the Google Play console
        const string advancedViewerSubscriptionString = "advanced_viewer";
        const string completeEditorSubscriptionString = "complete_editor";

        /// <summary>
        /// Null until the first connect and again after Cleanup has disposed it; every public entry
        /// point checks it for null and for Connected before use.
        /// </summary>
        InAppBillingServiceConnection _serviceConnection;
        
        /// <summary>
        /// Product details filled in by GetAvailableSubscriptions; they stay null until that query
        /// returns, and BuySubscription refuses to start a purchase while a needed one is missing.
        /// </summary>
        Product _advancedViewOnlySubscription;
        Product _completeEditorSubscription;

        /// <summary>
        /// Called for subscriptions read from owned purchases, including a null when there is no
        /// connection or no purchase list.
        /// </summary>
        Action<Subscription> _onReceivedActiveSubscription;
        Action<Subscription> _onPurchaseCompleted;

        /// <summary>
        /// Last value given to SetActiveSubscription by either path; it can be null after a failed
        /// read.
        /// </summary>
        Subscription _currentActiveSubscription;

        /// <summary>
        /// With purchase set to true only the field is updated, so a new purchase is reported once,
        /// through the purchase-completed callback, and not also as a received subscription.
        /// Otherwise the received callback is invoked without a null check, so Initialize must have
        /// run first.
        /// </summary>
        private void SetActiveSubscription(Subscription sub, bool purchase = false)
        {
            _currentActiveSubscription = sub;
                        
            if (!purchase) _onReceivedActiveSubscription(sub);
        }

        /// <summary>
        /// The callbacks are stored before connecting because the connected handler ends by calling
        /// GetActiveSubscription, which invokes the received callback.
        /// </summary>
        public void Initialize(Action<Subscription> onReceivedActiveSubscription, Action<Subscription> onPurchaseCompleted)
        {
            _onReceivedActiveSubscription = onReceivedActiveSubscription;
            _onPurchaseCompleted = onPurchaseCompleted;

            if( AppActivity.IsProjectViewer)
            {
                _publicKey = "YOUR_PROJECT_VIEWER_LICENSE_PUBLIC_KEY";
            }
            else if( AppActivity.IsProjectPlan365)
            {
                _publicKey = "YOUR_PROJECT_PLAN_LICENSE_PUBLIC_KEY";
            }

            ConnectToGooglePlay();
        }

        /// <summary>
        /// Returns false when no connection has been created yet or after Cleanup.
        /// </summary>
        public bool IsConnected()
        {
            if (_serviceConnection == null) return false;

            return _serviceConnection.Connected;
        }

        /// <summary>
        /// Handlers are attached only when the connection object is created; removing each one
        /// first keeps it from being attached twice. An existing connection that is already
        /// connected is left as it is.
        /// </summary>
        private void ConnectToGooglePlay()
        {
            if (_serviceConnection == null)
            {
                _serviceConnection = new InAppBillingServiceConnection(AppActivity.GetActivity(), _publicKey);

                _serviceConnection.OnConnected -= _serviceConnection_OnConnected;
                _serviceConnection.OnConnected += _serviceConnection_OnConnected;

                _serviceConnection.OnInAppBillingError -= _serviceConnection_OnInAppBillingError;
                _serviceConnection.OnInAppBillingError += _serviceConnection_OnInAppBillingError;

                _serviceConnection.OnDisconnected -= _serviceConnection_OnDisconnected;
                _serviceConnection.OnDisconnected += _serviceConnection_OnDisconnected;
            }

            if (_serviceConnection.Connected) return;
                        
            _serviceConnection.Connect();
        }

        /// <summary>
        /// Runs on each connect. The remove-then-add pairs keep reconnects from stacking duplicate
        /// handlers on the billing handler. GetAvailableSubscriptions is async void and is not
        /// awaited, so the owned subscriptions are read before the product details may have
        /// arrived.
        /// </summary>
        void _serviceConnection_OnConnected()
        {
            //Subscribe to InAppBilling events
            _serviceConnection.BillingHandler.OnGetProductsError -= BillingHandler_OnGetProductsError;
            _serviceConnection.BillingHandler.OnGetProductsError += BillingHandler_OnGetProductsError;

            _serviceConnection.BillingHandler.OnInvalidOwnedItemsBundleReturned -= BillingHandler_OnInvalidOwnedItemsBundleReturned;
            _serviceConnection.BillingHandler.OnInvalidOwnedItemsBundleReturned += BillingHandler_OnInvalidOwnedItemsBundleReturned;

            _serviceConnection.BillingHandler.OnProductPurchased -= BillingHandler_OnProductPurchaseCompleted;
            _serviceConnection.BillingHandler.OnProductPurchased += BillingHandler_OnProductPurchaseCompleted;
            
            _serviceConnection.BillingHandler.OnProductPurchasedError -= BillingHandler_OnProductPurchasedError;
            _serviceConnection.BillingHandler.OnProductPurchasedError += BillingHandler_OnProductPurchasedError;

            _serviceConnection.BillingHandler.OnPurchaseConsumed -= BillingHandler_OnPurchaseConsumed;
            _serviceConnection.BillingHandler.OnPurchaseConsumed += BillingHandler_OnPurchaseConsumed;

            _serviceConnection.BillingHandler.OnPurchaseConsumedError -= BillingHandler_OnPurchaseConsumedError;
            _serviceConnection.BillingHandler.OnPurchaseConsumedError += BillingHandler_OnPurchaseConsumedError;

            _serviceConnection.BillingHandler.OnPurchaseFailedValidation -= BillingHandler_OnPurchaseFailedValidation;
            _serviceConnection.BillingHandler.OnPurchaseFailedValidation += BillingHandler_OnPurchaseFailedValidation;

            _serviceConnection.BillingHandler.InAppBillingProcesingError -= BillingHandler_InAppBillingProcesingError;
            _serviceConnection.BillingHandler.InAppBillingProcesingError += BillingHandler_InAppBillingProcesingError;

            GetAvailableSubscriptions();

            GetActiveSubscription();
        }

        /// <summary>
        /// Response 0 maps the product id to a type and computes the end date. Response 1 does
        /// nothing, and any other code shows a toast with its message. An unrecognised product id
        /// keeps the type Free and only shows a toast, so no callback runs.
        /// </summary>
        private void BillingHandler_OnProductPurchaseCompleted(int response, Purchase purchase, string purchaseData, string purchaseSignature)
        {
            //Purchase was successful, deliver the user's purchase
            if (response == 0)
            {
                Subscription.Types type = Subscription.Types.Free;
                DateTime end = DateTime.MinValue;

                switch (purchase.ProductId)
                {
                    case advancedViewerSubscriptionString:
                        type = Subscription.Types.AdvancedView;
                        // AddYears(1) adds one calendar year, so together with AddDays(30) the end
                        // falls 395 or 396 days after the purchase time, depending on whether the
                        // year spans a leap day.
                        end = SubscriptionsManager.FromMilliseconds(purchase.PurchaseTime).AddYears(1).AddDays(30);
                        break;
                    case completeEditorSubscriptionString:
                        type = Subscription.Types.Editor;
                        end = SubscriptionsManager.FromMilliseconds(purchase.PurchaseTime).AddYears(1).AddDays(30);
                        break;
                }

                if (type != Subscription.Types.Free)
                {
                    // The purchase time becomes the start date; passing true keeps
                    // SetActiveSubscription from also invoking the received callback.
                    SetActiveSubscription(
                        new Subscription(type, SubscriptionsManager.FromMilliseconds(purchase.PurchaseTime), end, false),
                        true);

                    _onPurchaseCompleted?.Invoke(_currentActiveSubscription);
                }
                else
                    Toast.MakeText(AppActivity.GlobalContext, "[Billing Error] Invalid product id: " + purchase.ProductId, ToastLength.Long).Show();
            }
            else if (response == 1)
            {
            }
            else
            {
                string msg = GetResponseCodeMessage(response);
                Toast.MakeText(AppActivity.GlobalContext, "[Billing error - " + response + "] " + msg, ToastLength.Long).Show();
            }
        }

        private void BillingHandler_OnPurchaseFailedValidation(Purchase purchase, string purchaseData, string purchaseSignature)
        {
            Toast.MakeText(AppActivity.GlobalContext, "Failed to validate the purchase, OrderId: " + purchase.OrderId, ToastLength.Long).Show();
        }

        private void BillingHandler_OnPurchaseConsumedError(int responseCode, string token)
        {
        }
        
        private void BillingHandler_OnPurchaseConsumed(string token)
        {
        }

        /// <summary>
        /// Maps a billing response code to user-facing text; only code 5 and unknown codes include
        /// the number, for example 9 gives "Unknown response code: 9".
        /// </summary>
        private string GetResponseCodeMessage(int responseCode)
        {
            string msg;

            switch (responseCode)
            {
                case 0: msg = "Success"; break;
                case 1: msg = "User pressed back or canceled a dialog"; break;
                case 2: msg = "Network connection is down"; break;
                case 3: msg = "Billing API version is not supported for the type requested"; break;
                case 4: msg = "Requested product is not available for purchase"; break;
                case 5: msg = "Developer error: " + responseCode; break;
                case 6: msg = "Fatal error during the API action"; break;
                case 7: msg = "Failure to purchase since item is already owned"; break;
                case 8: msg = "Failure to consume since item is not owned"; break;
                default: msg = "Unknown response code: " + responseCode; break;
            }

            return msg;
        }

        /// <summary>
        /// Codes 0 and 1, and any negative code, return without a toast.
        /// </summary>
        private void BillingHandler_OnProductPurchasedError(int responseCode, string sku)
        {
            //response code 1 is USER_CANCELED (Returned when the user presses the back button)
            if (responseCode < 2) return;
            
            string msg = GetResponseCodeMessage(responseCode);

            Toast.MakeText(AppActivity.GlobalContext, "[Billing error] " + msg, ToastLength.Long).Show();
        }
        
        private void BillingHandler_OnProductPurchased(string sku)
        {
        }

        private void BillingHandler_OnInvalidOwnedItemsBundleReturned(Bundle ownedItems)
        {
        }

        /// <summary>
        /// Shows only the numeric code; the bundle argument is not read.
        /// </summary>
        private void BillingHandler_OnGetProductsError(int responseCode, Bundle ownedItems)
        {
            Toast.MakeText(AppActivity.GlobalContext, "Failed to retrieve active products list from Google Play! Error: " + responseCode, ToastLength.Long).Show();
        }
        
        private void _serviceConnection_OnInAppBillingError(InAppBillingErrorType error, string message)
        {
            Toast.MakeText(AppActivity.GlobalContext, "Google Play billing error: " + message, ToastLength.Long).Show();
        }
        
        private void BillingHandler_InAppBillingProcesingError(string message)
        {
        }

        private void _serviceConnection_OnDisconnected()
        {
        }

        /// <summary>
        /// Disconnects and disposes only when the connection is currently connected; clearing the
        /// field afterwards makes the next ConnectToGooglePlay create a fresh connection.
        /// </summary>
        public void Cleanup()
        {
            if (_serviceConnection == null) return;

            if (!_serviceConnection.Connected) return;

            _serviceConnection.Disconnect();

            _serviceConnection.Dispose();

            _serviceConnection = null;
        }

        /// <summary>
        /// Asks for details of both subscription ids and keeps each returned product whose id
        /// matches a constant. A null result returns quietly. A missing needed product shows a
        /// toast, and what counts as needed depends on the app.
        /// </summary>
        async void GetAvailableSubscriptions()
        {
            var items = await _serviceConnection.BillingHandler.QueryInventoryAsync(new List<string> { advancedViewerSubscriptionString, completeEditorSubscriptionString }, ItemType.Subscription);

            if (items == null) return;

            foreach (Product subscription in items)
            {
                if (subscription.ProductId.Equals(advancedViewerSubscriptionString)) _advancedViewOnlySubscription = subscription;
                else if (subscription.ProductId.Equals(completeEditorSubscriptionString)) _completeEditorSubscription = subscription;
            }

            // Project Plan 365 sells only the editor subscription, so only that product is
            // required; the other app needs both.
            if( AppActivity.IsProjectPlan365)
            {                
                if (_completeEditorSubscription == null) Toast.MakeText(AppActivity.GlobalContext, "Failed to load available products from Google Play!", ToastLength.Long).Show();
            }
            else if (_advancedViewOnlySubscription == null || _completeEditorSubscription == null) Toast.MakeText(AppActivity.GlobalContext, "Failed to load available products from Google Play!", ToastLength.Long).Show();
        }

        /// <summary>
        /// Reads the owned subscription purchases and reports the highest type found. With no
        /// connection or no purchase list it reports null instead of a Free subscription.
        /// </summary>
        public void GetActiveSubscription()
        {
            if (_serviceConnection == null || !_serviceConnection.Connected)
            {
                Toast.MakeText(AppActivity.GlobalContext, "Not connected to Google Play!", ToastLength.Long).Show();
                
                SetActiveSubscription(null);

                return;
            }

            var items = _serviceConnection.BillingHandler.GetPurchases(ItemType.Subscription);

            if (items == null)
            {
                SetActiveSubscription(null);

                return;
            }

            DateTime purchaseDate = DateTime.MinValue;
            DateTime expirationDate = DateTime.MinValue;
            Subscription.Types type = Subscription.Types.Free;

            foreach (Purchase purchase in items)
            {
                // Purchases whose state is above 1 are skipped; states 0 and 1 both count as
                // owned.
                if (purchase.PurchaseState > 1) continue;

                // Set for every purchase that is not skipped, so the start date comes from the
                // last such purchase in the list, even when that purchase did not change the type.
                purchaseDate = SubscriptionsManager.FromMilliseconds(purchase.PurchaseTime);

                if (purchase.ProductId == advancedViewerSubscriptionString)
                {
                    // The type only rises under the enum's order, so once Editor is found a later
                    // advanced viewer purchase cannot replace it, and its expiration date is kept
                    // as well.
                    if (type < Subscription.Types.AdvancedView)
                    {
                        type = Subscription.Types.AdvancedView;
                        expirationDate = SubscriptionsManager.FromMilliseconds(purchase.PurchaseTime).AddYears(1).AddDays(30);
                    }
                }
                else if (purchase.ProductId == completeEditorSubscriptionString)
                {
                    if (type < Subscription.Types.Editor)
                    {
                        type = Subscription.Types.Editor;
                        expirationDate = SubscriptionsManager.FromMilliseconds(purchase.PurchaseTime).AddYears(1).AddDays(30);
                    }
                }
            }

            // With no counted purchases this still reports a Free subscription, with both dates at
            // DateTime.MinValue.
            SetActiveSubscription(new Subscription(type, purchaseDate, expirationDate, false));
        }

        /// <summary>
        /// Checks the connection and that the needed product details have loaded, then starts the
        /// Google Play purchase for the chosen product. The result arrives later through the
        /// billing handler events, which depends on the activity forwarding its results to
        /// HandleActivityResult.
        /// </summary>
        public void BuySubscription(Subscription.Types type)
        {
            if (_serviceConnection == null || !_serviceConnection.Connected)
            {
                Toast.MakeText(AppActivity.GlobalContext, "Not connected to Google Play", ToastLength.Long).Show();

                return;
            }

            // Project Plan 365 rejects every type but Editor here, before the switch below can
            // throw for types it does not handle.
            if( AppActivity.IsProjectPlan365)
            {
                if (type != Subscription.Types.Editor)
                {
                    Toast.MakeText(AppActivity.GlobalContext, "Invalid subscription!", ToastLength.Long).Show();

                    return;
                }

                if (_completeEditorSubscription == null)
                {
                    Toast.MakeText(AppActivity.GlobalContext, "Unable to get subscriptions information from Google Play!", ToastLength.Long).Show();

                    return;
                }
            }
            else
            {
                if ( _advancedViewOnlySubscription == null || _completeEditorSubscription == null)
                {
                    Toast.MakeText(AppActivity.GlobalContext, "Unable to get subscriptions information from Google Play!", ToastLength.Long).Show();

                    return;
                }
            }

            Product selectedProduct = null;

            switch (type)
            {
                case Subscription.Types.AdvancedView:
                    selectedProduct = _advancedViewOnlySubscription;
                    break;
                case Subscription.Types.Editor:
                    selectedProduct = _completeEditorSubscription;
                    break;
                // Free, or any other type, throws instead of starting a purchase.
                default:
                    throw new InvalidOperationException("Unknown subscription type!");
            }

            if (selectedProduct != null) _serviceConnection.BillingHandler.BuyProduct(selectedProduct);
        }

        /// <summary>
        /// Builds a purchase stamped with the current time, in milliseconds since the Unix epoch,
        /// and feeds it to the success path with response 0. This runs the same callback as a real
        /// purchase without contacting Google Play.
        /// </summary>
        public void SimulatePurchase(Subscription.Types type)
        {
            Purchase p = new Purchase();
            
            if (type == Subscription.Types.AdvancedView)
            {
                p.ProductId = advancedViewerSubscriptionString;
                p.PurchaseTime = (Int64)(DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds;
            }
            else if (type == Subscription.Types.Editor)
            {
                p.ProductId = completeEditorSubscriptionString;
                p.PurchaseTime = (Int64)(DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds;
            }

            // For a type other than AdvancedView or Editor the product id keeps its default, so
            // the handler shows the invalid product id toast and runs no callback.
            BillingHandler_OnProductPurchaseCompleted(0, p, "", "");
        }

        /// <summary>
        /// The purchase flow started by BuyProduct reports back through the activity result, so the
        /// hosting activity must pass its results here. The results are dropped when there is no
        /// live connection.
        /// </summary>
        public void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (_serviceConnection == null) return;

            if (!_serviceConnection.Connected)return;
            
            _serviceConnection.BillingHandler.HandleActivityResult(requestCode, resultCode, data);
        }
    }
}
