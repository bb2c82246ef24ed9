/*
 * Bundles project metadata with its tasks, resources and assignments; the three collections are
 * typed as IEnumerable, so any sequence can be assigned.
 */
using System.Collections.Generic;

namespace CollaborationService.Shared.Models
{
    public class ProjectModel
    {
        public ProjectMetaDataModel ProjectMetaDataModel { get; set; }
        public IEnumerable<TaskModel> TasksModel { get; set; }
        public IEnumerable<ResourceModel> ResourcesModel { get; set; }
        public IEnumerable<ResourceAssignmentModel> ResourceAssignmentsModel { get; set; }
    }
}
