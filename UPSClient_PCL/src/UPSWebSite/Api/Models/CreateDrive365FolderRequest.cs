/*
 * Carries the caller's email, token and numeric organization ID for a folder-creation request.
 */
namespace UPSWebSite.Api.Models
{
    public class CreateDrive365FolderRequest
    {
        public string Email { get; set; }
        public string Token { get; set; }

        public int OrganizationID { get; set; }
    }
}
