using System;
using Android.Views;
namespace ProjectViewer_android.Classes.Subscriptions
{
    /// <summary>
    /// Contract for a subscriptions view: it returns its Android View and total height, takes a
    /// close callback, and sets the ViewStates visibility of its three advanced or editor parts one
    /// by one.
    /// </summary>
    public interface ISubscriptionsView
    {
        void SetOnCloseCallback(Action onClose);
        View GetView();
        int GetTotalHeight();
        void SetAdvancedViewDescriptionVisibility(ViewStates visibility);
        void SetAdvancedViewSubscriptionVisibility(ViewStates visibility);
        void SetCompleteEditorDescriptionVisibility(ViewStates visibility);
    }
}
