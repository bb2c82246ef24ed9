/*
 * Runs an interactive sign-in for a cloud storage consumer inside a dialog, storing the resulting
 * credentials on that consumer and then invoking onAuthGranted. OnStart prepares a WebView with a
 * client chosen by consumer type and calls RequestAuthorizationCode, which builds the
 * authorization URL and loads it. For code-based providers, MyWebViewClient intercepts the
 * redirect, extracts the code parameter, exchanges it for an access token and saves that token in
 * the activity's preferences. For SharepointConsumer and ProjectConsumer, success is detected from
 * the session, and the FedAuth and rtFa cookies are copied onto the consumer. GoogleDriveConsumer
 * skips the WebView: the dialog dismisses itself and a native sign-in request supplies the tokens.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.App;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Newtonsoft.Json.Linq;
using ProjectViewer_android.Classes.Utils.GoogleSignIn;
using PrinoZa;
using ProjectViewer_android.Classes.Dialogs;
using ProjectViewer_android.Classes.AndroidHelper;
using Net = System.Net;
using Uri = System.Uri;


namespace ProjectViewer_android.Classes.Fragments.Phone.Dialogs
{
	public class OAuthDialog : DialogFragment
	{
		/// <summary>
		/// Display titles keyed by lower-cased consumer name, shared by all instances and filled by
		/// the first constructor call; OnStart indexes it directly, so a name missing here throws
		/// KeyNotFoundException.
		/// </summary>
		public static IDictionary<string, string> CloudsNames = new Dictionary<string, string>();
		/// <summary>
		/// Used for ProjectConsumer only: sign-in counts as finished when any page under
		/// authorizeUri finishes loading, except the landing page built in the constructor.
		/// </summary>
		class ProjectOnlineWebViewClient : WebViewClient
		{
			OAuthDialog m_authDlg;
			readonly string m_wreply;

			public ProjectOnlineWebViewClient(OAuthDialog authDlg)
			{
				m_authDlg = authDlg;
				m_wreply = authDlg.consumer.config.authorizeUri + "/_layouts/15/landing.aspx";
			}

			public override void OnPageFinished(WebView view, string url)
			{
				// Example: a finished load of authorizeUri followed by /Projects.aspx completes
				// sign-in, while authorizeUri followed by /_layouts/15/landing.aspx does not.
				if (url.StartsWith(m_authDlg.consumer.config.authorizeUri) && !url.StartsWith(m_wreply))
				{
					// Cookies are read before onAuthGranted runs, so the callback already sees
					// FedAuth and rtFa on the consumer.
					GetAuthCookies(url);
					m_authDlg.webView.StopLoading();
					m_authDlg.Dismiss();
					m_authDlg.onAuthGranted();
				}
				base.OnPageFinished(view, url);
			}

			void GetAuthCookies(string url)
			{
				var uri = new Uri(url);
				var cm = CookieManager.Instance;
				var cookieCopntainer = new Net.CookieContainer();
				// CookieManager returns pairs separated by semicolons, while
				// CookieContainer.SetCookies splits on commas, so the separators are swapped
				// before parsing.
				cookieCopntainer.SetCookies(uri, cm.GetCookie(url).Replace(';', ','));
				var cookies = cookieCopntainer.GetCookies(uri);
				// ProjectConsumer is assignable to SharepointConsumer, which exposes the FedAuth
				// and rtFa cookie properties.
				SharepointConsumer projectConsumer = m_authDlg.consumer as ProjectConsumer;
				// The name indexer yields null when the cookie is absent.
				projectConsumer.FedAuth = cookies["FedAuth"];
				projectConsumer.rtFa = cookies["rtFa"];
			}
		}

		/// <summary>
		/// Used for every consumer except ProjectConsumer: toggles the progress bar around page
		/// loads, reports load errors, and decides in ShouldOverrideUrlLoading whether a navigation
		/// completes sign-in.
		/// </summary>
		class MyWebViewClient : WebViewClient
		{
			OAuthDialog parentFragment;

			public MyWebViewClient(OAuthDialog parentFragment)
			{
				this.parentFragment = parentFragment;
			}

			public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
			{
				base.OnReceivedError(view, errorCode, description, failingUrl);
				// Once sign-in has succeeded, load errors are ignored, so the dialog is not
				// dismissed.
				if (parentFragment.authenticated)
					return;
				new AlertDialog.Builder(view.Context)
				.SetTitle("Error")
				.SetMessage(errorCode.ToString())
				.Show();
				if (parentFragment.consumer is SharepointConsumer)
					parentFragment.consumer.config.authorizeUri = null;
				parentFragment.Dismiss();
			}

			public override void OnPageStarted(WebView view, string url, Bitmap favicon)
			{
				base.OnPageStarted(view, url, favicon);
				parentFragment.activityIndicator.Visibility = ViewStates.Visible;
			}

			public override void OnPageFinished(WebView view, string url)
			{
				base.OnPageFinished(view, url);
				parentFragment.activityIndicator.Visibility = ViewStates.Gone;
			}

			/// <summary>
			/// Exchanges an authorization code for an access token by POSTing a form to tokenUri
			/// and reading access_token from the JSON reply. Returns null for a SharepointConsumer,
			/// and on any exception after showing it and dismissing the dialog.
			/// </summary>
			string RequestAccessToken(string authCode)
			{
				var consumer = parentFragment.consumer;
				try
				{
					if (!(consumer is SharepointConsumer))
					{
						parentFragment.activityIndicator.Visibility = ViewStates.Visible;

						// Business accounts redeem the code through the consumer itself; the token
						// is then read back from consumer.token.
						if (consumer is OneDriveConsumer && (consumer as OneDriveConsumer).IsOneDriveBusiness)
						{
							(consumer as OneDriveConsumer).RedeemCodeForAccessToken(authCode, consumer.config.redirectUri);
							return consumer.token.access_token;
						}

						var request = Net.WebRequest.Create(parentFragment.consumer.config.tokenUri) as Net.HttpWebRequest;
						// Standard authorization_code grant body; redirect_uri is escaped the same
						// way as in the authorization request so the two values match.
						var postdata =
						"grant_type=authorization_code" +
						"&client_id=" + parentFragment.consumer.config.appKey +
						"&client_secret=" + parentFragment.consumer.config.appSecret +
						"&code=" + authCode +
						"&redirect_uri=" + Uri.EscapeDataString(parentFragment.consumer.config.redirectUri);
						var data = System.Text.Encoding.UTF8.GetBytes(postdata);

						request.ContentType = "application/x-www-form-urlencoded";
						request.ContentLength = data.Length;
						request.Method = "POST";
						using (var stream = new StreamWriter(request.GetRequestStream()))
						{
							stream.Write(postdata);
						}

						var response = request.GetResponse() as Net.HttpWebResponse;
						var jobj = JObject.Parse(new StreamReader(response.GetResponseStream()).ReadToEnd());
						JToken accessToken = null;
						// A reply without access_token becomes an exception, so the catch below
						// reports it like any other failure.
						if (jobj.TryGetValue("access_token", out accessToken))
							return accessToken.ToString();
						else
							throw new Exception("Cannot obtain access token");
					}
				}
				catch (Exception ex)
				{
					new AlertDialog.Builder(parentFragment.Activity)
					.SetTitle("Error")
					.SetMessage(ex.Message)
					.Show();
					Console.WriteLine(ex.StackTrace);
					parentFragment.Dismiss();
				}
				return null;
			}

			public override bool ShouldOverrideUrlLoading(WebView view, string url)
			{
				// Cookie-based branch: sign-in is complete as soon as a FedAuth cookie exists for
				// authorizeUri.
				if (parentFragment.consumer is SharepointConsumer)
				{
					if (url.StartsWith("https") && !parentFragment.consumer.config.authorizeUri.StartsWith("https"))
						parentFragment.consumer.config.authorizeUri = "https" + parentFragment.consumer.config.authorizeUri.Substring(4);
					parentFragment.consumer.token.access_token = null;
					parentFragment.consumer.token.refresh_token = null;

					var cookieManager = CookieManager.Instance;
					var location = parentFragment.consumer.config.authorizeUri;
					var cookies = cookieManager.GetCookie(location);
					if (cookies != null)
					{
						var cook = cookies.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
						Net.Cookie FedAuth = null, rtFa = null;
						foreach (var cookie in cook)
						{
							// Each cookie is split on its first '=' only, so a value containing
							// '=' stays whole.
							var parts = cookie.Trim().Split(new char[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
							var name = parts[0];

							var host = new Uri(location);
							// Only FedAuth and rtFa are kept, rebuilt as secure, HTTP-only cookies
							// scoped to the host and path of authorizeUri and expiring seven days
							// from now.
							if (name == "FedAuth")
								FedAuth = new Net.Cookie(name, parts[1], host.AbsolutePath, host.Host)
								{
									HttpOnly = true,
									Secure = true,
									Expires = DateTime.Now.AddDays(7)
								};
							else if (name == "rtFa")
								rtFa = new Net.Cookie(name, parts[1], host.AbsolutePath, host.Host)
								{
									HttpOnly = true,
									Secure = true,
									Expires = DateTime.Now.AddDays(7)
								};
						}

						if (parentFragment.consumer is SharepointConsumer)
						{
							var consumer = parentFragment.consumer as SharepointConsumer;
							// Assigned even when not found, so a missing cookie replaces any
							// earlier value with null.
							consumer.FedAuth = FedAuth;
							consumer.rtFa = rtFa;
						}

						// Returning true stops the WebView from loading the intercepted URL;
						// without FedAuth the navigation proceeds normally.
						if (FedAuth != null)
						{
							parentFragment.webView.StopLoading();
							parentFragment.Dismiss();
							parentFragment.onAuthGranted();
							return true;
						}
					}
				}
				else
				{
					// Code flow: the redirect carries code= or error= in its query. Example: a URL
					// ending in ?code=abc&state=1 yields abc; with no following '&' the rest of
					// the URL is taken.
					var code = url;
					var i = code.IndexOf("code=");
					if (i > 0)
					{
						code = code.Substring(i + "code=".Length);
						i = code.IndexOf("&");
						if (i > -1) code = code.Substring(0, i);
						var token = RequestAccessToken(code);
						if (token != null)
						{
							parentFragment.consumer.token.access_token = token;
							// Saved under the lower-cased consumer name plus Token, e.g.
							// dropboxToken, in the activity's private preferences.
							AppActivity.appActivity.GetPreferences(Android.Content.FileCreationMode.Private).Edit().
									PutString(parentFragment.consumer.name.ToLower() + "Token", parentFragment.consumer.token.access_token).Commit();
							parentFragment.webView.StopLoading();
							parentFragment.Dismiss();
							parentFragment.onAuthGranted();
						}
						// True even when the exchange returned null, so the redirect target is
						// never loaded.
						return true;
					}
					// The error value is shown exactly as it appears in the URL, without decoding.
					i = code.IndexOf("error=");
					if (i > -1)
					{
						code = code.Substring(i + "error=".Length);
						i = code.IndexOf("&");
						if (i > -1) code = code.Substring(0, i);
						new AlertDialog.Builder(parentFragment.Activity)
						.SetTitle("Authentication Error")
						.SetMessage(code)
						.Show();
						parentFragment.Dismiss();
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Supplies the URLs and keys for the flow and receives the token or cookies.
		/// </summary>
		public readonly CloudStorageConsumer consumer;
		public Action onAuthGranted;
		/// <summary>
		/// In this class, set only by the Google Drive path; MyWebViewClient reads it to ignore
		/// later load errors.
		/// </summary>
		public bool authenticated;
		WebView webView;
		ProgressBar activityIndicator;
		/// <summary>
		/// Makes Google Drive sign-in start only once, even when OnStart runs again after the
		/// native sign-in screen returns.
		/// </summary>
		bool alreadyShown;
		/// <summary>
		/// Spinner shown during native sign-in; removed by whichever of OnResume or
		/// RequestAuthorizationCode gets there first.
		/// </summary>
		LoadingDialog googleSignInLoadingDialog;

		public OAuthDialog(CloudStorageConsumer consumer)
		{
			this.consumer = consumer;
			// onedrive and onedrive(business) deliberately share one label.
			if (CloudsNames.Count == 0)
			{
				CloudsNames["drive365"] = "Drive365";
				CloudsNames["dropbox"] = AppActivity.Internationalize("kFRMODropbox");
				CloudsNames["googledrive"] = AppActivity.Internationalize("kFRMOGoogleDrive");
				CloudsNames["onedrive"] = AppActivity.Internationalize("kFRMOOneDrive");
				CloudsNames["onedrive(business)"] = AppActivity.Internationalize("kFRMOOneDrive");
				CloudsNames["sharepoint"] = AppActivity.Internationalize("kFRMOSharePoint");
				CloudsNames["box"] = AppActivity.Internationalize("kFRMOBox");
				CloudsNames["projectonline"] = AppActivity.Internationalize("kFile_ProjectOnline");
			}
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Phones get a full-screen theme without a title bar; tablets keep the default dialog
			// style.
			if (!AndroidHelper.Application.IsTablet)
				SetStyle(DialogFragmentStyle.Normal, Android.Resource.Style.ThemeBlackNoTitleBar);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
			if (AndroidHelper.Application.IsTablet)
				Dialog.Window.SetBackgroundDrawableResource(Resource.Drawable.form);
			else
			{
				Dialog.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
				Dialog.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
			}
			if ((int) Android.OS.Build.VERSION.SdkInt >= (int) Android.OS.BuildVersionCodes.Lollipop)
				Dialog.Window.SetStatusBarColor(AndroidHelper.Compatibility.Context.GetColor(Activity, Resource.Color.navigation_mobile));
			return inflater.Inflate(Resource.Layout.dlg_oauth, container, false);
		}

		public override void OnStart()
		{
			// For Google Drive, any start after the first returns before base.OnStart, so sign-in
			// is not repeated.
			if (consumer is GoogleDriveConsumer)
			{
                if (alreadyShown)
                    return;
                alreadyShown = true;
			}
            base.OnStart();

            // With no Dialog there is no window to size or view to fill, so nothing below runs.
            if (Dialog == null)
                return;
            if (AndroidHelper.Application.IsTablet)
			{
                // Width is the smaller of the screen width and the connections dialog maximum.
                int width = Math.Min(AppActivity.GetActivity().Resources.DisplayMetrics.WidthPixels, View.Resources.GetDimensionPixelSize(Resource.Dimension.connections_dlg_max_width));
                Dialog.Window.SetLayout(width, ViewGroup.LayoutParams.WrapContent);
			}
			View.FindViewById<TextView>(Resource.Id.Title).Text = CloudsNames[consumer.name.ToLower()];
			activityIndicator = View.FindViewById<ProgressBar>(Resource.Id.activityIndicator1);
			
			webView = View.FindViewById<WebView>(Resource.Id.webView);
			// A WebView that already holds a page keeps the sign-in in progress.
			if (webView.Url != null)
				return;
			CookieManager.Instance.SetAcceptCookie(true);
			if (consumer is ProjectConsumer)
				webView.SetWebViewClient(new ProjectOnlineWebViewClient(this));
			else
				webView.SetWebViewClient(new MyWebViewClient(this));
			webView.Settings.SetSupportZoom(true);
			webView.Settings.JavaScriptEnabled = true;
			// Removes the first whitespace-bounded token starting with version (any case), e.g. "a
			// Mobile Version/4.0 b" becomes "a Mobile b".
			Match match = Regex.Match(webView.Settings.UserAgentString, @"\sversion(.)*?\s", RegexOptions.IgnoreCase);
			if (match.Success)
				webView.Settings.UserAgentString = webView.Settings.UserAgentString.Replace(match.Value, " ");
			RequestAuthorizationCode();
		}

        public override void OnResume()
        {
            base.OnResume();
            if (consumer is GoogleDriveConsumer && alreadyShown && googleSignInLoadingDialog != null)
            {
                googleSignInLoadingDialog.Dismiss();
                googleSignInLoadingDialog = null;
            }
        }

        /// <summary>
        /// Builds the authorization URL for the consumer and loads it, or for GoogleDriveConsumer
        /// runs the native sign-in instead. Being async void, callers neither wait for it nor see
        /// its exceptions.
        /// </summary>
        async void RequestAuthorizationCode()
		{
			if (consumer is GoogleDriveConsumer)
			{
                // The dialog closes before the await, so onAuthGranted runs after it is gone.
                this.Dismiss();
                googleSignInLoadingDialog = new LoadingDialog { CanBeCanceled = true };
			    googleSignInLoadingDialog.Show(this.FragmentManager, "Loading dialog");
			    AuthorizationTokensModel tokens =
			        await SignInWithGoogleUtils.MakeAuthorizationRequestAsync(
			            "https://www.googleapis.com/auth/drive");
			    if (googleSignInLoadingDialog != null)
			    {
			        googleSignInLoadingDialog.Dismiss();
			        googleSignInLoadingDialog = null;
			    }
			    // A null result ends silently, without calling onAuthGranted.
			    if (tokens != null)
				{
					consumer.token = new OAuthToken
						{
							access_token = tokens.AccessToken,
							refresh_token = tokens.RefreshToken
						};
					authenticated = true;
					onAuthGranted?.Invoke();
				}
				return;
			}
			var url = consumer.config.authorizeUri;
			// SharepointConsumer, and ProjectConsumer with it, loads authorizeUri unchanged.
			if (!(consumer is SharepointConsumer))
			{
				if (!(consumer is OneDriveConsumer && (consumer as OneDriveConsumer).IsOneDriveBusiness))
				{
					// Example: authorizeUri?response_type=code&client_id=K&redirect_uri=R, plus
					// &scope=S only when scope is non-null.
					url = consumer.config.authorizeUri +
					   "?response_type=code" +
					   "&client_id=" + consumer.config.appKey +
					   "&redirect_uri=" + Uri.EscapeDataString(consumer.config.redirectUri) +
					   (consumer.config.scope != null ? "&scope=" + Uri.EscapeDataString(consumer.config.scope) : string.Empty);
				}
			}
			if (consumer is OneDriveConsumer && (consumer as OneDriveConsumer).IsOneDriveBusiness)
			{
				// Business accounts use a fixed v2.0 endpoint with the nativeclient redirect,
				// passed through CloudServiceUrls.Map; scope is required here because
				// EscapeDataString rejects null.
				url = CloudServiceUrls.Map(String.Format("https://login.microsoftonline.com/common/oauth2/v2.0/authorize?client_id={0}&scope={1}&response_type=code&redirect_uri=https://login.microsoftonline.com/common/oauth2/nativeclient", Uri.EscapeDataString(consumer.config.appKey), Uri.EscapeDataString(consumer.config.scope)));
			}
			var headers = new Dictionary<string, string>();
			webView.LoadUrl(url, headers);
		}
	}
}
