using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Text;
using System.IO;

namespace PrinoZa
{
	public class OneDriveConsumer : CloudStorageConsumer
	{
		/// <summary>
		/// Chooses the display names and the log-out URL. GetLogOutEndpoint resets it to false;
		/// GetLogOutEndpointWithoutBusinessReset leaves it as it is.
		/// </summary>
		public bool IsOneDriveBusiness = false;
		/// <summary>
		/// Ends in "me/", so every relative path appended below resolves against the signed-in
		/// user. All requests in this class build their URL by concatenating onto this mapped
		/// value.
		/// </summary>
		private string graphApiEndpoint = CloudServiceUrls.Map("https://graph.microsoft.com/v1.0/me/");
		/// <summary>
		/// Cached result of GetUser. Both log-out methods set it back to null, so the next GetUser
		/// call queries the service again.
		/// </summary>
		private UserData userData;

		public OneDriveConsumer ()
			:base()
		{
			base.name = "OneDrive";
		}

		/// <summary>
		/// The getter ignores the stored base value and derives the name from IsOneDriveBusiness
		/// alone. parseMetadataJObject stamps this value into each item's cloudConsumer.
		/// </summary>
		public override string name
		{
			get
			{
				return IsOneDriveBusiness ? "OneDrive(business)" : "OneDrive";
			}

			set
			{
				base.name = value;
			}
		}

		/// <summary>
		/// Differs from name only by the space before the parenthesis in business mode.
		/// </summary>
		public override string PickerName
		{
			get
			{
				return IsOneDriveBusiness ? "OneDrive (business)" : "OneDrive";
			}
		}

		/// <summary>
		/// Returns folders first, in the order the service sent them, followed by files whose names
		/// end with one of fileExtensions. The comparison ignores case, so ".docx" matches
		/// "Report.DOCX". Folders are never filtered. An empty extension list therefore yields only
		/// folders.
		/// </summary>
		public override List<CloudItem> ListFilesInFolder(string folderId, IEnumerable<string> fileExtensions)
		{
			var retVal = new List<CloudItem>();
			// Composite remote ids start with "remote". This flag picks the drives/{driveId}/items
			// path instead of the user's own drive.
			var isSharedFile = folderId.StartsWith("remote", StringComparison.OrdinalIgnoreCase);

			/* to avoid looking up in the root folder, we can use shortcut paths */
			HttpWebRequest webRequest;
			if (folderId == getRootFolderId())
			{
				webRequest = (HttpWebRequest)WebRequest.Create(graphApiEndpoint + "drive/root/children");
			}
			else if (folderId == "drive/sharedWithMe")
			{
				webRequest = (HttpWebRequest)WebRequest.Create(graphApiEndpoint + folderId);
			}
			else if (isSharedFile)
			{
				webRequest = (HttpWebRequest)WebRequest.Create(graphApiEndpoint + GetIdPlaceholderForRemoteFiles(folderId) + "/children");
			}
			else{
				webRequest = (HttpWebRequest)WebRequest.Create(graphApiEndpoint + "drive/items/" + folderId + "/children");
			}


			webRequest.Headers["Authorization"] = "Bearer " + token.access_token;
			webRequest.Method = "GET";

			var response = (HttpWebResponse)webRequest.GetResponse();
			string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
			JObject resp = JObject.Parse(responseString);
			// Counts folders added so far. Inserting each folder at this index keeps folders in a
			// front block while files append at the end: F1, a.txt, F2 becomes [F1, F2, a.txt].
			int foldersCounter = 0;

			foreach (JObject item in resp["value"])
			{
				var c = parseMetadataJObject(item);
				if (c.isFolder)
				{
					retVal.Insert(foldersCounter, c);
					foldersCounter++;
				}
				else 
				{
					foreach (var extension in fileExtensions)
					{
						if (c.Name.ToLower().EndsWith(extension.ToLower()))
						{
							retVal.Add(c);
							break;
						}
					}
				}
			}

			// add "shared with me" folder under root folder
			if (folderId == getRootFolderId())
			{
				// Places the pseudo-folder after the real folders and before the files. Its id is
				// the literal path matched by the second branch above, so opening it requests that
				// path directly.
				retVal.Insert(foldersCounter, new CloudItem()
				{
					Id = "drive/sharedWithMe",
					Name = "Shared with Me",
					isFolder = true
				});
			}

			if (webRequest != null)
			{
				webRequest.Abort();
			}

			return retVal;

		}

		/// <summary>
		/// Checks the token with a small request that selects only the drive quota. A null token
		/// returns false without any request. Any exception (an HTTP error status, a network
		/// failure, a parse failure) is swallowed and also yields false.
		/// </summary>
		public override bool TokenIsOk()
		{
			if (token.access_token == null)
			{
				return false;
			}

			HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(graphApiEndpoint + "drive?$select=quota");
			try
			{
				webRequest.Headers["Authorization"] = "Bearer " + token.access_token;
				webRequest.Method = "GET";

				var response = (HttpWebResponse)webRequest.GetResponse();
				string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
				JObject resp = JObject.Parse(responseString);

				// Success requires a parsable response with no "error" property.
				if (resp["error"] == null)
				{
					return true;
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				// Runs on every path, including the early return true, so the request is always
				// aborted after the check.
				if (webRequest != null)
				{
					webRequest.Abort();
				}
			}

			return false;
		}

		public override string getRootFolderId()
		{
			return "root";
		}

		/// <summary>
		/// For an item on the user's drive, streams the content endpoint directly. For a remote
		/// item, it first reads the item's metadata and then follows its download URL. It returns
		/// null when that property is absent. The caller owns the returned response stream.
		/// </summary>
		public override Stream GetDocument(string fileId)
		{
			var isSharedFile = fileId.StartsWith("remote", StringComparison.OrdinalIgnoreCase);
			/*
			 * graph api uses different urls depending on remote file or not. 
			 * Formatted urls look like: https://graph.microsoft.com/v1.0/drives/{remoteDriveId}/items/{remoteItemId}/permissions
			 * https://graph.microsoft.com/v1.0/me/drive/items/{item-id}/permissions
			 * */

			var url = "";
			if (isSharedFile)
			{
				// No "/content" suffix here, so this call returns the item's metadata JSON rather
				// than its bytes.
				url = graphApiEndpoint + GetIdPlaceholderForRemoteFiles(fileId);
			}
			else
			{
				url = graphApiEndpoint + "drive/items/" + fileId + "/content";
			}

			HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
			webRequest.Headers["Authorization"] = "Bearer " + token.access_token;
			webRequest.Method = "GET";

			if (isSharedFile)
			{
				var response = (HttpWebResponse)webRequest.GetResponse();
				string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
				JObject resp = JObject.Parse(responseString);
				var downloadUrl = resp["@microsoft.graph.downloadUrl"]?.ToString();
				if (downloadUrl != null)
				{
					// The metadata request has already been read, so it is aborted before a second
					// request is built for the download URL.
					webRequest.Abort();
					webRequest = (HttpWebRequest)WebRequest.Create(downloadUrl);
					webRequest.Headers["Authorization"] = "Bearer " + token.access_token;
					webRequest.Method = "GET";

					return webRequest.GetResponse().GetResponseStream();

				}
				else return null;
			}
			else
			{
				return webRequest.GetResponse().GetResponseStream();
			}
		}

		public override int GetFileSize(string fileId)
		{
			var isSharedFile = fileId.StartsWith("remote", StringComparison.OrdinalIgnoreCase);
			// Both forms address the item itself with a trailing slash. A composite id is
			// converted to its drives/{driveId}/items path.
			var url = isSharedFile ? graphApiEndpoint + GetIdPlaceholderForRemoteFiles(fileId) + "/" : graphApiEndpoint + "drive/items/" + fileId + "/";

			HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);

			webRequest.Headers["Authorization"] = "Bearer " + token.access_token;
			webRequest.Method = "GET";

			var response = (HttpWebResponse)webRequest.GetResponse();
			JObject resp = JObject.Parse(new StreamReader(response.GetResponseStream()).ReadToEnd());

			if (webRequest != null)
			{
				webRequest.Abort();
			}

			// Returns 0 when the response has no "size" property.
			return resp["size"] != null ? (int)resp["size"] : 0;
		}

		/// <summary>
		/// Fetches one item's metadata and converts it with parseMetadataJObject.
		/// </summary>
		public override CloudItem GetFileMetadata(string fileId)
		{
			var isSharedFile = fileId.StartsWith("remote", StringComparison.OrdinalIgnoreCase);
			var url = isSharedFile ? graphApiEndpoint + GetIdPlaceholderForRemoteFiles(fileId) + "/" : graphApiEndpoint + "drive/items/" + fileId + "/";

			HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);

			webRequest.Headers["Authorization"] = "Bearer " + token.access_token;
			webRequest.Method = "GET";

			var response = (HttpWebResponse)webRequest.GetResponse();
			JObject resp = JObject.Parse(new StreamReader(response.GetResponseStream()).ReadToEnd());

			var file = parseMetadataJObject(resp);
			if (isSharedFile)
			{
				// For remote items, Id and UniqueId are overwritten with the caller's composite
				// id, whatever parseMetadataJObject derived. The returned item can then be passed
				// straight back to the other methods and still route to the same drive.
				file.Id = file.UniqueId = fileId;
			}

			if (webRequest != null)
			{
				webRequest.Abort();
			}

			return file;
		}

		private CloudItem parseMetadataJObject(JObject retVal)
		{
			string lastModifiedDateTime = retVal["lastModifiedDateTime"]?.ToString() ;
			var isSharedFile = retVal["remoteItem"] != null;
			// The null-conditional chain turns a missing parentReference or path into false
			// instead of an exception.
			var isSharedByMe = retVal["parentReference"]?["path"]?.ToString()?.StartsWith("/drives/")??false;
			return new CloudItem()
			{
				Id = isSharedFile ?  "remote://" + retVal["remoteItem"]["parentReference"]["driveId"]?.ToString() + "://" + retVal["remoteItem"]["id"]?.ToString() :
					isSharedByMe ? "remote://" + retVal["parentReference"]["driveId"]?.ToString() + "://" + retVal["id"]?.ToString() : retVal["id"].ToString(),
				UniqueId = retVal["id"].ToString(),
				Name = retVal["name"].ToString(),
				isFolder = retVal["remoteItem"]?["folder"] != null || retVal["folder"] != null,
				cloudConsumer = name,
				fileVersion = retVal["lastModifiedDateTime"].ToString(),
				lastEdited = lastModifiedDateTime,
				lastEditedDate = CloudUtils.GetLastEditedDate(lastModifiedDateTime)
			};
		}

		/// <summary>
		/// Addresses the new file by path under its parent:
		/// "drive/items/{parentId}:/{fileName}:/createUploadSession", or
		/// "drives/d1/items/i9:/{fileName}:/createUploadSession" for a remote parent. A null or
		/// empty argument throws ArgumentNullException before any request is made.
		/// </summary>
		private OneDriveApiModels.CreateUploadSessionResponse CreateUploadSessionNewFile(string parentId, string fileName)
		{
			if (string.IsNullOrEmpty(parentId))
			{
				throw new ArgumentNullException("parentId");
			}

			if (string.IsNullOrEmpty(fileName))
			{
				throw new ArgumentNullException("fileName");
			}
			var isSharedFile = parentId.StartsWith("remote", StringComparison.OrdinalIgnoreCase);
			string uri = string.Empty;

			/* // url accepts relative path of the file being saved. Slightly different for shard drive files */
			if (isSharedFile)
			{
				uri = graphApiEndpoint + GetIdPlaceholderForRemoteFiles(parentId) + ":/" + fileName + ":/createUploadSession";
			}
			else
			{
				uri = graphApiEndpoint + string.Format("drive/items/{0}:/{1}:/createUploadSession", parentId, fileName);
			}

			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(uri));
			request.Method = "POST";
			request.ContentType = "application/json";
			request.Headers[HttpRequestHeader.Authorization] = "Bearer " + token.access_token;

			try
			{
				/* serialize json object to a byte array */
				var value = new Dictionary<string, object>();
				value.Add("name", fileName);

				// Produces the body {"item":{"name":fileName}}.
				JObject val = JObject.FromObject(new { item = value });
				string json = JsonConvert.SerializeObject(val);

				byte[] data = Encoding.UTF8.GetBytes(json);

				using (Stream requestStream = request.GetRequestStream())
				{
					/* send the request */
					requestStream.Write(data, 0, data.Length);
				}

				/* receive response */
				var response = (HttpWebResponse)request.GetResponse();
				Stream responseStream = response.GetResponseStream();
				var responseRead = new StreamReader(responseStream);

				/* deserialize json to a dynamic object */
				string resString = responseRead.ReadToEnd();
				// Json.NET matches property names without regard to case, so the service's
				// camel-case fields fill these Pascal-case properties.
				var resp = JsonConvert.DeserializeObject<OneDriveApiModels.CreateUploadSessionResponse>(resString);

				return resp;
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (request != null){
					// The response has already been read into resp when this finally runs, so
					// aborting only releases the request.
					request.Abort();
				}
			}
		}

		/// <summary>
		/// Opens an upload session addressed by item id rather than by path, which replaces the
		/// content of an existing item.
		/// </summary>
		private OneDriveApiModels.CreateUploadSessionResponse CreateUploadSessionOverwrite(string fileId)
		{
			if (string.IsNullOrEmpty(fileId))
			{
				throw new ArgumentNullException("fileId");
			}

			var isSharedFile = fileId.StartsWith("remote", StringComparison.OrdinalIgnoreCase);
			string uri = string.Empty;

			/* // url accepts relative path of the file being saved. Slightly different for share drive files */
			if (isSharedFile)
			{
				uri = graphApiEndpoint + GetIdPlaceholderForRemoteFiles(fileId) + "/createUploadSession";
			}
			else
			{
				uri = graphApiEndpoint + string.Format("drive/items/{0}/createUploadSession", fileId);
			}

			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
			request.Method = "POST";
			request.Headers[HttpRequestHeader.Authorization] = "Bearer " + token.access_token;

			try
			{
				/* send an empty request body */
				using (Stream requestStream = request.GetRequestStream())
				{ }
				

				/* receive response */
				var response = (HttpWebResponse)request.GetResponse();
				Stream responseStream = response.GetResponseStream();
				var responseRead = new StreamReader(responseStream);

				/* deserialize json to a dynamic object */
				string resString = responseRead.ReadToEnd();
				var resp = JsonConvert.DeserializeObject<OneDriveApiModels.CreateUploadSessionResponse>(resString);

				return resp;
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (request != null)
				{
					request.Abort();
				}
			}
		}

		/// <summary>
		/// Uploads the whole stream in a single PUT to the session URL, then returns fresh metadata
		/// through GetFileMetadata. The upload response body is ignored. The stream must report its
		/// Length.
		/// </summary>
		public override CloudItem SaveOverwriteDocument(Stream content, string fileId, string contentType = null)
		{
			OneDriveApiModels.CreateUploadSessionResponse createUploadSessionResponse = CreateUploadSessionOverwrite(fileId);

			if (createUploadSessionResponse == null)
			{
				throw new OperationCanceledException("Unable to open an upload session.");
			}

			// reset the stream position to the beginning
			if (content.CanSeek)
			{
				// Without rewinding, a stream that was already read would copy only its remaining
				// bytes while Content-Range still declares the full length.
				content.Position = 0;
			}

			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(createUploadSessionResponse.UploadUrl);
			request.Method = "PUT";
			request.Headers[HttpRequestHeader.Authorization] = "Bearer " + token.access_token;
			// Declares the whole file as one range. A 1000-byte stream gives "bytes 0-999/1000".
			request.Headers[HttpRequestHeader.ContentRange] = string.Format("bytes 0-{0}/{1}",
				content.Length - 1,
				content.Length);

			try
			{
				using (Stream httpStream = request.GetRequestStream())
				{
					content.CopyTo(httpStream);
				}

				request.GetResponse();


			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (request != null)
				{
					request.Abort();
				}
			}
			return GetFileMetadata(fileId);
		}

		/// <summary>
		/// Returns the cached user when present; otherwise it queries the "me" endpoint once and
		/// caches the result.
		/// </summary>
		public override UserData GetUser()
		{
			if (userData != null) return userData;

			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(graphApiEndpoint);
			request.Method = "GET";
			request.Headers["Authorization"] = "Bearer " + token.access_token;

			var response = (HttpWebResponse)request.GetResponse();
			string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
			JObject resp = JObject.Parse(responseString);

			// Keeps these defaults when the response lacks displayName or id.
			string name = "name_placeholder";
			string id = "";
			if (resp["displayName"] != null) name = resp["displayName"].ToString();
			if (resp["id"] != null) id = resp["id"].ToString();

			userData = new UserData() { Id = id, Name = name };
			if (request != null)
			{
				request.Abort();
			}
			return userData;
		}

		/// <summary>
		/// Without a folderId the file is created under the root. Unlike SaveOverwriteDocument, the
		/// stream is not rewound, so copying starts from its current position.
		/// </summary>
		public override CloudItem SaveCreateDocument(Stream content, string fileName, string contentType=null, string folderId = null)
		{
			if (folderId == null)
			{
				folderId = getRootFolderId();
			}

			OneDriveApiModels.CreateUploadSessionResponse createUploadSessionResponse = CreateUploadSessionNewFile(folderId, fileName);

			if (createUploadSessionResponse == null)
			{
				throw new OperationCanceledException("Unable to open an upload session.");
			}

			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(createUploadSessionResponse.UploadUrl);
			request.Method = "PUT";
			request.Headers[HttpRequestHeader.Authorization] = "Bearer " + token.access_token;
			request.Headers[HttpRequestHeader.ContentRange] = string.Format("bytes 0-{0}/{1}",
				content.Length - 1,
				content.Length);
			string fileId = string.Empty;

			try
			{

				using (Stream httpStream = request.GetRequestStream())
				{
					content.CopyTo(httpStream);
				}

				var response = (WebResponse)request.GetResponse();
				Stream responseStream = response.GetResponseStream();
				using (var responseRead = new StreamReader(responseStream))
				{
					string resString = responseRead.ReadToEnd();
					dynamic jsondata = JObject.Parse(resString);
					// The final upload response describes the new item. Its id is the plain id on
					// whichever drive holds the parent.
					fileId = jsondata.id.Value;
					if (folderId.StartsWith("remote", StringComparison.OrdinalIgnoreCase))
					{
						fileId = folderId.Substring(0, folderId.LastIndexOf("://") + 3) + fileId;
					}
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (request != null){
					request.Abort();
				}
			}
			return GetFileMetadata(fileId);
		}

		/// <summary>
		/// Returns true only when the service answers 204 No Content. Any other status, or any
		/// exception, returns false.
		/// </summary>
		public override bool DeleteFile(CloudItem item)
		{
			HttpWebRequest request = null;
			try
			{
				var isSharedFile = item.Id.StartsWith("remote", StringComparison.OrdinalIgnoreCase);
				var url = isSharedFile ? graphApiEndpoint + GetIdPlaceholderForRemoteFiles(item.Id) + "/" : graphApiEndpoint + "drive/items/" + item.Id + "/";
				request = (HttpWebRequest)WebRequest.Create(url);
				request.Headers["Authorization"] = "Bearer " + token.access_token;
				request.Method = "DELETE";

				var response = (HttpWebResponse)request.GetResponse();
				string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();

				if (request != null)
				{
					request.Abort();
				}

				/* no content is sent back, so if we get here it worked */
				if (response.StatusCode == HttpStatusCode.NoContent)
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				if (request != null)
				{
					request.Abort();
				}
			}

			return false;

		}

		/// <summary>
		/// Sends a PATCH whose JSON body holds only the new name. It reports success only on status
		/// 200 when the returned name equals newName exactly, with a case-sensitive comparison. Any
		/// exception returns false.
		/// </summary>
		public override bool RenameItem(CloudItem item, string newName)
		{
			HttpWebRequest request = null;
			try
			{
				var isSharedFile = item.Id.StartsWith("remote", StringComparison.OrdinalIgnoreCase);
				var url = isSharedFile ? graphApiEndpoint + GetIdPlaceholderForRemoteFiles(item.Id) : graphApiEndpoint + "drive/items/" + item.Id ;
				request = (HttpWebRequest)WebRequest.Create(url);
				request.Headers["Authorization"] = "Bearer " + token.access_token;
				request.Method = "PATCH";
				request.ContentType = "application/json";

				var json = "{";
				json += "\"name\":\"" + newName + "\"}";
				byte[] data = Encoding.UTF8.GetBytes(json);

				using (Stream requestStream = request.GetRequestStream())
				{
					/* send the request */
					requestStream.Write(data, 0, data.Length);
				}

				var response = (HttpWebResponse)request.GetResponse();
				string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
				JObject resp = JObject.Parse(responseString);

				if (request != null)
				{
					request.Abort();
				}

				/* successful response status code is 200 */
				if (response.StatusCode == HttpStatusCode.OK && resp["name"] != null && resp["name"].ToString().Equals(newName))
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				if (request != null)
				{
					request.Abort();
				}
			}

			return false;
		}

		/// <summary>
		/// POSTs a folder item to the parent's children, defaulting to the root. The "rename"
		/// conflict behavior makes a name clash produce a renamed folder instead of an error. It
		/// returns the parsed item on 201 Created, and null on any other status or any exception.
		/// </summary>
		public override CloudItem CreateFolder(string folderName, string folderId = null)
		{
			/* if no folder specified, default to root */
			if (folderId == null)
			{
				folderId = getRootFolderId();
			}

			var folderPath = folderId.StartsWith("remote", StringComparison.OrdinalIgnoreCase) ? GetIdPlaceholderForRemoteFiles(folderId) : "drive/items/" + folderId;
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(graphApiEndpoint + folderPath + "/children");
			request.Headers["Authorization"] = "Bearer " + token.access_token;
			request.Method = "POST";
			request.ContentType = "application/json";

			try
			{
				var json = "{";
				json += "\"name\":\"" + folderName + "\", ";
				json += "\"folder\": { }, ";
				json += "\"@microsoft.graph.conflictBehavior\":\"rename\"}";
				byte[] data = Encoding.UTF8.GetBytes(json);

				using (Stream requestStream = request.GetRequestStream())
				{
					/* send the request */
					requestStream.Write(data, 0, data.Length);
				}

				var response = (HttpWebResponse)request.GetResponse();

				if (response.StatusCode == HttpStatusCode.Created)
				{
					string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
					JObject retVal = JObject.Parse(responseString);


					return parseMetadataJObject(retVal);
				}
			}
			catch (Exception ex)
			{
			}
			finally
			{
				if (request != null)
				{
					request.Abort();
				}
			}

			return null;
		}

		/// <summary>
		/// The URL choice and the authorizeUri change both read IsOneDriveBusiness, so they must
		/// come before the flag is reset below.
		/// </summary>
		public override string GetLogOutEndpoint()
		{
			/* ref: https://msdn.microsoft.com/en-us/library/hh243647.aspx
			 * for personal accs, no id_token_hint means user will be prompted to log out, while 
			 * the service continues to run (requires web cookies to be cleared)
			 * for business accs, user will be logged out without web cookies cleared
			 */
			var url = IsOneDriveBusiness ?
				"https://login.microsoftonline.com/logout.srf?wa=wsignoutcleanup1.0" :
				"https://login.live.com/oauth20_logout.srf?wa=wsignin1.0&client_id=" + config.appKey;

			/* change the authorization endpoint to live.com if user wants to log into a personal account */
			if (IsOneDriveBusiness)
				config.authorizeUri = CloudServiceUrls.Map("https://login.live.com/oauth20_authorize.srf");

			// Clears both tokens, the cached user and the business flag, so the next session
			// starts as a personal account with no token.
			token.access_token = null;
			token.refresh_token = null;
			userData = null;
			IsOneDriveBusiness = false;
			return url;
		}

		private string GetIdPlaceholderForRemoteFiles(string remoteFileId)
		{
			if (!remoteFileId.StartsWith("remote://", StringComparison.OrdinalIgnoreCase))
				return remoteFileId;

			// return drives/{driveId}/items/{remoteItemId}
			var remoteItemId = remoteFileId.Substring(remoteFileId.LastIndexOf("://") + 3);
			var driveId = remoteFileId.Substring(remoteFileId.IndexOf("://") + 3, remoteFileId.LastIndexOf("://") - remoteFileId.IndexOf("://") - 3);

			return "drives/" + driveId + "/items/" + remoteItemId;
		}

		/// <summary>
		/// Makes three calls in order. It exchanges the authorization code for an access token and
		/// a refresh token for the Graph resource. It then queries the root SharePoint site URL
		/// with that access token. Finally it redeems the refresh token for the access token stored
		/// in token.access_token. Any exception is swallowed, leaving the token as it was.
		/// </summary>
		public void RedeemCodeForAccessToken(string accessCode, string redirectUri)
		{
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(config.tokenUri);
				request.Method = "POST";
				var requestBody = "client_id=" + config.appKey + "&redirect_uri=" + redirectUri + "&client_secret=" + config.appSecret + "&code=" + accessCode + "&grant_type=authorization_code&resource=https://graph.microsoft.com";
				var data = Encoding.UTF8.GetBytes(requestBody);
				request.ContentType = "application/x-www-form-urlencoded";

				using (Stream requestStream = request.GetRequestStream())
				{
					/* send the request */
					requestStream.Write(data, 0, data.Length);
				}

				/* receive response */
				var response = request.GetResponse();
				/* deserialize json to a dynamic object */
				var responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
				JObject responseObj = JObject.Parse(responseString);

				string accessToken = responseObj["access_token"].ToString();
				string refreshToken = responseObj["refresh_token"].ToString();

				request.Abort();


				/* query for the site url */
				request = (HttpWebRequest)WebRequest.Create(CloudServiceUrls.Map("https://graph.microsoft.com/v1.0/sites/root/sharepointIds/siteUrl"));
				request.Headers["Authorization"] = "Bearer " + accessToken;
				request.Method = "GET";

				response = request.GetResponse();
				responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
				responseObj = JObject.Parse(responseString);

				request.Abort();


				/* obtain regular access token for drive/root endpoint */
				request = (HttpWebRequest)WebRequest.Create(config.tokenUri);
				request.Method = "POST";
				requestBody = "client_id=" + config.appKey + "&redirect_uri=" + redirectUri + "&client_secret=" + config.appSecret + "&refresh_token=" + refreshToken + "&grant_type=refresh_token&resource=https://graph.microsoft.com";
				data = Encoding.UTF8.GetBytes(requestBody);

				request.ContentType = "application/x-www-form-urlencoded";

				using (Stream requestStream = request.GetRequestStream())
				{
					/* send the request */
					requestStream.Write(data, 0, data.Length);
				}

				/* receive response */
				response = request.GetResponse();
				responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
				responseObj = JObject.Parse(responseString);

				token.access_token = responseObj["access_token"].ToString();
				request.Abort();

			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Only UploadUrl is read by this class; the other properties are filled by
		/// deserialization.
		/// </summary>
		public static class OneDriveApiModels
		{
			public class CreateUploadSessionResponse
			{
				public string UploadUrl { get; set; }
				public DateTime ExpirationDateTime { get; set; }
				public List<string> NextExpectedRanges { get; set; }
			}
		}

		/* this doesn't revoke the access token, it is used for when the consumer receives an access token that he already has.
		 * Revoking that token would cause the app to need to re-log the user in*/
		public string GetLogOutEndpointWithoutBusinessReset()
		{
			/* ref: https://msdn.microsoft.com/en-us/library/hh243647.aspx
			 * for personal accs, no id_token_hint means user will be prompted to log out, while 
			 * the service continues to run (requires web cookies to be cleared)
			 * for business accs, user will be logged out without web cookies cleared
			 */
			var url = IsOneDriveBusiness ?
				"https://login.microsoftonline.com/logout.srf?wa=wsignoutcleanup1.0" :
				"https://login.live.com/oauth20_logout.srf?wa=wsignin1.0&client_id=" + config.appKey;

			// Clears the tokens and the cached user, but leaves IsOneDriveBusiness and
			// config.authorizeUri as they are.
			token.access_token = null;
			token.refresh_token = null;
			userData = null;
			return url;
		}

		/// <summary>
		/// This provider lists files only folder by folder; calling this method throws
		/// NotSupportedException.
		/// </summary>
		[Obsolete("It is best advised to retrieve files in a folder based manner, using ListFilesInFolder() in conjunction with GetRootFolderId()")]
		public override List<CloudItem> ListAllFiles(IEnumerable<string> fileExtensions)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// This and the remaining sharing and permission members throw NotSupportedException, so
		/// callers must not use them for this provider.
		/// </summary>
		public override bool GrantCollaboratorAccess(string fileId, List<CloudFileCollaborator> list)
		{
			throw new NotSupportedException();
		}

		public override bool HasPermissionToEditFile(string fileId)
		{
			throw new NotSupportedException();
		}

		public override List<CloudFileCollaborator> GetFileCollaborators(string fileId)
		{
			throw new NotSupportedException();
		}
	}
}
