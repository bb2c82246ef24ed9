/*
 * Shows a web sign-in page in a dialog and reports the signed-in account through a callback.
 * OnViewCreated clears earlier sign-in cookies, sets a marker cookie and loads the page in a
 * WebView driven by the nested SignInWebViewClient. The client watches navigation: a Google
 * sign-in link is handled natively and its ID token is sent back to the site, known result pages
 * trigger a read of the e-mail and token cookies, and other web links open outside the app. When
 * both cookies are found, the client dismisses the dialog and invokes the callback with a
 * SignInInformation marked as signed in. The static Show returns a new instance that has not been
 * displayed.
 */
using System;
using Android.Widget;
using Android.Views;
using Android.Webkit;
using ProjectViewer_android.Classes.AndroidHelper;
using Android.Graphics;
using static ProjectViewer_android.Classes.Subscriptions.Provider.UniversalPlatform;
using System.Threading.Tasks;
using ProjectViewer_android.Classes.Utils.GoogleSignIn;
using Android.Net;
using Android.Content;
using ProjectViewer_android.Classes.Dialogs;
using System.Linq;

namespace ProjectViewer_android.Classes.Subscriptions.Universal_Platform_Subscriptions
{
    public class SignInDialog : Android.App.DialogFragment
    {
        /// <summary>
        /// Holds a reference to the owning dialog so it can hide the progress bar, dismiss the
        /// dialog and invoke the callback.
        /// </summary>
        private class SignInWebViewClient : WebViewClient
        {
            private const string EmailCookieName = "UPSEmail";
            private const string TokenCookieName = "UPSToken";

            /// <summary>
            /// Both result URLs are compared case-insensitively in ShouldOverrideUrlLoading;
            /// _cookieUrl is the host whose cookies GetSignInInformation reads.
            /// </summary>
            private const string _loginResultUrl = "https://www.accounts-portal.example/ups/";
            private const string _loginResultUrl2 = "https://www.accounts-portal.example/ups/Account/Home";
            private const string _cookieUrl = "www.accounts-portal.example";

            private readonly SignInDialog _signInDialog;

            public SignInWebViewClient(SignInDialog dialog)
            {
                _signInDialog = dialog;
            }
            /// <summary>
            /// Only a host-lookup failure closes the dialog and asks the user to check the
            /// connection; other errors leave the page as it is.
            /// </summary>
            public override void OnReceivedError(WebView view, [Android.Runtime.GeneratedEnum] ClientError errorCode, string description, string failingUrl)
            {
                base.OnReceivedError(view, errorCode, description, failingUrl);
                if (errorCode == ClientError.HostLookup)
                {
                    _signInDialog.Dismiss();
                    InformationDialog.Show("Error", AppActivity.Internationalize("kUPS_PleaseCheckInternet"));
                }
            }
            /// <summary>
            /// Every finished load hides the spinner and scrolls to the top. A URL containing
            /// GoogleFromApps is the page loaded by OnSignInWithGoogleResultReceived; sign-in
            /// completes here only if both cookies are set by then, otherwise the dialog stays
            /// open.
            /// </summary>
            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);

                _signInDialog._progressBar.Visibility = ViewStates.Gone;
                view.ScrollTo(0, 0);

                if (url?.Contains("GoogleFromApps") == true)
                {
                    var signInInformation = GetSignInInformation();

                    if (signInInformation != null)
                    {
                        signInInformation.SignedIn = true;
                        _signInDialog.Dismiss();
                        _signInDialog._successfullySignedIn?.Invoke(signInInformation);
                    }
                }
                    
            }
            
            /// <summary>
            /// A null result means the native Google flow produced no tokens, so the view steps
            /// back if it has history. Otherwise the ID token is passed to the site as a query
            /// parameter.
            /// </summary>
            private void OnSignInWithGoogleResultReceived(WebView webView, AuthorizationTokensModel authorizationTokens)
            {
                if (authorizationTokens is null)
                {
                    if (webView.CanGoBack())
                    {
                        webView.GoBack();
                    }
                }
                else
                {
                    webView.LoadUrl($"https://www.accounts-portal.example/ups/ThirdPartySignIn/GoogleFromApps?idToken={authorizationTokens.IdToken}");
                }
            }
            private void PerformSignInWithGoogle(WebView webView)
            {
                // The request runs on a thread-pool thread; its result is posted back to the UI
                // thread because the WebView may only be touched there.
                Task.Run(async () =>
                {
                    var tokens = await SignInWithGoogleUtils.MakeAuthorizationRequestAsync(scopes: "email");
                    AppActivity.RunOnUiThreadHelper.Execute(() =>
                    {
                        OnSignInWithGoogleResultReceived(webView, tokens);
                    });
                });
            }
            /// <summary>
            /// Checks run in order: the exact Google link is handled natively, then the two result
            /// pages, then any other http(s) link goes to an external app. Returning true stops the
            /// WebView from loading the URL. A result page without both cookies falls through to
            /// the base call and loads normally.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                if (url == "https://www.accounts-portal.example/ups/ThirdPartySignIn/Google")
                {
                    PerformSignInWithGoogle(view);
                    return true;
                }

                // For example, a URL ending "/UPS/account/home" still matches _loginResultUrl2
                // after lowercasing.
                string lower = url.ToLower();
                if (lower.Equals(_loginResultUrl.ToLower()) || lower.Equals(_loginResultUrl2.ToLower()))
                {
                    var signInInformation = GetSignInInformation();
                    if (signInInformation != null)
                    {
                        signInInformation.SignedIn = true;
                        _signInDialog.Dismiss();
                        _signInDialog._successfullySignedIn?.Invoke(signInInformation);
                        return true;
                    }
                }
                else if (url.StartsWith("http") || url.StartsWith("https"))
                {
                    //Start activity and hand the intent of opening a URL to Android and let it sort it out
                    view.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));
                    return true;
                }


                return base.ShouldOverrideUrlLoading(view, url);
            }

            /// <summary>
            /// Parses the cookie string "name=value; name=value". Each entry is split at its first
            /// '=' only, so "UPSToken=xy==" yields "xy==". Keys are trimmed because entries after
            /// the first start with a space. An entry such as "UPSEmail=" has no value part and is
            /// ignored, so a cookie cleared by RemoveCookies counts as missing. A repeated key
            /// keeps the last value, and null is returned unless both values are found.
            /// </summary>
            private SignInInformation? GetSignInInformation()
            {
                var cookieManager = CookieManager.Instance;
                string email = null;
                string token = null;
                string cookieResult = cookieManager.GetCookie(_cookieUrl);
                if (cookieResult != null)
                {
                    var cookies = cookieResult.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var kvPair in cookies)
                    {
                        var parts = kvPair.Split(new []{ '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length == 2)
                        {
                            var key = parts[0].Trim();
                            if (key.Equals(EmailCookieName))
                            {
                                email = parts[1];
                            }
                            else if (key.Equals(TokenCookieName))
                            {
                                token = parts[1];
                            }
                        }
                    }
                }

                if (email != null && token != null)
                {
                    return new SignInInformation(email: email, token: token);
                }

                return null;
            }

        }

        private TextView _titleTextView;
        private WebView _webView;
        private ProgressBar _progressBar;
        /// <summary>
        /// May be null, hence the null-conditional calls; SetOnSuccessfullySignedIn can replace it
        /// after construction.
        /// </summary>
        private Action<SignInInformation> _successfullySignedIn;

        public SignInDialog(Action<SignInInformation> successfullySignedIn)
        {
            _successfullySignedIn = successfullySignedIn;
        }

        /// <summary>
        /// Relative layout: title at the top, a 1 dp separator below it, and the web view under the
        /// separator. The indeterminate spinner is added last, so it draws above the web view until
        /// the first page finishes.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // The title feature must be requested before content is set. AdjustResize lets the
            // dialog shrink when the keyboard opens over the form.
            this.Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            this.Dialog.Window.SetSoftInputMode(SoftInput.AdjustResize);
            this.Dialog.Window.SetBackgroundDrawableResource(Resource.Drawable.transparent);

            RelativeLayout root = new RelativeLayout(Activity);
            root.SetBackgroundResource(Resource.Drawable.popup_background);

            this._titleTextView = new TextView(Activity);
            root.AddView(this._titleTextView);
            _titleTextView.Id = AppActivity.GenerateViewId();
            _titleTextView.SetBackgroundResource(Resource.Drawable.background_title);
            _titleTextView.SetTextColor(Color.Black);
            _titleTextView.Gravity = GravityFlags.Center;
            _titleTextView.SetPadding(
                0,
                Convertor.DpToPx(5),
                0,
                Convertor.DpToPx(5)
            );
            var titleTextViewParams = (RelativeLayout.LayoutParams)this._titleTextView.LayoutParameters;
            titleTextViewParams.Width = ViewGroup.LayoutParams.MatchParent;
            titleTextViewParams.Height = ViewGroup.LayoutParams.WrapContent;
            titleTextViewParams.AddRule(LayoutRules.AlignParentTop);

            var separator = new View(Activity);
            root.AddView(separator);
            separator.Id = AppActivity.GenerateViewId();
            separator.SetBackgroundColor(Color.ParseColor("#BFBFBF"));
            var separatorParams = (RelativeLayout.LayoutParams)separator.LayoutParameters;
            separatorParams.Width = ViewGroup.LayoutParams.MatchParent;
            separatorParams.Height = Convert.ToInt32(Convertor.DpToPx(1));
            separatorParams.AddRule(LayoutRules.Below, _titleTextView.Id);

            _webView = new WebView(Activity);
            root.AddView(_webView);
            var webViewParams = (RelativeLayout.LayoutParams)_webView.LayoutParameters;
            webViewParams.AddRule(LayoutRules.Below, separator.Id);

            this._progressBar = new ProgressBar(Activity);
            _progressBar.Indeterminate = true;
            root.AddView(_progressBar);
            RelativeLayout.LayoutParams progressBarParams = (RelativeLayout.LayoutParams)_progressBar.LayoutParameters;
            progressBarParams.AddRule(LayoutRules.Below, separator.Id);
            progressBarParams.AddRule(LayoutRules.CenterInParent);

            return root;
        }
        /// <summary>
        /// Deleting UPSEmail, UPSToken and the session cookie before loading stops
        /// GetSignInInformation from reading values left by an earlier sign-in. The UPSApp cookie
        /// is then set for the same host. The client is attached before LoadUrl so the first
        /// navigation is observed. JavaScript is enabled, form data is not saved, and cmd=HPU_TRIAL
        /// is appended when IsProjectPlan365 is set.
        /// </summary>
        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            _titleTextView.Text = "Sign In";

            var cookieManager = CookieManager.Instance;
            cookieManager.SetAcceptCookie(true);
            RemoveCookies("www.accounts-portal.example", new string[] { "UPSEmail", "UPSToken", "ASP.NET_SessionId" });
            cookieManager.SetCookie("www.accounts-portal.example", "UPSApp=PPAndroid");

            _webView.SetWebViewClient(new SignInWebViewClient(this));
            _webView.Settings.SaveFormData = false;
            _webView.Settings.SetSupportZoom(true);
            _webView.Settings.DefaultZoom = Android.Webkit.WebSettings.ZoomDensity.Far;
            _webView.Settings.JavaScriptEnabled = true;
            _webView.Settings.UserAgentString = "Mozilla/5.0 (Linux; U; Android 4.3; en-us; Android SDK built for x86 Build/JSS15J) AppleWebKit/534.30 (KHTML, like Gecko) Version/4.0 Safari/534.30";
            _webView.LoadUrl("https://www.accounts-portal.example/ups/Account/SignIn?noHeaderFooter=true" + (AppActivity.IsProjectPlan365 ? "&cmd=HPU_TRIAL" : ""));
        }

        public override void OnStart()
        {
            //This function is called by Android when the screen is shown. This is a correct time to get the width of the dialog.
            base.OnStart();

            if (Dialog == null)
                return;

            // Same tablet width cap as the product key dialog: the smaller of the screen width and
            // screen_dialog_max_width, with the height wrapping the content.
            if (ProjectViewer_android.Classes.AndroidHelper.Application.IsTablet)
            {
                int maxWidth = View.Resources.GetDimensionPixelSize(Resource.Dimension.screen_dialog_max_width);
                int screenWidth = AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels;
                int width = Math.Min(screenWidth, maxWidth);
                this.Dialog.Window.SetLayout(width, ViewGroup.LayoutParams.WrapContent);
            }
        }

        /// <summary>
        /// Cookies are removed by overwriting each named cookie with an empty value for the domain.
        /// Names must match exactly after trimming. For "UPSEmail=a; other=b" with names
        /// {UPSEmail}, only "UPSEmail=;" is written. An empty cookie string returns early, and Sync
        /// runs only when something was examined.
        /// </summary>
        private void RemoveCookies(string domain, string[] names)
        {
            var syncManager = CookieSyncManager.CreateInstance(AppActivity.GlobalContext);
            var cookieManager = CookieManager.Instance;
            var allCookies = cookieManager.GetCookie(domain);
            if (string.IsNullOrEmpty(allCookies))
                return;
            
            var cookies = allCookies.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var cookie in cookies)
            {
                var name = cookie.Split(new char[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries)[0].Trim();
                if (names.Contains(name))
                {
                    cookieManager.SetCookie(domain, name + "=;");
                }
            }

            syncManager.Sync();
        }

        public void SetOnSuccessfullySignedIn(Action<SignInInformation> successfullySignedIn)
        {
            _successfullySignedIn = successfullySignedIn;
        }

        /// <summary>
        /// Only constructs the dialog; the caller displays it through the fragment API.
        /// </summary>
        public static SignInDialog Show(Action<SignInInformation> successfullySignedIn = null)
        {
            var dialog = new SignInDialog(successfullySignedIn);
            return dialog;
        }
    }

}
