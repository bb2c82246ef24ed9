/*
 * Delegate for change notifications that pass only the sender and no event arguments.
 */
namespace ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid
{
    public delegate void ChangedEventHandler(object sender);
}
