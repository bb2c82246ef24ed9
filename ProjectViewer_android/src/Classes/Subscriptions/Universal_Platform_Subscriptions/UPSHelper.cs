/*
 * Static helpers around the Universal Platform subscription provider, obtained by casting the
 * SubscriptionsManager singleton's current provider. Sign-in goes through a dialog whose success
 * stores the sign-in info, refreshes UPS-related views and re-fetches the subscription from the
 * server. RefreshSubscriptionFromServer shows a loading dialog and, on a response, decides whether
 * to apply, clear or keep the current subscription from the running app, the subscription type,
 * trial state and expiry. It then refreshes screens and may try to restore a trial license. Other
 * helpers open store pages in the browser, start trials by product code and map subscriptions to
 * display names.
 */
using Android.Views;
using Android.Widget;
using System;
using static ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions.UPSHelper;

namespace ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions
{
    public static class UPSHelper
    {
        /// <summary>
        /// Read once when the class is first used; Provider re-reads SubscriptionsProvider on every
        /// access and throws InvalidCastException if it is not a UniversalPlatform.
        /// </summary>
        private static SubscriptionsManager _subscriptionsManager = SubscriptionsManager.Instance;
        public static Provider.UniversalPlatform Provider => (Provider.UniversalPlatform)_subscriptionsManager.SubscriptionsProvider;

        public static void CheckIfExpired()
        {
        }

        /// <summary>
        /// Without internet it shows an error and never opens the dialog, so onSuccess is not
        /// called.
        /// </summary>
        public static void ShowSignInDialog(Action<Provider.UniversalPlatform.SignInInformation> onSuccess = null)
        {
            if (!AndroidHelper.Application.HasInternet)
            {
                Dialogs.InformationDialog.Show("Error",
                    AppActivity.Internationalize("kUPS_PleaseCheckInternet"));
                return;
            }

            var dialog = new Dialogs.SignInDialog(info =>
            {
                // Runs first so the caller's onSuccess sees the sign-in info already stored and
                // the refresh already started.
                OnSuccessfullySignedIn(info);
                onSuccess?.Invoke(info);
            });
            dialog.Show(AppActivity.GetActivity().FragmentManager, "UPS Sign In Dialog");
        }

        private static void OnSuccessfullySignedIn(Provider.UniversalPlatform.SignInInformation info)
        {
            Provider.SetSignInInformation(info);

            // Redraws only views that IsRelatedToUPS accepts, so they pick up the new signed-in
            // state.
            RefreshableViewsManager.Instance.RefreshViews(view => IsRelatedToUPS(view));
            RefreshSubscriptionFromServer();
        }

        /// <summary>
        /// The loading dialog is dismissed in both the success and the failure callback.
        /// </summary>
        public static void RefreshSubscriptionFromServer()
        {
            var loadingDlg = new Dialogs.LoadingDialog();
            loadingDlg.Show(AppActivity.GetActivity().FragmentManager, "Loading Dialog");
            Provider.GetActiveSubscription(
                (subInfoResponse, sub) => {
                    loadingDlg.Dismiss();

                    // Clears the trial bar's closed flag on every successful response, before any
                    // of the checks below.
                    Dialogs.TrialBarView.WasClosed = false;
                    // conSub is built from the raw response and decides which dialog appears; sub
                    // is what the server-side path hands back and is what actually gets applied.
                    var conSub = new Subscription(subInfoResponse);

                    // Deferred so that it runs either immediately or only after the mismatch
                    // dialog is dismissed.
                    Action onDismiss = () =>
                        {
                            if (sub is null)
                            {
                                // A null result clears the current subscription only when it is
                                // not a trial, so a local trial survives.
                                if (_subscriptionsManager.CurrentSubscription?.Trial != true)
                                    _subscriptionsManager.SetSubscription(sub);
                                CheckIfExpired();
                                AppActivity.RefreshCurrentScreen(false);
                            }
                            else
                            {
                                // Applied only when the type matches the running app and has not
                                // expired; for example, an Editor subscription in the viewer app
                                // falls to the else branch.
                                if (((AppActivity.IsProjectViewer && sub.Type == Subscription.Types.AdvancedView) ||
                                    (AppActivity.IsProjectPlan365 && sub.Type == Subscription.Types.Editor)) && !sub.Expired)
                                {
                                    _subscriptionsManager.SetSubscription(sub);
                                    var infoDlg = Dialogs.InformationDialog.Show("Info",
                                        string.Format(AppActivity.Internationalize("kUPS_Restore"), GetSubscriptionName(subInfoResponse)));
                                    infoDlg.SetOnDismiss(CheckIfExpired);
                                }
                                else
                                {
                                    if (_subscriptionsManager.CurrentSubscription?.Trial != true)
                                        _subscriptionsManager.SetSubscription(null);
                                    CheckIfExpired();
                                }

                                AppActivity.RefreshCurrentScreen(false);
                            }
                            // Runs on both branches: with no active license, it attempts to
                            // restore a trial.
                            if (!License.LicenseManager.HasActiveLicense)
                                License.LicenseManager.TryToRestoreTrial();

                            RefreshableViewsManager.Instance.RefreshViews(view => IsRelatedToUPS(view));
                        };

                    // A trial that matches the running app returns here, so onDismiss never runs
                    // and nothing is applied or refreshed on this response.
                    if (conSub.Trial && ((conSub.Type == Subscription.Types.Editor && AppActivity.IsProjectPlan365) ||
                        (conSub.Type == Subscription.Types.AdvancedView && AppActivity.IsProjectViewer)))
                        return;

                    // A subscription meant for the other app first shows an explanation, and
                    // onDismiss runs when that dialog closes.
                    if (conSub.Type == Subscription.Types.AdvancedView && AppActivity.IsProjectPlan365 ||
                            conSub.Type == Subscription.Types.Editor && AppActivity.IsProjectViewer)
                    {
                        var projectString = AppActivity.IsProjectPlan365 ? "Project Viewer 365" : "Project Plan 365";
                        Dialogs.InformationDialog.Show(AppActivity.ApplicationName, $"This account contains a subscription only valid for {projectString} and it can't be used for {AppActivity.ApplicationName}.\nPlease install {projectString} application and try again.")
                            .SetOnDismiss(onDismiss);
                    }
                    else
                    {
                        onDismiss();
                    }

                },
                () =>
                {
                    loadingDlg.Dismiss();
                    Dialogs.InformationDialog.Show("Error",
                                                        AppActivity.Internationalize("kUPS_AccessSubscriptionProblem") + " "
                                                        + AppActivity.Internationalize("kUPS_PleaseCheckInternet"));
                },
                true);
        }

        /// <summary>
        /// Used as the filter for RefreshViews so that only account- and subscription-related views
        /// are redrawn.
        /// </summary>
        public static bool IsRelatedToUPS(Classes.Interfaces.IRefreshable view)
        {
            return view is SignInTopView ||
                   view is Subscriptions.Universal_Platform_Subscriptions.ISubscriptionsView ||
                   view is Fragments.Backstage.AccountTabFragment.UserInformationView ||
                   view is Fragments.Backstage.AccountTabFragment.ProductInformationView ||
                   view is Dialogs.RegisterDialog ||
                   view is Dialogs.TrialBarView ||
                   view is Dialogs.TrialExpiredView;
        }

        public static void SignOut()
        {
            Provider.SignOut();
            RefreshableViewsManager.Instance.RefreshViews(view => IsRelatedToUPS(view));
        }

        public static void RestoreSubscription()
        {
            RefreshSubscriptionFromServer();
        }

        public static void GoToBackstageAccount()
        {
            AppActivity.ShowBackstage(Fragments.Phone.Content.Backstage.BackstageFragment.BackstageTabs.Account);
        }

        /// <summary>
        /// Free and any other type return without opening anything.
        /// </summary>
        public static void Purchase(Subscription.Types type)
        {
            string uri = "";
            var currSub = _subscriptionsManager.CurrentSubscription;
            if (type == Subscription.Types.AdvancedView)
                uri = "https://www.vendor-store.example/ups/Purchase/PurchaseAdvancedViewer";
            else if (type == Subscription.Types.Editor)
                uri = "https://www.vendor-store.example/ups/Purchase/PurchaseCompleteEditor";
            else
                return;

            // Any non-trial current subscription switches to the renew page, whatever its type;
            // for example, a paid AdvancedView with Editor requested opens the Editor renew page.
            if ((!(currSub is null)) && !currSub.Trial)
            {
                if (type == Subscription.Types.AdvancedView)
                    uri = "https://www.vendor-store.example/ups/Purchase/RenewAdvancedViewer";
                else if (type == Subscription.Types.Editor)
                    uri = "https://www.vendor-store.example/ups/Purchase/RenewCompleteEditor";
            }
            // ActionView with the page address hands the page to the device's browser.
            AppActivity.GlobalContext.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(uri)));
        }

        public static bool CanTrial()
        {
            return Provider.IsEligibleForTrial();
        }

        /// <summary>
        /// Maps the server codes that StartTrial also uses: HPU to the editor name and PVU to the
        /// viewer name; a null response or an unknown code gives an empty string.
        /// </summary>
        public static string GetSubscriptionName(UPSClient_PCL.SubscriptionResponse sub)
        {
            if (sub is null) return "";

            switch (sub.SubscriptionType)
            {
                case "HPU": return sub.IsTrial ? "Complete Editor Universal Platform Trial Subscription" : "Complete Editor Universal Platform Subscription";
                case "PVU": return sub.IsTrial ? "Advanced Viewer Universal Platform Trial Subscription" : "Advanced Viewer Universal Platform Subscription";
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns "Trial" both when there is no subscription and for types other than AdvancedView
        /// and Editor, such as Free.
        /// </summary>
        public static string GetSubscriptionName()
        {
            var sub = _subscriptionsManager.CurrentSubscription;
            if (sub is null) return "Trial";

            switch (sub.Type)
            {
                case Subscription.Types.AdvancedView: return sub.Trial ? "Advanced Viewer Universal Platform Trial Subscription" : "Advanced Viewer Universal Platform Subscription";
                case Subscription.Types.Editor: return sub.Trial ? "Complete Editor Universal Platform Trial Subscription" : "Complete Editor Universal Platform Subscription";
            }

            return "Trial";
        }

        public static string GetTrialSubscriptionName(Subscription.Types type)
        {
            if (type == Subscription.Types.AdvancedView)
                return "Advanced Viewer Universal Platform Trial Subscription";
            else if (type == Subscription.Types.Editor)
                return "Complete Editor Universal Platform Trial Subscription";

            return "";
        }

        /// <summary>
        /// When the user is not signed in, only the sign-in dialog opens; no trial starts after
        /// signing in, since no callback is passed.
        /// </summary>
        public static void StartTrial(Subscription.Types type)
        { 
            if (!Provider.IsSignedIn())
            {
                ShowSignInDialog();
                return;
            }

            var loadingDlg = new Dialogs.LoadingDialog();
            loadingDlg.Show(AppActivity.GetActivity().FragmentManager, "Loading Dialog");
            Action<UPSClient_PCL.StartTrialResponse> onSuccess = res =>
                {
                    loadingDlg.Dismiss();
                    // Only Success shows a message; the server refresh waits until the user
                    // dismisses it.
                    if (res.Status == UPSClient_PCL.StartTrialStatus.Success)
                    {
                        var infoDlg = Dialogs.InformationDialog.Show("Info", string.Format(AppActivity.Internationalize("kUPS_TrialSuccesfullyStarted"), GetTrialSubscriptionName(type)));
                        infoDlg.SetOnDismiss(() => { RefreshSubscriptionFromServer(); });
                    }
                };

            Action<UPSClient_PCL.StartTrialResponse> onFail = res =>
                {
                    loadingDlg.Dismiss();
                    // Statuses other than NotEligible and Failure just close the loading dialog.
                    if (res.Status == UPSClient_PCL.StartTrialStatus.NotEligible)
                        Dialogs.InformationDialog.Show("Info", AppActivity.Internationalize("kUPS_TrialAlreadyStarted"));
                    else if(res.Status == UPSClient_PCL.StartTrialStatus.Failure)
                        Dialogs.InformationDialog.Show("Info", AppActivity.Internationalize("kUPS_StartTrialProblem"));
                };

            // The product codes match GetSubscriptionName: PVU for AdvancedView, HPU for Editor.
            if(type == Subscription.Types.AdvancedView)
                Provider.StartTrial("PVU", onSuccess, onFail);
            else if(type == Subscription.Types.Editor)
                Provider.StartTrial("HPU", onSuccess, onFail);
        }

        public static void ShowAccountInformation()
        {
            string uri = "";
            // When signed in, the user's email is added as a query parameter on the sign-in page.
            if (Provider.IsSignedIn())
                uri = $"https://www.vendor-store.example/ups/Account/SignIn?email={Provider.UserInformation.Email}";
            else
                uri = "https://www.vendor-store.example/ups/Account/SignIn";

            AppActivity.GlobalContext.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(uri)));
        }

        public static void OpenPurchase()
        {
            string uri = "";
            // The product follows the running app, not the current subscription type.
            if (AppActivity.IsProjectPlan365)
                uri = "https://www.vendor-store.example/ups/Purchase/PurchaseCompleteEditor";
            else
                uri = "https://www.vendor-store.example/ups/Purchase/PurchaseAdvancedViewer";
            var currSub = _subscriptionsManager.CurrentSubscription;
            // A non-trial current subscription switches to the matching renew page.
            if ((!(currSub is null)) && !currSub.Trial)
            {
                if (AppActivity.IsProjectPlan365)
                    uri = "https://www.vendor-store.example/ups/Purchase/RenewCompleteEditor";
                else
                    uri = "https://www.vendor-store.example/ups/Purchase/RenewAdvancedViewer";
            }
            // Appended after the renew choice, so both purchase and renew pages get the email when
            // the user is signed in.
            if(Provider.IsSignedIn())
                uri += $"?email={Provider.UserInformation.Email}";

            AppActivity.GlobalContext.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(uri)));
        }
    }
}
