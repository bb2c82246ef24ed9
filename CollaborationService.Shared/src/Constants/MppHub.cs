/*
 * Keeps the method names that clients call on the collaboration hub as string constants, so
 * callers use a symbol instead of typing the text.
 */
namespace CollaborationService.Shared.Constants
{
    /// <summary>
    /// Names of the collaboration hub methods that clients invoke.
    /// </summary>
    public static class MppHub
    {
        /// <summary>
        /// Each value comes from nameof, so it equals the constant's own identifier, case included.
        /// Renaming a constant also changes the string it carries, and anything that matches on
        /// that string has to be renamed with it.
        /// </summary>
        public const string JoinMpp = nameof(JoinMpp);
        public const string GetProjectModelTimeStamp = nameof(GetProjectModelTimeStamp);
        public const string GetUsers = nameof(GetUsers);
        public const string GetFocusCells = nameof(GetFocusCells);
        public const string SelectFocusCell = nameof(SelectFocusCell);
        public const string SelectFocusCellEmptyTRow = nameof(SelectFocusCellEmptyTRow);
        public const string InsertTaskOnEmptyRows = nameof(InsertTaskOnEmptyRows);
        public const string SetField = nameof(SetField);
        public const string AddTaskAbove = nameof(AddTaskAbove);
        public const string DeleteTasks = nameof(DeleteTasks);
        public const string Indent = nameof(Indent);
        public const string Outdent = nameof(Outdent);
        public const string MoveTask = nameof(MoveTask);
        public const string Paste = nameof(Paste);
        public const string Delete = nameof(Delete);
        public const string InsertTask = nameof(InsertTask);
        public const string SetTextStyle = nameof(SetTextStyle);
        public const string SetBarStyle = nameof(SetBarStyle);
        public const string ResetBarStyle = nameof(ResetBarStyle);
        /// <summary>
        /// The string is exactly the identifier, with no prefix or mapping, so its spelling and
        /// case must match the method it stands for.
        /// </summary>
        public const string GanttBarActionMovingOnSplit = nameof(GanttBarActionMovingOnSplit);
        public const string GanttBarActionResizeOnSplit = nameof(GanttBarActionResizeOnSplit);
        public const string Undo = nameof(Undo);
        public const string Redo = nameof(Redo);
    }
}
