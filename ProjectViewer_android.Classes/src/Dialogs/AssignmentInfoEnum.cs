/*
 * Names three assignment info sections, with General at 0 and the others following as 1 and 2.
 */
namespace ProjectViewer_android.Classes.Dialogs
{
    public enum AssignmentInfoEnum
    {
        General = 0,
        Tracking,
        Notes,
    }
}
