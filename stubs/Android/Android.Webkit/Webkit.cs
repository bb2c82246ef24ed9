// Stand-in for the Android platform (Android.Webkit): a WebView fetches pages over HTTP for its client (redirects, cookies) and runs no scripts; see README.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
	public enum ClientError { Unknown = -1, HostLookup = -2, Connect = -6, Timeout = -8, BadUrl = -12 }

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

	/// <summary>Loads pages over HTTP as Android's WebView does for the app's client: redirects go through ShouldOverrideUrlLoading,
	/// cookies through CookieManager, and every callback runs on the UI queue. HTML given to it is shown as it is.</summary>
	public class WebView : ViewGroup
	{
		static readonly HttpClient http = new HttpClient (new SocketsHttpHandler { AllowAutoRedirect = false, UseCookies = false });
		WebViewClient client = new WebViewClient ();
		readonly List<string> history = new List<string> ();
		int loading;

		public WebView (Context context) : base (context) { }
		public WebView (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public WebView (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
		protected WebView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		public WebSettings Settings { get; } = new WebSettings ();
		/// <summary>What the view shows: the page address, and the page's HTML (fetched or given) with its base address.</summary>
		public string Url { get; private set; }
		public string Html { get; private set; }
		public string BaseUrl { get; private set; }
		public float InitialScale { get; private set; }

		public static void EnableSlowWholeDocumentDraw () { }
		public void SetWebViewClient (WebViewClient client) => this.client = client ?? new WebViewClient ();
		public void SetInitialScale (int scaleInPercent) => InitialScale = scaleInPercent;

		public void LoadUrl (string url) => LoadUrl (url, null);

		/// <summary>Fetches an http(s) address on a worker; other addresses are shown as they are.</summary>
		public void LoadUrl (string url, IDictionary<string, string> additionalHttpHeaders)
		{
			BaseUrl = null;
			if (url.StartsWith ("http:", StringComparison.OrdinalIgnoreCase) || url.StartsWith ("https:", StringComparison.OrdinalIgnoreCase))
				Fetch (url, null, additionalHttpHeaders, ++loading);
			else {
				Html = null;
				Show (url);
			}
		}

		public void LoadDataWithBaseURL (string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			Html = data;
			BaseUrl = baseUrl;
			Show (historyUrl ?? "about:blank");
		}

		void Show (string url)
		{
			int load = ++loading;
			Url = url;
			history.Add (url);
			UiQueue (() => {
				client.OnPageStarted (this, url, null);
				if (load == loading)
					client.OnPageFinished (this, url);
			});
		}

		/// <summary>What one request brought back.</summary>
		sealed class Response
		{
			public string Url, Location, Body, Error;
			public ClientError ErrorCode;
			public List<string> Cookies = new List<string> ();
		}

		/// <summary>GETs the address (POSTs the form when there is one) with the cookies kept for its host, not following redirects;
		/// the answer (or, for a malformed address, the error) is handled on the UI queue.</summary>
		void Fetch (string url, string form, IDictionary<string, string> headers, int load)
		{
			if (!System.Uri.TryCreate (url, UriKind.Absolute, out _)) {
				UiQueue (() => Arrived (new Response { Url = url, ErrorCode = ClientError.BadUrl, Error = "net::ERR_INVALID_URL" }, load));
				return;
			}
			var request = new HttpRequestMessage (form == null ? HttpMethod.Get : HttpMethod.Post, StandInHosts.Map (url));
			request.Headers.TryAddWithoutValidation ("User-Agent", Settings.UserAgentString);
			var cookie = CookieManager.Instance.GetCookie (url);
			if (cookie != null)
				request.Headers.TryAddWithoutValidation ("Cookie", cookie);
			foreach (var header in headers ?? new Dictionary<string, string> ())
				request.Headers.TryAddWithoutValidation (header.Key, header.Value);
			if (form != null)
				request.Content = new StringContent (form, Encoding.UTF8, "application/x-www-form-urlencoded");
			System.Threading.Tasks.Task.Run (() => {
				var response = new Response { Url = url };
				try {
					using (var answer = http.Send (request)) {
						if (answer.Headers.TryGetValues ("Set-Cookie", out var cookies))
							response.Cookies.AddRange (cookies);
						if ((int) answer.StatusCode >= 300 && (int) answer.StatusCode < 400 && answer.Headers.Location != null)
							response.Location = StandInHosts.Unmap (new System.Uri (new System.Uri (url), answer.Headers.Location).AbsoluteUri, url);
						else
							response.Body = new System.IO.StreamReader (answer.Content.ReadAsStream ()).ReadToEnd ();
					}
				} catch (Exception e) {
					var error = e as HttpRequestException;
					response.ErrorCode = error?.HttpRequestError == HttpRequestError.NameResolutionError ? ClientError.HostLookup
						: error?.HttpRequestError == HttpRequestError.ConnectionError ? ClientError.Connect
						: e is System.Threading.Tasks.TaskCanceledException ? ClientError.Timeout : ClientError.Unknown;
					response.Error = e.Message;
				}
				UiQueue (() => Arrived (response, load));
			});
		}

		/// <summary>Keeps the cookies, then follows a redirect unless the client takes it over, or shows the page (or the error).</summary>
		void Arrived (Response response, int load)
		{
			if (load != loading)
				return;
			foreach (var cookie in response.Cookies)
				CookieManager.Instance.SetCookie (response.Url, cookie);
			if (response.Location != null) {
				if (!client.ShouldOverrideUrlLoading (this, response.Location) && load == loading)
					Fetch (response.Location, null, null, load);
				return;
			}
			Url = response.Url;
			Html = response.Body;
			history.Add (Url);
			client.OnPageStarted (this, Url, null);
			if (response.Error != null && load == loading)
				client.OnReceivedError (this, response.ErrorCode, response.Error, Url);
			if (load == loading)
				client.OnPageFinished (this, Url);
		}

		static readonly Regex FormTag = new Regex (@"<(/?form|input|textarea)\b([^>]*)>", RegexOptions.IgnoreCase);
		static readonly Regex Attribute = new Regex (@"([\w-]+)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))");

		static string AttributeOf (string attributes, string name)
		{
			foreach (Match m in Attribute.Matches (attributes))
				if (string.Equals (m.Groups[1].Value, name, StringComparison.OrdinalIgnoreCase))
					return WebUtility.HtmlDecode (m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value);
			return null;
		}

		/// <summary>The first form of the shown page: its action address, method and fields with their values; null when there is none.</summary>
		public (string Action, bool Post, List<KeyValuePair<string, string>> Fields)? Form ()
		{
			string action = null;
			bool post = false, inForm = false;
			var fields = new List<KeyValuePair<string, string>> ();
			foreach (Match tag in FormTag.Matches (Html ?? "")) {
				string kind = tag.Groups[1].Value.ToLowerInvariant (), attributes = tag.Groups[2].Value;
				if (kind == "form" && !inForm) {
					inForm = true;
					action = new System.Uri (new System.Uri (Url), AttributeOf (attributes, "action") ?? Url).AbsoluteUri;
					post = string.Equals (AttributeOf (attributes, "method"), "post", StringComparison.OrdinalIgnoreCase);
				} else if (kind == "/form" && inForm)
					break;
				else if (inForm && AttributeOf (attributes, "name") is string name) {
					string type = AttributeOf (attributes, "type")?.ToLowerInvariant ();
					if (kind == "textarea") {
						int end = Html.IndexOf ("</textarea", tag.Index + tag.Length, StringComparison.OrdinalIgnoreCase);
						fields.Add (new KeyValuePair<string, string> (name, WebUtility.HtmlDecode (Html.Substring (tag.Index + tag.Length, Math.Max (0, end - tag.Index - tag.Length)))));
					} else if (type != "submit" && type != "button" && type != "image" && type != "reset"
						&& (type != "checkbox" && type != "radio" || Regex.IsMatch (attributes, @"\bchecked\b", RegexOptions.IgnoreCase)))
						fields.Add (new KeyValuePair<string, string> (name, AttributeOf (attributes, "value") ?? (type == "checkbox" || type == "radio" ? "on" : "")));
				}
			}
			return inForm ? (action, post, fields) : null;
		}

		/// <summary>Fills in the page's form with these values and submits it, as the user would: a POST goes straight to the
		/// form's action (Android asks the client nothing for it), a GET is a navigation the client may take over.</summary>
		public bool SubmitForm (IDictionary<string, string> values)
		{
			var form = Form ();
			if (form == null)
				return false;
			var fields = form.Value.Fields.Where (f => !values.ContainsKey (f.Key)).Concat (values).ToList ();
			string data = string.Join ("&", fields.Select (f => System.Uri.EscapeDataString (f.Key) + "=" + System.Uri.EscapeDataString (f.Value)));
			if (form.Value.Post)
				Fetch (form.Value.Action, data, null, ++loading);
			else
				NavigateTo (form.Value.Action.Split ('?')[0] + "?" + data);
			return true;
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

		/// <summary>Drops the page now loading: its answer no longer reaches the client.</summary>
		public void StopLoading () => loading++;
		public void ScrollTo (int x, int y) { }

		/// <summary>There is no script engine: the callback gets "null", as for a script without a value.</summary>
		public void EvaluateJavascript (string script, IValueCallback resultCallback)
			=> UiQueue (() => resultCallback?.OnReceiveValue (new Java.Lang.String ("null")));

		protected int ComputeHorizontalScrollRange () => Width;
		protected int ComputeVerticalScrollRange () => Height;

		static void UiQueue (Action action) => Android.App.UiQueue.Post (action);
	}

	/// <summary>Hosts that the code names and that a stand-in serves on this machine (env ANDROID_STANDIN_HOSTS,
	/// "host=http://127.0.0.1:port" entries split by commas or spaces): the WebView fetches from there, while the app sees
	/// the original addresses.</summary>
	static class StandInHosts
	{
		static readonly Dictionary<string, string> hosts = (System.Environment.GetEnvironmentVariable ("ANDROID_STANDIN_HOSTS") ?? "")
			.Split (new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select (e => e.Split (new[] { '=' }, 2)).Where (e => e.Length == 2)
			.ToDictionary (e => e[0].Trim (), e => e[1].Trim ().TrimEnd ('/'), StringComparer.OrdinalIgnoreCase);

		internal static string Map (string url)
		{
			var uri = new System.Uri (url);
			return hosts.TryGetValue (uri.Host, out var server) ? server + uri.PathAndQuery : url;
		}

		/// <summary>An address on a stand-in server as the app knows it: on the host it stands in for (with the scheme of the
		/// address asked for, when that was on the same host).</summary>
		internal static string Unmap (string url, string asked)
		{
			foreach (var host in hosts)
				if (url.StartsWith (host.Value + "/", StringComparison.OrdinalIgnoreCase)) {
					var from = new System.Uri (asked);
					return (string.Equals (from.Host, host.Key, StringComparison.OrdinalIgnoreCase) ? from.Scheme : "https") + "://" + host.Key + url.Substring (host.Value.Length);
				}
			return url;
		}
	}

	/// <summary>Cookies by host, kept in app_webview/cookies under the app's data folder (one line a cookie: "host name=value"),
	/// so that they outlive the app's start, as Android keeps them.</summary>
	public class CookieManager : Java.Lang.Object
	{
		Dictionary<string, Dictionary<string, string>> jars;
		string jarsFile;
		public static CookieManager Instance { get; } = new CookieManager ();

		static string StoreFile => System.IO.Path.Combine (Android.App.Host.DataDirectory, "app_webview", "cookies");

		Dictionary<string, Dictionary<string, string>> cookies {
			get {
				if (jarsFile != StoreFile) {
					jarsFile = StoreFile;
					jars = new Dictionary<string, Dictionary<string, string>> ();
					foreach (var line in System.IO.File.Exists (jarsFile) ? System.IO.File.ReadAllLines (jarsFile) : new string[0]) {
						var parts = line.Split (new[] { ' ' }, 2);
						int eq = parts[1].IndexOf ('=');
						if (!jars.ContainsKey (parts[0]))
							jars[parts[0]] = new Dictionary<string, string> ();
						jars[parts[0]][parts[1].Substring (0, eq)] = parts[1].Substring (eq + 1);
					}
				}
				return jars;
			}
		}

		void Save ()
		{
			System.IO.Directory.CreateDirectory (System.IO.Path.GetDirectoryName (StoreFile));
			System.IO.File.WriteAllLines (StoreFile, cookies.SelectMany (jar => jar.Value.Select (c => jar.Key + " " + c.Key + "=" + c.Value)));
		}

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
			Save ();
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
			Save ();
			callback?.OnReceiveValue (new Java.Lang.Boolean (true));
		}

		public void RemoveAllCookie () => RemoveAllCookies (null);
		public void RemoveSessionCookie () => RemoveAllCookies (null);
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
