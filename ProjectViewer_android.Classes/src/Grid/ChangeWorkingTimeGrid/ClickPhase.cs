/*
 * Lists three click phases, valued 0 to 2 in the order declared.
 */
namespace ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid
{
    public enum ClickPhase
    {
        NotSelected,
        Selected,
        ShowControl,
    }
}
