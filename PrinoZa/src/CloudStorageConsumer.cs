using System;
using System.Collections.Generic;
using System.IO;
using PrinoZa.ShareUrl;

namespace PrinoZa
{
    /// <summary>
    /// Base of every cloud storage consumer. The app keeps one instance per service, configures its
    /// OAuth settings in config and keeps the signed-in token in token.
    /// </summary>
    public abstract class CloudStorageConsumer
    {
        public OAuthServiceConfig config = new OAuthServiceConfig();
        public OAuthToken token = new OAuthToken();

        /// <summary>
        /// The lower-case form of the name is the key of the consumer in the app's clouds table
        /// and the scheme of its share links.
        /// </summary>
        public virtual string name { get; set; }

        public virtual string PickerName
        {
            get { return name; }
        }

        public abstract bool TokenIsOk();

        public abstract string getRootFolderId();

        public abstract List<CloudItem> ListFilesInFolder(string folderId, IEnumerable<string> fileExtensions);

        public abstract Stream GetDocument(string fileId);

        public abstract CloudItem GetFileMetadata(string fileId);

        public abstract CloudItem SaveOverwriteDocument(Stream content, string fileId, string contentType = null);

        public abstract CloudItem SaveCreateDocument(Stream content, string fileName, string contentType = null, string folderId = null);

        /// <summary>
        /// Fetches the item's current metadata and its content.
        /// </summary>
        public virtual CloudFileData GetDocument(CloudItem item)
        {
            return new CloudFileData()
            {
                cloudItem = GetFileMetadata(item.Id),
                fileStream = GetDocument(item.Id)
            };
        }

        public virtual UserData GetUser()
        {
            throw new NotSupportedException();
        }

        public virtual bool DeleteFile(CloudItem item)
        {
            throw new NotSupportedException();
        }

        public virtual bool RenameItem(CloudItem item, string newName)
        {
            throw new NotSupportedException();
        }

        public virtual CloudItem CreateFolder(string folderName, string folderId = null)
        {
            throw new NotSupportedException();
        }

        public virtual string GetLogOutEndpoint()
        {
            return null;
        }

        [Obsolete("It is best advised to retrieve files in a folder based manner, using ListFilesInFolder() in conjunction with GetRootFolderId()")]
        public virtual List<CloudItem> ListAllFiles(IEnumerable<string> fileExtensions)
        {
            throw new NotSupportedException();
        }

        public virtual int GetFileSize(string fileId)
        {
            throw new NotSupportedException();
        }

        public virtual bool HasPermissionToEditFile(string fileId)
        {
            throw new NotSupportedException();
        }

        public virtual List<CloudFileCollaborator> GetFileCollaborators(string fileId)
        {
            throw new NotSupportedException();
        }

        public virtual bool GrantCollaboratorAccess(string fileId, List<CloudFileCollaborator> list)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The value of the mppFile parameter of a share link: "consumer://" followed by the
        /// escaped item id.
        /// </summary>
        public static string GenerateShareUrlParam(CloudItem item)
        {
            return ShareUrlParam.Generate(item);
        }

        /// <summary>
        /// Turns an unescaped share parameter ("consumer://id") back into an item of this consumer.
        /// </summary>
        public virtual CloudItem GetCloudItemFromParam(string param)
        {
            return ShareUrlParam.Parse(param, name);
        }
    }

    public class CloudItem
    {
        public string Id { get; set; }
        public string UniqueId { get; set; }
        public string Name { get; set; }
        public string FullPath { get; set; }
        public bool isFolder { get; set; }
        public bool isDivisionFolder { get; set; }
        public string cloudConsumer { get; set; }
        public string fileVersion { get; set; }
        public string lastEdited { get; set; }
        public DateTime lastEditedDate { get; set; }
    }

    public class CloudFileData
    {
        public CloudItem cloudItem { get; set; }
        public Stream fileStream { get; set; }
    }

    public class OAuthServiceConfig
    {
        public string appKey;
        public string appSecret;
        public string authorizeUri;
        public string tokenUri;
        public string redirectUri;
        public string scope;
    }

    public class OAuthToken
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
    }

    public class UserData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string email { get; set; }
    }

    public class CloudFileCollaborator
    {
    }
}
