/*
 * Pairs a project with whether the service reports it as new, modified or deleted in an update.
 */
namespace Velvario.TeamScheduling.API.Models
{
    #region UpdateTypes models.

    public enum UpdateTypes
    {
        New,
        Modify,
        Delete
    }

    #endregion

    public class UpdateResponse
    {
        #region Properties.

        public UpdateTypes Type { get; set; }

        public ProjectInfo Project { get; set; }

        #endregion
    }
}
