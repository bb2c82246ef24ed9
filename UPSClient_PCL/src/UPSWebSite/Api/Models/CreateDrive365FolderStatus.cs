/*
 * Reports whether creating a Drive365 folder ended in an error or created the folder.
 */
namespace UPSWebSite.Api.Models {
	public enum CreateDrive365FolderStatus {
		Error,
		FolderCreated
	}
}
