// Stand-in for Microsoft Graph's drive calls that OneDriveConsumer makes (v1.0/me, drive quota,
// item children, metadata, content, upload sessions) and the site URL query of its sign-in.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace CloudServices
{
    public partial class CloudServer
    {
        private readonly ConcurrentDictionary<string, string> graphUploads = new ConcurrentDictionary<string, string>();

        private void Graph(Call call)
        {
            var store = StoreOf("onedrive", "root");
            var path = call.Path;
            Match m;

            if (path.StartsWith("/upload/graph/") && call.Method == "PUT")
            {
                // The upload URL of a session; the whole file comes in one range.
                if (!graphUploads.TryRemove(path.Substring("/upload/graph/".Length), out var target)) throw new NotFoundException();
                lock (fileLock) store.Write(target, call.Body);
                call.Json(GraphItem(store, target), 201);
                return;
            }

            RequireBearer(call);
            if (path == "/v1.0/sites/root/sharepointIds/siteUrl")
                call.Json(new JObject(new JProperty("value", BaseUrl + "/sites/root")));
            else if (path == "/v1.0/me/" || path == "/v1.0/me")
                call.Json(new JObject(new JProperty("id", "user-1"), new JProperty("displayName", "Cloud User")));
            else if (path == "/v1.0/me/drive" && call.Method == "GET")
                call.Json(new JObject(new JProperty("quota", new JObject(new JProperty("total", 5368709120L), new JProperty("used", 0)))));
            else if (path == "/v1.0/me/drive/root/children")
                call.Json(new JObject(new JProperty("value", new JArray(store.Children("").Select(c => GraphItem(store, c))))));
            else if ((m = Regex.Match(path, @"^/v1\.0/me/drive/items/([^/:]+):/(.+):/createUploadSession$")).Success)
                call.Json(UploadSession(Store.Child(store.Rel(m.Groups[1].Value), m.Groups[2].Value)));
            else if ((m = Regex.Match(path, @"^/v1\.0/me/drive/items/([^/]+)/createUploadSession$")).Success)
            {
                var rel = store.Rel(m.Groups[1].Value);
                if (!store.Exists(rel)) throw new NotFoundException();
                call.Json(UploadSession(rel));
            }
            else if ((m = Regex.Match(path, @"^/v1\.0/me/drive/items/([^/]+)/children$")).Success)
                call.Json(new JObject(new JProperty("value", new JArray(store.Children(store.Rel(m.Groups[1].Value)).Select(c => GraphItem(store, c))))));
            else if ((m = Regex.Match(path, @"^/v1\.0/me/drive/items/([^/]+)/content$")).Success)
                call.Bytes(store.Read(store.Rel(m.Groups[1].Value)), "application/octet-stream");
            else if ((m = Regex.Match(path, @"^/v1\.0/me/drive/items/([^/]+)/?$")).Success)
            {
                var rel = store.Rel(m.Groups[1].Value);
                if (!store.Exists(rel)) throw new NotFoundException();
                call.Json(GraphItem(store, rel));
            }
            else
                throw new NotFoundException();
        }

        private JObject UploadSession(string targetRel)
        {
            var id = Guid.NewGuid().ToString("N");
            graphUploads[id] = targetRel;
            return new JObject(
                new JProperty("uploadUrl", BaseUrl + "/upload/graph/" + id),
                new JProperty("expirationDateTime", Iso(DateTime.UtcNow.AddHours(1))),
                new JProperty("nextExpectedRanges", new JArray("0-")));
        }

        private static JObject GraphItem(Store store, string rel)
        {
            var item = new JObject(
                new JProperty("id", store.Id(rel)),
                new JProperty("name", store.Name(rel)),
                new JProperty("size", store.Size(rel)),
                new JProperty("lastModifiedDateTime", Iso(store.Modified(rel))),
                new JProperty("parentReference", new JObject(new JProperty("driveId", "drive-1"), new JProperty("id", store.Id(store.Parent(rel))), new JProperty("path", "/drive/root:/" + store.Parent(rel)))));
            if (store.IsFolder(rel))
                item.Add("folder", new JObject(new JProperty("childCount", store.Children(rel).Count())));
            else
                item.Add("file", new JObject(new JProperty("mimeType", "application/octet-stream")));
            return item;
        }
    }
}
