// Stand-in for the Dropbox API v2 calls that DropboxConsumer makes (users/get_current_account,
// files/list_folder, files/get_metadata on api.dropboxapi.com; files/download and files/upload
// on content.dropboxapi.com). Items are addressed by path, as Dropbox does.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace CloudServices
{
    public partial class CloudServer
    {
        private void Dropbox(Call call)
        {
            RequireBearer(call);
            var store = StoreOf("dropbox", "");
            switch (call.Path)
            {
                case "/2/users/get_current_account":
                    // The account is the same whatever the token, where Dropbox returns the
                    // account the token belongs to, with more fields such as the user's name.
                    call.Json(new JObject(new JProperty("account_id", "dbid:1"), new JProperty("email", "user@example.test")));
                    break;
                case "/2/files/list_folder":
                    // All children come in one reply, with has_more always false and no cursor,
                    // where Dropbox pages a large folder and gives a cursor for
                    // files/list_folder/continue.
                    call.Json(new JObject(
                        new JProperty("entries", new JArray(store.Children(DropboxRel(call.BodyJson["path"].ToString())).Select(c => DropboxItem(store, c)))),
                        new JProperty("has_more", false)));
                    break;
                case "/2/files/get_metadata":
                    var rel = DropboxRel(call.BodyJson["path"].ToString());
                    if (!store.Exists(rel)) { DropboxNotFound(call); return; }
                    call.Json(DropboxItem(store, rel));
                    break;
                case "/2/files/download":
                    var file = DropboxRel(JObject.Parse(call.Header("Dropbox-API-Arg"))["path"].ToString());
                    if (!store.Exists(file)) { DropboxNotFound(call); return; }
                    call.Bytes(store.Read(file), "application/octet-stream");
                    break;
                case "/2/files/upload":
                    var arg = JObject.Parse(call.Header("Dropbox-API-Arg"));
                    var target = DropboxRel(arg["path"].ToString());
                    // Any mode other than "overwrite", "update" included, is handled here as
                    // "add", where Dropbox's update mode replaces the file when the given rev
                    // matches.
                    lock (fileLock)
                    {
                        // "add" never replaces: a taken name gets a free one when autorename is on.
                        if (arg["mode"]?.ToString() != "overwrite" && store.Exists(target))
                        {
                            if (arg["autorename"]?.Value<bool>() != true) { call.Json(new JObject(new JProperty("error_summary", "path/conflict/file/")), 409); return; }
                            target = Store.Child(store.Parent(target), store.FreeName(store.Parent(target), store.Name(target)));
                        }
                        store.Write(target, call.Body);
                    }
                    call.Json(DropboxItem(store, target));
                    break;
                default:
                    throw new NotFoundException();
            }
        }

        private static string DropboxRel(string path)
        {
            return path.Trim('/');
        }

        private static void DropboxNotFound(Call call)
        {
            call.Json(new JObject(new JProperty("error_summary", "path/not_found/")), 409);
        }

        private static JObject DropboxItem(Store store, string rel)
        {
            var item = new JObject(
                new JProperty(".tag", store.IsFolder(rel) ? "folder" : "file"),
                new JProperty("name", store.Name(rel)),
                new JProperty("id", "id:" + store.Id(rel)),
                new JProperty("path_display", "/" + rel),
                new JProperty("path_lower", "/" + rel.ToLowerInvariant()));
            if (!store.IsFolder(rel))
            {
                item.Add("server_modified", Iso(store.Modified(rel)).Substring(0, 19) + "Z");
                item.Add("rev", store.Modified(rel).Ticks.ToString("x"));
                item.Add("size", store.Size(rel));
            }
            return item;
        }
    }
}
