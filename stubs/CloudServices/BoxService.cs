// Stand-in for the Box API 2.0 calls that BoxConsumer makes (users/me, folder items, file
// metadata and content on api.box.com; new file and new version uploads on upload.box.com).
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace CloudServices
{
    public partial class CloudServer
    {
        private void Box(Call call)
        {
            RequireBearer(call);
            var store = StoreOf("box", "0");
            var path = call.Path;
            Match m;

            // users/me gives the same fixed user (id 1, Cloud User) for any valid token, unlike
            // Box, which describes the signed-in account.
            if (path == "/2.0/users/me")
                call.Json(new JObject(new JProperty("type", "user"), new JProperty("id", "1"), new JProperty("name", "Cloud User")));
            else if ((m = Regex.Match(path, @"^/2\.0/folders/([^/]+)/items$")).Success)
            {
                // Every child comes back in one page and any offset or limit query values are
                // ignored, whereas Box pages folder items.
                var entries = new JArray(store.Children(store.Rel(m.Groups[1].Value)).Select(c => BoxItem(store, c)));
                call.Json(new JObject(new JProperty("total_count", entries.Count), new JProperty("entries", entries)));
            }
            else if ((m = Regex.Match(path, @"^/2\.0/files/([^/]+)/content$")).Success)
                call.Bytes(store.Read(store.Rel(m.Groups[1].Value)), "application/octet-stream");
            else if ((m = Regex.Match(path, @"^/2\.0/files/([^/]+)$")).Success)
            {
                var rel = store.Rel(m.Groups[1].Value);
                if (!store.Exists(rel) || store.IsFolder(rel)) throw new NotFoundException();
                call.Json(BoxItem(store, rel));
            }
            else if (path == "/api/2.0/files/content" && call.Method == "POST")
            {
                var parts = BoxForm(call);
                var attributes = JObject.Parse(Encoding.UTF8.GetString(parts["attributes"]));
                var folder = store.Rel(attributes["parent"]["id"].ToString());
                var rel = Store.Child(folder, attributes["name"].ToString());
                lock (fileLock)
                {
                    if (!store.IsFolder(folder)) throw new NotFoundException();
                    // Box refuses a second item of the same name in a folder.
                    if (store.Exists(rel)) { call.Json(new JObject(new JProperty("type", "error"), new JProperty("code", "item_name_in_use")), 409); return; }
                    store.Write(rel, parts["file"]);
                }
                call.Json(new JObject(new JProperty("total_count", 1), new JProperty("entries", new JArray(BoxItem(store, rel)))), 201);
            }
            else if ((m = Regex.Match(path, @"^/api/2\.0/files/([^/]+)/content$")).Success && call.Method == "POST")
            {
                var rel = store.Rel(m.Groups[1].Value);
                if (!store.Exists(rel)) throw new NotFoundException();
                // A new version is written without looking at an If-Match header, which Box uses
                // to refuse an upload over a changed file.
                lock (fileLock) store.Write(rel, BoxForm(call)["file"]);
                call.Json(new JObject(new JProperty("total_count", 1), new JProperty("entries", new JArray(BoxItem(store, rel)))), 201);
            }
            else
                throw new NotFoundException();
        }

        /// <summary>
        /// The multipart/form-data fields by name.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, byte[]> BoxForm(Call call)
        {
            var boundary = call.Context.Request.ContentType.Split("boundary=")[1].Trim('"');
            return MultipartParts(call.Body, boundary).ToDictionary(
                p => Regex.Match(p.Headers, "name=\"?([^\";\r\n]+)\"?").Groups[1].Value,
                p => p.Body);
        }

        private static JObject BoxItem(Store store, string rel)
        {
            return new JObject(
                new JProperty("type", store.IsFolder(rel) ? "folder" : "file"),
                new JProperty("id", store.Id(rel)),
                new JProperty("name", store.Name(rel)),
                new JProperty("modified_at", Iso(store.Modified(rel)).Substring(0, 19) + "+00:00"),
                new JProperty("etag", store.Modified(rel).Ticks.ToString()));
        }
    }
}
