/*
 * Implements the storage consumer over the Google Drive REST API v3 with CloudHttp's bearer-token
 * requests. Every metadata request asks only for the properties in Fields, and ParseItem turns
 * each returned JSON object into a CloudItem whose Id and UniqueId are both the Drive file id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;

namespace PrinoZa
{
    /// <summary>
    /// Google Drive through the Drive API v3. The app signs in with PKCE and stores the access
    /// token in token.
    /// </summary>
    public class GoogleDriveConsumer : CloudStorageConsumer
    {
        private const string FolderMimeType = "application/vnd.google-apps.folder";
        /// <summary>
        /// The fields parameter limits each response to these properties; ParseItem reads only
        /// them, so a property it is taught to read must be added here or it arrives as null.
        /// </summary>
        private const string Fields = "id,name,mimeType,modifiedTime,version";

        public static string ApiUrl
        {
            get { return CloudServiceUrls.Map("https://www.googleapis.com/drive/v3/"); }
        }

        public static string UploadUrl
        {
            get { return CloudServiceUrls.Map("https://www.googleapis.com/upload/drive/v3/"); }
        }

        public GoogleDriveConsumer()
        {
            name = "GoogleDrive";
        }

        /// <summary>
        /// Asks for the signed-in user; any failure, such as an expired token, gives false.
        /// </summary>
        public override bool TokenIsOk()
        {
            // A missing token gives false without a request; a failure of any kind, network errors
            // included, also gives false.
            if (token.access_token == null) return false;
            try
            {
                CloudHttp.SendJson(HttpMethod.Get, ApiUrl + "about?fields=user", token.access_token);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override string getRootFolderId()
        {
            // Drive accepts the alias "root" wherever a folder id is expected.
            return "root";
        }

        public override List<CloudItem> ListFilesInFolder(string folderId, IEnumerable<string> fileExtensions)
        {
            var query = Uri.EscapeDataString("'" + folderId + "' in parents and trashed = false");
            // Asks for the folder's untrashed direct children, at most 1000; nextPageToken is not
            // among the fields, so no further page is fetched.
            var resp = CloudHttp.SendJson(HttpMethod.Get, ApiUrl + "files?q=" + query + "&pageSize=1000&fields=files(" + Fields + ")", token.access_token);
            // For extensions [".mpp"], children "Plans" (folder), "a.MPP" and "b.txt" come back as
            // Plans, then a.MPP; b.txt is dropped.
            return CloudHttp.FoldersThenMatchingFiles(resp["files"].Select(item => ParseItem((JObject)item)), fileExtensions);
        }

        public override Stream GetDocument(string fileId)
        {
            // alt=media returns the file's bytes instead of its metadata.
            return CloudHttp.SendForStream(HttpMethod.Get, ApiUrl + "files/" + fileId + "?alt=media", token.access_token);
        }

        public override CloudItem GetFileMetadata(string fileId)
        {
            return ParseItem(CloudHttp.SendJson(HttpMethod.Get, ApiUrl + "files/" + fileId + "?fields=" + Fields, token.access_token));
        }

        /// <summary>
        /// Creates the file in folderId, or in the root when it is null, with one multipart upload
        /// (metadata, then content).
        /// </summary>
        public override CloudItem SaveCreateDocument(Stream content, string fileName, string contentType = null, string folderId = null)
        {
            var metadata = new JObject(new JProperty("name", fileName), new JProperty("parents", new JArray(folderId ?? getRootFolderId())));
            // A multipart/related body whose first part is the JSON metadata and second the
            // content, the order uploadType=multipart expects.
            var body = new MultipartContent("related");
            body.Add(CloudHttp.JsonContent(metadata));
            var file = new StreamContent(content);
            file.Headers.ContentType = new MediaTypeHeaderValue(contentType ?? "application/octet-stream");
            body.Add(file);

            return ParseItem(CloudHttp.SendJson(HttpMethod.Post, UploadUrl + "files?uploadType=multipart&fields=" + Fields, token.access_token, body));
        }

        /// <summary>
        /// Replaces the content of the file, keeping its id and name.
        /// </summary>
        public override CloudItem SaveOverwriteDocument(Stream content, string fileId, string contentType = null)
        {
            // Rewinds a seekable stream, such as one just written, which would otherwise upload
            // from its end and send nothing.
            if (content.CanSeek) content.Position = 0;
            var file = new StreamContent(content);
            file.Headers.ContentType = new MediaTypeHeaderValue(contentType ?? "application/octet-stream");

            return ParseItem(CloudHttp.SendJson(HttpMethod.Patch, UploadUrl + "files/" + fileId + "?uploadType=media&fields=" + Fields, token.access_token, file));
        }

        private CloudItem ParseItem(JObject item)
        {
            // Reads the value as JSON text and trims the quotes, because JObject.Parse has already
            // turned the timestamp into a date and plain ToString would give culture-formatted
            // text.
            var modified = item["modifiedTime"]?.ToString(Newtonsoft.Json.Formatting.None).Trim('"');
            return new CloudItem()
            {
                Id = item["id"].ToString(),
                UniqueId = item["id"].ToString(),
                Name = item["name"].ToString(),
                isFolder = item["mimeType"]?.ToString() == FolderMimeType,
                cloudConsumer = name,
                fileVersion = item["version"]?.ToString(),
                lastEdited = modified,
                lastEditedDate = CloudUtils.GetLastEditedDate(modified)
            };
        }
    }
}
