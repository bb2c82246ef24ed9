/*
 * Exposes Project Server and Project Online projects as cloud documents that can be listed, read,
 * renamed, deleted and saved. A read resolves the id to a Guid, builds an MPP file from the server
 * data and returns it as a stream. A save deletes any existing project with that Guid, then
 * recreates it from the uploaded MPP stream and pushes properties, data and custom fields in a
 * fixed order. The fields project and file carry the current project and MPP object between these
 * steps, so each public operation replaces them before the helpers that use them run. All traffic
 * goes to config.authorizeUri through RestRequest, the two batch helpers or CSOMRequest, each
 * adding the request digest and authentication.
 */
using ValdeTra.Mpp;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using static ValdeTra.MppHelpers;

namespace PrinoZa
{
    public partial class ProjectConsumer : SharepointConsumer
    {
        public override string PickerName
        {
            get
            {
                // Any version other than Online, not only on-premises, is shown as Project Server.
                return (Version != SharepointConsumer.Versions.Online ? "Project Server" : "Project Online");
            }
        }

        public Lang lang;
        /// <summary>
        /// Template passed to CreateMPP when ReadProject builds a new MPP file.
        /// </summary>
        public MPPFile global;
        public EnterpriseCustomFields ecf;

        /// <summary>
        /// Current project, replaced by RenameItem, ReadProject and SaveProject; GetCloudItem and
        /// RestRequestPostBatch read it afterwards, so they only make sense after one of those
        /// calls.
        /// </summary>
        private PublishedProject project;
        private ProjectCustomFields customFields;
        private MPPFile file;
        public bool waitPublish = false;
        /// <summary>
        /// When true, ReadProject deletes the project after copying it into the returned stream,
        /// without waiting for the delete job.
        /// </summary>
        public bool deleteAfterRead = false;

        public ProjectConsumer(Lang _lang)
        {
            name = "ProjectOnline";
            lang = _lang;
        }

        public ProjectConsumer()
        {
            name = "ProjectOnline";
        }

        /// <summary>
        /// The authorize URI set here is the base every REST, batch and CSOM request in this class
        /// is built on.
        /// </summary>
        public ProjectConsumer(Uri uri, string cookie)
        {
            name = "ProjectOnline";
            config = new OAuthServiceConfig();
            SetAuthorizeUri(uri.ToString());
            token = new OAuthToken();
            SetCredentials(cookie, uri);
        }

        public override List<CloudItem> ListFilesInFolder(string folderId, IEnumerable<string> fileExtensions)
        {
            var ret = new List<CloudItem>();
            // Each item's Id is its OData metadata URI, an absolute URL that GetFileMetadata can
            // later send back to the server unchanged.
            var items = GetProjects(true);
            foreach (JObject item in items)
            {
                ret.Add(
                    new CloudItem()
                    {
                        cloudConsumer = name,
                        isFolder = false,
                        Name = item["Name"].ToString(),
                        Id = item["__metadata"]["uri"].ToString(),
                    });
            }
            return ret;
        }

        public override Stream GetDocument(string fileId)
        {
            var pid = ProjectConvertFileId(fileId);
            // In read mode CheckStatus treats an empty Guid from ProjectConvertFileId as a missing
            // project and throws before any read is attempted.
            CheckStatus(pid, true);
            return ReadProject(pid);
        }

        public override bool RenameItem(CloudItem item, string newName)
        {
            try
            {
                var pid = ProjectConvertFileId(item.Id);
                // The corrected name is used both in the PATCH body and in the check below, so
                // ".mpp" and any characters in invalid never reach the server.
                newName = CorrectName(newName);

                var body = "{\"__metadata\": {\"type\":\"PS.PublishedProject\"}, \"Name\":\"" + newName + "\"}";
                project = new PublishedProject(pid, newName);

                // The PATCH to the Draft is sent between check-out and check-in. Any exception on
                // the way, including one from GetFileMetadata when the project can no longer be
                // read, makes the method return false.
                ProjectCheckOut(true);
                RestRequest("ProjectServer/Projects('" + pid.ToString() + "')/Draft", "PATCH", body);
                ProjectCheckIn(true);

                var res = GetFileMetadata(item.Id);
                // Success is judged only by rereading the project and comparing its name with the
                // corrected name, not by the PATCH response, which RestRequest would turn into an
                // empty string on failure anyway.
                return res != null && res.Name == newName;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override bool DeleteFile(CloudItem item)
        {
            try
            {
                var pid = ProjectConvertFileId(item.Id);
                // ProjectDelete waits for the delete job by default, so the result reflects the
                // status check made after the job finished.
                return ProjectDelete(pid);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override CloudItem SaveOverwriteDocument(Stream content, string fileId, string contentType = null)
        {
            var pid = ProjectConvertFileId(fileId);
            // An overwrite keeps the project's current server name, ignoring any name in the
            // uploaded content.
            var name = ProjectNameByGuid(pid);

            // In write mode CheckStatus throws if the existing project is checked out, before
            // SaveProject deletes it.
            CheckStatus(pid, false);
            SaveProject(content, name, pid);

            return GetCloudItem();
        }

        public override CloudItem SaveCreateDocument(Stream content, string name, string contentType = null, string folderId = null)
        {
            name = CorrectName(name);
            // If a project with this name already exists its Guid is returned and SaveProject
            // replaces it; for a new name the empty Guid makes SaveProject skip the delete.
            Guid id = ProjectGuidByName(name);

            CheckStatus(id, false);
            SaveProject(content, name, id);

            return GetCloudItem();
        }

        /// <summary>
        /// Read mode rejects only an empty Guid. Write mode accepts an empty Guid as a new project
        /// and otherwise requires IsCheckedOut to be False.
        /// </summary>
        private void CheckStatus(Guid pid, bool read)
        {
            if (read)
            {
                if (pid == Guid.Empty)
                    throw new Exception("File was deleted or moved.");
            }
            else
                if (pid != Guid.Empty)
                if (!ProjectCheckStatus(pid, true, "IsCheckedOut", "False"))
                    throw new Exception("Project already checked out.");
        }

        /// <summary>
        /// Example: "Plan.mpp" becomes "Plan". Replace removes every occurrence and is
        /// case-sensitive, so "a.mpp.mpp" becomes "a", while ".MPP" survives apart from any of its
        /// characters listed in invalid.
        /// </summary>
        private string CorrectName(string name)
        {
            string ret = string.Empty;
            name = name.Replace(".mpp", "");

            foreach (var c in name)
                if (!invalid.Contains(c.ToString()))
                    ret += c.ToString();
            return ret;
        }

        public override CloudItem GetFileMetadata(string fileId)
        {
            try
            {
                // An absolute metadata URI passes through RestRequest unchanged. Any failure,
                // including the empty string RestRequest returns on error, makes parsing fail and
                // surfaces as "File was deleted or moved.".
                var json = RestRequest(fileId, "GET");
                var result = JObject.Parse(json)["d"] as JObject;

                return new CloudItem()
                {
                    cloudConsumer = name,
                    isFolder = false,
                    Name = result["Name"].ToString(),
                    Id = result["__metadata"]["uri"].ToString(),
                };
            }
            catch
            {
                throw new Exception("File was deleted or moved.");
            }
        }

        /// <summary>
        /// Builds the Id as an absolute REST URL for the current project, so GetFileMetadata can
        /// request it directly.
        /// </summary>
        private CloudItem GetCloudItem()
        {
            return new CloudItem()
            {
                cloudConsumer = name,
                isFolder = false,
                Name = project.Name,
                Id = config.authorizeUri + "/_api/ProjectServer/Projects('" + project.Id.ToString() + "')",
            };
        }

        /// <summary>
        /// Empty input returns an empty string without any request. Unlike RestRequest, exceptions
        /// from the call are rethrown to the caller.
        /// </summary>
        private string CSOMRequest(string req)
        {
            if (String.IsNullOrEmpty(req))
                return String.Empty;

            string ret = String.Empty;
            try
            {
                var url = config.authorizeUri + "/_vti_bin/client.svc/ProcessQuery";
                var CSOMRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                CSOMRequest.Method = "POST";
                CSOMRequest.Headers["X-RequestDigest"] = GetRequestDigestToken();
                AuthenticateRequest(ref CSOMRequest);
                CSOMRequest.ContentType = "application/json;odata=verbose";
                CSOMRequest.Accept = "application/json;odata=verbose";

                byte[] byteArray = Encoding.UTF8.GetBytes(req);
                using (var requestStream = CSOMRequest.GetRequestStream())
                    requestStream.Write(byteArray, 0, byteArray.Length);

                // Get response  
                HttpWebResponse response = CSOMRequest.GetResponse() as HttpWebResponse;
                ret = new StreamReader(CSOMRequest.GetResponse().GetResponseStream()).ReadToEnd();

                CSOMRequest.Abort();
            }
            catch
            {
                throw;
            }

            return ret;
        }

        /// <summary>
        /// The query is either an absolute URL or a path appended to "/_api/". The prefix test
        /// lowercases only the query, so an absolute URL is recognised only when authorizeUri is
        /// itself lower case. Any exception is swallowed and the method returns an empty string,
        /// which callers treat as failure.
        /// </summary>
        private string RestRequest(string query, string type, string body = "", bool verbose = true)
        {
            string ret = string.Empty;
            try
            {
                string url = query.ToLowerInvariant().StartsWith(config.authorizeUri) ? query : config.authorizeUri + "/_api/" + query;
                Uri pub = new Uri(config.authorizeUri);

                var RestRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                RestRequest.Method = type;
                RestRequest.Headers["X-RequestDigest"] = GetRequestDigestToken();
                AuthenticateRequest(ref RestRequest);
                RestRequest.SetHeader("Host", pub.Host);

                // "IF-MATCH: *" makes the PATCH apply whatever ETag the server entity currently
                // has.
                if (type == "PATCH")
                    RestRequest.Headers["IF-MATCH"] = "*";

                // Verbose mode asks for odata=verbose responses, whose payload sits under "d" as
                // GetFileMetadata expects; non-verbose sets only the content type and no Accept
                // header.
                if (verbose)
                {
                    RestRequest.ContentType = "application/json;odata=verbose";
                    RestRequest.Accept = "application/json;odata=verbose";
                }
                else
                {
                    RestRequest.ContentType = "application/json";
                }

                // A POST always gets a request body, even an empty one, and any other method gets
                // one only when body is non-empty.
                if (type == "POST" || body != String.Empty)
                {
                    byte[] byteArray = Encoding.UTF8.GetBytes(body);
                    using (var requestStream = RestRequest.GetRequestStream())
                        requestStream.Write(byteArray, 0, byteArray.Length);
                }

                HttpWebResponse response = RestRequest.GetResponse() as HttpWebResponse;
                ret = new StreamReader(RestRequest.GetResponse().GetResponseStream()).ReadToEnd();

                RestRequest.Abort();
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Sends one OData $batch with a single changeset holding one request per item whose Skip()
        /// is false. Each URL is project.Endpoint + "/_api/" + query + item.Endpoint, so project
        /// must be set first. Returns true if the response text contains "200 OK" anywhere, so one
        /// successful part is enough. Any exception yields false.
        /// </summary>
        private bool RestRequestPostBatch(List<ClientObject> items, string query)
        {
            bool ret = false;
            try
            {
                var bid = Guid.NewGuid().ToString();
                var cid = Guid.NewGuid().ToString();

                var batchId = "batch_" + bid;
                var changeSetId = "changeset_" + cid;
                Uri pub = new Uri(config.authorizeUri);

                String endpoint = config.authorizeUri + "/_api/$batch";
                var RestRequest = (HttpWebRequest)HttpWebRequest.Create(endpoint);
                AuthenticateRequest(ref RestRequest);
                RestRequest.Method = "POST";
                RestRequest.SetHeader("Host", pub.Host);
                RestRequest.ContentType = "multipart/mixed; boundary=" + batchId;
                RestRequest.Headers["X-RequestDigest"] = GetRequestDigestToken();


                StringBuilder Request = new StringBuilder();
                String service = project.Endpoint + "/_api/" + query;

                Request.Append("--" + batchId + "\r\nContent-Type: multipart/mixed; boundary=\"" + changeSetId + "\"\r\nContent-Transfer-Encoding: binary\r\n\r\n");

                foreach (var item in items)
                {
                    if (item.Skip()) continue;

                    Request.Append("--" + changeSetId);
                    Request.Append("\r\n");
                    Request.Append("Content-Type: application/http");
                    Request.Append("\r\n");
                    Request.Append("Content-Transfer-Encoding: binary");
                    Request.Append("\r\n");
                    Request.Append("\r\n");
                    Request.Append(item.Method + " " + service + item.Endpoint + " HTTP/1.1");
                    Request.Append("\r\n");
                    // New items are sent with the odata=verbose content type, other items with
                    // plain JSON.
                    Request.Append("Content-Type: application/json" + (item.IsNew ? ";odata=verbose" : ""));
                    Request.Append("\r\n");
                    Request.Append("\r\n");
                    Request.Append(item.ToString());
                    Request.Append("\r\n");
                    Request.Append("\r\n");

                }
                // The changeset boundary is closed before the outer batch boundary, each with a
                // trailing "--".
                Request.Append("--" + changeSetId + "--\r\n");
                Request.Append("\r\n--" + batchId + "--\r\n");

                var bytes = Encoding.UTF8.GetBytes(Request.ToString());
                using (var requestStream = RestRequest.GetRequestStream())
                    requestStream.Write(bytes, 0, bytes.Length);

                HttpWebResponse response = RestRequest.GetResponse() as HttpWebResponse;
                var x = new StreamReader(RestRequest.GetResponse().GetResponseStream()).ReadToEnd();

                ret = x.Contains("200 OK");

                RestRequest.Abort();
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// Splits the items into chunks of at most 900, one batch request each. Example: 2000 items
        /// give 900, 900 and 200, and all results are appended to one list in order. An empty list
        /// sends nothing and returns an empty array.
        /// </summary>
        private String[] RestRequestGetBatch(List<ClientObject> items)
        {
            var ret = new List<String>();
            int maxItems = 900;
            var list = items.AsEnumerable();
            while (list.Any())
            {
                var batch = list.Take(maxItems);
                list = list.Skip(maxItems);
                RestRequestGetBatch(batch, ret);
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Each item becomes a POST to its __deferred.uri inside one changeset. Every response line
        /// starting with "{" is taken as one part's JSON body. A failed chunk is silently dropped,
        /// and the outer loop still sends the remaining chunks.
        /// </summary>
        private void RestRequestGetBatch(IEnumerable<ClientObject> items, List<String> ret)
        {
            try
            {
                var bid = Guid.NewGuid().ToString();
                var cid = Guid.NewGuid().ToString();

                var batchId = "batch_" + bid;
                var changeSetId = "changeset_" + cid;
                Uri pub = new Uri(config.authorizeUri);

                String endpoint = config.authorizeUri + "/_api/$batch";
                var RestRequest = (HttpWebRequest)HttpWebRequest.Create(endpoint);
                AuthenticateRequest(ref RestRequest);
                RestRequest.Method = "POST";
                RestRequest.SetHeader("Host", pub.Host);
                RestRequest.Accept = "application/json;odata=verbose";
                RestRequest.ContentType = "multipart/mixed; boundary=" + batchId;
                RestRequest.Headers["X-RequestDigest"] = GetRequestDigestToken();


                StringBuilder Request = new StringBuilder();

                Request.Append("--" + batchId + "\r\nContent-Type: multipart/mixed; boundary=\"" + changeSetId + "\"\r\nContent-Transfer-Encoding: binary\r\n\r\n");

                foreach (var e in items)
                {
                    Request.Append("--" + changeSetId);
                    Request.Append("\r\n");
                    Request.Append("Content-Type: application/http");
                    Request.Append("\r\n");
                    Request.Append("Content-Transfer-Encoding: binary");
                    Request.Append("\r\n");
                    Request.Append("\r\n");
                    Request.Append("POST " + e.__deferred.uri + " HTTP/1.1");
                    Request.Append("\r\n");
                    Request.Append("Content-Type: application/json;odata=verbose");
                    Request.Append("\r\n");
                    Request.Append("Accept: application/json;odata=verbose");
                    Request.Append("\r\n");
                    Request.Append("\r\n");
                }
                Request.Append("--" + changeSetId + "--\r\n");
                Request.Append("\r\n--" + batchId + "--\r\n");

                var bytes = Encoding.UTF8.GetBytes(Request.ToString());
                using (var requestStream = RestRequest.GetRequestStream())
                    requestStream.Write(bytes, 0, bytes.Length);

                HttpWebResponse response = RestRequest.GetResponse() as HttpWebResponse;
                var x = new StreamReader(RestRequest.GetResponse().GetResponseStream());
                while (!x.EndOfStream)
                {
                    String line = x.ReadLine();
                    if (line.StartsWith("{")) ret.Add(line);
                }

                RestRequest.Abort();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The MPP file is built from the global template. ProjectGetDataRest takes no arguments,
        /// so it works through the project field set just above, and it runs before ProjectGetData
        /// receives project and file.
        /// </summary>
        private Stream ReadProject(Guid pid)
        {
            var ret = new MemoryStream();
            project = new PublishedProject(pid);
            file = CreateMPP(global);

            ProjectGetDataRest();
            ProjectGetData(project, file);

            file.SaveMPP(ret);
            // The position is reset so the caller reads the saved MPP from its start.
            ret.Position = 0;
            if (deleteAfterRead)
                ProjectDelete(pid, false);

            return ret;
        }

        /// <summary>
        /// The existing project is deleted first and must succeed, otherwise "Save error" is
        /// thrown. The new project is then created from the MPP content, and properties, REST data
        /// and custom fields are set afterwards.
        /// </summary>
        private void SaveProject(Stream content, string name, Guid pid)
        {
            if (pid != Guid.Empty)
                if (!ProjectDelete(pid))
                    throw new Exception("Save error");
            project = new PublishedProject(pid, name);
            file = OpenMPP(content);
            ProjectSetData(project, file);
            ProjectCreate();
            ProjectUpdatePropertiesCSOM();
            ProjectSetDataRest();
            ProjectSetCustomFieldsCSOM();
        }

        private void ProjectSetCustomFieldsCSOM()
        {
            // Custom fields are sent over CSOM only for versions other than Online, after waiting
            // until the project is no longer checked out.
            if (Version != SharepointConsumer.Versions.Online)
            {
                ProjectWaitPublish();
                var req = new CSOM(project.Draft);
                CSOMRequest(req.GetRequest());
            }
        }

        private void ProjectWaitPublish()
        {
            ProjectWaitJob(project.Id, true, "IsCheckedOut", "False");
        }

        private bool ProjectDelete(Guid id, bool wait = true)
        {
            bool ret = false;
            // The deleteObject response is parsed by WaitJob as a queue job.
            string job = RestRequest("ProjectServer/Projects('" + id.ToString() + "')/deleteObject", "POST");
            if (wait)
            {
                var res = WaitJob(job);
                // After the job finishes or polling stops, a fixed five-second pause runs before
                // the status check decides the result.
                System.Threading.Tasks.Task.Delay(5000).Wait();
                ret = ProjectCheckStatus(id, false, "", "");
            }
            // Without waiting the method does not check the deletion and always returns false.
            return ret;
        }

        private QueueJob WaitJob(string json)
        {
            // If the initial response already reports 100 percent, no poll is made.
            var ret = new QueueJob(json);
            // Each unfinished poll waits about a second (UpdateJob), so this gives up after about
            // 100 s, as ProjectWaitJob does; a failed request ends the loop.
            for (int i = 0; i < 100 && ret.PercentComplete < 100; i++)
            {
                json = RestRequest(ret.__metadata.uri, "GET");
                if (String.IsNullOrEmpty(json))
                    break;
                ret.UpdateJob(json);
            }
            return ret;
        }
    }
}
