// Stand-in for the Android platform (Android.Webkit): a WebView keeps what it was given to show; it fetches and runs nothing; see README.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
	public enum ClientError { Unknown = -1, HostLookup = -2, Connect = -6, Timeout = -8 }

	[AttributeUsage (AttributeTargets.Method)]
	public sealed class JavascriptInterfaceAttribute : Attribute { }

	public interface IValueCallback
	{
		void OnReceiveValue (Java.Lang.Object value);
	}

	public class WebSettings : Java.Lang.Object
	{
		public enum ZoomDensity { Far = 0, Medium = 1, Close = 2 }

		public bool JavaScriptEnabled { get; set; }
		public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 13; StandIn) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Mobile Safari/537.36";
		public bool BuiltInZoomControls { get; set; }
		public bool DisplayZoomControls { get; set; } = true;
		public bool SaveFormData { get; set; } = true;
		public ZoomDensity DefaultZoom { get; set; } = ZoomDensity.Medium;
		public bool SupportZoom { get; private set; } = true;
		public void SetSupportZoom (bool support) => SupportZoom = support;
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual void OnPageStarted (WebView view, string url, Bitmap favicon) { }
		public virtual void OnPageFinished (WebView view, string url) { }
		public virtual void OnReceivedError (WebView view, ClientError errorCode, string description, string failingUrl) { }
		public virtual bool ShouldOverrideUrlLoading (WebView view, string url) => false;
	}

	/// <summary>Keeps the URL or HTML it was given (the host prints it); page start and finish are reported on the UI queue.</summary>
	public class WebView : ViewGroup
	{
		WebViewClient client = new WebViewClient ();
		readonly List<string> history = new List<string> ();

		public WebView (Context context) : base (context) { }
		public WebView (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public WebView (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
		protected WebView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		public WebSettings Settings { get; } = new WebSettings ();
		/// <summary>What the view shows: the page address, or the HTML it was given and its base address.</summary>
		public string Url { get; private set; }
		public string Html { get; private set; }
		public string BaseUrl { get; private set; }
		public float InitialScale { get; private set; }

		public static void EnableSlowWholeDocumentDraw () { }
		public void SetWebViewClient (WebViewClient client) => this.client = client ?? new WebViewClient ();
		public void SetInitialScale (int scaleInPercent) => InitialScale = scaleInPercent;

		public void LoadUrl (string url) => LoadUrl (url, null);

		public void LoadUrl (string url, IDictionary<string, string> additionalHttpHeaders)
		{
			Html = null;
			BaseUrl = null;
			Show (url);
		}

		public void LoadDataWithBaseURL (string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			Html = data;
			BaseUrl = baseUrl;
			Show (historyUrl ?? "about:blank");
		}

		void Show (string url)
		{
			Url = url;
			history.Add (url);
			UiQueue (() => {
				client.OnPageStarted (this, url, null);
				client.OnPageFinished (this, url);
			});
		}

		/// <summary>Follows a link as a tap on it does: the client may take it over.</summary>
		public void NavigateTo (string url)
		{
			if (!client.ShouldOverrideUrlLoading (this, url))
				LoadUrl (url);
		}

		public bool CanGoBack () => history.Count > 1;

		public void GoBack ()
		{
			if (!CanGoBack ())
				return;
			history.RemoveAt (history.Count - 1);
			Url = history[history.Count - 1];
		}

		public void StopLoading () { }
		public void ScrollTo (int x, int y) { }

		/// <summary>There is no script engine: the callback gets "null", as for a script without a value.</summary>
		public void EvaluateJavascript (string script, IValueCallback resultCallback)
			=> UiQueue (() => resultCallback?.OnReceiveValue (new Java.Lang.String ("null")));

		protected int ComputeHorizontalScrollRange () => Width;
		protected int ComputeVerticalScrollRange () => Height;

		static void UiQueue (Action action) => Android.App.UiQueue.Post (action);
	}

	/// <summary>Cookies by host, kept in memory.</summary>
	public class CookieManager : Java.Lang.Object
	{
		readonly Dictionary<string, Dictionary<string, string>> cookies = new Dictionary<string, Dictionary<string, string>> ();
		public static CookieManager Instance { get; } = new CookieManager ();

		public bool AcceptCookie { get; private set; } = true;
		public void SetAcceptCookie (bool accept) => AcceptCookie = accept;

		static string Host (string url) => System.Uri.TryCreate (url, UriKind.Absolute, out var u) ? u.Host : url;

		public void SetCookie (string url, string value)
		{
			if (!AcceptCookie || value == null)
				return;
			var pair = value.Split (';')[0];
			int eq = pair.IndexOf ('=');
			if (eq <= 0)
				return;
			if (!cookies.TryGetValue (Host (url), out var jar))
				cookies[Host (url)] = jar = new Dictionary<string, string> ();
			jar[pair.Substring (0, eq).Trim ()] = pair.Substring (eq + 1).Trim ();
		}

		public string GetCookie (string url)
		{
			if (url == null || !cookies.TryGetValue (Host (url), out var jar) || jar.Count == 0)
				return null;
			var parts = new List<string> ();
			foreach (var pair in jar)
				parts.Add (pair.Key + "=" + pair.Value);
			return string.Join ("; ", parts);
		}

		public void RemoveAllCookies (IValueCallback callback)
		{
			cookies.Clear ();
			callback?.OnReceiveValue (new Java.Lang.Boolean (true));
		}

		public void RemoveAllCookie () => cookies.Clear ();
		public void RemoveSessionCookie () => cookies.Clear ();
		public void Flush () { }
	}

	public class CookieSyncManager : Java.Lang.Object
	{
		static readonly CookieSyncManager instance = new CookieSyncManager ();
		public static CookieSyncManager CreateInstance (Context context) => instance;
		public static CookieSyncManager Instance => instance;
		public void Sync () { }
		public void StartSync () { }
		public void StopSync () { }
	}

	public static class WebStorage { }
}
