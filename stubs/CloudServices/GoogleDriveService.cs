// Stand-in for the Google Drive API v3 calls that GoogleDriveConsumer makes (about, files list by
// parent, metadata, alt=media download, multipart create and media update uploads).
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace CloudServices
{
    public partial class CloudServer
    {
        private const string GoogleFolderMimeType = "application/vnd.google-apps.folder";

        private void GoogleDrive(Call call)
        {
            RequireBearer(call);
            var store = StoreOf("googledrive", "root");
            var path = call.Path;
            Match m;

            if (path == "/drive/v3/about")
                call.Json(new JObject(new JProperty("user", new JObject(new JProperty("displayName", "Cloud User")))));
            else if (path == "/drive/v3/files" && call.Method == "GET")
            {
                var parent = Regex.Match(call.Query("q") ?? "", @"'([^']*)' in parents");
                // A list request without an "in parents" clause in q gets 404 here, where Drive
                // lists every file the user can see; all children also come in one reply, never
                // with a nextPageToken.
                if (!parent.Success) throw new NotFoundException();
                call.Json(new JObject(new JProperty("files", new JArray(store.Children(store.Rel(parent.Groups[1].Value)).Select(c => GoogleItem(store, c))))));
            }
            else if (path == "/upload/drive/v3/files" && call.Method == "POST")
            {
                // multipart/related: the JSON metadata part, then the content part.
                var boundary = call.Context.Request.ContentType.Split("boundary=")[1].Trim('"');
                var parts = MultipartParts(call.Body, boundary);
                var metadata = JObject.Parse(Encoding.UTF8.GetString(parts[0].Body));
                var folder = store.Rel(metadata["parents"]?[0]?.ToString() ?? "root");
                if (!store.IsFolder(folder)) throw new NotFoundException();
                // Drive allows several files of one name; the stand-in keeps them apart on disk.
                var rel = Store.Child(folder, store.FreeName(folder, metadata["name"].ToString()));
                lock (fileLock) store.Write(rel, parts[1].Body);
                call.Json(GoogleItem(store, rel));
            }
            else if ((m = Regex.Match(path, @"^/upload/drive/v3/files/([^/]+)$")).Success && call.Method == "PATCH")
            {
                var rel = store.Rel(m.Groups[1].Value);
                if (!store.Exists(rel)) throw new NotFoundException();
                lock (fileLock) store.Write(rel, call.Body);
                call.Json(GoogleItem(store, rel));
            }
            else if ((m = Regex.Match(path, @"^/drive/v3/files/([^/]+)$")).Success && call.Method == "GET")
            {
                var rel = store.Rel(m.Groups[1].Value);
                if (!store.Exists(rel)) throw new NotFoundException();
                if (call.Query("alt") == "media")
                    call.Bytes(store.Read(rel), "application/octet-stream");
                else
                    call.Json(GoogleItem(store, rel));
            }
            else
                throw new NotFoundException();
        }

        private static JObject GoogleItem(Store store, string rel)
        {
            // A file always reports application/octet-stream here, whatever mimeType the upload's
            // metadata named, where Drive keeps and returns the type it was given.
            return new JObject(
                new JProperty("id", store.Id(rel)),
                new JProperty("name", store.Name(rel)),
                new JProperty("mimeType", store.IsFolder(rel) ? GoogleFolderMimeType : "application/octet-stream"),
                new JProperty("modifiedTime", Iso(store.Modified(rel))),
                new JProperty("version", store.Modified(rel).Ticks.ToString()));
        }

        /// <summary>
        /// The headers and bodies of the parts of a multipart body.
        /// </summary>
        private static System.Collections.Generic.List<(string Headers, byte[] Body)> MultipartParts(byte[] body, string boundary)
        {
            var result = new System.Collections.Generic.List<(string Headers, byte[] Body)>();
            var text = Encoding.Latin1.GetString(body);
            foreach (var part in text.Split("--" + boundary).Skip(1))
            {
                if (part.StartsWith("--")) break;
                var start = part.IndexOf("\r\n\r\n") + 4;
                var content = part.Substring(start);
                if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
                result.Add((part.Substring(0, start), Encoding.Latin1.GetBytes(content)));
            }
            return result;
        }
    }
}
