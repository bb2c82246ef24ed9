/*
 * Keeps a Gantt chart in sync with a shared project on a SignalR hub through one shared
 * CollaborationManager. Init stores the UI collaborators. Start switches the app into
 * collaboration mode, sends each task field set on the file to SetField, and calls
 * ConnectInBackground, which awaits Connect and turns its result into dialog text, a password
 * prompt or an exit. Hub pushes pull fresh data into the MPP file under MppLocker and then refresh
 * the chart. Edit methods send hub calls only while CanSendRequest holds, show a wait cursor until
 * each call ends, and stamp the time of the last request, which an inactivity timer checks to
 * offer closing the session.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CollaborationService.Shared;
using CollaborationService.Shared.Constants;
using CollaborationService.Shared.Convertors;
using CollaborationService.Shared.Models;
using CollaborationService.Shared.Utils;
using AlveTra.Dialogs;
using AlveTra.GridControl;
using AlveTra.PseudoDrawing;
using AlveTra.PseudoInteractions;
using AlveTra.Utility;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;

using ValdeTra.Mpp;
using ValdeTra.support.SharedMPPFieldTypes;
using ValdeTra.support.CopyPasteCutDelete;

using Task = System.Threading.Tasks.Task;
using MppTask = ValdeTra.Mpp.Task;


namespace AlveTra.Collaborative_Gantt_Chart
{
    /// <summary>
    /// The constructor is private, so the only instance is the one built lazily by Instance; static
    /// members at the bottom of the class hold the lock and the beta flag used to build it.
    /// </summary>
    public class CollaborationManager
    {
        #region Constant fields

        /// <summary>
        /// Length of the countdown in the auto-close dialog; if the user answers neither Yes nor No
        /// within 180 seconds, the session is closed as if No had been chosen.
        /// </summary>
        public const int SecondsForAutoCloseDialog = 180;

        /// <summary>
        /// Marks a sort criterion or bar text slot that holds no field; GetOtherFieldsWeNeed skips
        /// slots with this value so it is never requested from the server.
        /// </summary>
        private const int NoFieldType = 65535;

        #endregion

        #region Private fields

        /// <summary>
        /// Replaced by every call to Connect; the previous connection is disposed by Disconnect or
        /// by MakeSurePerviousHubIsClosed when a new connection starts.
        /// </summary>
        private HubConnection _hubConnection;
        /// <summary>
        /// Built from the current _hubConnection in Connect, so the push handlers registered on it
        /// belong to that one connection only.
        /// </summary>
        private IHubProxy _hubProxy;
        /// <summary>
        /// Created fresh in Start for the file being shared; UpdateProject and
        /// UpdateTaskOtherFields use it to write server models into that file.
        /// </summary>
        private MppConvertor _convertor;
        private CollaborativeGanttChart _collaborativeGanttChart;
        private ICollaborationInfo _collaborationInfo;
        private string _name;
        private string _drive365FileId;
        private MPPFile _file;
        private ICollaborationInfoDialog _collaborationDialog;
        /// <summary>
        /// Time of the last edit sent, or of the last cell selection when
        /// UseTimeStampFromSelectCell is true; the inactivity timer measures idle time from it.
        /// </summary>
        private DateTime _timeStampLastRequest;
        private ITaskUpdateAutoCloseSessionDialog _autoCloseDialog;

        /// <summary>
        /// Invoked with false when the session is left, so the host can switch its task-update UI
        /// off.
        /// </summary>
        public Action<bool> RefreshTaskUpdateUI;
        public Action CloseFile;
        /// <summary>
        /// Invoked as the last step of DisconnectAndExitFromTaskUpdate, after all collaboration
        /// flags have been cleared.
        /// </summary>
        public Action OpenNewFile;
        #endregion

        #region Constructor

        /// <summary>
        /// Field initializers run before this body, so the beta URL set here replaces the default
        /// ServerUrl value; Instance passes UseBetaServer, which defaults to true.
        /// </summary>
        private CollaborationManager(bool useBetaService = false)
        {
            if (useBetaService)
            {
                ServerUrl = "https://collab.example/collaborationbeta";
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Must run before Start, because Start, the hub handlers and every dialog step dereference
        /// these four references without checks.
        /// </summary>
        public void Init(CollaborativeGanttChart collaborativeGanttChart, ICollaborationInfo collaborationInfo, ICollaborationInfoDialog collaborationDialog, ITaskUpdateAutoCloseSessionDialog autoCloseDialog)
        {
            _collaborativeGanttChart = collaborativeGanttChart;
            _collaborationInfo = collaborationInfo;
            _collaborationDialog = collaborationDialog;
            _autoCloseDialog = autoCloseDialog;
        }

        /// <summary>
        /// rTcTimeout is taken in seconds and becomes SecondsForInactivity, which sets both the
        /// timer delay and the idle threshold for auto close.
        /// </summary>
        public void Start(MPPFile file, string name, string drive365FileId, int rTcTimeout)
        {
            Global.app.InCollaboration = true;
            _collaborativeGanttChart.View.InCollaboration = true;
            _collaborativeGanttChart.gridControl.IsCollaborative = true;
            _file = file;
            _name = name;
            _drive365FileId = drive365FileId;
            _convertor = new MppConvertor(file);

            SecondsForInactivity = rTcTimeout;

            // From here on a field set on any task of the file is forwarded to the server keyed by
            // the task's UniqueID; DisconnectAndExitFromTaskUpdate clears this hook again.
            _file.TaskSetFieldAction = (task, fieldType, value) =>
            {
                SetField(task.UniqueID, fieldType, value);
            };

            // The dialog is reused across connection attempts, so its Cancel and Connect actions
            // are rewired here; Connect drops the current hub before building a new one with the
            // name and file id stored above.
            _collaborationDialog.CloseDialog();
            _collaborationDialog.SetActionOnCancel(() =>
            {
                DisconnectAndExitFromTaskUpdate();
            });
            _collaborationDialog.SetActionOnConnect(() =>
            {
                _collaborationDialog.CloseDialog();
                Disconnect();
                ConnectInBackground(_name, _drive365FileId);
            });
            ConnectInBackground(name, drive365FileId);
        }

        /// <summary>
        /// Reverses what Start set up, in the order: close dialog, drop the hub, refresh UI, clear
        /// the app, grid and view flags, unhook field forwarding, then open a new file. Instance is
        /// this same object, since only one is ever created.
        /// </summary>
        public void DisconnectAndExitFromTaskUpdate()
        {
            _collaborationDialog.CloseDialog();
            CollaborationManager.Instance.Disconnect();
            
            RefreshTaskUpdateUI?.Invoke(false);
            Global.app.InCollaboration = false;
            _collaborativeGanttChart.gridControl.IsCollaborative = false;
            _collaborativeGanttChart.View.InCollaboration = false;
            _file.TaskSetFieldAction = null;
            OpenNewFile?.Invoke();
        }

        /// <summary>
        /// Runs the whole attempt on the thread pool, so the caller returns at once; only the
        /// wrong-password exit is sent to the main thread through InvokeOnMainThread.
        /// </summary>
        private void ConnectInBackground(string name, string drive365FileId, bool reconnect = false, string mppPassword = null)
        {
            Task.Run(async () =>
            {
                try
                {
                    _collaborationDialog.SetMainText(reconnect ? _file.Lang.ValueForKey("kCollaborate_Reconnecting...") : _file.Lang.ValueForKey("kCollaborate_Loading..."));
                    _collaborationDialog.ConnectIsShown = false;
                    _collaborationDialog.ShowDialogNonBlocking();

                    // The old connection is captured before Connect overwrites _hubConnection, so
                    // MakeSurePerviousHubIsClosed can dispose the right object.
                    HubConnection hub = _hubConnection;
                    MakeSurePerviousHubIsClosed(hub);
                    // Resetting the stamp makes the first UpdateProject on the new connection
                    // apply the model even if the server stamp has not changed since the last
                    // session.
                    _latestProjectModelTimeStamp = DateTime.MinValue;

                    var result = await Connect(name, drive365FileId, mppPassword);

    
                    // Every branch but Success disconnects and then shows the dialog; the
                    // connectIsShown flag decides whether the user may retry from it.
                    switch (result.Item1)
                    {
                        case ConnectResult.Success:
                            // The inactivity timer starts only after a full join and initial load.
                            SetTimerForAutoCloseSession();  
                            
                            // A Disconnect can arrive from a hub event while Connect is still
                            // loading; in that case the successful result is dropped here.
                            if (!CanSendRequest)
                            {
                                Disconnect();
                            }

                            _collaborationDialog.CloseDialog();
                            break;
                        // Retrying cannot help while the user limit is reached, so the Connect
                        // button is hidden.
                        case ConnectResult.MaxUsersExceeded:
                            Disconnect();
                            HubConnectionOnClosed(_file.Lang.ValueForKey("kCollaborate_ReachMaximumUsers"), connectIsShown: false);
                            break;
                        case ConnectResult.FileOpenError:
                            Disconnect();
                            var resultFromJsonCollaborationFile = result.Item2;
                            // A wrong password with a password already given ends the session with
                            // a warning; with no password yet, the user is asked for one and the
                            // attempt is repeated with it.
                            if (resultFromJsonCollaborationFile.ErrorCode == JoinMppResult.ErrorCodes.WrongPassword)
                            {
                                HubConnectionOnClosed(connectIsShown: false);
                                if (!String.IsNullOrEmpty(mppPassword))
                                {
                                    InvokeOnMainThread.Invoke(() => { DisconnectAndExitFromTaskUpdate(); });
                                    ShowWarning?.Invoke(_file.Lang.ValueForKey("kException_IncorectPass").Replace("\\n", ""));
                                }
                                else
                                {
                                    ConnectWithPassword(name, drive365FileId, reconnect);
                                }
                            }
                            else
                            {
                                // With no exclusive owner reported a generic message is shown,
                                // otherwise the owner's name is put into the localized message.
                                HubConnectionOnClosed(resultFromJsonCollaborationFile.UserNameForExclusive == null ? _file.Lang.ValueForKey("kCollaborate_CantOpenFile") : string.Format(_file.Lang.ValueForKey("kCollaborate_ProjectIsOpenExclusiveBy"), resultFromJsonCollaborationFile.UserNameForExclusive), connectIsShown: false);
                            }
                            break;
                        // Network and unknown errors keep the Connect button visible, so the user
                        // can retry through the action set in Start.
                        case ConnectResult.NetworkError:
                            Disconnect();
                            HubConnectionOnClosed(_file.Lang.ValueForKey("kCollaborate_CantConnectToServerCheckInternet"));
                            break;
                        case ConnectResult.UnknownError:
                            Disconnect();
                            HubConnectionOnClosed(_file.Lang.ValueForKey("kCollaborate_CantConnectToServerUnknownError"));
                            break;
                    }
                    hub = null;
                }
                catch (Exception ex)
                {

                }
            });
        }

        /// <summary>
        /// The host's RequestPassword gets two callbacks: a supplied password starts a new attempt
        /// carrying it, and no password ends the session. The default RequestPassword calls
        /// neither.
        /// </summary>
        private void ConnectWithPassword(string name, string drive365FileId, bool reconnect)
        {
            RequestPassword?.Invoke((password) => 
            {
                ConnectInBackground(name, drive365FileId, reconnect, password);
            },
            () => DisconnectAndExitFromTaskUpdate());
        }

        /// <summary>
        /// Only acts after a Disconnect; the handlers are removed first so that disposing the old
        /// hub cannot raise Closed into this manager. Clearing WasDisconnected afterwards lets
        /// CanSendRequest pass once Connect sets Connected.
        /// </summary>
        private void MakeSurePerviousHubIsClosed(HubConnection hub)
        {
            if (WasDisconnected)
            {
                hub.Closed -= OnHubConnectionOnClosed;
                hub.Reconnected -= OnHubConnectionOnReconnected;
                hub.Reconnecting -= OnHubConnectionOnReconnecting;
                
                Task.Run(() =>
                {
                    try
                    {
                        hub.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(ex.ToString());
                    }
                });
            }

            WasDisconnected = false;
        }
        
        /// <summary>
        /// WasDisconnected is set first, so CanSendRequest fails at once for any call in flight.
        /// Handlers are removed before disposal so closing does not show the disconnect dialog. A
        /// hub that never reached Connected is not disposed here.
        /// </summary>
        public void Disconnect()
        {
            WasDisconnected = true;
            _timerCheckTimeStamp?.Stop();
            HubConnection hub = _hubConnection;
            if (hub != null)
            {
                hub.Closed -= OnHubConnectionOnClosed;
                hub.Reconnected -= OnHubConnectionOnReconnected;
                hub.Reconnecting -= OnHubConnectionOnReconnecting;
                if (Connected)
                {
                    Task.Run(() =>
                             {
                                 hub.Dispose();
                             });
                    Connected = false;
                }
            }
        }

        #endregion

        #region Private methods
        
        /// <summary>
        /// A new timer is made on each successful connect. Delay and Interval are given in
        /// milliseconds: for 300 seconds of inactivity, Delay is 300000 and Interval is 1000.
        /// </summary>
        private void SetTimerForAutoCloseSession()
        {
            _timeStampLastRequest = DateTime.Now;
            _timerCheckTimeStamp = new Utility.Timer();
            _timerCheckTimeStamp.Elapsed = () => Task.Run(() =>
            {
                // Any request within the inactivity period keeps the session open, so a tick only shows
                // the warning once the user has been idle for at least that long.
                if ((DateTime.Now - _timeStampLastRequest).TotalSeconds < SecondsForInactivity) return;
                // Stopped before the dialog opens so the warning is shown once; the Yes action
                // starts the timer again.
                _timerCheckTimeStamp.Stop();
                ShowDialogForAutoCloseSession();
            });
            _timerCheckTimeStamp.Delay = SecondsForInactivity * 1000;
            _timerCheckTimeStamp.Interval = 1000;
            _timerCheckTimeStamp.Start();
            
        }
        
        /// <summary>
        /// Shows a countdown dialog. Yes keeps the session and restarts the inactivity timer; No or
        /// the end of the countdown closes the session.
        /// </summary>
        private void ShowDialogForAutoCloseSession()
        {
            int seconds = SecondsForAutoCloseDialog;
            Utility.Timer timerForDialog = new Utility.Timer(1000);
            timerForDialog.Delay = seconds * 1000;
            _autoCloseDialog.SetActionOnYes(() =>
            {
                timerForDialog.Stop();
                _autoCloseDialog.CloseDialog();
                _timerCheckTimeStamp.Start();
            });
            // Shared by the No button and the countdown expiry. Disconnect runs on the calling
            // thread at once, while closing the dialog and leaving the session are sent to the
            // main thread.
            Action closeSessionAction = () =>
            {
                timerForDialog.Stop();
                Task.Run(() =>
                {
                    InvokeOnMainThread?.Invoke(() => _autoCloseDialog.CloseDialog());
                });
                Disconnect();
                Task.Run(() =>
                {
                    InvokeOnMainThread?.Invoke(() =>
                    {
                                    DisconnectAndExitFromTaskUpdate();
                    });
                });
            };
            _autoCloseDialog.SetActionOnNo(closeSessionAction);
            // On expiry the close runs on the thread pool, the same as when the user answers No.
            timerForDialog.Elapsed = () => Task.Run(() =>
            {
                closeSessionAction();
            });
            timerForDialog.Start();

            // Showing the dialog is sent to the main thread through InvokeOnMainThread; when that
            // is null the countdown still runs with no dialog visible.
            Task.Run(() =>
            {
                InvokeOnMainThread?.Invoke(() =>
                {
                    _autoCloseDialog.Initalize(seconds);
                    _autoCloseDialog.ShowDialog();
                });
            });

        }

        #region HubConnection methods

        /// <summary>
        /// Returns the outcome with the join result, which is set only for FileOpenError. Success
        /// is returned only after the connection starts, the join succeeds and all four initial
        /// loads finish; a WebException anywhere maps to NetworkError and any other exception to
        /// UnknownError.
        /// </summary>
        private async Task<Tuple<ConnectResult, JoinMppResult>> Connect(string name, string drive365FileId, string mppPassword = null)
        {
            try
            {
                _hubConnection = new HubConnection(CollaborationHubUrls.Map(ServerUrl));
                _hubProxy = _hubConnection.CreateHubProxy("mppHub");

                // The handlers go on the proxy that was just created, before the connection
                // starts, so no call that the hub pushes while the join and the first loads run
                // is lost. Each new connection builds a new proxy, so handlers do not build up
                // across reconnects.
                _hubProxy.On("updateProject", async () =>
                {
                    // A push carries no data; UpdateProject asks the server for the stamp and
                    // downloads the model only when it changed.
                    await UpdateProject();
                });
                
                _hubProxy.On<IEnumerable<FocusCellModel>>("updateFocusCells", focusedCells =>
                {
                    // Focus cells arrive in the push itself, so no extra request is made.
                    _collaborativeGanttChart.UpdateFocusCells(focusedCells, true);
                });
                
                _hubProxy.On("updateUsers", async () =>
                {
                    // Users are reloaded before focus cells.
                    await UpdateUsers();
                    await UpdateFocusCells();
                });

                _hubProxy.On<bool>("projectSaveStatus", saving =>
                {
                    // Shows either the saving text or the all-saved text in the info bar.
                    SetUIForSaving(saving);
                });

                // These three handlers are removed again in Disconnect and in
                // MakeSurePerviousHubIsClosed.
                _hubConnection.Closed += OnHubConnectionOnClosed;
                _hubConnection.Reconnected += OnHubConnectionOnReconnected;
                _hubConnection.Reconnecting += OnHubConnectionOnReconnecting;

                await _hubConnection.Start();
                _collaborationInfo.SetRightText("Connected");
                // Set before the join so that CanSendRequest passes for the initial loads below.
                Connected = true;
                // The join is started before the check; if a Disconnect came in during Start,
                // NetworkError is returned without awaiting the join.
                var joinOperation = _hubProxy.Invoke<JoinMppResult>(nameof(MppHub.JoinMpp), drive365FileId, name, false, mppPassword);
                if (!CanSendRequest) return new Tuple<ConnectResult, JoinMppResult>(ConnectResult.NetworkError, null);
                await joinOperation;
                // Checked in order: user limit, wrong password, then any negative UserId, which
                // the server uses to report other open failures along with the error details.
                if (joinOperation.Result.MaxUsersExceeded) return new Tuple<ConnectResult, JoinMppResult>(ConnectResult.MaxUsersExceeded, null);
                else if (joinOperation.Result.ErrorCode == JoinMppResult.ErrorCodes.WrongPassword) return new Tuple<ConnectResult, JoinMppResult>(ConnectResult.FileOpenError, joinOperation.Result);
                else if (joinOperation.Result.UserId < 0) return new Tuple<ConnectResult, JoinMppResult>(ConnectResult.FileOpenError, joinOperation.Result);
                // Kept so UpdateUsers can tell this client apart from the other users.
                UserId = joinOperation.Result.UserId;
                // Initial sync: save status, then the project, users and focus cells, each guarded
                // by CanSendRequest.
                await UpdateSaveStatusAsync();
                await UpdateProject();
                await UpdateUsers();
                await UpdateFocusCells();
            }
            catch (WebException exception)
            {
                return new Tuple<ConnectResult, JoinMppResult>(ConnectResult.NetworkError, null);
            }
            catch (Exception e)
            {
                return new Tuple<ConnectResult, JoinMppResult>(ConnectResult.UnknownError, null);
            }
            return new Tuple<ConnectResult, JoinMppResult>(ConnectResult.Success, null);
        }

        /// <summary>
        /// Asks the server for the model time stamp and returns at once when it equals the last one
        /// applied, so repeated pushes with no change cost a single call. Otherwise it downloads
        /// the compressed model, fetches extra task fields the view needs, and applies both under
        /// MppLocker.
        /// </summary>
        private async Task UpdateProject()
        {
            if (!CanSendRequest) return;
            var timeStamp = await _hubProxy.Invoke<DateTime>(nameof(MppHub.GetProjectModelTimeStamp));
            if (_latestProjectModelTimeStamp == timeStamp) return;
            _latestProjectModelTimeStamp = timeStamp;
            // The download starts before the second check; if the connection was dropped
            // meanwhile, the method returns without waiting for it.
            var taskProjectModelJson = _hubProxy.Invoke<string>("GetProjectModelCompressed");
            
            if (!CanSendRequest) return;
            var projectModelJson = await taskProjectModelJson;

            var projectModel = JsonConvert.DeserializeObject<ProjectModel>(StringCompressor.DecompressString(projectModelJson));

            // Only fields that the view uses and the base task model lacks are fetched separately;
            // if the view needs fields A and B and the model has A, only B is requested.
            var allOtherFieldsWeNeed = GetOtherFieldsWeNeed().Except(TaskModel.FieldTypes);

            List<TaskOtherFields> otherTaskFields = new List<TaskOtherFields>();
            if (allOtherFieldsWeNeed.Any())
            {
                var otherTaskFieldsTask = GetOtherTaskFields(allOtherFieldsWeNeed);
                otherTaskFields = await otherTaskFieldsTask;
            }

            bool canUndo = projectModel.ProjectMetaDataModel.CanUndo;
            bool canRedo = projectModel.ProjectMetaDataModel.CanRedo;
            
            // Undo and redo availability comes from the server model, not from local history.
            Global.app.SetUndoRedoEnable(canUndo, canRedo);
            
            // The write into the file is under MppLocker, while the chart refresh runs after the
            // lock is released.
            lock (MppLocker)
            {
                var time = DateTime.Now;
                _convertor.UpdateMpp(projectModel, otherTaskFields);
            }
            _collaborativeGanttChart.CollaborativeRefresh(false, false);
        }
        
        /// <summary>
        /// A single hub call; the reply is compressed JSON with a list of extra field values per
        /// task.
        /// </summary>
        private async Task<List<TaskOtherFields>> GetOtherTaskFields(IEnumerable<int> otherTaskFields)
        {
            string compressJson = await _hubProxy.Invoke<string>("GetOtherTaskFieldsCompressed", otherTaskFields);
            var taskOtherFields = JsonConvert.DeserializeObject<List<TaskOtherFields>>(StringCompressor.DecompressString(compressJson));
            return taskOtherFields;
        }

        /// <summary>
        /// Reloads only the extra fields, matching them to local tasks by UniqueID. The chart is
        /// refreshed even when no extra field is needed, with fill passed through.
        /// </summary>
        public async Task UpdateTaskOtherFields(bool fill = false)
        {
            if (!CanSendRequest) return;

            var allOtherFieldsWeNeed = GetOtherFieldsWeNeed().Except(TaskModel.FieldTypes);
            if (allOtherFieldsWeNeed.Any())
            {
                var otherTaskFieldsTask = GetOtherTaskFields(allOtherFieldsWeNeed);
                var otherTaskFields = await otherTaskFieldsTask;
                lock (MppLocker)
                {
                    // Maps UniqueID to task; if two tasks share a UniqueID, the last one listed
                    // wins.
                    var mppTasks = new Dictionary<int, MppTask>();
                    foreach (MppTask mppTask in _file.AllTasks)
                    {
                        mppTasks[mppTask.UniqueID] = mppTask;
                    }
                    _convertor.UpdateTaskOtherFields(otherTaskFields, mppTasks);
                }
            }
            _collaborativeGanttChart.CollaborativeRefresh(true, fill);
        }

        /// <summary>
        /// Rebuilds the online list on each call: this client first in dark green, then each other
        /// user with the color the server sent. OnlineUsers also holds this client, under its own
        /// Id.
        /// </summary>
        private async Task UpdateUsers()
        {
            if (!CanSendRequest) return;
            IEnumerable<UserModel> users;
            try
            {
                var usersTask = _hubProxy.Invoke<IEnumerable<UserModel>>(nameof(MppHub.GetUsers));
                users = await usersTask;
                // The lock keeps overlapping pushes from interleaving the clear and refill of the
                // two user lists.
                lock (usersUpdateLocker)
                {
                    _collaborationInfo.NameAndColors = new List<NameAndColor> { new NameAndColor { Name = _name, Color = AlveTra.PseudoDrawing.Color.DarkGreen } };
                    OnlineUsers.Clear();
                    foreach (var user in users)
                    {
                        OnlineUsers[user.Id] = user;

                        if (user.Id != UserId)
                        {
                            _collaborationInfo.NameAndColors.Add(new NameAndColor { Name = user.Name, Color = AlveTra.PseudoDrawing.Color.FromArgb(user.Color) });
                        }
                    }
                    _collaborationInfo.RefreshOnlineUsers();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Pulls the full list of focused cells and passes it to the chart the same way an
        /// updateFocusCells push does.
        /// </summary>
        private async Task UpdateFocusCells()
        {
            if (!CanSendRequest) return;
            var focusedCellsTask = _hubProxy.Invoke<IEnumerable<FocusCellModel>>(nameof(MppHub.GetFocusCells));
            var focusedCells = await focusedCellsTask;

            _collaborativeGanttChart.UpdateFocusCells(focusedCells, true);
        }
        
        #endregion

        /// <summary>
        /// The client's own reconnect attempt is not used: the old hub is dropped and a new
        /// connection with a fresh join is built, showing the reconnecting text.
        /// </summary>
        private void OnHubConnectionOnReconnecting()
        {
            _collaborationInfo.SetRightText(_file.Lang.ValueForKey("kCollaborate_Reconnecting..."));
            Disconnect();
            ConnectInBackground(_name, _drive365FileId,reconnect: true);
        }

        /// <summary>
        /// A reconnect that completes ends the session: the hub is dropped and the disconnect
        /// message is shown with the Connect button.
        /// </summary>
        private void OnHubConnectionOnReconnected()
        {
            Disconnect();
            HubConnectionOnClosed(_file.Lang.ValueForKey("kCollaborate_YouWereDisconnected"),connectIsShown: true);
            
        }

        private void OnHubConnectionOnClosed()
        {
            _collaborationInfo.SetRightText("Connection Closed!");
            HubConnectionOnClosed(_file.Lang.ValueForKey("kCollaborate_Disconnect"));
        }

        /// <summary>
        /// Only hides the dialog and records whether Connect is shown the next time it opens; the
        /// overload below also sets text and reopens it.
        /// </summary>
        private void HubConnectionOnClosed(bool connectIsShown = true)
        {
            Connected = false;
            _collaborationDialog.CloseDialog();
            _collaborationDialog.ConnectIsShown = connectIsShown;
        }
        
        /// <summary>
        /// Opens the dialog non-blocking, so the background connect thread is not held up.
        /// </summary>
        private void HubConnectionOnClosed(string text, bool connectIsShown = true)
        {
            Connected = false;
            _collaborationDialog.CloseDialog();
            _collaborationDialog.SetMainText(text);
            _collaborationDialog.ConnectIsShown = connectIsShown;
            _collaborationDialog.ShowDialogNonBlocking();
        }

        #region Singleton implementation

        /// <summary>
        /// Guards only the creation of the single instance.
        /// </summary>
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Public; UpdateProject and UpdateTaskOtherFields hold it while writing server data into
        /// the MPP file.
        /// </summary>
        public static readonly object MppLocker = new object();

        /// <summary>
        /// volatile so the unlocked first check in Instance reads a fully built object.
        /// </summary>
        private static volatile CollaborationManager _instance;

        /// <summary>
        /// Read once, when Instance first builds the manager; changing it later does not affect the
        /// existing instance.
        /// </summary>
        public static bool UseBetaServer = true;
        
        /// <summary>
        /// Double-checked locking: after creation, reads return without taking SyncRoot.
        /// </summary>
        public static CollaborationManager Instance
        {
            get
            {
                if (_instance != null) return _instance;
                lock (SyncRoot)
                {
                    if (_instance == null) _instance = new CollaborationManager(UseBetaServer);
                }
                return _instance;
            }
        }
        
        #endregion

        #endregion

        #region Public properties

        /// <summary>
        /// Default hub address; the constructor replaces it when the beta service is chosen.
        /// </summary>
        private string ServerUrl = "https://collab.example/collaborationservice";

        public delegate void PasswordProvidedDelegate(string password);

        public delegate void PasswordNotProvidedDelegate();
        
        /// <summary>
        /// The host asks the user for a password and calls exactly one of the two callbacks.
        /// </summary>
        public delegate void RequestPasswordDelegate(PasswordProvidedDelegate onPasswordProvided, PasswordNotProvidedDelegate onPasswordNotProvided);
        
        /// <summary>
        /// No-op by default, so wrong-password handling needs the host to assign this.
        /// </summary>
        public RequestPasswordDelegate RequestPassword = (onPasswordProvided, onPasswordNotProvided) => { };
        
        public delegate void ShowWarningDelegate(string warningMessage);
        
        /// <summary>
        /// Called only when a password supplied for the file is rejected; no-op by default.
        /// </summary>
        public ShowWarningDelegate ShowWarning = (s) => { };
        
        /// <summary>
        /// Seconds of idle time before the auto-close dialog; Start overwrites the default with its
        /// rTcTimeout argument.
        /// </summary>
        public int SecondsForInactivity = 300;

        /// <summary>
        /// Stays -1 until a join returns a valid user id.
        /// </summary>
        public int UserId = -1;

        /// <summary>
        /// Is client connected to server
        /// </summary>
        public bool Connected { get; set; } = false;

        /// <summary>
        /// Set by Disconnect and cleared at the start of the next connect; together with Connected
        /// it forms CanSendRequest.
        /// </summary>
        public bool WasDisconnected { get; set; } = false;

        /// <summary>
        /// DateTime.MinValue means no model has been applied on the current connection.
        /// </summary>
        private DateTime _latestProjectModelTimeStamp = DateTime.MinValue;

        private object usersUpdateLocker = new object();

        /// <summary>
        /// Keyed by user Id and cleared and refilled on every UpdateUsers.
        /// </summary>
        public ConcurrentDictionary<int, UserModel> OnlineUsers = new ConcurrentDictionary<int, UserModel>();

        /// <summary>
        /// True from sending an edit until its hub call completes, whatever the outcome.
        /// </summary>
        public bool WaitEditResponse { get; set; } = false;

        /// <summary>
        /// Supplied by the host to run an action on the UI thread; dialog and exit steps that must
        /// touch the UI go through it.
        /// </summary>
        public Action<Action> InvokeOnMainThread;

        private Utility.Timer _timerCheckTimeStamp;

        /// <summary>
        /// When true, cell selection also counts as activity for the inactivity timer; by default
        /// only edits do.
        /// </summary>
        public bool UseTimeStampFromSelectCell { get; set; } = false;
        #endregion

        #region HubProxy methods

        /// <summary>
        /// Called before each edit call, so every edit also resets the idle time.
        /// </summary>
        private void SetWaitCursorAndSetLastRequestTimeStamp()
        {
            WaitEditResponse = true;
            _collaborativeGanttChart.Cursor = Cursors.WaitCursor;
            _timeStampLastRequest = DateTime.Now;
        }

        /// <summary>
        /// Runs from ContinueWith, so it runs when the call succeeds, fails or is cancelled.
        /// </summary>
        private void SetDefaultCursor()
        {
            Instance.WaitEditResponse = false;
            _collaborativeGanttChart.Cursor = Cursors.Default;
        }

        private void SetUIForSaving(bool saving)
        {
            _collaborationInfo.SetRightText(saving ? _file.Lang.ValueForKey("kCollaborate_Saving...") : _file.Lang.ValueForKey("kCollaborate_AllChangesSaved"));
        }
        
        /// <summary>
        /// Fetches the current save state once at join; later changes arrive through the
        /// projectSaveStatus push.
        /// </summary>
        private async Task UpdateSaveStatusAsync()
        {
            if (!CanSendRequest) return;
            bool saving = await _hubProxy.Invoke<bool>("IsProjectSaving");
            SetUIForSaving(saving);
        }

        #region FocusedCell

        /// <summary>
        /// Sent without a wait cursor and without awaiting, as selection only informs other users.
        /// </summary>
        public void SelectFocusCell(int uniqueId, int fieldType, bool inEdit)
        {
            if (!CanSendRequest) return;
            if (UseTimeStampFromSelectCell)
                _timeStampLastRequest = DateTime.Now;
            _hubProxy.Invoke(nameof(MppHub.SelectFocusCell), uniqueId, fieldType, inEdit);
        }
        
        /// <summary>
        /// An empty row has no task UniqueID, so it is identified by its row index.
        /// </summary>
        public void SelectFocusCellEmptyTRow(int emptyRowIndex, int fieldType, bool inEdit)
        {
            if (!CanSendRequest) return;
            if (UseTimeStampFromSelectCell)
                _timeStampLastRequest = DateTime.Now;
            _hubProxy.Invoke(nameof(MppHub.SelectFocusCellEmptyTRow), emptyRowIndex, fieldType, inEdit);
        }

        /// <summary>
        /// Awaited so the caller gets the server's integer result; -1 when disconnected or when a
        /// filter is active, since adding tasks is refused under a filter.
        /// </summary>
        public async Task<int> InsertTaskOnEmptyRows(int rowIndex)
        {
            if (!CanSendRequest) return -1;
            if (_collaborativeGanttChart.IsFilterOrAutoFilterUsed)
            {
                _collaborativeGanttChart.gridControl.ShowMessageBox?.Invoke(_file.Lang.ValueForKey("kCollaborate_CantAddTasksFilteredTasks"), Global.ProductName);
                return -1;
            }
                
            int result = await _hubProxy.Invoke<int>(nameof(MppHub.InsertTaskOnEmptyRows), rowIndex);
            return result;
        }
        #endregion

        /// <summary>
        /// The text is parsed locally into an MPPField first; an invalid value is sent as null
        /// while the raw text still goes to the server. The wait cursor stays until the call ends.
        /// </summary>
        public void SetField(int uniqueId, int fieldType, string text, Global.TeamMember[] teamMembers = null)
        {
            if (!CanSendRequest) return;
            
            var mppFieldObj = MPPField.CreateField(_file, ClassType.Task, fieldType, text, true);
            if (mppFieldObj is MPPField)
            {
                if (!((MPPField) mppFieldObj).correct)//если значение некорректно введено
                    mppFieldObj = null;//что бы не создавать для этого класс, достаточно null в value
            }
            var value = SharedMPPFieldUtils.GetSharedObject(mppFieldObj);
            SetWaitCursorAndSetLastRequestTimeStamp();
            _hubProxy.Invoke(nameof(MppHub.SetField), uniqueId, fieldType, text, value, teamMembers).ContinueWith(task => SetDefaultCursor());
        }

        /// <summary>
        /// Refused while a filter or auto filter is on, with the same message as InsertTask.
        /// </summary>
        public void AddTaskAbove(int uniqueId, int count, bool blank)
        {
            if (!CanSendRequest) return;
            if (_collaborativeGanttChart.IsFilterOrAutoFilterUsed)
            {
                _collaborativeGanttChart.gridControl.ShowMessageBox?.Invoke(_file.Lang.ValueForKey("kCollaborate_CantAddTasksFilteredTasks"), Global.ProductName);
                return;
            }
            SetWaitCursorAndSetLastRequestTimeStamp();
            _hubProxy.Invoke(nameof(MppHub.AddTaskAbove), uniqueId, count, blank).ContinueWith(task => SetDefaultCursor());
        }

        /// <summary>
        /// Like the edit calls below, this writes nothing into the local file; local data changes
        /// only when UpdateProject or UpdateTaskOtherFields later pulls from the server.
        /// </summary>
        public void DeleteTasks(List<int> uniqueTasksId)
        {
            if (!CanSendRequest) return;
            SetWaitCursorAndSetLastRequestTimeStamp();
            _hubProxy.Invoke(nameof(MppHub.DeleteTasks), uniqueTasksId).ContinueWith(task => SetDefaultCursor());
        }

        public void Indent(List<int> uniqueTasksId)
        {
            if (!CanSendRequest) return;
            SetWaitCursorAndSetLastRequestTimeStamp();
            _hubProxy.Invoke(nameof(MppHub.Indent), uniqueTasksId).ContinueWith(task => SetDefaultCursor());
        }

        public void Outdent(List<int> uniqueTasksId)
        {
            if (!CanSendRequest) return;
            SetWaitCursorAndSetLastRequestTimeStamp();
            _hubProxy.Invoke(nameof(MppHub.Outdent), uniqueTasksId).ContinueWith(task => SetDefaultCursor());
        }

        /// <summary>
        /// The moved task goes after the task given by afterTaskUniqueId.
        /// </summary>
        public void MoveTasks(int fromTaskUniqueId, int afterTaskUniqueId)
        {
            if (!CanSendRequest) return;
            SetWaitCursorAndSetLastRequestTimeStamp();
            _hubProxy.Invoke(nameof(MppHub.MoveTask), fromTaskUniqueId, afterTaskUniqueId).ContinueWith(task => SetDefaultCursor());
        }

        /// <summary>
        /// The clipboard, view data and shared objects are passed to the server as given.
        /// </summary>
        public void Paste(ClipboardData clipboard, CollaborationViewModel collaborativeViewData, Dictionary<string, Dictionary<int, object>> sharedObjectsDictionary)
        {
            if (!CanSendRequest) return;
            SetWaitCursorAndSetLastRequestTimeStamp();
            _hubProxy.Invoke(nameof(MppHub.Paste), clipboard, collaborativeViewData, sharedObjectsDictionary).ContinueWith(task => SetDefaultCursor());
        }

        public void Delete(CollaborationViewModel collaborativeViewData)
        {
            if (!CanSendRequest) return;
            SetWaitCursorAndSetLastRequestTimeStamp();
            _hubProxy.Invoke(nameof(MppHub.Delete), collaborativeViewData).ContinueWith(task => SetDefaultCursor());
        }

        /// <summary>
        /// Refused under a filter; setNameToNewTask is passed to the server unchanged.
        /// </summary>
        public void InsertTask(CollaborationViewModel collaborativeViewData, int rowIndex, bool setNameToNewTask)
        {
            if (!CanSendRequest) return;
            if (_collaborativeGanttChart.IsFilterOrAutoFilterUsed)
            {
                _collaborativeGanttChart.gridControl.ShowMessageBox?.Invoke(_file.Lang.ValueForKey("kCollaborate_CantAddTasksFilteredTasks"), Global.ProductName);
                return;
            }
            SetWaitCursorAndSetLastRequestTimeStamp();
            _hubProxy.Invoke(nameof(MppHub.InsertTask), collaborativeViewData, rowIndex, setNameToNewTask).ContinueWith(task => SetDefaultCursor());
        }

        public void SetTextStyle(TextStyleEx textStyleEx, List<UniqueIdAndFieldType> listUniqueIdAndFieldTypes)
        {
            if (!CanSendRequest) return;
            SetWaitCursorAndSetLastRequestTimeStamp();
            _hubProxy.Invoke(nameof(MppHub.SetTextStyle), textStyleEx, listUniqueIdAndFieldTypes).ContinueWith(task => SetDefaultCursor());
        }
        
        public void SetBarStyle(int taskUniqueId, BarStyleGanttChartEx style)
        {
            if (!CanSendRequest) return;
            SetWaitCursorAndSetLastRequestTimeStamp();
            _hubProxy.Invoke(nameof(MppHub.SetBarStyle), taskUniqueId, style).ContinueWith(task => SetDefaultCursor());
        }
        
        public void ResetBarStyle(int taskUniqueId)
        {
            if (!CanSendRequest) return;
            SetWaitCursorAndSetLastRequestTimeStamp();
            _hubProxy.Invoke(nameof(MppHub.ResetBarStyle), taskUniqueId).ContinueWith(task => SetDefaultCursor());
        }

        /// <summary>
        /// The split geometry is sent exactly as given.
        /// </summary>
        public void GanttBarActionMovingOnSplit(int taskUniqueId, double days, DateTime newLeftSplitFinishDate, DateTime finishDate, int barSegmentIndex, bool lastBarSegment)
        {
            if (!CanSendRequest) return;
            SetWaitCursorAndSetLastRequestTimeStamp();
            _hubProxy.Invoke(nameof(MppHub.GanttBarActionMovingOnSplit), taskUniqueId, days, newLeftSplitFinishDate, finishDate, barSegmentIndex, lastBarSegment).ContinueWith(task => SetDefaultCursor());
        }
        
        public void GanttBarActionResizeOnSplit(int taskUniqueId, double totalDays, int splitIndex)
        {
            if (!CanSendRequest) return;
            SetWaitCursorAndSetLastRequestTimeStamp();
            _hubProxy.Invoke(nameof(MppHub.GanttBarActionResizeOnSplit), taskUniqueId, totalDays, splitIndex).ContinueWith(task => SetDefaultCursor());
        }

        /// <summary>
        /// Whether Undo and Redo are enabled follows CanUndo and CanRedo from the last model
        /// applied in UpdateProject.
        /// </summary>
        public void Undo()
        {
            if (!CanSendRequest) return;
            SetWaitCursorAndSetLastRequestTimeStamp();
            _hubProxy.Invoke(nameof(MppHub.Undo)).ContinueWith(task => SetDefaultCursor());
        }

        public void Redo()
        {
            if (!CanSendRequest) return;
            SetWaitCursorAndSetLastRequestTimeStamp();
            _hubProxy.Invoke(nameof(MppHub.Redo)).ContinueWith(task => SetDefaultCursor());
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Connected is false until a hub has started, and WasDisconnected is true from a
        /// Disconnect until the next connect begins; both must hold before any call is sent.
        /// </summary>
        private bool CanSendRequest => Connected && !WasDisconnected;

        /// <summary>
        /// This is fields which we want to get from or update to the server (DB)
        /// </summary>
        private HashSet<int> GetOtherFieldsWeNeed()
        {
            // The set removes duplicates, so a field used by a column, a filter and a bar label is
            // requested once. Sources: grid columns, active table columns, filter rows, sort and
            // alternate criteria, and bar text slots per task and for the view, skipping
            // NoFieldType.
            var otherFieldsWeNeed = new HashSet<int>();

            foreach (var column in _collaborativeGanttChart.gridControl.TColumns)
            {
                otherFieldsWeNeed.Add(column.FieldType);
            }

            foreach (Column column in _file.ActiveViewData.Table.Columns)
            {
                otherFieldsWeNeed.Add(column.FieldType);
            }
            foreach (Filter.Row filterRow in _collaborativeGanttChart.View.Filter.Rows)
            {
                otherFieldsWeNeed.Add(filterRow.FieldID);
            }
            if (_collaborativeGanttChart.View.Sort_Criteria_1 != NoFieldType) otherFieldsWeNeed.Add(_collaborativeGanttChart.View.Sort_Criteria_1);
            if (_collaborativeGanttChart.View.Sort_Criteria_2 != NoFieldType) otherFieldsWeNeed.Add(_collaborativeGanttChart.View.Sort_Criteria_2);
            if (_collaborativeGanttChart.View.Sort_Criteria_3 != NoFieldType) otherFieldsWeNeed.Add(_collaborativeGanttChart.View.Sort_Criteria_3);
            if (_collaborativeGanttChart.View.Alternate_Criteria != NoFieldType) otherFieldsWeNeed.Add(_collaborativeGanttChart.View.Alternate_Criteria);

            // Per-task formats are stored under the active view name; tasks with no entry for that
            // view add nothing.
            foreach (MppTask task in _file.ActiveViewData.AllTasks)
            {
                var format = task.Styles.Contains(_file.ActiveViewData.Name) ? (Format) task.Styles[_file.ActiveViewData.Name] : null;
                if (format != null)
                {
                    foreach (BarStyleGanttChartEx bar in format.BarStyles)
                    {
                        if (bar.Bar_Left != NoFieldType) otherFieldsWeNeed.Add(bar.Bar_Left);
                        if (bar.Bar_Right != NoFieldType) otherFieldsWeNeed.Add(bar.Bar_Right);
                        if (bar.Bar_Top != NoFieldType) otherFieldsWeNeed.Add(bar.Bar_Top);
                        if (bar.Bar_Bottom != NoFieldType) otherFieldsWeNeed.Add(bar.Bar_Bottom);
                        if (bar.Bar_Inside != NoFieldType) otherFieldsWeNeed.Add(bar.Bar_Inside);
                    }
                }
            }
            // View-wide bar styles add their text fields as well as the per-task overrides above.
            foreach (BarStyleGanttChart bar in _file.ActiveViewData.BarStyles)
            {
                if (bar.Bar_Left != NoFieldType) otherFieldsWeNeed.Add(bar.Bar_Left);
                if (bar.Bar_Right != NoFieldType) otherFieldsWeNeed.Add(bar.Bar_Right);
                if (bar.Bar_Top != NoFieldType) otherFieldsWeNeed.Add(bar.Bar_Top);
                if (bar.Bar_Bottom != NoFieldType) otherFieldsWeNeed.Add(bar.Bar_Bottom);
                if (bar.Bar_Inside != NoFieldType) otherFieldsWeNeed.Add(bar.Bar_Inside);
            }
            return otherFieldsWeNeed;
        }
        #endregion
    }
}
