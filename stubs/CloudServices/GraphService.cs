// Stand-in for Microsoft Graph's drive calls that OneDriveConsumer makes (v1.0/me, drive quota,
// item children, metadata, content, upload sessions) and the site URL query of its sign-in.
// "Shared with Me" (me/drive/sharedWithMe) lists the items of another user's drive, kept in the
// sharedwithme/ folder; they are reached on that drive (me/drives/<drive>/items/...).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace CloudServices
{
    public partial class CloudServer
    {
        private const string SharedDrive = "drive-shared";
        private readonly ConcurrentDictionary<string, (Store Store, string Rel, string Drive)> graphUploads = new ConcurrentDictionary<string, (Store, string, string)>();

        private void Graph(Call call)
        {
            var store = StoreOf("onedrive", "root");
            var path = call.Path;
            var drive = "drive-1";
            Match m = Regex.Match(path, "^/v1\\.0/me/drives/" + SharedDrive + "/");
            if (m.Success)
            {
                // An item that another user shares: the same calls on that user's drive.
                store = StoreOf("sharedwithme", "root");
                drive = SharedDrive;
                path = "/v1.0/me/drive/" + path.Substring(m.Length);
            }

            if (path.StartsWith("/upload/graph/") && call.Method == "PUT")
            {
                // The upload URL of a session; the whole file comes in one range.
                if (!graphUploads.TryRemove(path.Substring("/upload/graph/".Length), out var target)) throw new NotFoundException();
                // No Content-Range header is read, and the session never expires despite its
                // expirationDateTime; Graph takes a file in ranges, answers 202 until the last
                // one, and drops expired sessions.
                lock (fileLock) target.Store.Write(target.Rel, call.Body);
                call.Json(GraphItem(target.Store, target.Rel, target.Drive), 201);
                return;
            }

            RequireBearer(call);
            // The quota and profile replies below are fixed (5 GiB total, 0 used, one id and
            // name), where Graph reports the signed-in user's own.
            if (path == "/v1.0/sites/root/sharepointIds/siteUrl")
                call.Json(new JObject(new JProperty("value", BaseUrl + "/sites/root")));
            else if (path == "/v1.0/me/" || path == "/v1.0/me")
                call.Json(new JObject(new JProperty("id", "user-1"), new JProperty("displayName", "Cloud User")));
            else if (path == "/v1.0/me/drive" && call.Method == "GET")
                call.Json(new JObject(new JProperty("quota", new JObject(new JProperty("total", 5368709120L), new JProperty("used", 0)))));
            else if (path == "/v1.0/me/drive/root/children")
                call.Json(new JObject(new JProperty("value", new JArray(store.Children("").Select(c => GraphItem(store, c, drive))))));
            else if (path == "/v1.0/me/drive/sharedWithMe")
            {
                var shared = StoreOf("sharedwithme", "root");
                call.Json(new JObject(new JProperty("value", new JArray(shared.Children("").Select(c => SharedItem(shared, c))))));
            }
            else if ((m = Regex.Match(path, @"^/v1\.0/me/drive/items/([^/:]+):/(.+):/createUploadSession$")).Success)
                call.Json(UploadSession(store, drive, Store.Child(store.Rel(m.Groups[1].Value), m.Groups[2].Value)));
            else if ((m = Regex.Match(path, @"^/v1\.0/me/drive/items/([^/]+)/createUploadSession$")).Success)
            {
                var rel = store.Rel(m.Groups[1].Value);
                if (!store.Exists(rel)) throw new NotFoundException();
                call.Json(UploadSession(store, drive, rel));
            }
            else if ((m = Regex.Match(path, @"^/v1\.0/me/drive/items/([^/]+)/children$")).Success)
                call.Json(new JObject(new JProperty("value", new JArray(store.Children(store.Rel(m.Groups[1].Value)).Select(c => GraphItem(store, c, drive))))));
            else if ((m = Regex.Match(path, @"^/v1\.0/me/drive/items/([^/]+)/content$")).Success)
                call.Bytes(store.Read(store.Rel(m.Groups[1].Value)), "application/octet-stream");
            else if ((m = Regex.Match(path, @"^/v1\.0/me/drive/items/([^/]+)/?$")).Success)
            {
                var rel = store.Rel(m.Groups[1].Value);
                if (!store.Exists(rel)) throw new NotFoundException();
                call.Json(GraphItem(store, rel, drive));
            }
            else
                throw new NotFoundException();
        }

        private JObject UploadSession(Store store, string drive, string targetRel)
        {
            var id = Guid.NewGuid().ToString("N");
            graphUploads[id] = (store, targetRel, drive);
            return new JObject(
                new JProperty("uploadUrl", BaseUrl + "/upload/graph/" + id),
                new JProperty("expirationDateTime", Iso(DateTime.UtcNow.AddHours(1))),
                new JProperty("nextExpectedRanges", new JArray("0-")));
        }

        /// <summary>
        /// An item of a drive: the user's own ("drive-1") or the one shared with the user.
        /// </summary>
        private JObject GraphItem(Store store, string rel, string drive = "drive-1")
        {
            var drivePath = drive == SharedDrive ? "/drives/" + drive : "/drive";
            var item = new JObject(
                new JProperty("id", store.Id(rel)),
                new JProperty("name", store.Name(rel)),
                new JProperty("size", store.Size(rel)),
                new JProperty("lastModifiedDateTime", Iso(store.Modified(rel))),
                new JProperty("parentReference", new JObject(new JProperty("driveId", drive), new JProperty("id", store.Id(store.Parent(rel))), new JProperty("path", drivePath + "/root:/" + store.Parent(rel)))));
            if (store.IsFolder(rel))
                item.Add("folder", new JObject(new JProperty("childCount", store.Children(rel).Count())));
            else
            {
                item.Add("file", new JObject(new JProperty("mimeType", "application/octet-stream")));
                // Graph gives a short-lived URL that needs no Authorization header; here it is
                // this server's content endpoint, which sends the bytes directly, where Graph
                // answers /content with a 302 redirect.
                item.Add("@microsoft.graph.downloadUrl", BaseUrl + "/v1.0/me" + drivePath + "/items/" + store.Id(rel) + "/content");
            }
            return item;
        }

        /// <summary>
        /// An item of "Shared with Me": the shared item as the user sees it, with its place on
        /// the other drive (remoteItem).
        /// </summary>
        private JObject SharedItem(Store shared, string rel)
        {
            var item = GraphItem(shared, rel, SharedDrive);
            var remote = new JObject(new JProperty("id", shared.Id(rel)), new JProperty("parentReference", new JObject(new JProperty("driveId", SharedDrive))));
            if (shared.IsFolder(rel))
                remote.Add("folder", item["folder"]);
            item.Add("remoteItem", remote);
            return item;
        }
    }
}
