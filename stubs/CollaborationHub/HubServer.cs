// Stand-in for the collaboration service that 005's CollaborationManager connects to with the real
// SignalR 2 client (Microsoft.AspNet.SignalR.Client 2.4.2). One HttpListener on 127.0.0.1 speaks
// as much of the SignalR 2 protocol as that client uses with one transport, server-sent events:
// negotiate (web sockets and keep-alives off), connect (the event stream), start, send (a hub
// call, answered in the send response) and abort. Any base path works
// (.../collaborationservice/signalr/..., .../collaborationbeta/signalr/...).
// This file: the listener and the transport; MppHub.cs: the hub "mppHub" and its plans.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CollaborationHub
{
    public class HubServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentDictionary<string, Connection> connections = new ConcurrentDictionary<string, Connection>();
        private MppHub hub;

        public string BaseUrl { get; private set; }
        public string Folder { get; private set; }

        /// <summary>
        /// Starts the stand-in on 127.0.0.1:port (a free port when port is 0), serving the plans
        /// in folder.
        /// </summary>
        public static HubServer Start(int port, string folder)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var server = new HubServer();
            server.Folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(server.Folder);
            server.hub = new MppHub(server.Folder);
            server.BaseUrl = "http://127.0.0.1:" + port;
            server.listener.Prefixes.Add(server.BaseUrl + "/");
            server.listener.Start();
            Task.Run(server.Loop);
            return server;
        }

        public void Dispose()
        {
            foreach (var connection in connections.Values)
                connection.Close();
            // A request that a client sends while the hub closes (the abort of a client that
            // stops) can make the listener fail on that connection; the hub is gone all the same.
            try { listener.Close(); }
            catch (Exception) { }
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
            var request = context.Request;
            var path = request.Url.AbsolutePath.TrimEnd('/');
            var action = path.Substring(path.LastIndexOf('/') + 1);
            Connection connection = null;
            var token = request.QueryString["connectionToken"];
            if (action != "negotiate" && (token == null || !connections.TryGetValue(token, out connection)))
            {
                Reply(context, 400, "\"Unknown connection token.\"");
                return;
            }
            try
            {
                switch (action)
                {
                    case "negotiate":
                        var id = Guid.NewGuid().ToString("N");
                        connections[id] = new Connection(id);
                        Reply(context, 200, new JObject(
                            new JProperty("Url", path.Substring(0, path.Length - action.Length - 1)),
                            new JProperty("ConnectionToken", id),
                            new JProperty("ConnectionId", id),
                            new JProperty("KeepAliveTimeout", null),
                            new JProperty("DisconnectTimeout", 30.0),
                            new JProperty("ConnectionTimeout", 110.0),
                            new JProperty("TryWebSockets", false),
                            new JProperty("ProtocolVersion", request.QueryString["clientProtocol"] ?? "2.1"),
                            new JProperty("TransportConnectTimeout", 5.0),
                            new JProperty("LongPollDelay", 0.0)).ToString(Formatting.None));
                        break;
                    case "connect":
                        if (request.QueryString["transport"] != "serverSentEvents")
                            Reply(context, 400, "\"Only server-sent events are served.\"");
                        else
                            connection.Open(context.Response);
                        break;
                    case "start":
                        Reply(context, 200, "{\"Response\":\"started\"}");
                        break;
                    case "send":
                        string body;
                        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                            body = reader.ReadToEnd();
                        var call = JObject.Parse(HttpUtility.ParseQueryString(body)["data"]);
                        Reply(context, 200, hub.Invoke(connection, call).ToString(Formatting.None));
                        break;
                    case "abort":
                        Drop(connection);
                        Reply(context, 200, "");
                        break;
                    default:
                        Reply(context, 404, "\"Not found.\"");
                        break;
                }
            }
            catch (Exception e)
            {
                Reply(context, 500, JsonConvert.SerializeObject(e.Message));
            }
        }

        private void Drop(Connection connection)
        {
            if (connections.TryRemove(connection.Id, out _))
            {
                connection.Close();
                hub.Leave(connection);
            }
        }

        private static void Reply(HttpListenerContext context, int status, string json)
        {
            var bytes = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=UTF-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// One client connection: its event stream, and the plan and user it joined as.
        /// </summary>
        public class Connection
        {
            private readonly object writeLock = new object();
            private HttpListenerResponse stream;
            private long messageId;

            public readonly string Id;
            public MppHub.Plan Plan;
            public CollaborationService.Shared.Models.UserModel User;
            public CollaborationService.Shared.Models.FocusCellModel Focus;

            public Connection(string id)
            {
                Id = id;
            }

            /// <summary>
            /// Opens the event stream: "initialized", then the init message (S = 1) that tells the
            /// client the transport is connected. The request stays open for pushed calls.
            /// </summary>
            public void Open(HttpListenerResponse response)
            {
                response.ContentType = "text/event-stream";
                response.SendChunked = true;
                lock (writeLock)
                {
                    stream = response;
                    Write("initialized");
                    Write("{\"C\":\"" + (++messageId) + "\",\"S\":1,\"M\":[]}");
                }
            }

            /// <summary>
            /// Calls a client method of the hub on this connection.
            /// </summary>
            public void Push(string method, params object[] args)
            {
                var message = new JObject(new JProperty("H", "mppHub"), new JProperty("M", method), new JProperty("A", JArray.FromObject(args)));
                lock (writeLock)
                {
                    if (stream == null) return;
                    try
                    {
                        Write("{\"C\":\"" + (++messageId) + "\",\"M\":[" + message.ToString(Formatting.None) + "]}");
                    }
                    catch (Exception)
                    {
                        stream = null;
                    }
                }
            }

            private void Write(string data)
            {
                var bytes = Encoding.UTF8.GetBytes("data: " + data + "\n\n");
                stream.OutputStream.Write(bytes, 0, bytes.Length);
                stream.OutputStream.Flush();
            }

            public void Close()
            {
                lock (writeLock)
                {
                    try { stream?.Close(); }
                    catch (Exception) { }
                    stream = null;
                }
            }
        }
    }
}
