// Stand-in for a SharePoint site's REST calls that SharepointConsumer makes (contextinfo, web,
// folders and files by server-relative URL, download, add and overwrite), for the site's page
// (without a session it sends the browser to the sign-in) and for its sign-in page
// (_layouts/15/landing.aspx), which sets the FedAuth and rtFa session cookies and sends the
// browser back to the site. Project
// Online's calls on the same site go on to ProjectServerService.cs.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace CloudServices
{
    public partial class CloudServer
    {
        private readonly ConcurrentDictionary<string, bool> sessions = new ConcurrentDictionary<string, bool>();
        private readonly ConcurrentDictionary<string, bool> digests = new ConcurrentDictionary<string, bool>();

        private void SharePoint(Call call)
        {
            var path = call.Path;
            var marker = Regex.Match(path, "/_(api|vti_bin|layouts)/");
            // The site address itself (no marker): the site's home page.
            var site = marker.Success ? path.Substring(0, marker.Index) : path.TrimEnd('/');
            var rest = marker.Success ? path.Substring(marker.Index) : "";
            var siteUrl = BaseUrl + site;

            if (rest == "/_layouts/15/landing.aspx")
            {
                // Signing in on the site: the session cookies are set and the user sent back to
                // the page asked for (Source), else to the site.
                var fedAuth = Guid.NewGuid().ToString("N");
                sessions[fedAuth] = true;
                call.Context.Response.AppendHeader("Set-Cookie", "FedAuth=" + fedAuth + "; path=/; HttpOnly");
                call.Context.Response.AppendHeader("Set-Cookie", "rtFa=" + Guid.NewGuid().ToString("N") + "; path=/; HttpOnly");
                call.Redirect(call.Query("Source") ?? siteUrl);
                return;
            }

            var cookie = call.Context.Request.Cookies["FedAuth"];
            var signedIn = cookie != null && sessions.ContainsKey(cookie.Value);
            if (rest == "")
            {
                // The site's page: without a session, to the sign-in first.
                if (signedIn)
                    call.Text("<html><body><h1>" + site + "</h1></body></html>", 200, "text/html");
                else
                    call.Redirect(siteUrl + "/_layouts/15/landing.aspx?Source=" + Uri.EscapeDataString(siteUrl));
                return;
            }
            if (!signedIn)
            {
                call.Text("Access denied", 403);
                return;
            }
            if (rest == "/_api/contextinfo")
            {
                var digest = "0x" + Guid.NewGuid().ToString("N") + "," + DateTime.UtcNow.ToString("R");
                digests[digest] = true;
                call.Json(D(new JObject(new JProperty("GetContextWebInformation", new JObject(new JProperty("FormDigestValue", digest))))));
                return;
            }
            // Changes need a form digest from contextinfo.
            if (call.Method != "GET" && !digests.ContainsKey(call.Header("X-RequestDigest") ?? ""))
            {
                call.Text("The security validation for this page is invalid.", 403);
                return;
            }
            if (rest.StartsWith("/_api/ProjectServer/") || rest == "/_api/$batch" || rest.StartsWith("/_vti_bin/"))
            {
                ProjectServer(call, siteUrl, rest);
                return;
            }

            var store = StoreOf("sharepoint", "");
            System.IO.Directory.CreateDirectory(store.Full(site));
            Match m;
            if (rest == "/_api/web")
                call.Json(D(new JObject(new JProperty("Title", "Site"), new JProperty("ServerRelativeUrl", site))));
            else if ((m = Regex.Match(rest, @"^/_api/web/GetFolderByServerRelativeUrl\('(.*)'\)/(Folders|Files)$")).Success && call.Method == "GET")
            {
                var folder = m.Groups[1].Value.Replace("''", "'").Trim('/');
                var wantFolders = m.Groups[2].Value == "Folders";
                var items = store.Children(folder).Where(c => store.IsFolder(c) == wantFolders).Select(c => SharePointItem(store, "/" + c));
                call.Json(D(new JObject(new JProperty("results", new JArray(items)))));
            }
            else if ((m = Regex.Match(rest, @"^/_api/web/GetFolderByServerRelativeUrl\('(.*)'\)/Files/add\(url='(.*)',overwrite=(true|false)\)$")).Success && call.Method == "POST")
            {
                var folder = m.Groups[1].Value.Replace("''", "'");
                var rel = Store.Child(folder.Trim('/'), m.Groups[2].Value.Replace("''", "'"));
                lock (fileLock)
                {
                    if (!store.IsFolder(folder)) throw new NotFoundException();
                    if (m.Groups[3].Value == "false" && store.Exists(rel)) { call.Text("A file with this name already exists.", 400); return; }
                    store.Write(rel, call.Body);
                }
                call.Json(D(SharePointItem(store, "/" + rel)));
            }
            else if ((m = Regex.Match(rest, @"^/_api/web/GetFileByServerRelativeUrl\('(.*)'\)(/\$value)?$")).Success)
            {
                var rel = m.Groups[1].Value.Replace("''", "'");
                if (!store.Exists(rel) || store.IsFolder(rel)) throw new NotFoundException();
                if (m.Groups[2].Success && call.Method == "POST" && call.Header("X-HTTP-Method") == "PUT")
                {
                    lock (fileLock) store.Write(rel, call.Body);
                    call.Empty(204);
                }
                else if (m.Groups[2].Success)
                    call.Bytes(store.Read(rel), "application/octet-stream");
                else
                    call.Json(D(SharePointItem(store, rel)));
            }
            else
                throw new NotFoundException();
        }

        /// <summary>
        /// A verbose OData answer.
        /// </summary>
        private static JObject D(JToken value)
        {
            return new JObject(new JProperty("d", value));
        }

        private static JObject SharePointItem(Store store, string serverRelativeUrl)
        {
            var rel = serverRelativeUrl.Trim('/');
            var item = new JObject(
                new JProperty("Name", store.Name(rel)),
                new JProperty("ServerRelativeUrl", serverRelativeUrl),
                new JProperty("UniqueId", store.Id(rel)),
                new JProperty("TimeLastModified", Iso(store.Modified(rel))));
            if (!store.IsFolder(rel)) item.Add("UIVersionLabel", "1.0");
            return item;
        }
    }
}
