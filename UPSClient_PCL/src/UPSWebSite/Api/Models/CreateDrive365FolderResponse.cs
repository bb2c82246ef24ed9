/*
 * Folder-creation result: Drive365FolderId is a public field, while Message and Status are
 * properties.
 */
namespace UPSWebSite.Api.Models
{
    public class CreateDrive365FolderResponse
    {
        public string Drive365FolderId;
        public string Message { get; set; }
        public CreateDrive365FolderStatus Status { get; set; }
    }
}
