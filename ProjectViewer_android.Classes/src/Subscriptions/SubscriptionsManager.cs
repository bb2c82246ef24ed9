/*
 * A lazily created singleton that owns the current Subscription, persists it as JSON in the
 * "subscriptions" shared preferences, and forwards store operations to a provider: the universal
 * platform or Google Play. SetActivity must run before any load, save or trial call; until
 * InitializeSubscriptionsProvider runs, the provider calls do nothing. Provider callbacks flow
 * into SetSubscription, which updates CurrentSubscription, refreshes the screen and registered
 * views, marks the trial consumed for paid plans, saves, and switches MPP edit mode. LoadLocalInfo
 * also applies a 30-day trial counted from the install time. Check downgrades a subscription whose
 * finish date has passed.
 */
using System;
using Android.App;
using Android.Content;
using AlveTra;
using Newtonsoft.Json.Linq;
using ProjectViewer_android.Classes.Subscriptions.Provider;
using ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.License;
using ProjectViewer_android.Classes.AndroidHelper;
using Android.Widget;

namespace ProjectViewer_android.Classes.Subscriptions
{
    public sealed class SubscriptionsManager
    {
        private static volatile SubscriptionsManager instance;
        private static object syncRoot = new Object();

        Activity activity;
        ISharedPreferences sharedPreferences;

        private SubscriptionsManager() { }

        public static SubscriptionsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new SubscriptionsManager();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// This throws if CurrentSubscription has not been set yet by LoadLocalInfo or
        /// SetSubscription.
        /// </summary>
        public Subscription.Types CurrentSubscriptionType => CurrentSubscription.Type;
        public Subscription CurrentSubscription { get; set; }

        public IProvider SubscriptionsProvider { get; private set; }

        public void SetActivity(Activity activity)
        {
            this.activity = activity;

            sharedPreferences = activity.GetSharedPreferences("subscriptions", FileCreationMode.Private);
        }

        public void InitializeSubscriptionsProvider()
        {
            if (AppActivity.IsUniversal)
                SubscriptionsProvider = new Provider.UniversalPlatform();
            else
                SubscriptionsProvider = new GooglePlayV4();

            // The callbacks are wrapped in lambdas so the provider reports back into this
            // instance's handlers.
            SubscriptionsProvider?.Initialize((sub) => OnReceivedActiveSubscription(sub), (sub) => OnPurchaseCompleted(sub));
        }

        private void OnReceivedActiveSubscription(Subscription sub)
        {
            // An empty provider answer does not override a running local trial. In universal
            // builds this applies to a null answer; in ProjectPlan365 builds it applies to a null
            // or Free answer. Everything else replaces the current subscription.
            if (AppActivity.IsUniversal && CurrentSubscription.Trial && !CurrentSubscription.Expired && sub == null)
            {
                return;
            }
            else if (!AppActivity.IsUniversal && AppActivity.IsProjectPlan365 && (sub == null || sub.Type == Subscription.Types.Free))
            {
                if (CurrentSubscription.Trial && !CurrentSubscription.Expired)
                    return;
            }

            SetSubscription(sub);
        }

        private void OnPurchaseCompleted(Subscription sub)
        {
            // An Editor purchase in a plain Google Play build is only saved and the user is asked
            // to restart. CurrentSubscription stays unchanged until the next LoadLocalInfo.
            if (sub.Type == Subscription.Types.Editor && !AppActivity.IsUniversal && !AppActivity.IsProjectPlan365)
            {
                SaveLocalInfo(sub);

                Toast.MakeText(AppActivity.GlobalContext, AppActivity.Internationalize("kLanguage_Restart"), ToastLength.Long).Show();
            }
            else
                SetSubscription(sub);
        }

        public void SimulatePurchase(Subscription.Types type)
        {
            SubscriptionsProvider?.SimulatePurchase(type);
        }

        internal static DateTime FromMilliseconds(long msSinceEpoch)
        {
            // Converts Unix milliseconds to UTC; for example, 86400000 gives one day after the
            // epoch.
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddMilliseconds(msSinceEpoch);
        }

        public void GetActiveSubscription()
        {
            SubscriptionsProvider?.GetActiveSubscription();
        }

        internal void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
            SubscriptionsProvider?.HandleActivityResult(requestCode, resultCode, data);
        }

        public void BuySubscription(Subscription.Types type)
        {
            SubscriptionsProvider?.BuySubscription(type);
        }

        public void SetTrialConsumed()
        {
            TrialConsumed = true;

            var editor = sharedPreferences.Edit();
            editor.PutBoolean("ups-trial-consumed", true);
            // Apply writes asynchronously; the in-memory TrialConsumed flag is already set for
            // callers.
            editor.Apply();

            // This cannot loop with SetSubscription: null becomes Free, and SetSubscription calls
            // back here only for paid, non-trial plans.
            if (CurrentSubscription != null && CurrentSubscription.Trial)
                SetSubscription((Subscription)null);
        }

        public bool TrialConsumed { get; private set; }

        public void LoadLocalInfo()
        {
            if (activity == null)
                throw new InvalidOperationException("Please set activity first!");

            // With nothing stored, the default JSON describes a Free plan expiring at
            // DateTime.MinValue, formatted the same way SaveLocalInfo writes dates.
            var localInfo = JObject.Parse(sharedPreferences.GetString("subscription-information", "{'plan':'" + Subscription.Types.Free.ToString() + "', 'expiration':'" + DateTime.MinValue.ToString("dd/MM/yyyy HH:mm:ss") + "'}"));

            var subscriptionPlan = localInfo["plan"].Value<string>();
            var expirationDate = localInfo["expiration"].Value<string>();

            Subscription.Types subType = Subscription.Types.Free;

            // The trial window is the 30 days after the app's first install time.
            var installDateTime = LicenseManager.CreateDateTimeSince1970(activity.PackageManager.GetPackageInfo(activity.PackageName, Android.Content.PM.PackageInfoFlags.MatchAll).FirstInstallTime);
            var installDateTimeWithAddedTrial = installDateTime.AddDays(30);

            bool isTrialPeriodActive = false;

            if (AppActivity.IsUniversal || AppActivity.IsProjectPlan365)
            {
                TrialConsumed = sharedPreferences.GetBoolean("ups-trial-consumed", false);

                if (TrialConsumed)
                    isTrialPeriodActive = false;
                else
                {
                    isTrialPeriodActive = installDateTimeWithAddedTrial > DateTime.Now;

                    // The first load after the window ends records the trial as consumed
                    // permanently.
                    if (!isTrialPeriodActive)
                        SetTrialConsumed();
                }
            }

            DateTime startDate = DateTime.Now;
            try
            {
                // A missing or malformed "startdate" falls back to MinValue, so the DateTime.Now
                // assigned above is always replaced.
                startDate = DateTime.ParseExact(localInfo["startdate"].Value<string>(), "dd/MM/yyyy HH:mm:ss", null);
            }
            catch
            {
                startDate = DateTime.MinValue;
            }

            // An unrecognized plan name stays Free.
            switch (subscriptionPlan)
            {
                case "Free":
                    subType = Subscription.Types.Free;
                    break;
                case "AdvancedView":
                    subType = Subscription.Types.AdvancedView;
                    break;
                case "Editor":
                    subType = Subscription.Types.Editor;
                    break;
            }

            // Unlike startdate, a malformed expiration is not caught and throws.
            DateTime finishDate = DateTime.ParseExact(expirationDate, "dd/MM/yyyy HH:mm:ss", null);

            if (AppActivity.IsUniversal || AppActivity.IsProjectPlan365)
            {
                // A stored Free plan during an active trial becomes Editor for ProjectPlan365 or
                // AdvancedView otherwise, spanning install time to install time plus 30 days. For
                // example, an app installed 10 days ago gets a trial with 20 days left. A stored
                // paid plan is never marked as a trial here.
                if (subType == Subscription.Types.Free && isTrialPeriodActive)
                {
                    subType = AppActivity.IsProjectPlan365 ? Subscription.Types.Editor : Subscription.Types.AdvancedView;
                    startDate = installDateTime;
                    finishDate = installDateTimeWithAddedTrial;
                }
                else
                {
                    isTrialPeriodActive = false;
                }
            }

            // An expired plan falls back to Free with no finish date; in that case the edit mode
            // is left as it is.
            if (finishDate < DateTime.Now)
            {
                subType = Subscription.Types.Free;
                finishDate = DateTime.MinValue;
            }
            else if (!AppActivity.IsUniversal)
            {
                if (subType == Subscription.Types.Editor)
                {
                    MPPFile.SetEditMode(true);
                    Global.HPPMode = true;
                }
                else
                {
                    MPPFile.SetEditMode(false);
                    Global.HPPMode = false;
                }
            }

            CurrentSubscription = new Subscription(subType, startDate, finishDate, isTrialPeriodActive);
        }

        public void SaveLocalInfo()
        {
            SaveLocalInfo(CurrentSubscription);
        }

        public void SaveLocalInfo(Subscription sub)
        {
            if (activity == null)
                throw new InvalidOperationException("Please set activity first!");

            var localInfoJson = new JObject();

            localInfoJson.Add("plan", new JValue(sub.Type.ToString()));
            // The dates use the same format that LoadLocalInfo parses. The plan name is the enum
            // name, which matches its switch cases; the "trial" value is not read back.
            localInfoJson.Add("startdate", new JValue(sub.StartDate.ToString("dd/MM/yyyy HH:mm:ss")));
            localInfoJson.Add("expiration", new JValue(sub.FinishDate.ToString("dd/MM/yyyy HH:mm:ss")));
            localInfoJson.Add("trial", new JValue(sub.Trial.ToString()));

            var editor = sharedPreferences.Edit();
            editor.PutString("subscription-information", localInfoJson.ToString());
            // Each save also resets "ups-trial-expiration-date" to the ticks of DateTime.MinValue.
            editor.PutLong("ups-trial-expiration-date", DateTime.MinValue.Ticks);
            editor.Apply();
        }

        public void SetSubscription(Subscription sub)
        {
            // Null stands for "no subscription" and becomes Free with MinValue dates.
            if (sub == null)
                CurrentSubscription = new Subscription(Subscription.Types.Free, DateTime.MinValue, DateTime.MinValue);
            else
                CurrentSubscription = sub;

            AppActivity.RefreshCurrentScreen(false);

            // In universal and ProjectPlan365 builds, only views that UPSHelper.IsRelatedToUPS
            // accepts are refreshed.
            if (AppActivity.IsUniversal || AppActivity.IsProjectPlan365)
                RefreshableViewsManager.Instance.RefreshViews(UPSHelper.IsRelatedToUPS);

            if (CurrentSubscription.Type != Subscription.Types.Free && !CurrentSubscription.Trial)
                SetTrialConsumed();

            // Saving comes after SetTrialConsumed, so the stored plan reflects the final
            // CurrentSubscription.
            SaveLocalInfo();

            if (!AppActivity.IsUniversal)
            {
                if (CurrentSubscriptionType == Subscription.Types.Editor)
                {
                    MPPFile.SetEditMode(true);
                    Global.HPPMode = true;
                }
                else
                {
                    MPPFile.SetEditMode(false);
                    Global.HPPMode = false;
                }
            }
        }

        public void SetSubscription(Subscription.Types type, DateTime expirationDate, bool trial = false)
        {
            // The start date is always MinValue on this path.
            SetSubscription(new Subscription(type, DateTime.MinValue, expirationDate, trial));
        }

        public bool Check()
        {
            // A MinValue finish means "no expiry set" and is skipped. Any other finish in the past
            // returns true after downgrading.
            if (CurrentSubscription.FinishDate != DateTime.MinValue && CurrentSubscription.FinishDate < DateTime.Now)
            {
                if (AppActivity.IsUniversal)
                {
                    // Universal builds only store Free locally and leave the in-memory
                    // subscription untouched; other builds switch to Free fully through
                    // SetSubscription.
                    SaveLocalInfo(new Subscription(Subscription.Types.Free, DateTime.MinValue, DateTime.MinValue));
                }
                else
                    SetSubscription(Subscription.Types.Free, DateTime.MinValue);

                return true;
            }

            return false;
        }

        public void Cleanup()
        {
            SubscriptionsProvider?.Cleanup();
        }
    }
}
