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
using System;
using System.Collections.Concurrent;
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
            if (context.Request.HttpMethod == "POST" && call == "TeamScheduling/GetUpdates")
                Reply(context, 200, TeamUpdates(context.Request));
            else if (context.Request.HttpMethod != "POST" || !(call.StartsWith("Subscription/") || call.StartsWith("Account/")))
                Reply(context, 404, "{\"Message\":\"not found\"}");
            else if (call == "Subscription/GetSubscriptionDetailsV2")
                Reply(context, 200, NoSubscription);
            else
                Reply(context, 403, "{\"IsLangKey\":false,\"Message\":\"Refused: this licence server grants no subscription or trial.\",\"ErrorDetails\":[]}");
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
