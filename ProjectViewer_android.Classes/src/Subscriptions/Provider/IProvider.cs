/*
 * Contract for a subscription store: Initialize takes one callback for a received active
 * subscription and one for a completed purchase, and the other members check the connection,
 * request or buy or simulate subscriptions, pass on activity results, and clean up.
 */
using System;
using Android.App;
using Android.Content;

namespace ProjectViewer_android.Classes.Subscriptions.Provider
{
    public interface IProvider
    {
        void Initialize(Action<Subscription> onReceivedActiveSubscription, Action<Subscription> onPurchaseCompleted);
        bool IsConnected();
        void GetActiveSubscription();
        void BuySubscription(Subscription.Types type);
        void SimulatePurchase(Subscription.Types type);
        void HandleActivityResult(int requestCode, Result resultCode, Intent data);
        void Cleanup();
    }
}
