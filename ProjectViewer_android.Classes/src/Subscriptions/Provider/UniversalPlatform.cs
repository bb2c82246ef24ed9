/*
 * Keeps a user's sign-in state in the private shared-preferences file "ups-subscriptions". It asks
 * the subscription service for that user's plan and turns the answer into the app's Subscription
 * model and the user's business role. Initialize must run first: it opens the preferences, loads
 * the saved user into UserInformation, starts the subscription query and pushes credentials to the
 * drive365 cloud consumer. UserInformation and _activeSubscription are the state that the query,
 * SubscriptionName, the Drive365 credential methods, SetSignInInformation and SignOut read or
 * change. Buying, simulating purchases and handling activity results do nothing here, and
 * StartTrial reports failure at once.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Lang;
using UPS = UPSClient_PCL;
using Exception = System.Exception;
using StringBuilder = System.Text.StringBuilder;
using Mode = Android.Content.FileCreationMode;
using ApplicationInfo = Android.Content.PM.ApplicationInfo;
using Console = System.Console;
using ProjectViewer_android.Classes.Dialogs;
using System.Runtime.Intrinsics.X86;
using UPSClient_PCL;
using PrinoZa;

namespace ProjectViewer_android.Classes.Subscriptions.Provider
{
    public class UniversalPlatform : IProvider
    {
        #region Structures
        
        /// <summary>
        /// Holds one user's credentials and flags. Email and Token are set only through the
        /// constructor, while the flags and Role are changed in place by the subscription query and
        /// by sign-out.
        /// </summary>
        public class SignInInformation
        {
            /// <summary>
            /// None (0) is the default. The names, lower-cased, are the strings stored under the
            /// ups-role key and parsed back by GetLocalSignInInformation.
            /// </summary>
            public enum Roles
            {
                None = 0,

                Manager,

                Editor,

                Collaborator
            }

            public string Email { get; private set; }

            public string Token { get; private set; }

            public bool CanTrial { get; set; }

            public bool SignedIn { get; set; }

            public bool IsBusiness { get; set; }

            public bool IsOrgEditor { get; set; }

            public Roles Role { get; set; }

            /// <summary>
            /// IsOrgEditor and Role are not constructor parameters, so they start as false and None
            /// unless set afterwards.
            /// </summary>
            public SignInInformation(string email, string token, bool signedIn = false, bool canTrial = false,
                bool isBusiness = false)
            {
                Email = email;
                Token = token;
                CanTrial = canTrial;
                SignedIn = signedIn;
                IsBusiness = isBusiness;
            }
        }

        /// <summary>
        /// Null until Initialize runs, and still null afterwards when no email and token are
        /// stored; IsSignedIn and SubscriptionName check for this.
        /// </summary>
        public SignInInformation UserInformation { get; private set; } 

        #endregion

        #region Members
        
        /// <summary>
        /// Keys inside the "ups-subscriptions" preferences file; SaveUserInformation writes or
        /// removes all six together.
        /// </summary>
        private const string SharedPreferencesEmail = "ups-email";
        
        private const string SharedPreferencesToken = "ups-token";

        private const string SharedPreferencesSignedIn = "ups-signed-in";

        private const string SharedPreferencesIsBusiness = "ups-is-business";

        private const string SharedPreferencesIsOrgEditor = "ups-is-org-editor";

        private const string SharedPreferencesRole = "ups-role";


        /// <summary>
        /// Called with the current subscription after each result of the parameterless
        /// GetActiveSubscription.
        /// </summary>
        private Action<Subscription> _onReceivedActiveSubscription;

        private Action<Subscription> _onPurchaseCompleted;

        private ISharedPreferences _sharedPreferences;

        private UPS.SubscriptionClient _subscriptionsClient;

        public UPS.AccountClient _accountClient;

        /// <summary>
        /// Replaced on the handler's thread after each successful query, and null when the response
        /// matched no valid plan for this app.
        /// </summary>
        private Subscription _activeSubscription;
        
        #endregion

        #region Constructors
        
        /// <summary>
        /// Leaves the preferences unopened, so Initialize has to run before anything that reads or
        /// saves user information.
        /// </summary>
        public UniversalPlatform()
        {
            UserInformation = null;
            _subscriptionsClient = new UPS.SubscriptionClient(null, 60);
            _accountClient = new UPS.AccountClient(null, 60);

        }
        
        #endregion

        #region IProvider Members
        
        public void BuySubscription(Subscription.Types type)
        {
            return;
        }

        public void Cleanup() {}

        /// <summary>
        /// Runs the request on the calling thread (async false), so the network call blocks that
        /// thread; the result block is still posted to the handler. The posted block clears
        /// CanTrial first and this callback sets it afterwards, so it ends true only when the
        /// status is "none" in any letter case, such as "None".
        /// </summary>
        public void GetActiveSubscription()
        {
            GetActiveSubscription((subInfoResponse, sub) =>
            {
                UserInformation.CanTrial = subInfoResponse.SubscriptionStatus.ToLower().Equals("none");
                _onReceivedActiveSubscription?.Invoke(_activeSubscription);
            }, null, false);
        }

        /// <summary>
        /// Always answers with failure and a null response, so callers must accept a null argument.
        /// </summary>
        public void StartTrial(string product, Action<StartTrialResponse> onSuccess, Action<StartTrialResponse> onFailure)
        {
            onFailure?.Invoke(null);
        }

        /// <summary>
        /// Valid means type code "HPU", status exactly "Active" (case-sensitive) and a finish date
        /// not before now; a null response is invalid.
        /// </summary>
        private bool IsEditorSubscriptionValid(SubscriptionResponse subResponse)
        {
            if (subResponse == null)
            {
                return false;
            }

            if (subResponse.SubscriptionType != "HPU")
            {
                return false;
            }

            if (subResponse.SubscriptionStatus != "Active")
            {
                return false;
            }

            // FinishDate is nullable, so a null value makes this comparison false and a missing
            // finish date does not invalidate the subscription.
            if (subResponse.FinishDate < DateTime.Now)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same checks as the editor test, with type code "PVU".
        /// </summary>
        private bool IsAdvViewerSubscriptionValid(SubscriptionResponse subResponse)
        {
            if (subResponse == null)
            {
                return false;
            }

            if (subResponse.SubscriptionType != "PVU")
            {
                return false;
            }

            if (subResponse.SubscriptionStatus != "Active")
            {
                return false;
            }

            if (subResponse.FinishDate < DateTime.Now)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same checks as the editor test, with type code "PMO"; unlike the other two tests, this
        /// one is public.
        /// </summary>
        public bool IsBusinessSubscriptionValid(SubscriptionResponse subResponse)
        {
            if (subResponse == null)
            {
                return false;
            }

            if (subResponse.SubscriptionType != "PMO")
            {
                return false;
            }

            if (subResponse.SubscriptionStatus != "Active")
            {
                return false;
            }

            if (subResponse.FinishDate < DateTime.Now)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handler() binds to the calling thread's looper, so this must be called on a looper
        /// thread, usually the UI thread. The response is then handled there, whichever thread made
        /// the request.
        /// </summary>
        public void GetActiveSubscription(Action<SubscriptionResponse, Subscription> onSubInfoResponseReceived, Action onFailure, bool async = true)
        {
            Handler h = new Handler();
            // The try covers only the request and the Post call. A missing UserInformation or a
            // failing request reaches onFailure, while errors inside the posted block happen
            // later, outside the try.
            Action work = () =>
            {
                try
                {
                    SubscriptionResponse subInfo = _subscriptionsClient.GetSubscriptionInfo(new SubscriptionRequest()
                    {
                        Email = UserInformation.Email,
                        Token = UserInformation.Token,
                    }, 0);

                    h.Post(() =>
                    {
                        // The app flavour decides which plans count: the 365 editor accepts editor
                        // or business plans, and the viewer accepts only the advanced-viewer plan.
                        // Any other case clears the subscription.
                        if (AppActivity.IsProjectPlan365 && (IsEditorSubscriptionValid(subInfo) || IsBusinessSubscriptionValid(subInfo)))
                        {
                            // Missing start or finish dates become DateTime.MinValue.
                            _activeSubscription = new Subscription(Subscription.Types.Editor,
                                subInfo.StartDate ?? DateTime.MinValue, subInfo.FinishDate ?? DateTime.MinValue, subInfo.IsTrial);
                        }
                        else if (AppActivity.IsProjectViewer && IsAdvViewerSubscriptionValid(subInfo))
                        {
                            _activeSubscription = new Subscription(Subscription.Types.AdvancedView,
                                subInfo.StartDate ?? DateTime.MinValue, subInfo.FinishDate ?? DateTime.MinValue, subInfo.IsTrial);
                        }
                        else
                        {
                            _activeSubscription = null;
                        }
                        
                        // These flag changes are kept in memory only and not written to
                        // preferences here.
                        UserInformation.CanTrial = false;
                        UserInformation.IsBusiness = IsBusinessSubscriptionValid(subInfo);
                        UserInformation.IsOrgEditor = subInfo.IsOrgEditor;
                        
                        // Role changes only for a valid business plan with a known role name,
                        // compared upper-cased so "manager" and "Manager" both match. Otherwise
                        // the previous Role, possibly loaded from preferences, stays.
                        if (UserInformation.IsBusiness)
                        {
                            switch (subInfo.Role.ToUpper())
                            {
                                case "MANAGER": UserInformation.Role = SignInInformation.Roles.Manager; break;
                                case "EDITOR": UserInformation.Role = SignInInformation.Roles.Editor; break;
                                case "COLLABORATOR": UserInformation.Role = SignInInformation.Roles.Collaborator; break;
                                default: break;
                            }
                        }

                        onSubInfoResponseReceived?.Invoke(subInfo, _activeSubscription);
                    });
                }
                catch
                {
                    onFailure?.Invoke();
                }
            };

            // With async true the request runs on a thread-pool thread; with false it runs on the
            // calling thread.
            if (async)
            {
                ThreadPool.QueueUserWorkItem(s => work());
            }
            else
            {
                work();
            }
        }

        #endregion

        #region Activity Result

        public void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
            return;
        }

        #endregion

        #region IProvider Members

        /// <summary>
        /// Order matters: the preferences must be open before the saved user is loaded, and the
        /// user must be loaded before the query and the credential push read it. With no stored
        /// user, the query fails inside its try and nothing is called, because the onFailure passed
        /// there is null.
        /// </summary>
        public void Initialize(Action<Subscription> onReceivedActiveSubscription, Action<Subscription> onPurchaseCompleted)
        {
            _onReceivedActiveSubscription = onReceivedActiveSubscription;
            _onPurchaseCompleted = onPurchaseCompleted;
            _sharedPreferences = AppActivity.GlobalContext.GetSharedPreferences("ups-subscriptions", Mode.Private);
            UserInformation = GetLocalSignInInformation();

            GetActiveSubscription();

            SetCredentialsToDrive365CloudConsumer();
        }

        /// <summary>
        /// Pushes stored credentials into the drive365 consumer only when the user is signed in.
        /// </summary>
        private void SetCredentialsToDrive365CloudConsumer()
        {
            var creds = AppActivity.clouds;

            if (UserInformation != null && UserInformation.Email != null && UserInformation.Token != null && UserInformation.SignedIn && creds.ContainsKey("drive365"))
            {
                Drive365Consumer drive = (Drive365Consumer)creds["drive365"];
                drive.Credentials = new Drive365Consumer.Drive365Credentials()
                {
                    Email = UserInformation.Email,
                    Token = UserInformation.Token
                };
            }
        }

        /// <summary>
        /// Like the push above, this returns null unless the user is also signed in.
        /// </summary>
        internal Drive365Consumer.Drive365Credentials GetDrive365Credentials()
        {
            if (UserInformation == null || UserInformation.Email == null || UserInformation.Token == null || UserInformation.SignedIn == false)
            {
                return null;
            }

            return new Drive365Consumer.Drive365Credentials { Email = UserInformation.Email, Token = UserInformation.Token };
        }

        /// <summary>
        /// Returns null when either email or token is missing, even if flags are stored. The role
        /// defaults to "none", and any unknown value maps to Roles.None. CanTrial is not stored, so
        /// it comes back false.
        /// </summary>
        private SignInInformation GetLocalSignInInformation()
        {
            string email = _sharedPreferences.GetString(SharedPreferencesEmail, null);
            string token = _sharedPreferences.GetString(SharedPreferencesToken, null);

            var isBusiness = _sharedPreferences.GetBoolean(SharedPreferencesIsBusiness, false);
            var isOrgEditor = _sharedPreferences.GetBoolean(SharedPreferencesIsOrgEditor, false);

            string role = _sharedPreferences.GetString(SharedPreferencesRole, "none").ToLower();
                       
            if (email == null || token == null)
            {
                return null;
            }

            bool signedIn = _sharedPreferences.GetBoolean(SharedPreferencesSignedIn, false);

            return new SignInInformation(email, token, signedIn, isBusiness: isBusiness)
            {
                Role = role == "manager" ? SignInInformation.Roles.Manager : role == "editor" ? SignInInformation.Roles.Editor : role == "collaborator" ? SignInInformation.Roles.Collaborator : SignInInformation.Roles.None,
                IsOrgEditor = isOrgEditor,
            };
        }

        public bool IsConnected()
        {
            return false;
        }
        
        #endregion
        
        #region Testing Code

        public void SimulatePurchase(Subscription.Types type)
        {
            return;
        }

        #endregion Testing Code

        #region Driver Common Code

        public bool IsSignedIn()
        {
            return UserInformation != null && UserInformation.SignedIn;
        }

        public bool IsEligibleForTrial()
        {
            return false;
        }

        /// <summary>
        /// Saves first, so the preferences match the new info even when the user is not signed in.
        /// Credentials go to drive365 only for a signed-in user with both email and token.
        /// </summary>
        public void SetSignInInformation(SignInInformation info)
        {
            UserInformation = info;
            SaveUserInformation();

            if (info.Email != null && info.Token != null && info.SignedIn)
            {
                SetCredentialsToDrive365CloudConsumer();
            }
        }

        /// <summary>
        /// A null user clears all six keys. Otherwise Role is stored as its lower-cased name, for
        /// example Roles.Editor becomes "editor", matching what GetLocalSignInInformation parses.
        /// Apply updates the in-memory preferences at once and writes to disk in the background.
        /// </summary>
        public void SaveUserInformation()
        {
            ISharedPreferencesEditor sharedPreferencesEditor = _sharedPreferences.Edit();
            if (UserInformation == null)
            {
                sharedPreferencesEditor.Remove(SharedPreferencesEmail);
                sharedPreferencesEditor.Remove(SharedPreferencesToken);
                sharedPreferencesEditor.Remove(SharedPreferencesSignedIn);
                sharedPreferencesEditor.Remove(SharedPreferencesRole);
                sharedPreferencesEditor.Remove(SharedPreferencesIsBusiness);
                sharedPreferencesEditor.Remove(SharedPreferencesIsOrgEditor);
            }
            else
            {
                sharedPreferencesEditor.PutString(SharedPreferencesEmail, UserInformation.Email);
                sharedPreferencesEditor.PutString(SharedPreferencesToken, UserInformation.Token);
                sharedPreferencesEditor.PutBoolean(SharedPreferencesSignedIn, UserInformation.SignedIn);
                sharedPreferencesEditor.PutString(SharedPreferencesRole, UserInformation.Role.ToString().ToLower());
                sharedPreferencesEditor.PutBoolean(SharedPreferencesIsBusiness, UserInformation.IsBusiness);
                sharedPreferencesEditor.PutBoolean(SharedPreferencesIsOrgEditor, UserInformation.IsOrgEditor);
            }
            sharedPreferencesEditor.Apply();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Checks run in order, so a business user gets a business name whatever the subscription
        /// type. No user, no active subscription, or an unmatched type all give "Trial".
        /// </summary>
        public string SubscriptionName
        {
            get
            {
                if (UserInformation ==  null || _activeSubscription == null)
                {
                    return "Trial";
                }
                if (UserInformation.IsBusiness)
                {
                    if (!_activeSubscription.Trial)
                    {
                        return "Business Subscription";
                    }
                    return "Business Trial Subscription";
                }

                if (_activeSubscription.Type == Subscription.Types.Editor)
                {
                    if (!_activeSubscription.Trial)
                    {
                        return "Complete Editor Universal Platform Subscription";
                    }

                    return "Complete Editor Universal Platform Trial Subscription";

                }

                if (_activeSubscription.Type == Subscription.Types.AdvancedView)
                {
                    if (!_activeSubscription.Trial)
                    {
                        return "Advanced Viewer Universal Platform Subscription";
                    }

                    return "Advanced Viewer Universal Platform Trial Subscription";
                }

                return "Trial";
            }
        }

        #endregion

        /// <summary>
        /// Keeps email and token saved but marks the user signed out, so GetDrive365Credentials
        /// returns null afterwards and a later Initialize loads a signed-out user. This lookup is
        /// unchecked, so AppActivity.clouds must already hold a "drive365" entry.
        /// </summary>
        public void SignOut()
        {
            if (UserInformation == null || UserInformation.SignedIn == false)
            {
                return;
            }

            UserInformation.SignedIn = false;
            SaveUserInformation();
            ((Drive365Consumer)(AppActivity.clouds["drive365"])).SignOut();
        }
    }
}
