/*
 * Eight task kinds: critical and noncritical variants of the plain task, milestone, summary and
 * subproject.
 */
namespace ProjectViewer_android
{
    public enum TaskType
    {
        Critical,
        Noncritical,
        CriticalMilestone,
        NoncriticalMilestone,
        CriticalSummary,
        NoncriticalSummary,
        CriticalSubProject,
        NoncriticalSubProject
    }
}
