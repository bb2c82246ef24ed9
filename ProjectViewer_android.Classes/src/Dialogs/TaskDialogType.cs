namespace ProjectViewer_android.Classes.Dialogs
{
    /// <summary>
    /// The tab the task information dialog opens on (its tabToStart): 1 is General; 5 is past the
    /// numbered tabs, which opens Notes (the same value as Global.taskInfoTypes.Notes).
    /// </summary>
    public enum TaskDialogType
    {
        kTaskDialogInfo = 1,
        kTaskDialogNotes = 5
    }
}
