using System;
using System.Collections.Generic;
using AlveTra.Collaborative_Gantt_Chart;

namespace AlveTra.Dialogs
{
  /// <summary>
  /// The collaboration status bar: connection text and the users online with their colours.
  /// </summary>
  public interface ICollaborationInfo
  {
    List<NameAndColor> NameAndColors { get; set; }
    void SetRightText(string text);
    void RefreshOnlineUsers();
  }

  /// <summary>
  /// The connect/progress dialog of a collaboration session.
  /// </summary>
  public interface ICollaborationInfoDialog
  {
    bool ConnectIsShown { set; }
    void SetMainText(string text);
    void SetActionOnCancel(Action action);
    void SetActionOnConnect(Action action);
    void ShowDialogNonBlocking();
    void CloseDialog();
  }

  /// <summary>
  /// Asks an idle collaborator whether to keep the session, closing it when the countdown ends.
  /// </summary>
  public interface ITaskUpdateAutoCloseSessionDialog
  {
    void Initalize(int seconds);
    void SetActionOnYes(Action action);
    void SetActionOnNo(Action action);
    void ShowDialog();
    void CloseDialog();
  }
}
