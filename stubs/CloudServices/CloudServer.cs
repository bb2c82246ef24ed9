// Stand-in for the cloud storage services and sign-in pages that 003 PrinoZa's consumers call
// (Drive 365 REST and SOAP, Microsoft Graph drive, SharePoint and Project Online, Google Drive,
// Dropbox, Box) and for their OAuth sign-in. One HttpListener on 127.0.0.1 answers the called
// endpoints only, by path; files are kept in a folder, one subfolder per service.
// This file: the listener, request dispatch, the file store and the OAuth sign-in stand-in.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace CloudServices
{
    public partial class CloudServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentDictionary<string, bool> accessTokens = new ConcurrentDictionary<string, bool>();
        private readonly ConcurrentDictionary<string, bool> codes = new ConcurrentDictionary<string, bool>();
        private readonly ConcurrentDictionary<string, bool> refreshTokens = new ConcurrentDictionary<string, bool>();
        private readonly object fileLock = new object();

        public string BaseUrl { get; private set; }
        public string Folder { get; private set; }

        /// <summary>
        /// Starts the stand-in on 127.0.0.1:port (a free port when port is 0), keeping files under
        /// folder.
        /// </summary>
        public static CloudServer Start(int port, string folder)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var server = new CloudServer();
            server.Folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(server.Folder);
            server.BaseUrl = "http://127.0.0.1:" + port;
            server.listener.Prefixes.Add(server.BaseUrl + "/");
            server.listener.Start();
            Task.Run(server.Loop);
            return server;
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
            var call = new Call(context);
            try
            {
                Dispatch(call);
            }
            catch (NotFoundException)
            {
                // Every service gets the same not-found and invalid-token bodies here, unlike the
                // real services, whose error bodies each have their own shape.
                call.Json(new JObject(new JProperty("error", "not found")), 404);
            }
            catch (UnauthorizedException)
            {
                call.Json(new JObject(new JProperty("error", "invalid_token")), 401);
            }
            catch (Exception e)
            {
                call.Text(e.Message, 500);
            }
        }

        private void Dispatch(Call call)
        {
            var path = call.Path;
            if (path.Contains("/_api/") || path.Contains("/_vti_bin/") || path.Contains("/_layouts/") || path.StartsWith("/sites/"))
                SharePoint(call);
            else if (path.StartsWith("/drive365"))
                Drive365(call);
            else if (path.StartsWith("/v1.0/") || path.StartsWith("/upload/graph/"))
                Graph(call);
            else if (path.StartsWith("/drive/v3/") || path.StartsWith("/upload/drive/v3/"))
                GoogleDrive(call);
            else if (path.StartsWith("/2/"))
                Dropbox(call);
            else if (path.StartsWith("/2.0/") || path.StartsWith("/api/2.0/"))
                Box(call);
            else if (path.EndsWith("authorize") || path.EndsWith("/auth") || path.EndsWith("authorize.srf"))
                Authorize(call);
            else if (path.EndsWith("token") || path.EndsWith("token.srf"))
                Token(call);
            else
                throw new NotFoundException();
        }

        #region sign-in

        /// <summary>
        /// The sign-in page: the user is taken as signed in at once and sent back to the app's
        /// redirect address with a one-time code.
        /// </summary>
        private void Authorize(Call call)
        {
            // No page is shown, and client_id, scope and the redirect address go unchecked: the
            // redirect happens at once, whereas real sign-in asks the user and checks the address
            // against the one registered for the app.
            var redirect = call.Query("redirect_uri");
            var code = "code-" + Guid.NewGuid().ToString("N");
            codes[code] = true;
            call.Redirect(redirect + (redirect.Contains("?") ? "&" : "?") + "code=" + code + (call.Query("state") != null ? "&state=" + Uri.EscapeDataString(call.Query("state")) : ""));
        }

        /// <summary>
        /// Exchanges a code or a refresh token (each issued here) for a new access token.
        /// </summary>
        private void Token(Call call)
        {
            var form = call.Form();
            form.TryGetValue("grant_type", out var grant);
            // The client id, client secret and redirect address are not checked here, whereas real
            // token endpoints require the client to identify itself.
            bool known = grant == "authorization_code" && form.TryGetValue("code", out var code) && codes.TryRemove(code, out _)
                || grant == "refresh_token" && form.TryGetValue("refresh_token", out var refresh) && refreshTokens.ContainsKey(refresh);
            if (!known)
            {
                call.Json(new JObject(new JProperty("error", "invalid_grant")), 400);
                return;
            }
            call.Json(new JObject(
                new JProperty("access_token", IssueAccessToken()),
                new JProperty("refresh_token", IssueRefreshToken()),
                new JProperty("token_type", "Bearer"),
                new JProperty("expires_in", 3600)));
        }

        private string IssueAccessToken()
        {
            var token = "at-" + Guid.NewGuid().ToString("N");
            accessTokens[token] = true;
            return token;
        }

        private string IssueRefreshToken()
        {
            var token = "rt-" + Guid.NewGuid().ToString("N");
            refreshTokens[token] = true;
            return token;
        }

        private void RequireBearer(Call call)
        {
            var header = call.Header("Authorization");
            // Access tokens are only looked up, never timed out, so one stays valid long after the
            // hour announced as expires_in 3600, whereas real services refuse an expired token.
            if (header == null || !header.StartsWith("Bearer ") || !accessTokens.ContainsKey(header.Substring(7)))
                throw new UnauthorizedException();
        }

        #endregion

        #region file store

        /// <summary>
        /// The files of one service. Items are named by their path relative to the service's
        /// folder; ids are that path in URL-safe base64 (the root has a service-specific id).
        /// </summary>
        private class Store
        {
            public readonly string Root;
            private readonly string rootId;

            public Store(string root, string rootId)
            {
                Root = root;
                this.rootId = rootId;
                Directory.CreateDirectory(root);
            }

            public string Id(string rel)
            {
                // Ids are the item's path, encoded, so an id changes whenever the path does,
                // unlike the opaque ids that the real services give and keep across a rename or
                // move.
                return rel == "" ? rootId : "i" + Convert.ToBase64String(Encoding.UTF8.GetBytes(rel)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }

            public string Rel(string id)
            {
                if (id == rootId) return "";
                try
                {
                    var b64 = id.Substring(1).Replace('-', '+').Replace('_', '/');
                    return Encoding.UTF8.GetString(Convert.FromBase64String(b64 + new string('=', (4 - b64.Length % 4) % 4)));
                }
                catch (Exception) { throw new NotFoundException(); }
            }

            /// <summary>
            /// The full path of rel, which must stay inside the store.
            /// </summary>
            public string Full(string rel)
            {
                var full = Path.GetFullPath(Path.Combine(Root, rel.TrimStart('/')));
                if (!full.StartsWith(Root)) throw new NotFoundException();
                return full;
            }

            public bool IsFolder(string rel) { return Directory.Exists(Full(rel)); }

            public bool Exists(string rel) { return File.Exists(Full(rel)) || Directory.Exists(Full(rel)); }

            public string Name(string rel) { return rel == "" ? "" : Path.GetFileName(rel.TrimEnd('/')); }

            public string Parent(string rel) { var i = rel.LastIndexOf('/'); return i < 0 ? "" : rel.Substring(0, i); }

            public static string Child(string folderRel, string name) { return folderRel == "" ? name : folderRel.TrimEnd('/') + "/" + name; }

            public DateTime Modified(string rel) { return IsFolder(rel) ? Directory.GetLastWriteTimeUtc(Full(rel)) : File.GetLastWriteTimeUtc(Full(rel)); }

            public long Size(string rel) { return IsFolder(rel) ? 0 : new FileInfo(Full(rel)).Length; }

            /// <summary>
            /// The children of a folder: folders first, each group by name.
            /// </summary>
            public IEnumerable<string> Children(string rel)
            {
                if (!IsFolder(rel)) throw new NotFoundException();
                var full = Full(rel);
                return Directory.GetDirectories(full).OrderBy(d => d).Concat(Directory.GetFiles(full).OrderBy(f => f))
                    .Select(p => Child(rel, Path.GetFileName(p)));
            }

            public byte[] Read(string rel)
            {
                if (!File.Exists(Full(rel))) throw new NotFoundException();
                return File.ReadAllBytes(Full(rel));
            }

            public void Write(string rel, byte[] content)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Full(rel)));
                File.WriteAllBytes(Full(rel), content);
            }

            public void Delete(string rel)
            {
                if (File.Exists(Full(rel))) File.Delete(Full(rel));
                else if (Directory.Exists(Full(rel))) Directory.Delete(Full(rel), true);
                else throw new NotFoundException();
            }

            /// <summary>
            /// A free name in the folder: "name", then "name (1).ext" and so on.
            /// </summary>
            public string FreeName(string folderRel, string name)
            {
                var candidate = name;
                for (int i = 1; Exists(Child(folderRel, candidate)); i++)
                    candidate = Path.GetFileNameWithoutExtension(name) + " (" + i + ")" + Path.GetExtension(name);
                return candidate;
            }
        }

        private Store StoreOf(string service, string rootId)
        {
            return new Store(Path.Combine(Folder, service), rootId);
        }

        #endregion

        #region plumbing

        private class NotFoundException : Exception { }

        private class UnauthorizedException : Exception { }

        /// <summary>
        /// One request and its answer.
        /// </summary>
        private class Call
        {
            public readonly HttpListenerContext Context;
            public readonly string Path;
            public readonly string Method;
            private byte[] body;

            public Call(HttpListenerContext context)
            {
                Context = context;
                Path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                Method = context.Request.HttpMethod;
            }

            public byte[] Body
            {
                get
                {
                    if (body == null)
                    {
                        var ms = new MemoryStream();
                        Context.Request.InputStream.CopyTo(ms);
                        body = ms.ToArray();
                    }
                    return body;
                }
            }

            public string BodyText { get { return Encoding.UTF8.GetString(Body); } }

            public JObject BodyJson { get { return JObject.Parse(BodyText); } }

            public string Header(string name) { return Context.Request.Headers[name]; }

            public string Query(string name) { return Context.Request.QueryString[name]; }

            public Dictionary<string, string> Form()
            {
                return BodyText.Split('&', StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => p.Split('=', 2))
                    .ToDictionary(p => Uri.UnescapeDataString(p[0].Replace('+', ' ')), p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");
            }

            public void Bytes(byte[] content, string contentType, int status = 200)
            {
                var response = Context.Response;
                response.StatusCode = status;
                response.ContentType = contentType;
                response.ContentLength64 = content.Length;
                response.OutputStream.Write(content, 0, content.Length);
                response.Close();
            }

            public void Text(string text, int status = 200, string contentType = "text/plain; charset=utf-8")
            {
                Bytes(Encoding.UTF8.GetBytes(text), contentType, status);
            }

            public void Json(JToken json, int status = 200)
            {
                Text(json.ToString(Newtonsoft.Json.Formatting.None), status, "application/json; charset=utf-8");
            }

            public void Empty(int status)
            {
                Context.Response.StatusCode = status;
                Context.Response.Close();
            }

            public void Redirect(string location)
            {
                Context.Response.StatusCode = 302;
                Context.Response.RedirectLocation = location;
                Context.Response.Close();
            }
        }

        private static string Iso(DateTime utc)
        {
            return utc.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
