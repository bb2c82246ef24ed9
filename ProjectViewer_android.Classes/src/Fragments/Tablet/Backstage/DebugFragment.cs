/*
 * Debug panel for the tablet backstage whose buttons force the app's subscription state through
 * SubscriptionsManager, simulate store purchases, or throw an exception on purpose. OnCreateView
 * inflates the layout, keeps the buttons in fields and attaches their handlers. Each
 * forced-subscription handler sets a type and expiry, shows a toast, then asks the tablet activity
 * to redraw so the new state shows. The purchase-simulation handlers only call SimulatePurchase
 * and show a toast. When the IsProjectPlan365 flag on AppActivity is set, the advanced-viewer
 * controls are hidden.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using ProjectViewer_android.Classes.Subscriptions;

using System;

namespace ProjectViewer_android.Classes.Fragments.Tablet.Backstage;

public class DebugFragment : Fragment
{
    /// <summary>
    /// Button references stay null until OnCreateView finds them in the inflated layout.
    /// </summary>
    private Button? freeBtn;
    private Button? advancedBtn;
    private Button? advancedOneMinuteBtn;
    private Button? crashBtn;
    private Button? simulateAdvancedPurchase;
    private Button? simulateEditorPurchase;

    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
    }
    
    public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        // With attachToRoot set to false, the fragment returns the view and the framework attaches
        // it to the container.
        View? view = inflater.Inflate(UI.Backstage.Tablet.Side_View.Backstage_Debug.Resource.Layout.debug_layout, container, false);
        freeBtn = view?.FindViewById<Button>(UI.Backstage.Tablet.Side_View.Backstage_Debug.Resource.Id.Free);
        advancedBtn = view?.FindViewById<Button>(UI.Backstage.Tablet.Side_View.Backstage_Debug.Resource.Id.Advanced);
        advancedOneMinuteBtn = view?.FindViewById<Button>(UI.Backstage.Tablet.Side_View.Backstage_Debug.Resource.Id.AdvancedOneMinute);
        crashBtn = view?.FindViewById<Button>(UI.Backstage.Tablet.Side_View.Backstage_Debug.Resource.Id.ThrowException);
        Button? completeEditorBtn = view?.FindViewById<Button>(UI.Backstage.Tablet.Side_View.Backstage_Debug.Resource.Id.CompleteEditor);
        simulateAdvancedPurchase = view?.FindViewById<Button>(UI.Backstage.Tablet.Side_View.Backstage_Debug.Resource.Id.SimulateAdvancedPurchase);
        simulateEditorPurchase = view?.FindViewById<Button>(UI.Backstage.Tablet.Side_View.Backstage_Debug.Resource.Id.SimulateEditorPurchase);
        // Removing before adding keeps a single FreeBtn_Click subscription on a button instance
        // even if it is bound again. The ! only silences warnings, so a missing id throws a
        // NullReferenceException at this line.
        freeBtn!.Click -= FreeBtn_Click;
        freeBtn.Click += FreeBtn_Click;
        advancedBtn!.Click -= AdvancedBtn_Click;
        advancedBtn.Click += AdvancedBtn_Click;
        advancedOneMinuteBtn!.Click -= AdvancedOneMinuteBtn_Click;
        advancedOneMinuteBtn.Click += AdvancedOneMinuteBtn_Click;
        crashBtn!.Click -= CrashBtn_Click;
        crashBtn.Click += CrashBtn_Click;
        // Grants the Editor type for seven days after the click, by the device's local clock, then
        // refreshes the screen like the named handlers below.
        completeEditorBtn!.Click += (object? sender, EventArgs _) => {
            SubscriptionsManager.Instance.SetSubscription(Subscription.Types.Editor, DateTime.Now.AddDays(7.0), false);
            Toast.MakeText(Activity!, "Complete Editor subscription activated!", ToastLength.Short)!.Show();
            AppActivity.TabletActivity!.RefreshScreen(false, false);
        };
        // Simulated purchases only show a toast afterwards; unlike the forced-subscription
        // buttons, they make no RefreshScreen call.
        simulateAdvancedPurchase!.Click += (object? sender, EventArgs _) =>
        {
            SubscriptionsManager.Instance.SimulatePurchase(Subscription.Types.AdvancedView);
            Toast.MakeText(Activity!, "Simulating Advanced-Viewer purchase", ToastLength.Long)!.Show();
        };

        simulateEditorPurchase!.Click += (object? sender, EventArgs _) =>
        {
            SubscriptionsManager.Instance.SimulatePurchase(Subscription.Types.Editor);
            Toast.MakeText(Activity!, "Simulating Complete Editor purchase", ToastLength.Long)!.Show();
        };
        // Under this flag the two advanced-viewer buttons and the advanced purchase simulation are
        // hidden; their handlers stay attached but cannot be reached.
        if (AppActivity.IsProjectPlan365)
        {
            advancedBtn!.Visibility = ViewStates.Gone;
            advancedOneMinuteBtn!.Visibility = ViewStates.Gone;
            simulateAdvancedPurchase!.Visibility = ViewStates.Gone;
        }
        return view;
    }

    public override void OnResume()
    {
        base.OnResume();
        // The sign-in top view is recoloured only on universal builds running on a tablet.
        if(AndroidHelper.Application.IsTablet && AppActivity.IsUniversal)
            TabletMainActivity.SignInTopView?.UpdateColor(View!);
    }

    /// <summary>
    /// Throws inside the click handler so the exception propagates out of the UI event.
    /// </summary>
    private void CrashBtn_Click(object? sender, EventArgs e) => throw new Exception("Test crash");

    private void AdvancedOneMinuteBtn_Click(object? sender, EventArgs e)
    {
        // The expiry is five seconds after the click, taken from DateTime.Now.
        SubscriptionsManager.Instance.SetSubscription(Subscription.Types.AdvancedView, DateTime.Now.AddSeconds(5.0), false);
        Toast.MakeText(Activity!, "Advanced-Viewer (1 minute) activated!", ToastLength.Short)!.Show();
        AppActivity.TabletActivity!.RefreshScreen(false, false);
    }

    private void AdvancedBtn_Click(object? sender, EventArgs e)
    {
        SubscriptionsManager.Instance.SetSubscription(Subscription.Types.AdvancedView, DateTime.Now.AddDays(7.0), false);
        Toast.MakeText(Activity!, "Advanced-Viewer subscription activated!", ToastLength.Short)!.Show();
        AppActivity.TabletActivity!.RefreshScreen(false, false);
    }

    private void FreeBtn_Click(object? sender, EventArgs e)
    {
        // Free gets DateTime.MinValue, the earliest representable time, as its expiry.
        SubscriptionsManager.Instance.SetSubscription(Subscription.Types.Free, DateTime.MinValue, false);
        Toast.MakeText(Activity!, "Free subscription activated!", ToastLength.Short)!.Show();
        AppActivity.TabletActivity!.RefreshScreen(false, false);
    }
}
