/*
 * Static helpers tie the app's screens to the Universal Platform subscription provider: they open
 * sign-in, trial, purchase and account pages, and name the subscription types. Sign-in runs
 * through OnSuccessfullySignedIn into RefreshSubscriptionFromServer, which also serves restore and
 * trial start, so each of these paths ends with one server lookup. That lookup reconciles the
 * server's answer with the current app flavour through AppActivity.IsProjectViewer and
 * IsProjectPlan365 and writes the outcome to SubscriptionsManager.Instance. After each change in
 * sign-in state, the views picked by IsRelatedToUPS are refreshed.
 */
using System;
using Android.Content;
using Android.Net;
using Android.Util;
using ProjectViewer_android.Classes.AndroidHelper;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.Fragments.Backstage;
using ProjectViewer_android.Classes.Fragments.Phone.Content.Backstage;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.Subscriptions.Provider;
using UPSClient_PCL;
using static ProjectViewer_android.Classes.Subscriptions.Provider.UniversalPlatform;
using Uri = Android.Net.Uri;

namespace ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions
{
    public static class UPSHelper
    {
        /// <summary>
        /// The cast succeeds only while the manager's active provider is a UniversalPlatform; any
        /// other provider type makes every member that reads Provider throw InvalidCastException.
        /// </summary>
        public static UniversalPlatform Provider => (UniversalPlatform)_subscriptionsManager.SubscriptionsProvider;

        private static SubscriptionsManager _subscriptionsManager = SubscriptionsManager.Instance;

        public static void CheckIfExpired()
        {
        }

        /// <summary>
        /// Without internet the dialog never opens, so neither the sign-in work nor onSuccess runs.
        /// On success the app's own handling runs before the caller's callback.
        /// </summary>
        public static void ShowSignInDialog(Action<SignInInformation> onSuccess = null)
        {
            if (!Application.HasInternet)
            {
                InformationDialog.Show("Error", AppActivity.Internationalize("kUPS_PleaseCheckInternet"));
                return;
            }
            var dlg = new SignInDialog(onInfo =>
            {
                OnSuccessfullySignedIn(onInfo);
                onSuccess?.Invoke(onInfo);
            });
            dlg.Show(AppActivity.GetActivity().FragmentManager, "UPS Sign In Dialog");
        }

        private static void OnSuccessfullySignedIn(SignInInformation info)
        {
            // The sign-in information is stored first, because the view refresh and the server
            // lookup that follow both read the provider's signed-in state.
            Provider.SetSignInInformation(info);

            // check if sign in was successfull and refresh ui
            RefreshableViewsManager.Instance.RefreshViews(view => IsRelatedToUPS(view));
            RefreshSubscriptionFromServer();
        }

        public static void RefreshSubscriptionFromServer()
        {
            // The loading dialog stays up until one of the two callbacks below dismisses it.
            var loadingDlg = new LoadingDialog();
            loadingDlg.Show(AppActivity.GetActivity().FragmentManager, "Loading Dialog");
            Provider.GetActiveSubscription(
                (subInfoResponse, sub) =>
                {
                    loadingDlg.Dismiss();
                    TrialBarView.WasClosed = false;
                    // The server response is turned into a Subscription only to test its trial
                    // flag and type against the app flavour; the value stored later is sub from
                    // the callback.
                    Subscription subscription = new Subscription(subInfoResponse);
                    // this can happen if the user wants to restore a subscription with different
                    // type (i.e Viewer instead of Editor)
                    Action method = () =>
                    {
                        if (sub == null)
                        {
                            // A current trial is kept when the server reports no subscription;
                            // only a non-trial subscription is cleared.
                            if (!SubscriptionsManager.Instance.CurrentSubscription.Trial)
                                SubscriptionsManager.Instance.SetSubscription(sub);
                            CheckIfExpired();
                            AppActivity.RefreshCurrentScreen(false);
                        }
                        else
                        {
                            // need to check if the user has trialed a Viewer and just bought the editor
                            bool sameType = AppActivity.IsProjectViewer &&
                                                sub.Type == Subscription.Types.AdvancedView;
                            if (AppActivity.IsProjectPlan365)
                                sameType |= sub.Type == Subscription.Types.Editor;
                            // A matching, unexpired subscription replaces the current one and the
                            // user is told it was restored. A mismatched or expired one clears the
                            // current subscription unless that is a trial.
                            if (sameType && !sub.Expired)
                            {
                                SubscriptionsManager.Instance.SetSubscription(sub);
                                InformationDialog.Show("Info",
                                        string.Format(AppActivity.Internationalize(
                                                "kUPS_Restore"), GetSubscriptionName(subInfoResponse)))
                                    .SetOnDismiss(CheckIfExpired);
                            }
                            else
                            {
                                if (!SubscriptionsManager.Instance.CurrentSubscription.Trial)
                                    SubscriptionsManager.Instance.SetSubscription(null);
                                CheckIfExpired();
                            }
                            AppActivity.RefreshCurrentScreen(false);
                        }
                        // if we don't have an active license, try to restore the trial
                        if (!LicenseManager.HasActiveLicense)
                            LicenseManager.TryToRestoreTrial();
                        // checks the ui and refreshes it
                        RefreshableViewsManager.Instance.RefreshViews(view => IsRelatedToUPS(view));
                    };
                    // A trial whose type matches the running app returns here, so the shared
                    // action does not run and nothing is stored or refreshed.
                    if (subscription.Trial &&
                        ((subscription.Type == Subscription.Types.Editor && AppActivity.IsProjectPlan365)
                         || (subscription.Type == Subscription.Types.AdvancedView && AppActivity.IsProjectViewer)))
                    {
                        return;
                    }
                    // The && binds tighter than ||, so this matches an AdvancedView subscription
                    // in IsProjectPlan365 or an Editor subscription in IsProjectViewer. Example:
                    // Editor while IsProjectViewer is true shows the dialog and runs the action
                    // only on dismiss.
                    if (subscription.Type == Subscription.Types.AdvancedView
                        && AppActivity.IsProjectPlan365
                        || (subscription.Type == Subscription.Types.Editor && AppActivity.IsProjectViewer))
                    {
                        var pvString = AppActivity.IsProjectPlan365
                            ? "Project Viewer 365"
                            : "Project Plan 365";
                        InformationDialog.Show(AppActivity.ApplicationName,
                                "This account contains a subscription only valid for " +
                                pvString + " and it can't be used for " +
                                AppActivity.ApplicationName +
                                ".\nPlease install " + pvString + " application and try again.")
                            .SetOnDismiss(method);
                        return;
                    }
                    method();
                },
                () =>
                {
                    // On failure the loading dialog is closed and an error is shown; the stored
                    // subscription is left unchanged.
                    loadingDlg.Dismiss();
                    InformationDialog.Show("Error", AppActivity.Internationalize(
                                               "kUPS_AccessSubscriptionProblem") + " " +
                                           AppActivity.Internationalize("kUPS_PleaseCheckInternet"));
                },
                true
            );
        }

        /// <summary>
        /// Used as the filter for RefreshViews, so only these sign-in, subscription, account,
        /// register and trial views are redrawn. A new subscription-dependent view must be added
        /// here to refresh.
        /// </summary>
        public static bool IsRelatedToUPS(IRefreshable view)
        {
            return
                view is SignInTopView ||
                view is ISubscriptionsView ||
                view is AccountTabFragment.UserInformationView ||
                view is AccountTabFragment.ProductInformationView ||
                view is RegisterDialog ||
                view is TrialBarView ||
                view is TrialExpiredView;
        }

        public static void SignOut()
        {
            // The provider is signed out before the refresh so the views redraw in the signed-out
            // state.
            Provider.SignOut();
            RefreshableViewsManager.Instance.RefreshViews(view => IsRelatedToUPS(view));
        }

        public static void RestoreSubscription()
        {
            RefreshSubscriptionFromServer();
        }

        public static void GoToBackstageAccount()
        {
            AppActivity.ShowBackstage(BackstageFragment.BackstageTabs.Account);
        }

        public static void Purchase(Subscription.Types type)
        {
            // Only AdvancedView and Editor get a page; any other type returns without opening a
            // browser.
            string URL = "";
            var sub = SubscriptionsManager.Instance.CurrentSubscription;
            if (type == Subscription.Types.AdvancedView)
                URL = "https://www.plan-portal.example/ups/Purchase/PurchaseAdvancedViewer";
            else if (type == Subscription.Types.Editor)
                URL = "https://www.plan-portal.example/ups/Purchase/PurchaseCompleteEditor";
            else
                return;
            // A current non-trial subscription switches to the renew page for the same type.
            // Example: Editor while holding a paid subscription opens the editor renew page, while
            // Editor during a trial opens the purchase page.
            if (sub != null && !sub.Trial)
            {
                if (type == Subscription.Types.AdvancedView)
                    URL = "https://www.plan-portal.example/ups/Purchase/RenewAdvancedViewer";
                else if (type == Subscription.Types.Editor)
                    URL = "https://www.plan-portal.example/ups/Purchase/RenewCompleteEditor";
            }
            // The page opens through an ActionView intent, so the browser or other app that
            // handles web links shows it.
            AppActivity.GlobalContext.StartActivity(new Intent(Intent.ActionView, Uri.Parse(URL)));
        }

        public static bool CanTrial()
        {
            return Provider.IsEligibleForTrial();
        }

        /// <summary>
        /// Server type codes map to display names: "HPU" gives the Complete Editor name and "PVU"
        /// the Advanced Viewer name, each with a trial form. A null response or any other code
        /// gives an empty string.
        /// </summary>
        public static string GetSubscriptionName(SubscriptionResponse sub)
        {
            if (sub == null)
                return "";
            switch (sub.SubscriptionType)
            {
                case "HPU":
                    return sub.IsTrial
                        ? "Complete Editor Universal Platform Trial Subscription"
                        : "Complete Editor Universal Platform Subscription";
                case "PVU":
                    return sub.IsTrial
                        ? "Advanced Viewer Universal Platform Trial Subscription"
                        : "Advanced Viewer Universal Platform Subscription";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Unlike the overload above, this reads the locally stored subscription and returns
        /// "Trial" when there is none or its type is neither AdvancedView nor Editor.
        /// </summary>
        public static string GetSubscriptionName()
        {
            var sub = SubscriptionsManager.Instance.CurrentSubscription;
            if (sub != null)
            {
                switch (sub.Type)
                {
                    case Subscription.Types.AdvancedView:
                        return sub.Trial
                            ? "Advanced Viewer Universal Platform Trial Subscription"
                            : "Advanced Viewer Universal Platform Subscription";
                    case Subscription.Types.Editor:
                        return sub.Trial ? "Complete Editor Universal Platform Trial Subscription"
                            : "Complete Editor Universal Platform Subscription";
                    default:
                        break;
                }
            }
            return "Trial";
        }

        public static string GetTrialSubscriptionName(Subscription.Types type)
        {
            if (type == Subscription.Types.AdvancedView)
                return "Advanced Viewer Universal Platform Trial Subscription";
            if (type == Subscription.Types.Editor)
                return "Complete Editor Universal Platform Trial Subscription";
            return "";
        }

        public static void StartTrial(Subscription.Types type)
        {
            // Starting a trial needs a signed-in account; otherwise the sign-in dialog is shown
            // and the trial must be requested again afterwards.
            if (!Provider.IsSignedIn())
            {
                ShowSignInDialog();
                return;
            }
            var loadingDlg = new LoadingDialog();
            loadingDlg.Show(AppActivity.GetActivity().FragmentManager, "Loading Dialog");
            // Only TrialStarted shows a message, and its dismissal triggers a server refresh so
            // the new trial becomes the stored subscription. Other statuses close the loading
            // dialog silently.
            Action<StartTrialResponse> onSuccess = trialResponse =>
            {
                loadingDlg.Dismiss();
                if (trialResponse.Status == StartTrialStatus.TrialStarted)
                    InformationDialog.Show("Info", string.Format(AppActivity.Internationalize(
                                               "kUPS_TrialSuccesfullyStarted"), GetTrialSubscriptionName(type)))
                        .SetOnDismiss(() =>
                        {
                            // refresh subscription from the server
                            RefreshSubscriptionFromServer();
                        });
            };
            // TrialAlreadyStarted and Error get their own messages; any other status only closes
            // the loading dialog.
            Action<StartTrialResponse> onError = trialResponse =>
            {
                loadingDlg.Dismiss();
                if (trialResponse.Status == StartTrialStatus.TrialAlreadyStarted)
                    InformationDialog.Show("Info",
                        AppActivity.Internationalize("kUPS_TrialAlreadyStarted"));
                else if (trialResponse.Status == StartTrialStatus.Error)
                    InformationDialog.Show("Info",
                        AppActivity.Internationalize("kUPS_StartTrialProblem"));
            };
            // The trial codes match those GetSubscriptionName reads: AdvancedView sends "PVU" and
            // Editor sends "HPU".
            if (type == Subscription.Types.AdvancedView)
                Provider.StartTrial("PVU", onSuccess, onError);
            else if (type == Subscription.Types.Editor)
                Provider.StartTrial("HPU", onSuccess, onError);
        }

        public static void ShowAccountInformation()
        {
            string URL = "";
            // When signed in, the account's email is passed as a query parameter so the sign-in
            // page can use it.
            if (Provider.IsSignedIn())
            {
                URL = "https://www.plan-portal.example/ups/Account/SignIn?email=" +
                                Provider.UserInformation.Email;
            }
            else
            {
                URL = "https://www.plan-portal.example/ups/Account/SignIn";
            }
            AppActivity.GlobalContext.StartActivity(new Intent(Intent.ActionView, Uri.Parse(URL)));
        }

        public static void OpenPurchase()
        {
            string URL = "";
            // The page depends on the running app, not on a requested type: IsProjectPlan365 picks
            // the editor pages and any other flavour picks the viewer pages.
            if (AppActivity.IsProjectPlan365)
                URL = "https://www.plan-portal.example/ups/Purchase/PurchaseCompleteEditor";
            else
                URL = "https://www.plan-portal.example/ups/Purchase/PurchaseAdvancedViewer";
            var sub = SubscriptionsManager.Instance.CurrentSubscription;
            // As in Purchase, a non-trial subscription switches to the renew page.
            if (sub != null && !sub.Trial)
            {
                if (AppActivity.IsProjectPlan365)
                    URL = "https://www.plan-portal.example/ups/Purchase/RenewCompleteEditor";
                else
                    URL = "https://www.plan-portal.example/ups/Purchase/RenewAdvancedViewer";
            }
            // The email is added after the page is chosen, so it appears on both the purchase and
            // the renew page.
            if (Provider.IsSignedIn())
                URL += "?email=" + Provider.UserInformation.Email;
            AppActivity.GlobalContext.StartActivity(new Intent(Intent.ActionView, Uri.Parse(URL)));
        }
    }
}
