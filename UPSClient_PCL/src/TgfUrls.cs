/*
 * Builds the portal page addresses the app links to from a host and path segment chosen at
 * startup. Initialize picks the public host or localhost and the release or beta segment. It then
 * fills the static properties: a PortalUrls object whose fields are that base plus a fixed page
 * path, and three article links built on the host alone. Until Initialize runs, Portal and the
 * article links are null. Calling Initialize again replaces all of them.
 */
namespace UPSClient_PCL.src
{
    public static class TgfUrls
    {
        public const string Host = "https://www.portal.example";
        /// <summary>
        /// Plain http on port 1313; Initialize uses it only when isLocal is true.
        /// </summary>
        public const string LocalHost = "http://localhost:1313";

        /// <summary>
        /// Path segment placed after the host; the beta segment below is used when isBeta is true.
        /// </summary>
        public const string UpsPath = "ups";
        public const string UpsBetaPath = "upsbeta";

        /// <summary>
        /// Set only by Initialize; the private setters stop other code from changing them.
        /// </summary>
        public static string MoreInfoTeamRoles { get; private set; }
        public static string MoreInfoSubscriptions { get; private set; }
        public static string MoreInfoBusinessPlan { get; private set; }
        public static PortalUrls Portal { get; private set; }

        /// <summary>
        /// isLocal defaults to false, so Initialize(true) gives the beta path on the public host.
        /// </summary>
        public static void Initialize(bool isBeta, bool isLocal = false)
        {
            string upsPath = isBeta ? UpsBetaPath : UpsPath;
            string host = isLocal ? LocalHost : Host;

            string baseUrl = string.Format("{0}/{1}", host, upsPath);

            Portal = new PortalUrls(baseUrl);

            // Article links build on the host rather than baseUrl, so beta and release give the
            // same links.
            MoreInfoTeamRoles = host + "/articles/standard-business-roles";
            MoreInfoSubscriptions = host + "/articles/purchase-standard-subscription";
            MoreInfoBusinessPlan = host + "/articles/purchase-business-subscription";
        }

        /// <summary>
        /// Holds each page address in a readonly field fixed by the constructor, so a different
        /// base needs a new instance.
        /// </summary>
        public class PortalUrls
        {
            public readonly string BaseUrl;
            public readonly string SignIn;
            public readonly string SignUp;
            public readonly string Loading;
            public readonly string FewMoreDetails;
            public readonly string FewMoreDetailsLite;
            /// <summary>
            /// Each third-party sign-in field maps to /ThirdPartySignIn/ followed by the part of
            /// the name after the underscore.
            /// </summary>
            public readonly string ThirdPartySignIn_Apple;
            public readonly string ThirdPartySignIn_Google;
            public readonly string ThirdPartySignIn_GoogleFromApps;
            public readonly string ThirdPartySignIn_Microsoft;
            public readonly string ThirdPartySignIn_LinkedIn;
            public readonly string ThirdPartySignIn_EnterEmail;
            public readonly string AddNewPeople;
            public readonly string AddNewTeamMember;
            public readonly string TeamMembers;
            public readonly string AccountTeamMembers;
            public readonly string ForgotPassword;
            public readonly string PurchaseStandard;
            public readonly string PurchaseBusiness;
            public readonly string RenewStandard;
            public readonly string RenewBusiness;
            public readonly string ThankYouPurchase;
            public readonly string OrderRejected;
            public readonly string PlaceOrder;
            public readonly string PurchaseOptions;
            public readonly string UpgradeToBusiness;
            public readonly string CancelSubscription;
            public readonly string SubscriptionCanceled;
            public readonly string ChangePassword;
            public readonly string PasswordWasChanged;
            public readonly string Billing;
            public readonly string EditPaymentInformation;
            public readonly string SavePaymentInformation;
            public readonly string OptionsForStartTrial;
            public readonly string PaymentInfoForTrial;
            public readonly string StartTrial;
            public readonly string Home;
            public readonly string AddSubscriptionsWhileInTrialPurchase;
            public readonly string AddSubscriptionsWhileInTrialAutocompleted;
            public readonly string AddSubscriptionsWhileInTrial;
            public readonly string UpgradeToBusinessWhileInTrialAutocompleted;
            public readonly string UpgradeToBusinessWhileInTrial;
            public readonly string KeepAutoRenew;
            public readonly string StopAutomaticRenewalFromApp;
            public readonly string StopAutomaticRenewalReasonFromApp;
            public readonly string RequestDeleteAccountFromApp;
            public readonly string KeepAccount;
            public readonly string ResponseDeleteAccountRequest;
            public readonly string SuccessProcessDeleteAccountRequest;
            public readonly string ScheduledReports;
            public readonly string ScheduledReportsPreview;
            public readonly string Portfolios;

            public PortalUrls(string baseUrl)
            {
                BaseUrl = baseUrl;
                SignIn = baseUrl + "/Account/SignIn";
                SignUp = baseUrl + "/Account/SignUp";
                Loading = baseUrl + "/Account/Loading";
                FewMoreDetails = baseUrl + "/FewMoreDetails";
                ThirdPartySignIn_Apple = baseUrl + "/ThirdPartySignIn/Apple";
                ThirdPartySignIn_Google = baseUrl + "/ThirdPartySignIn/Google";
                ThirdPartySignIn_GoogleFromApps = baseUrl + "/ThirdPartySignIn/GoogleFromApps";
                ThirdPartySignIn_Microsoft = baseUrl + "/ThirdPartySignIn/Microsoft";
                ThirdPartySignIn_LinkedIn = baseUrl + "/ThirdPartySignIn/LinkedIn";
                ThirdPartySignIn_EnterEmail = baseUrl + "/ThirdPartySignIn/EnterEmail";
                AddNewPeople = baseUrl + "/AddNewPeople";
                AddNewTeamMember = baseUrl + "/AddNewTeamMember";
                TeamMembers = baseUrl + "/TeamMembers";
                AccountTeamMembers = baseUrl + "/Account/TeamMembers";
                ForgotPassword = baseUrl + "/Account/ForgotPassword";
                PurchaseStandard = baseUrl + "/Purchase/Standard";
                PurchaseBusiness = baseUrl + "/Purchase/Business";
                RenewStandard = baseUrl + "/Purchase/RenewStandard";
                RenewBusiness = baseUrl + "/Purchase/RenewBusiness";
                // ThankYouPurchase maps to /ThankYou; several field names differ from their paths,
                // so read the path here rather than infer it from the name.
                ThankYouPurchase = baseUrl + "/ThankYou";
                OrderRejected = baseUrl + "/OrderRejected";
                PlaceOrder = baseUrl + "/PlaceOrder";
                PurchaseOptions = baseUrl + "/Purchase/Options";
                UpgradeToBusiness = baseUrl + "/Purchase/UpgradeToBusiness";
                // The CancelSubscription and ChangePassword paths end in FromApp, though the field
                // names do not.
                CancelSubscription = baseUrl + "/CancelSubscriptionFromApp";
                SubscriptionCanceled = baseUrl + "/SubscriptionCanceled";
                ChangePassword = baseUrl + "/Account/ChangePasswordFromApp";
                PasswordWasChanged = baseUrl + "/Account/PasswordWasChanged";
                Billing = baseUrl + "/Billing";
                EditPaymentInformation = baseUrl + "/Billing/EditPaymentInformation";
                SavePaymentInformation = baseUrl + "/Billing/SavePaymentInformation";
                OptionsForStartTrial = baseUrl + "/Account/OptionsForStartTrial";
                PaymentInfoForTrial = baseUrl + "/Account/PaymentInfoForTrial";
                StartTrial = baseUrl + "/Account/StartTrial";
                Home = baseUrl + "/Account/Home";
                // AddSubscriptionsWhileInTrialPurchase sits under /Purchase, while the two fields
                // after it sit directly under the base.
                AddSubscriptionsWhileInTrialPurchase = baseUrl + "/Purchase/AddSubscriptionsWhileInTrial";
                AddSubscriptionsWhileInTrialAutocompleted = baseUrl + "/AddSubscriptionsWhileInTrialAutocompleted";
                AddSubscriptionsWhileInTrial = baseUrl + "/AddSubscriptionsWhileInTrial";
                // Both WhileInTrial upgrade fields sit directly under the base, unlike
                // UpgradeToBusiness, which sits under /Purchase.
                UpgradeToBusinessWhileInTrialAutocompleted = baseUrl + "/UpgradeToBusinessAutocompleted";
                UpgradeToBusinessWhileInTrial = baseUrl + "/UpgradeToBusiness";
                KeepAutoRenew = baseUrl + "/KeepAutoRenew";
                StopAutomaticRenewalFromApp = baseUrl + "/StopAutomaticRenewalFromApp";
                StopAutomaticRenewalReasonFromApp = baseUrl + "/StopAutomaticRenewalReasonFromApp";
                FewMoreDetailsLite = baseUrl + "/FewMoreDetailsLite";
                RequestDeleteAccountFromApp = baseUrl + "/RequestDeleteAccountFromApp";
                ResponseDeleteAccountRequest = baseUrl + "/ResponseDeleteAccountRequest";
                SuccessProcessDeleteAccountRequest = baseUrl + "/SuccessProcessDeleteAccountRequest";
                KeepAccount = baseUrl + "/KeepAccount";
                // The scheduled-report fields use /Account/Reports, with Preview one level below
                // it.
                ScheduledReports = baseUrl + "/Account/Reports";
                ScheduledReportsPreview = baseUrl + "/Account/Reports/Preview";
                Portfolios = baseUrl + "/Account/Portfolios";
            }
        }
    }

}
