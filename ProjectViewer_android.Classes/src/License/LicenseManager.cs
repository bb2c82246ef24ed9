/*
 * Static licensing facade that combines the subscription state held by SubscriptionsManager with
 * an optional product-key LicenseLogic. From those it answers what the user may do and how the
 * license is labelled. Initialize must run first: it stores the activity and the preferences,
 * prepares the subscription manager and, on universal builds only, builds the product from the
 * first install time and restores a saved key. A key is kept only if it is valid and is saved on
 * each accepted set. The properties are recomputed from these two sources on every read.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using ValdeTra.Support.License;
using global::ProjectViewer_android.Classes.Subscriptions;
using global::ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;
using global::ProjectViewer_android.Classes.Subscriptions.Provider;
using Subscription = global::ProjectViewer_android.Classes.Subscriptions.Subscription;

namespace ProjectViewer_android.Classes.License
{
    public static class LicenseManager
    {
        public enum LicenseModes
        {
            Free,
            AdvancedViewer,
            CompleteEditor
        }

        public enum LicenseTypes
        {
            None,
            Subscription,
            ProductKey
        }

        /// <summary>
        /// Captured once when the type initialises, so every member reads the same shared instance.
        /// </summary>
        private static SubscriptionsManager _subscriptionsManager = SubscriptionsManager.Instance;
        /// <summary>
        /// Stays null until SetProductKeyLicense accepts a valid key; an invalid key never replaces
        /// it.
        /// </summary>
        private static LicenseLogic _productKeyLicense;

        /// <summary>
        /// Assigned only in the universal branch of Initialize, so CreateLicense passes null on
        /// other builds.
        /// </summary>
        private static LicenseLogic.Product _product;
        private static Activity _activity;
        private static ISharedPreferences _sharedPreferences;
        private const string SharedPreferencesLicense = "license";
        private const string SharedPreferencesProductKey = "product-key";

        /// <summary>
        /// Reports ProductKey only when the key is valid and CurrentSubscriptionType equals 0.
        /// Every other case, including having no license at all, reports Subscription.
        /// </summary>
        public static LicenseTypes LicenseType2 => (_productKeyLicense?.IsValid() == true && _subscriptionsManager.CurrentSubscriptionType == 0) ? LicenseTypes.ProductKey : LicenseTypes.Subscription;
        /// <summary>
        /// AdvancedViewer is tested first, so on a universal build where IsProjectViewer holds and
        /// a valid key exists, both flags are true and the mode is AdvancedViewer.
        /// </summary>
        public static LicenseModes LicenseMode => IsAdvancedViewer ? LicenseModes.AdvancedViewer : IsCompleteEditor ? LicenseModes.CompleteEditor : LicenseModes.Free;

        public static bool IsAdvancedViewer
        {
            get
            {
                if (AppActivity.IsUniversal)
                {
                    // On universal builds a valid key counts as Advanced Viewer only when
                    // IsProjectViewer holds.
                    return _subscriptionsManager.CurrentSubscriptionType == Subscription.Types.AdvancedView || (AppActivity.IsProjectViewer && (_productKeyLicense?.IsValid() == true));
                }
                else
                {
                    return _subscriptionsManager.CurrentSubscriptionType == Subscription.Types.AdvancedView;
                }
            }
        }

        public static bool IsCompleteEditor
        {
            get
            {
                if (AppActivity.IsUniversal)
                {
                    // On universal builds any valid key counts as Editor, whatever the app flags
                    // say.
                    return _subscriptionsManager.CurrentSubscriptionType == Subscription.Types.Editor || (_productKeyLicense?.IsValid() == true);
                }
                else
                {
                    return _subscriptionsManager.CurrentSubscriptionType == Subscription.Types.Editor;
                }
            }
        }

        public static bool CanEdit{
            get
            {
                if (AppActivity.IsUniversal)
                {
                    // Universal builds also need IsProjectPlan365 before editing is allowed, even
                    // with an Editor license.
                    return IsCompleteEditor && AppActivity.IsProjectPlan365;
                }
                else
                {
                    return IsCompleteEditor;
                }
            }
            
        }

        public static bool HasActiveLicense => IsAdvancedViewer || IsCompleteEditor;

        public static bool IsTrial
        {
            get
            {
                if (_productKeyLicense != null && _productKeyLicense.IsValid() && _productKeyLicense.Result == LicenseLogic.LicenseType.TrialValid) return true;
                if (CurrentSubscription.Trial) return true;
                return false;
            }
        }


        public static int RemainingDays
        {
            get
            {
                // Negative subscription days are clamped, so -3 reports 0.
                var subscriptionRemainingDays = Math.Max(0, _subscriptionsManager.CurrentSubscription.RemainingDays);

                // A stored key takes precedence over the subscription. A trial key reports its own
                // remaining days, clamped at 0. Any other key reports the whole days left until
                // DateTime.MaxValue, a value in the millions.
                if (_productKeyLicense != null)
                {
                    if (_productKeyLicense.Result == LicenseLogic.LicenseType.TrialValid)
                    {
                        return Math.Max(_productKeyLicense.DaysRemaining(), 0);
                    }
                    else
                    {
                        return (int)(DateTime.MaxValue - DateTime.Now).TotalDays;
                    }
                }
                else
                {
                    return subscriptionRemainingDays;
                }

            }
        }

        public static Subscription CurrentSubscription => _subscriptionsManager.CurrentSubscription;

        public static string ProductKey
        {
            get
            {
                // An absent or invalid key yields an empty string rather than null.
                if (_productKeyLicense == null || !_productKeyLicense.IsValid()) return "";
                return _productKeyLicense.GetKey().ToLower();
            }
        }

        public static bool HasPurchasedLicense
        {
            get
            {
                // Trials of either kind never count as purchased, and neither does a Free
                // subscription.
                if (_productKeyLicense != null && _productKeyLicense.IsValid() && _productKeyLicense.Result != LicenseLogic.LicenseType.TrialValid) return true;
                if (!CurrentSubscription.Trial && CurrentSubscription.Type != Subscription.Types.Free) return true;
                return false;
            }
        }

        public static string LicenseName
        {
            get
            {
                // Universal builds with signed-in user information answer here. Business accounts
                // are named by role, with an empty name for any other role; personal accounts are
                // named by whether the subscription is Editor. Without user information the code
                // falls through to the general chain below.
                if(AppActivity.IsUniversal){
                    var provider = UPSHelper.Provider;
                    if (provider.UserInformation != null)
                    {
                        if (provider.UserInformation.IsBusiness)
                        {
                            switch (provider.UserInformation.Role)
                            {
                                case UniversalPlatform.SignInInformation.Roles.Collaborator:
                                    return "Collaborator";
                                case UniversalPlatform.SignInInformation.Roles.Editor:
                                    return "Editor";
                                case UniversalPlatform.SignInInformation.Roles.Manager:
                                    return "Manager";
                                default:
                                    return string.Empty;
                            }
                        }
                        else
                        {
                            if(SubscriptionsManager.Instance.CurrentSubscriptionType == Subscription.Types.Editor){
                                return "Complete Editor";
                            }
                            else
                            {
                                return "Advanced Viewer";
                            }
                        }
                    }
                }

                // These checks run in order and the first match wins. An active, non-trial,
                // unexpired subscription returns its own Name, and a valid key is consulted only
                // once the subscription has expired.
                if (!AppActivity.IsUniversal && LicenseManager.CurrentSubscription.Type == Subscription.Types.Free) return "Free";
                if (!HasActiveLicense) return "Trial";
                if (CurrentSubscription.Trial) return "Trial";
                if (!CurrentSubscription.Expired) return CurrentSubscription.Name;
                if (_productKeyLicense == null) return "NA";
                if (!_productKeyLicense.IsValid()) return "NA";
                if (!AppActivity.IsProjectPlan365) return "Advanced Viewer";
                return "Complete Editor";
            }
        }

        public static string LicenseFullName
        {
            get
            {
                // Follows the same precedence as LicenseName but without the Free and Trial
                // shortcuts. A key-based name gains a Trial suffix when IsTrial holds, giving for
                // example "Advanced Viewer Trial".
                if (!HasActiveLicense) return "NA";
                if (!CurrentSubscription.Expired) return CurrentSubscription.Name;
                if (_productKeyLicense == null) return "NA";
                if (!_productKeyLicense.IsValid()) return "NA";

                var name = AppActivity.IsProjectPlan365 ? "Complete Editor" : "Advanced Viewer";
                if (IsTrial)
                {
                    return name + " Trial";
                }
                else
                {
                    return name;
                }
            }
        }

        public static string LicenseTypeString
        {
            get
            {
                // Non-universal builds decide from the subscription alone. When IsProjectViewer
                // holds, Free is told apart from Subscription; otherwise a trial subscription is
                // reported as Perpetual.
                if (!AppActivity.IsUniversal)
                {
                    if (AppActivity.IsProjectViewer)
                    {
                        if (LicenseManager.CurrentSubscription.Type == Subscription.Types.Free)
                        {
                            return "Free";
                        }
                        return "Subscription";
                    }
                    else
                    {
                        if (CurrentSubscription.Trial) return "Perpetual";
                        return "Subscription";
                    }
                }
                else
                {
                    if (_productKeyLicense != null && !_productKeyLicense.IsValid()) return "Perpetual";
                    return "Subscription";
                }
            }
        }

        public static string LicenseModeString
        {
            get
            {
               
                if (AppActivity.IsUniversal)
                {
                    // A valid key marks the license as tied to the device; otherwise universal
                    // builds report the platform-wide mode.
                    if (_productKeyLicense != null && _productKeyLicense.IsValid())
                    {
                        return "Per Device";
                    }
                    else
                    {
                        return "Universal Platform";
                    }
                }
                else
                {
                    return "One Platform";
                }
            }
        }

        public static string LicenseDatesString {
            get{
                
                if(AppActivity.IsUniversal){
                    if(CurrentSubscription.Type != Subscription.Types.Free){
                        return CurrentSubscription.StartDate.ToShortDateString() + " " + AppActivity.Internationalize("kUPS_To") + " " + CurrentSubscription.FinishDate.ToShortDateString();
                    }else if(CurrentSubscription.Type == Subscription.Types.Free){
                        DateTime startDate = CreateDateTimeSince1970(AndroidHelper.Application.Activity.PackageManager.GetPackageInfo(AndroidHelper.Application.Activity.PackageName, PackageInfoFlags.MatchAll).FirstInstallTime);
                        DateTime finishDate = startDate.AddDays(30);
                        return startDate.ToShortDateString() + " " + AppActivity.Internationalize("kUPS_To") + " " + finishDate.ToShortDateString();
                    }else{
                        return "NA";
                    }
                }
                else
                {
                    
                    if (CurrentSubscription.Type == Subscription.Types.Free)
                    {
                        return "NA";
                    }
                    else{
                        return CurrentSubscription.StartDate.ToShortDateString() + " " + AppActivity.Internationalize("kUPS_To") + " " + CurrentSubscription.FinishDate.ToShortDateString();
                    }
                }
               
            }
        }

        public static void Initialize()
        {
            _activity = AppActivity.GetActivity();
            // Reading and saving the key depend on this field. Calling SetProductKeyLicense with a
            // valid license before Initialize would therefore dereference null.
            _sharedPreferences = _activity.GetSharedPreferences(SharedPreferencesLicense, FileCreationMode.Private);
            _subscriptionsManager.SetActivity(_activity);
            _subscriptionsManager.LoadLocalInfo();
            _subscriptionsManager.InitializeSubscriptionsProvider();



            // Subscription setup above runs on every build; the product-key setup below runs only
            // on universal builds.
            if (AppActivity.IsUniversal)
            {
                var versionType = LicenseLogic.VersionType.Development;
                var productType = AppActivity.IsProjectPlan365 ? LicenseLogic.ProductType.ProjectPlan365Complete : LicenseLogic.ProductType.UniversalPlatform;
                var restrictionType = LicenseLogic.RestrictionType.IsStandAlone;
                // The product description includes the first install time, converted from epoch
                // milliseconds.
                DateTime dateTime = CreateDateTimeSince1970(_activity.PackageManager.GetPackageInfo(_activity.PackageName, PackageInfoFlags.MatchAll).FirstInstallTime);
                _product = new LicenseLogic.Product(LicenseLogic.PlatformType.Android, LicenseLogic.ApplicationType.Global,
                    productType, versionType, restrictionType, dateTime);
                // This must follow the _product assignment, because the restored key is built with
                // _product.
                ReadProductKey();

            }

        }

        public static LicenseLogic CreateLicense(string productKey)
        {
            // Built against the current _product; the returned license is not kept until it is
            // passed to SetProductKeyLicense.
            return new LicenseLogic(productKey, _product, 0);
        }

        public static void SetProductKeyLicense(LicenseLogic licenseLogic)
        {
            // An invalid license is ignored, leaving any earlier valid one and the saved key in
            // place.
            if (!licenseLogic.IsValid()) return;

            _productKeyLicense = licenseLogic;
            SaveProductKey();
        }

        private static void ReadProductKey()
        {
            var productKey = _sharedPreferences.GetString(SharedPreferencesProductKey, null);

            if (productKey != null)
            {
                // Routed through SetProductKeyLicense, which keeps and re-saves the key only if it
                // is valid.
                SetProductKeyLicense(new LicenseLogic(productKey, _product, 0));

                // If the field is still null, the saved key was rejected, so it is removed from
                // preferences and is not read again on the next start.
                if (_productKeyLicense == null)
                {
                    var editor = _sharedPreferences.Edit();
                    editor.Remove(SharedPreferencesProductKey);
                    editor.Apply();
                }
            }
        }

        private static void SaveProductKey()
        {
            SaveProductKey(_productKeyLicense);
        }

        private static void SaveProductKey(LicenseLogic productKeyLicense)
        {
            // Nothing is written when no license is held, so a previously saved key survives.
            if (productKeyLicense == null) return;

            SaveProductKey(productKeyLicense.GetKey());
        }

        private static void SaveProductKey(string productKey)
        {
            var editor = _sharedPreferences.Edit();
            editor.PutString(SharedPreferencesProductKey, productKey);
            editor.Apply();
        }

        public static DateTime CreateDateTimeSince1970(long ms)
        {
            // Treats ms as milliseconds after the start of 1970, and the result has
            // DateTimeKind.Unspecified. For example, 86,400,000 gives exactly one day after that
            // epoch.
            return new DateTime(1970, 1, 1).AddMilliseconds(ms);
        }

        public static void TryToRestoreTrial()
        {
            // Once the trial has been consumed, the install-based trial is never granted again.
            if (_subscriptionsManager.TrialConsumed)
            {
                return;
            }

            if (LicenseManager.CurrentSubscription.Type == Subscription.Types.Free)
            {
                // The trial grants Editor when IsProjectPlan365 holds and AdvancedView otherwise.
                var subscriptionType = AppActivity.IsProjectPlan365 ? Subscription.Types.Editor : Subscription.Types.AdvancedView;
                DateTime startDate = CreateDateTimeSince1970(AndroidHelper.Application.Activity.PackageManager.GetPackageInfo(AndroidHelper.Application.Activity.PackageName, PackageInfoFlags.MatchAll).FirstInstallTime);
                DateTime finishDate = startDate.AddDays(30);
                // Granted only while the 30-day window from first install is still open. An
                // install 10 days ago leaves 20 days and sets the trial; an install 31 days ago
                // sets nothing.
                if (finishDate > DateTime.Now)
                {
                    _subscriptionsManager.SetSubscription(new Subscription(subscriptionType, startDate, finishDate, true));
                }
            }
        }
    }
}
