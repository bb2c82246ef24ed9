using System;
using AlveTra.Screens;
using ValdeTra.Mpp;

namespace AlveTra
{
  public enum Platform
  {
    Android
  }

  /// <summary>
  /// App-wide state shared by the screens: the language table, the running app and the product's
  /// settings that the platform sets at start.
  /// </summary>
  public static class Global
  {
    public static Lang lang;
    public static readonly App app = new App();
    public static bool HPPMode;
    public static string ProductName;
    public static string Language;
    public static Platform Platform;
    public static bool IsTablet;
    public static int PlusMinusIconExtraTouchArea;

    public static ColumnTitles Column_Titles { get { return app.mFile.Column_Titles; } }

    /// <summary>
    /// Tab a task information dialog opens on (its tabs are 1 general .. 4 advanced, then notes);
    /// the assignments are on the resources tab.
    /// </summary>
    public enum taskInfoTypes
    {
      Assignments = 3,
      Notes = 5
    }

    /// <summary>
    /// A team member chosen for a task when its resources are set in a collaboration session.
    /// </summary>
    public class TeamMember
    {
      public string Name { get; set; }
      public string Email { get; set; }
    }

    /// <summary>
    /// The running app: the open file, the screens shown and the state the screens report back.
    /// The platform reacts to view switches and undo/redo changes through the On... actions.
    /// </summary>
    public class App
    {
      public MPPFile mFile;
      public Lang Lang;
      public ScreenControl activeView;
      public ScreenControl upperView;
      public ScreenControl lowerView;
      public bool changesWereMade;
      public bool InCollaboration;
      public Resource UnassignedRes;
      public Action<string> OnSwitchToView;
      public Action<bool, bool> OnUndoRedoEnable;

      public bool IsWindowSplit { get { return lowerView != null; } }

      public void SwitchToView(string viewName)
      {
        OnSwitchToView?.Invoke(viewName);
      }

      public void SetUndoRedoEnable(bool canUndo, bool canRedo)
      {
        OnUndoRedoEnable?.Invoke(canUndo, canRedo);
      }
    }
  }
}
