// Stand-in for the subscription service's REST API that 011 UPSClient_PCL calls (SubscriptionClient,
// AccountClient: Subscription/* and Account/*, JSON over POST). It is a licence server that grants
// nothing: Subscription/GetSubscriptionDetailsV2 always answers that the user has no subscription
// (type and status "None", not a trial), and every other Subscription/* or Account/* request (trial,
// store subscription, Microsoft Store token/id, sign-up, sign-in, business trial, more details,
// Drive 365 folder) is refused with 403 Forbidden, which the client turns into null or false.
// TeamScheduling/GetUpdates (002's TeamSchedulingClient) answers the team updates (a JSON array of
// UpdateResponse) that a test or the start handed in for the request's token, all of them on every
// call, and an empty array for an unknown token.
// One HttpListener on 127.0.0.1; the path is matched by its last two segments, so any base path
// (/ups/api/, /upsbeta/api/, /UPS/api/) works.
// The web sign-in page that the app's SignInDialog shows (/ups/Account/SignIn, outside /api/) is a
// plain form: a POST with an email and a password sets the UPSEmail and UPSToken cookies (the token
// made here for that email) and answers 302 to /ups/Account/Home, a plain page. It checks no
// password and grants nothing: the subscription answer stays "no subscription". Its "Sign in with
// Google" link is one that the app takes over (to Google's sign-in in the browser).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace SubscriptionService
{
    public class SubscriptionServer : IDisposable
    {
        /// <summary>
        /// The SubscriptionResponse of a user without a subscription.
        /// </summary>
        public const string NoSubscription = "{\"SubscriptionType\":\"None\",\"SubscriptionStatus\":\"None\",\"IsTrial\":false}";

        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentDictionary<string, string> teamUpdates = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();

        public string BaseUrl { get; private set; }

        /// <summary>
        /// Starts the stand-in on 127.0.0.1:port (a free port when port is 0).
        /// </summary>
        public static SubscriptionServer Start(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var server = new SubscriptionServer();
            server.BaseUrl = "http://127.0.0.1:" + port;
            server.listener.Prefixes.Add(server.BaseUrl + "/");
            server.listener.Start();
            Task.Run(server.Loop);
            return server;
        }

        /// <summary>
        /// Holds the team updates (a JSON array of UpdateResponse) that TeamScheduling/GetUpdates
        /// answers to this token.
        /// </summary>
        public void HoldTeamUpdates(string token, string updatesJson)
        {
            teamUpdates[token] = updatesJson;
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            var call = segments.Length >= 2 ? segments[segments.Length - 2] + "/" + segments[segments.Length - 1] : "";
            if (!context.Request.Url.AbsolutePath.Contains("/api/") && (call == "Account/SignIn" || call == "Account/Home"))
                Page(context, call);
            else if (context.Request.HttpMethod == "POST" && call == "TeamScheduling/GetUpdates")
                Reply(context, 200, TeamUpdates(context.Request));
            else if (context.Request.HttpMethod != "POST" || !(call.StartsWith("Subscription/") || call.StartsWith("Account/")))
                Reply(context, 404, "{\"Message\":\"not found\"}");
            else if (call == "Subscription/GetSubscriptionDetailsV2")
                Reply(context, 200, NoSubscription);
            else
                Reply(context, 403, "{\"IsLangKey\":false,\"Message\":\"Refused: this licence server grants no subscription or trial.\",\"ErrorDetails\":[]}");
        }

        /// <summary>
        /// The web sign-in: the form, a filled-in form (cookies and 302 to the home page), or the
        /// home page.
        /// </summary>
        private void Page(HttpListenerContext context, string call)
        {
            var response = context.Response;
            if (call == "Account/Home")
            {
                Html(response, "<h1>Account</h1><p>Signed in.</p>");
                return;
            }
            var form = context.Request.HttpMethod == "POST" ? Form(context.Request) : new Dictionary<string, string>();
            form.TryGetValue("Email", out var email);
            form.TryGetValue("Password", out var password);
            email = email?.Trim();
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
            {
                var message = context.Request.HttpMethod == "POST" ? "<p class=\"error\">Enter your email and password.</p>" : "";
                Html(response, "<h1>Sign In</h1>" + message + "<form method=\"post\">"
                    + "<input type=\"email\" name=\"Email\" value=\"" + WebUtility.HtmlEncode(email ?? "") + "\">"
                    + "<input type=\"password\" name=\"Password\"><input type=\"submit\" value=\"Sign In\"></form>"
                    + "<p><a href=\"/ups/ThirdPartySignIn/Google\">Sign in with Google</a></p>");
                return;
            }
            var token = tokens.GetOrAdd(email, e => Guid.NewGuid().ToString("N"));
            response.AppendHeader("Set-Cookie", "UPSEmail=" + email + "; path=/");
            response.AppendHeader("Set-Cookie", "UPSToken=" + token + "; path=/");
            response.StatusCode = 302;
            response.RedirectLocation = "/ups/Account/Home";
            response.Close();
        }

        private static Dictionary<string, string> Form(HttpListenerRequest request)
        {
            var form = new Dictionary<string, string>();
            foreach (var pair in new StreamReader(request.InputStream).ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split('=', 2);
                form[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
            }
            return form;
        }

        private static void Html(HttpListenerResponse response, string body)
        {
            var bytes = Encoding.UTF8.GetBytes("<!DOCTYPE html><html><body>" + body + "</body></html>");
            response.ContentType = "text/html; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private string TeamUpdates(HttpListenerRequest request)
        {
            using (var json = JsonDocument.Parse(new StreamReader(request.InputStream).ReadToEnd()))
            {
                var token = json.RootElement.TryGetProperty("Token", out var value) ? value.GetString() : null;
                return token != null && teamUpdates.TryGetValue(token, out var updates) ? updates : "[]";
            }
        }

        private static void Reply(HttpListenerContext context, int status, string json)
        {
            var bytes = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
