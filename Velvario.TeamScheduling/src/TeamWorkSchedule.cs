using Velvario.TeamScheduling.API;
using Velvario.GlobalTemplate.Standard;
using Velvario.TeamScheduling.Metadata;
using Velvario.TeamScheduling.API.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using ValdeTra.Mpp;
using System.Diagnostics;
using Task = System.Threading.Tasks.Task;

namespace Velvario.TeamScheduling
{
    /// <summary>
    ///     Manages the schedule and time offs of all the team members.
    /// </summary>
    public sealed class TeamWorkSchedule
    {
        #region Fields

        /// <summary>
        ///     The time interval in seconds between every team scheduling data update.
        /// </summary>
        public static readonly TimeSpan UpdateInterval = TimeSpan.FromSeconds(60);

        #endregion

        #region Singleton

        private static readonly Lazy<TeamWorkSchedule> m_Instance = new Lazy<TeamWorkSchedule>(() => new TeamWorkSchedule());

        /// <summary>
        ///     The unique instance of the TeamWorkSchedule.
        /// </summary>
        public static TeamWorkSchedule Instance
        {
            get { return m_Instance.Value; }
        }

        private TeamWorkSchedule()
        {
        }

        #endregion

        #region Activity

        private static bool m_Active = false;

        /// <summary>
        ///     Gets or sets whether to fetch team scheduling data or not.
        /// </summary>
        public static bool Active
        {
            get { return m_Active; }
            set { SetActive(value); }
        }
        #endregion

        #region Events

        /// <summary>
        ///     Occurs when the team scheduling data has been updated.
        /// </summary>
        public event EventHandler DataChanged;

        #endregion

        #region Properties

        /// <summary>
        ///     The team schedule calendar.
        /// </summary>
        public TeamWorkScheduleCalendar TeamCalendar { get; private set; } = new TeamWorkScheduleCalendar();

        /// <summary>
        ///     The last update time.
        /// </summary>
        public DateTime LastUpdate { get; private set; } = DateTime.MinValue;

        #endregion

        #region Data

        /// <summary>
        ///     The project id maps indexed by file guid.
        /// </summary>
        private readonly Dictionary<string, ProjectInfo> m_ProjectsByGuid = new Dictionary<string, ProjectInfo>();

        /// <summary>
        ///     The task maps indexed by task id.
        /// </summary>
        private readonly Dictionary<int, TaskInfo> m_TasksById = new Dictionary<int, TaskInfo>();

        /// <summary>
        ///     The project maps indexed by project id.
        /// </summary>
        private readonly Dictionary<int, ProjectInfo> m_ProjectsById = new Dictionary<int, ProjectInfo>();

        #endregion

        #region Update

        /// <summary>
        ///     The task responsible for polling team scheduling data updates from the server.
        /// </summary>
        private Task m_PollUpdatesTask = null;

        /// <summary>
        ///     Cancellation token source for polling data updates from the server.
        /// </summary>
        private CancellationTokenSource m_CancelPoolingUpdatesTokenSource = new CancellationTokenSource();

        /// <summary>
        ///     Starts polling data updates from the server.
        /// </summary>
        private void StartPollingUpdates()
        {
            if (!Active)
                return;

            if (m_PollUpdatesTask != null)
            {
                KillPollingUpdatesTask();
            }

            // Runs the loop and its continuations on the caller's synchronization context, so this
            // must be called from a thread that has one; the maps are touched without locks and
            // rely on that single context.
            var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
            // The loop is an async lambda passed to new Task, so the outer task completes at the
            // first await; m_PollUpdatesTask stays set until the loop below exits and clears it.
            m_PollUpdatesTask = new Task(async () =>
            {
                while (Active)
                {
                    try
                    {
                        // A cancellation only wakes the delay early; the loop then re-checks
                        // Active, so cancelling while Active stays true restarts a cycle instead
                        // of stopping it.
                        m_CancelPoolingUpdatesTokenSource.Token.ThrowIfCancellationRequested();

                        await PerformUpdateAsync();

                        // The delay reads the token source each time round, so after
                        // KillPollingUpdatesTask swaps in a new source the next wait uses the
                        // fresh, uncancelled token.
                        await Task.Delay(UpdateInterval, m_CancelPoolingUpdatesTokenSource.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        //Ignore cancelled token
                    }
                }

                // Clearing the field here is what lets a later StartPollingUpdates run without
                // killing anything once Active has gone false.
                m_PollUpdatesTask = null;
            });
            m_PollUpdatesTask.Start(scheduler);
        }

        /// <summary>
        ///     Performs data updating task.
        ///     This task gets the new data updates from the server.
        /// </summary>
        /// <param name="forceUpdate">Specifies whether to force the update or not.</param>
        private async Task PerformUpdateAsync(bool forceUpdate = false)
        {
            if (!Active)
                return;

            // Throttles callers to one server round trip per UpdateInterval; with LastUpdate at
            // DateTime.MinValue the first call always passes.
            if (!forceUpdate && DateTime.UtcNow - LastUpdate < UpdateInterval)
                return;

            try
            {
                UpdateResponse[] updates;
                DateTime lastUpdate;

                //Make UPS connection 
                if (!Global.HasSettings)
                {
                    await Global.RefreshSettingsAsync(TeamSchedulingAppInterop.GetUpsEmail(), TeamSchedulingAppInterop.GetUpsToken());
                }

                //Get loaded projects
                string[] gids = m_ProjectsByGuid.Keys.ToArray();
                
                //Create a data constraint
                lastUpdate = DateTime.MinValue;
                // With more than one known project the request date is the newest UpdatedAt,
                // raised to at least today; with zero or one project it falls back to LastUpdate,
                // which is UTC while DateTime.Today is local time.
                if (m_ProjectsByGuid.Count > 1)
                {
                    lastUpdate = m_ProjectsByGuid.Values.Max(project =>
                            {
                                // The open file's id is fetched for every project in the Max call;
                                // an empty id maps to "local-file", the same key used everywhere
                                // else for an unsaved local project.
                                string drive365FileId = TeamSchedulingAppInterop.GetDrive365FileId();
                                if (string.IsNullOrEmpty(drive365FileId))
                                {
                                    drive365FileId = "local-file";
                                }

                                bool isLocalFile = project.GUID == "local-file" || project.GUID == drive365FileId;

                                if (isLocalFile)
                                {
                                    //Workaround -UpdateTime of the local project is wrong (changes every calculation)
                                    return DateTime.Today;
                                }

                                return project.UpdatedAt;
                            }
                        );

                    if (lastUpdate < DateTime.Today)
                        lastUpdate = DateTime.Today;
                }
                else
                {
                    lastUpdate = LastUpdate;
                }

                //Get updates -free resources
                updates = await TeamSchedulingClient.GetTeamSchedulingUpdates(gids, lastUpdate);

                //Collect new data -substitute loaded project info
                UpdateResponse[] newUpdates = updates;
                updates = null;

                //Get current project -unsaved changes; reflect the changes in the result
                MPPFile currentMppProject = TeamSchedulingAppInterop.GetProjectFile();
                // The open project is rebuilt from the local file on every poll and replaces any
                // server copy with the same GUID, so unsaved local edits win over server data.
                if (currentMppProject != null)
                {
                    string drive365FileId = TeamSchedulingAppInterop.GetDrive365FileId();
                    if (string.IsNullOrEmpty(drive365FileId))
                    {
                        drive365FileId = "local-file";
                    }

                    ProjectInfo currentUpdate = ProjectFileProcessor.ExtractProjectMetadata(currentMppProject, TeamSchedulingAppInterop.GetTeamMembersEmail(), drive365FileId);

                    //Replace from the updates if available
                    List<UpdateResponse> updateList = new List<UpdateResponse>(newUpdates);
                    // Only the first matching entry is removed; a second update with the same GUID
                    // would still be applied before the local one added at the end.
                    UpdateResponse replace = updateList.FirstOrDefault(u => u.Project.GUID == drive365FileId);
                    if (replace != null)
                    {
                        updateList.Remove(replace);
                    }

                    updateList.Add(new UpdateResponse()
                    {
                        Type = UpdateTypes.Modify,
                        Project = currentUpdate,
                    });

                    newUpdates = updateList.ToArray(); 
                }

                //Update data
                SetTeamSchedulingData(newUpdates);

                // Set only after a successful merge; any exception is swallowed above, so a failed
                // poll is retried on the next cycle rather than waiting a full interval.
                LastUpdate = DateTime.UtcNow;

                //Free resources
                gids = null;
                newUpdates = null;
                currentMppProject = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///     Kills the task responsible for polling team scheduling data updates from server.
        /// </summary>
        private void KillPollingUpdatesTask()
        {
            if (m_PollUpdatesTask == null)
                return;

            // Cancel and replace rather than dispose: the running loop keeps reading the field,
            // and a new source lets a restarted loop wait normally.
            m_CancelPoolingUpdatesTokenSource.Cancel();
            m_CancelPoolingUpdatesTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        ///     Triggers the update of team scheduling data.
        /// </summary>
        /// <param name="forceUpdate">Specifies whether to force the update or not.</param>
        private void TriggerUpdate(bool forceUpdate = false)
        {
            var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
            var task = new Task(async () =>
            {
                await PerformUpdateAsync(forceUpdate);
                TeamSchedulingAppInterop.RefreshScreen();
            });
            task.Start(scheduler);
        }
        #endregion

        #region Manage Stored Data

        /// <summary>
        ///     Clears all the loaded information.
        /// </summary>
        public void ClearData()
        {
            m_TasksById.Clear();
            m_ProjectsById.Clear();
            m_ProjectsByGuid.Clear();
            TeamCalendar.SetTeamMembers(new string[] { });
        }

        /// <summary>
        ///     Gets the next available id for a project.
        /// </summary>
        /// <returns>The next available id for a project.</returns>
        private int GetNextLocalProjectId()
        {
            // Local projects get negative ids counting down so they never clash with server ids.
            // Example: existing ids 5, -1, -3 give -4; no negative ids give -1.
            var localProjectIds = m_ProjectsById.Keys.DefaultIfEmpty().Where(id => id < 0).ToArray();
            return localProjectIds.Length > 0 ? localProjectIds.Min() - 1 : -1;
        }

        /// <summary>
        ///     This triggers after a change is made in the local project.
        /// </summary>
        public void OnLocalProjectChanged()
        {
            if (!Active)
                return;    

            MPPFile currentMppProject = TeamSchedulingAppInterop.GetProjectFile();
            if (currentMppProject == null)
            {
                return;
            }

            string drive365FileId = TeamSchedulingAppInterop.GetDrive365FileId();
            if (string.IsNullOrEmpty(drive365FileId))
            {
                drive365FileId = "local-file";
            }
            var currentUpdate = ProjectFileProcessor.ExtractProjectMetadata(currentMppProject, TeamSchedulingAppInterop.GetTeamMembersEmail(), drive365FileId);

            //Reflect what ID we currently have
            {
                // A project already mapped by GUID keeps its id, so task and project lookups by id
                // stay stable across local edits.
                var mappedProject = GetProjectByGuid(drive365FileId);
                if (mappedProject != null)
                {
                    ProjectInfo.SetProjectId(currentUpdate, mappedProject.Id);
                }
                else
                {
                    int projId = GetNextLocalProjectId();

                    ProjectInfo.SetProjectId(currentUpdate, projId);
                }
            }

            // Both the real file id and "local-file" are deleted first, so a file that gained a
            // cloud id after saving does not leave a stale local copy; the Modify comes last and
            // re-adds it.
            var updates = new UpdateResponse[3]
            {
                    new UpdateResponse()
                    {
                        Type = UpdateTypes.Delete,
                        Project = new ProjectInfo()
                        {
                            GUID = drive365FileId,
                        },
                    },
                    new UpdateResponse()
                    {
                        Type = UpdateTypes.Delete,
                        Project = new ProjectInfo()
                        {
                            GUID = "local-file",
                        },
                    },
                    new UpdateResponse()
                    {
                        Type = UpdateTypes.Modify,
                        Project = currentUpdate,
                    },
            };

            SetTeamSchedulingData(updates);
        }

        /// <summary>
        ///     This triggers after a project is closed.
        /// </summary>
        /// <param name="changesWereMade">Specifies whether changes were made to the project or not.</param>
        public void OnProjectClosed(bool changesWereMade)
        {
            //Always remove project info
            RemoveCurrentProjectInfo();
        }

        /// <summary>
        ///     Removes the information of the current project from the local data.
        /// </summary>
        private void RemoveCurrentProjectInfo()
        {
            string drive365FileId = TeamSchedulingAppInterop.GetDrive365FileId();
            if (string.IsNullOrEmpty(drive365FileId))
            {
                drive365FileId = "local-file";
            }
            RemoveProjectInfo(drive365FileId);
        }

        /// <summary>
        ///     Removes the specified file infomation from the local data.
        /// </summary>
        /// <param name="fileGuid">The guid of the team scheduling file.</param>
        private void RemoveProjectInfo(string fileGuid)
        {
            // "local-file" is always removed as well, since the file may have been registered
            // under that key before it got a cloud id.
            var updates = new UpdateResponse[2]
            {
                    new UpdateResponse()
                    {
                        Type = UpdateTypes.Delete,
                        Project = new ProjectInfo()
                        {
                            GUID = fileGuid,
                        },
                    },
                    new UpdateResponse()
                    {
                        Type = UpdateTypes.Delete,
                        Project = new ProjectInfo()
                        {
                            GUID = "local-file",
                        },
                    },
            };

            SetTeamSchedulingData(updates);
        }

        /// <summary>
        ///     This triggers when UPS information changes.
        /// </summary>
        public void OnUpsInfoChanged()
        {
            //Clear the whole data -reason of different UPS company
            ClearData();

            //Set team members
            TeamCalendar.SetTeamMembers( TeamSchedulingAppInterop.GetTeamMembersEmail() );

            //Update the data
            if (Active)
            {
                TriggerUpdate(forceUpdate: true);
            }
        }
        #endregion

        #region Queries

        /// <summary>
        ///     Gets team scheduling task info by id.
        /// </summary>
        /// <param name="id">The id of the task.</param>
        /// <returns>Team scheduling information for the specified project.</returns>
        public TaskInfo GetTaskById(int id)
        {
            TaskInfo teamSchedulingTask;
            m_TasksById.TryGetValue(id, out teamSchedulingTask);
            return teamSchedulingTask;
        }

        /// <summary>
        ///     Gets team scheduling project info by id.
        /// </summary>
        /// <param name="id">The project id</param>
        /// <returns>Team scheduling information for the specified project.</returns>
        public ProjectInfo GetProjectById(int id)
        {
            ProjectInfo teamSchedulingProject;
            m_ProjectsById.TryGetValue(id, out teamSchedulingProject);
            return teamSchedulingProject;
        }

        /// <summary>
        ///     Gets team scheduling project info by guid.
        /// </summary>
        /// <param name="guid">The guid of the file.</param>
        /// <returns>Team scheduling information of the specified file.</returns>
        public ProjectInfo GetProjectByGuid(string guid)
        {
            ProjectInfo teamSchedulingProject;
            m_ProjectsByGuid.TryGetValue(guid, out teamSchedulingProject);
            return teamSchedulingProject;
        }

        #endregion

        #region Updating Data
        /// <summary>
        ///     Sets team scheduling data from the given list of updates.
        /// </summary>
        /// <param name="updates">List of updates.</param>
        private void SetTeamSchedulingData(UpdateResponse[] updates)
        {
            //Reset maps -need to re-make everything
            m_TasksById.Clear();
            // m_ProjectsByGuid is kept between calls and patched by the updates, but the id and
            // task maps are rebuilt in full from it afterwards.
            m_ProjectsById.Clear();

            //Process project updates
            foreach (var u in updates)
            {
                //Remove deleted projects
                if (u.Type == UpdateTypes.Delete || u.Type == UpdateTypes.Modify)
                {
                    if (m_ProjectsByGuid.ContainsKey(u.Project.GUID))
                    {
                        if (u.Type == UpdateTypes.Modify)
                        {
                            //When Guid is modified, ID remains same
                            var existingProj = m_ProjectsByGuid[u.Project.GUID];
                            // A Modify keeps the stored id unless that id is -1; a project
                            // carrying -1 takes whatever id the incoming data holds.
                            if (existingProj.Id != -1)
                            {
                                ProjectInfo.SetProjectId(u.Project, existingProj.Id);
                            }
                        }

                        // Removal before the re-add below means a Modify replaces the whole
                        // ProjectInfo rather than merging fields.
                        m_ProjectsByGuid.Remove(u.Project.GUID);
                    }
                }

                //Set or update project 
                if (u.Type != UpdateTypes.Delete)
                {
                    m_ProjectsByGuid[u.Project.GUID] = u.Project;
                }
            }

            //Process project schedule information
            var allProjects = m_ProjectsByGuid.Values.ToArray();
            foreach (var p in allProjects)
            {
                // Ids are assumed unique across projects and tasks; on a duplicate the project
                // enumerated later silently wins.
                m_ProjectsById[p.Id] = p;

                //Map tasks
                foreach (var t in p.Tasks)
                {
                    m_TasksById[t.Id] = t;
                }
            }

            //Update calendar
            TeamCalendar.SetTeamSchedulingData(allProjects);

            //Trigger event after update is completed
            if (DataChanged != null)
                DataChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Helper

        /// <summary>
        ///     Activates or Deactivates the team scheduling data 
        /// </summary>
        /// <param name="active">Whether to fetch team scheduling data or not.</param>
        private static void SetActive(bool active)
        {
            // Turning off always cancels the wait, but the screen refreshes only when the state
            // actually changed from on to off.
            if (!active)
            {
                bool modified = m_Active;

                //Kill polling update task
                m_Active = false;
                Instance.KillPollingUpdatesTask();

                if (modified)
                {
                    TeamSchedulingAppInterop.RefreshScreen();
                }
            }
            else if (!m_Active && active)
            {
                m_Active = true;
                Instance.StartPollingUpdates();
            }
        }
        #endregion
    }
}
