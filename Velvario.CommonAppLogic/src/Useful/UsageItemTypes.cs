/*
 * Lists item kinds as fixed integer codes, with NONE as 0.
 */
namespace Velvario.CommonAppLogic.Useful {
    /// <summary> Enumerate Item Types </summary>
    public enum UsageItemTypes {
        NONE = 0,
        UNASSIGNED = 1,
        UNASSIGNED_SUBPRJ = 2,
        RESOURCE = 3,
        /// <summary>
        /// Codes do not follow declaration order: TASK is 4 and RESOURCE_RP is 5.
        /// </summary>
        RESOURCE_RP = 5,
        TASK = 4,
        TASK_RP = 6,
        ASSIGNMENT = 7,
        ASSIGNMENT_RP = 8
    }
}
