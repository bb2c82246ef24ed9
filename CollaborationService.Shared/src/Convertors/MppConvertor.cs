/*
 * Converts a loaded MPP project file into plain model objects and writes edited models back into
 * the same file. On the read side, GetProjectModel gathers metadata, tasks, resources and
 * assignments into one ProjectModel, and GetTaskOtherFields pulls extra task fields by numeric
 * field type. UpdateMpp first saves each task's Gantt row count and collapsed state. It then
 * clears the file's task, resource and assignment lists and rebuilds them from the model in a
 * fixed order: metadata, tasks, resources, assignments, then other fields. Dictionaries keyed by
 * unique ID carry the newly created tasks, resources and existing calendars from one rebuild step
 * to the next, so later steps can link to objects made by earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValdeTra.Mpp;
using ValdeTra.support.SharedMPPFieldTypes;
using ValdeTra.Support.Collections;
using CollaborationService.Shared.Models;

namespace CollaborationService.Shared.Convertors
{
    /// <summary>
    /// Wraps one MPPFile for its whole lifetime; every read and write goes through the _file field.
    /// </summary>
    public class MppConvertor
    {
        private readonly MPPFile _file;

        /// <summary>
        /// Shortcut to the file's full task list, used by both the model and other-fields readers.
        /// </summary>
        private ArrayList MppTasks { get { return _file.AllTasks; } }

        public MppConvertor(MPPFile file)
        {
            _file = file;
            // Sets the undo manager's IsRegisteringPaused flag when the converter is built, and
            // nothing in this class sets it back.
            _file.undoManager.IsRegisteringPaused = true;
        }

        /// <summary>
        /// Get project model which has the project meta data, tasks, recources models
        /// </summary>
        /// <returns>ProjectModel</returns>
        public ProjectModel GetProjectModel()
        {
            // Each getter reads the file on its own, so the four parts reflect the file as it is
            // at this call.
            return new ProjectModel
            {
                ProjectMetaDataModel = GetProjectMetaDataModel(),
                TasksModel = GetTasksModel(),
                ResourcesModel = GetResourcesModel(),
                ResourceAssignmentsModel = GetResourceAssignmentsModel()
            };
        }

        #region Tasks
        /// <summary>
        /// Get Tasks models
        /// </summary>
        /// <returns>IEnumerable<TaskModel></returns>
        public IEnumerable<TaskModel> GetTasksModel()
        {
            var mppTasks = MppTasks;
            var taskModels = new List<TaskModel>(mppTasks.Count);
            // Each element is cast to Task by the foreach, so a list entry of another type would
            // throw InvalidCastException.
            foreach (Task t in mppTasks)
            {
                List<BarStyleGanttChartEx> barStyleGanttChartExs = null;
                Dictionary<int, TextStyleEx> textStyleExs = null;
                // Styles are keyed by the Gantt chart view name, which is looked up through the
                // file's language dictionary. Bar and text styles are copied only when a Format
                // exists for that key. Otherwise both stay null, and UpdateTasks then builds no
                // Gantt Format from the model.
                if (t.Styles[t.ParentFile.Lang.HPVDictionary["kView_Gantt_Chart"]] != null)
                {
                    var f = (Format)t.Styles[t.ParentFile.Lang.HPVDictionary["kView_Gantt_Chart"]];
                    var confBarStyleGanttChartExs = f.BarStyles;
                    var confTextStyleExs = f.TextStyles;
                    // Cast throws if any bar style entry is not a BarStyleGanttChartEx.
                    barStyleGanttChartExs = confBarStyleGanttChartExs.Cast<BarStyleGanttChartEx>().ToList();
                    textStyleExs = new Dictionary<int, TextStyleEx>();
                    // Text styles are re-keyed from object to int, so each key in the Format's
                    // table must box an int.
                    foreach (KeyValuePair<object, object> keyValuePair in confTextStyleExs)
                        textStyleExs.Add((int)keyValuePair.Key, (TextStyleEx)keyValuePair.Value);
                }
                // Optional MPP wrappers become null in the model, and dates are reduced to their
                // Date value. Predecessors, Successors, Milestone, ResourceNames, HideBar and
                // Rollup are read without a null check, so each task must have them set. Children
                // holds only child unique IDs, which UpdateTasks resolves back to tasks in its
                // second pass.
                taskModels.Add(new TaskModel
                {
                    ID = t.ID,
                    Work = t.Work != null ? new SWork(t.Work) : null,
                    Name = t.Name,
                    Duration = t.Duration != null ? new SDuration(t.Duration) : null,
                    ScheduledDuration = t.ScheduledDuration != null ? new SDuration(t.ScheduledDuration) : null,
                    PercentComplete = t.PercentComplete?.ToString(),
                    PercentWorkComplete = t.PercentWorkComplete?.ToString(),
                    Start = t.Start?.Date,
                    Finish = t.Finish?.Date,
                    EarlyStart = t.EarlyStart?.Date,
                    EarlyFinish = t.EarlyFinish?.Date,
                    ActualStart = t.ActualStart?.Date,
                    ActualFinish = t.ActualFinish?.Date,
                    OutlineLevel = t.OutlineLevel,
                    OutlineLevelOriginal = t.OutlineLevelOriginal,
                    Summary = t.Summary?.Bool,
                    UniqueID = t.UniqueID,
                    VisibleID = t.VisibleID,
                    Predecessors = t.Predecessors.ToString(),
                    Successors = t.Successors.ToString(),
                    UniqueIDPredecessors = t.UniqueIDPredecessors?.ToString(),
                    UniqueIDSuccessors = t.UniqueIDSuccessors?.ToString(),
                    Milestone = t.Milestone.Bool,
                    ResourceNames = t.ResourceNames.ToString(),
                    BarStyleGanttChartExs = barStyleGanttChartExs,
                    TextStyleExs = textStyleExs,
                    Children = t.ChildTasks.Select(t1 => t1.UniqueID).ToList(),
                    RecurringTask = t.RecurringTask,
                    ConstraintDate = t.ConstraintDate?.Date,
                    Type = t.Type?.TaskType,
                    ConstraintType = t.ConstraintType?.Type,
                    Splits = t.GetSplitsArray(),
                    IsNull = t.IsNull,
                    Recurring = t.Recurring?.Bool,
                    Notes = t.Notes,
                    WBS = t.WBS,
                    CustomWBS = t.CustomWBS,
                    StatusType = t.Status?.StatusType,
                    Mode = t.TaskMode?.TaskMode,
                    ManualDuration = t.ManualDurationText,
                    ManualStart = t.ManualStartText,
                    ManualFinish = t.ManualFinishText,
                    CalendarId = t.TaskCalendar?.UniqueID,
                    HideBar = t.HideBar.Bool,
                    RollUp = t.Rollup.Bool,
                    ParentTaskUniqueId = t.ParentTask?.UniqueID,
                    TotalSlack = t.TotalSlack != null ? new SDuration(t.TotalSlack) : null,
                    Critical = t.Critical?.Bool,
                    Hypelink = t.Hyperlink,
                    Deadline = t.Deadline?.Date,
                    IgnoreResourceCalendar = t.IgnoreResourceCalendar?.Bool,
                    Active = t.Active?.Bool
                });
            }
            return taskModels;
        }
        #endregion Tasks

        #region Resources
        /// <summary>
        /// Get Resources models
        /// </summary>
        /// <returns>IEnumerable<ResourceModel></returns>
        public IEnumerable<ResourceModel> GetResourcesModel()
        {
            // Resources are mapped one to one in list order. Type is dereferenced directly, so
            // every resource must carry one, while MaxUnits and the calendar may be absent and map
            // to null.
            var mppResources = _file.AllResources;
            var resourceModels = new List<ResourceModel>(mppResources.Count);
            foreach (Resource r in mppResources)
            {
                resourceModels.Add(new ResourceModel
                {
                    UniqueId = r.UniqueID,
                    Name = r.Name,
                    EmailAddress = r.EmailAddress,
                    IsNull = r.IsNull,
                    MppResourceTypeEnum = r.Type.ResourceType,
                    MaxUnits = r.MaxUnits?.Percent,
                    CalendarId = r.ResourceCalendar?.UniqueID,
                    MaterialLabel = r.MaterialLabel,
                });
            }
            return resourceModels;
        }
        #endregion Resources

        /// <summary>
        /// Get Resources Assignment models
        /// </summary>
        /// <returns>IEnumerable<ResourceAssignmentModel></returns>
        public IEnumerable<ResourceAssignmentModel> GetResourceAssignmentsModel()
        {
            // Each assignment keeps only the task and resource unique IDs, so
            // UpdateResourceAssignments can relink them to rebuilt objects.
            var mppAssignments = _file.AllResourceAssignments; 
            var assignmentModels = new List<ResourceAssignmentModel>(mppAssignments.Count);
            foreach (ResourceAssignment ra in mppAssignments)
            {
                // Units are stored as text and parsed back by MPPPercent on update. Cost is read
                // without a null check.
                assignmentModels.Add(new ResourceAssignmentModel
                {
                    AssignmentUniqueID = ra.AssignmentUniqueID,
                    TaskUniqueId = ra.TaskUniqueId,
                    ResourceUniqueId = ra.ResourceUniqueID,
                    Units = ra.Units.ToString(),
                    Cost = ra.Cost.Cost,
                    CalendarId = ra.Calendar?.UniqueID
                });
            }
            return assignmentModels;
        }

        /// <summary>
        /// Get ProjectMetaData model
        /// </summary>
        /// <returns>ProjectMetaDataModel</returns>
        public ProjectMetaDataModel GetProjectMetaDataModel()
        {
            // CanUndo and CanRedo are reported only. UpdateProjectMetaData writes back just
            // EarliestStart and the header finish date.
            return new ProjectMetaDataModel
            {
                EarliestStart = _file.EarliestStart,
                ProjectHeaderFinishDate = _file.ProjectHeader.FinishDate,
                CanUndo = _file.undoManager.CanUndo,
                CanRedo = _file.undoManager.CanRedo
            };
        }

        /// <summary>
        /// Get Task fields not included in Task model
        /// </summary>
        /// <param name="fieldTypes">other than basic field of Mpp Task class struct</param>
        /// <returns>Task field type and their value</returns>
        public List<TaskOtherFields> GetTaskOtherFields(IEnumerable<int> fieldTypes)
        {
            // Returns the extra task fields, one entry per task, each holding the requested field
            // types that have a value.
            var taskOtherFields = new List<TaskOtherFields>();
            var ifieldTypes = fieldTypes.ToList();
            // An empty request returns an empty list without scanning tasks.
            if (!(ifieldTypes.Count > 0))
                return taskOtherFields;
            // Requesting 1285 also pulls 1283, and 1286 also pulls 1284, unless already present;
            // for example {1285} becomes {1285, 1283}. Only the local copy grows, and the caller's
            // sequence is left unchanged.
            if (ifieldTypes.Contains(1285) 
                && !ifieldTypes.Contains(1283))
            {
                ifieldTypes.Add(1283);
            }
            if (ifieldTypes.Contains(1286) 
                && !ifieldTypes.Contains(1284))
            {
                ifieldTypes.Add(1284);
            }
            var mppTasks = MppTasks;
            foreach (Task t in mppTasks)
            {
                // Every task gets an entry even when none of its requested fields has a value, so
                // a non-empty request yields one entry per task.
                var field = new TaskOtherFields { UniqueId = t.UniqueID, FieldTypeAndValues = new List<FieldTypeAndValue>() };
                taskOtherFields.Add(field);

                foreach (var fieldType in ifieldTypes)
                {
                    // Null values are skipped, so a missing field type simply does not appear in
                    // the task's list.
                    var value = MPPFields.GetTaskPropertyValue(fieldType, t);
                    if (value != null)
                    {
                        // Prefers the shared representation and falls back to the value's text
                        // when none exists; UpdateTaskOtherFields reverses this conversion.
                        var sharedValue = SharedMPPFieldUtils.GetSharedObject(value);
                        if (sharedValue == null)
                        {
                            sharedValue = value.ToString();
                        }
                        field.FieldTypeAndValues.Add(new FieldTypeAndValue() { FieldType = fieldType, Value = sharedValue });
                    }
                }
            }
            return taskOtherFields;
        }

        /// <summary>
        /// Update the Mpp file with changed project data
        /// </summary>
        /// <param name="projectModel">Project data</param>
        /// <param name="taskOtherFields">Task other fields apart from Task model</param> 
        public void UpdateMpp(ProjectModel projectModel, List<TaskOtherFields> taskOtherFields)
        {
            // Rows and collapsed state are not part of the task model, so they are saved per
            // unique ID here and restored onto the rebuilt tasks.
            var dictRows = new Dictionary<int, int>();
            var dictCollapsed = new Dictionary<int, bool>();
            var uniqueIdToTask = new Dictionary<int, Task>();
            var uniqueIdToResources = new Dictionary<int, Resource>();
            var uniqueIdToCalendars = new Dictionary<int, MPXCalendar>();
            // Calendars are not cleared or rebuilt; this map lets tasks, resources and assignments
            // point at the existing calendar objects. If unique IDs repeat, the later calendar
            // wins.
            foreach (MPXCalendar c in _file.Calendars)
            {
                uniqueIdToCalendars[c.UniqueID] = c;
            }
            // Row counts are saved only for tasks that have a Gantt Format; collapsed state is
            // saved for every task.
            foreach (Task t in _file.AllTasks)
            {
                if (t.Styles.ContainsKey(t.ParentFile.Lang.HPVDictionary["kView_Gantt_Chart"]))
                    dictRows[t.UniqueID] = ((Format)t.Styles[t.ParentFile.Lang.HPVDictionary["kView_Gantt_Chart"]]).Rows;
                dictCollapsed[t.UniqueID] = t.Collapsed;
            }

            // The save above must come before these clears, because after them the old tasks can
            // no longer be reached through the file.
            _file.AllTasks.Clear();
            _file.AllResources.Clear();
            _file.AllResourceAssignments.Clear();

            // Order matters. Assignments look up both uniqueIdToTask and uniqueIdToResources, so
            // tasks and resources must be rebuilt first. Other fields also resolve tasks through
            // uniqueIdToTask, so they come last.
            UpdateProjectMetaData(projectModel);
            UpdateTasks(projectModel, uniqueIdToTask, dictRows, dictCollapsed, uniqueIdToCalendars);
            UpdateResources(projectModel, uniqueIdToResources, uniqueIdToCalendars);
            UpdateResourceAssignments(projectModel, uniqueIdToTask, uniqueIdToResources, uniqueIdToCalendars);

            // A null or empty list leaves the rebuilt tasks with only the model's fields.
            if (taskOtherFields != null && taskOtherFields.Any())
            {
                UpdateTaskOtherFields(taskOtherFields, uniqueIdToTask);
            }
        }

        /// <summary>
        /// Recreates assignments on the rebuilt tasks. Any model entry that cannot be linked is
        /// skipped without an error.
        /// </summary>
        private void UpdateResourceAssignments(ProjectModel projectModel, Dictionary<int, Task> uniqueIdToTask, Dictionary<int, Resource> uniqueIdToResources, Dictionary<int, MPXCalendar> uniqueIdToCalendars)
        {
            foreach (ResourceAssignmentModel r in projectModel.ResourceAssignmentsModel)
            {
                if (r == null)
                {
                    continue;
                }
                // -1 in either ID marks an assignment with no task or no resource, which cannot be
                // attached.
                if (r.TaskUniqueId == -1 || r.ResourceUniqueId == -1)
                {
                    continue;
                }
                Task t = null;
                // Tasks or resources missing from the rebuilt maps mean the assignment is dropped.
                if (!uniqueIdToTask.TryGetValue(r.TaskUniqueId, out t))
                {
                    continue;
                }
                Resource resource = null;
                if (!uniqueIdToResources.TryGetValue(r.ResourceUniqueId, out resource))
                {
                    continue;
                }
                // The assignment is created through the task, and the saved unique ID, units and
                // cost are then copied onto it.
                ResourceAssignment ra = t.addResourceAssignment(resource);
                ra.AssignmentUniqueID = r.AssignmentUniqueID;
                ra.Units = new MPPPercent(_file, r.Units);
                ra.Cost = new MPPCost(_file, r.Cost);
                // A calendar is attached only when the model has an ID and that calendar exists in
                // the file.
                if (r.CalendarId is int)
                {
                    if (uniqueIdToCalendars.ContainsKey((int)r.CalendarId))
                    {
                        ra.Calendar = uniqueIdToCalendars[(int)r.CalendarId];
                    }
                }
            }
        }

        /// <summary>
        /// Needs the unique-ID map filled by UpdateTasks, so it is only meaningful after tasks have
        /// been rebuilt.
        /// </summary>
        public void UpdateTaskOtherFields(List<TaskOtherFields> taskOtherFields, Dictionary<int, Task> uniqueIdToTask)
        {
            foreach (var field in taskOtherFields)
            {
                Task task;
                // Entries for unique IDs with no rebuilt task are ignored.
                if (uniqueIdToTask.ContainsKey(field.UniqueId))
                {
                    task = uniqueIdToTask[field.UniqueId];
                }
                else
                {
                    continue;
                }

                foreach (var ftnv in field.FieldTypeAndValues)
                {
                    // Turns the shared value back into an MPP object for this task field type.
                    var o = SharedMPPFieldUtils.GetMPPObject(_file, ftnv.Value, ftnv.FieldType, true);
                    // DATE fields are rebuilt from the text of the converted object. For these,
                    // the conversion must yield a non-null object whose text DateTime.Parse
                    // accepts under the current culture.
                    if (GetFieldType.Task(ftnv.FieldType) == MPPFieldType.DATE)
                    {
                        o = new MPPDate(_file, DateTime.Parse(o.ToString()));
                    }
                    // When the shared conversion yields nothing, the value is rebuilt from its
                    // text. A relation list is parsed directly, and any other type goes through
                    // the generic field factory.
                    if (o == null)
                    {
                        if (GetFieldType.Task(ftnv.FieldType) == MPPFieldType.RELATION_LIST)
                        {
                            o = new MPPRelationList(_file, ftnv.Value.ToString(), null);
                        }
                        else
                            o = MPPField.CreateField(_file, ClassType.Task, ftnv.FieldType, ftnv.Value.ToString(), true);
                    }
                    // The value is written only when it exists and, if it is an MPPField, is
                    // flagged both correct and in range. Otherwise that field keeps whatever the
                    // rebuilt task already holds.
                    if (o != null && (!(o is MPPField) || (((MPPField)o).correct && ((MPPField)o).inrange)))
                        MPPFields.SetTaskPropertyValue(ftnv.FieldType, task, o);
                }
            }
        }

        /// <summary>
        /// Creates a fresh resource in the file for each model and indexes it by unique ID for the
        /// assignment step. If unique IDs repeat, the later resource replaces the earlier one in
        /// the map.
        /// </summary>
        private void UpdateResources(ProjectModel projectModel, Dictionary<int, Resource> uniqueIdToResources, Dictionary<int, MPXCalendar> uniqueIdToCalendars)
        {
            foreach (ResourceModel r in projectModel.ResourcesModel)
            {
                Resource resource = _file.addResource();
                resource.UniqueID = r.UniqueId;
                resource.Name = r.Name;
                resource.EmailAddress = r.EmailAddress;
                resource.IsNull = r.IsNull;
                resource.Type = new MPPResourceType(_file, r.MppResourceTypeEnum);
                // A missing MaxUnits leaves the resource with no maximum rather than a default
                // value.
                resource.MaxUnits = r.MaxUnits is double ? new MPPPercent(_file, (double)r.MaxUnits) : null;
                resource.MaterialLabel = r.MaterialLabel;
                if (r.CalendarId is int)
                {
                    if (uniqueIdToCalendars.ContainsKey((int)r.CalendarId))
                        resource.ResourceCalendar = uniqueIdToCalendars[(int)r.CalendarId];
                }
                uniqueIdToResources[resource.UniqueID] = resource;
            }
        }

        /// <summary>
        /// Rebuilds tasks in two passes. The first creates every task with its own fields and
        /// indexes it. The second links predecessors, successors, parents and children, which needs
        /// all tasks to exist already.
        /// </summary>
        private void UpdateTasks(ProjectModel projectModel, Dictionary<int, Task> uniqueIdToTask, Dictionary<int, int> dictRows,
            Dictionary<int, bool> dictCollapsed, Dictionary<int, MPXCalendar> uniqueIdToCalendars)
        {
            // Both ID indexes are replaced with empty ones, and allTasks is cleared when present;
            // all three are refilled per task below.
            _file.TasksUniqueIDs = new SortedList();
            _file.TasksIDs = new ValdeTra.Support.Collections.SortedList<int, Task>();
            if (_file.allTasks != null)
                _file.allTasks.Clear();

            foreach (var t in projectModel.TasksModel)
            {
                // Each new task has its fields initialised before any model values are copied onto
                // it.
                Task task = _file.addTask();
                task.InitFields(false);
                task.ID = t.ID;
                task.UniqueID = t.UniqueID;
                task.VisibleID = t.VisibleID;
                // The map is filled at once so the second pass, resources-to-assignments linking
                // and other fields can find this task by unique ID.
                uniqueIdToTask[t.UniqueID] = task;
                task.Name = t.Name;
                if (t.Active.HasValue)
                    task.Active = new MPPBool(_file, t.Active.Value);
                if (t.Duration != null)
                    task.Duration = t.Duration.GetMPPDuration(_file);
                if (t.ScheduledDuration != null)
                    task.ScheduledDuration = t.ScheduledDuration.GetMPPDuration(_file);
                if (t.PercentComplete != null)
                    task.PercentComplete = new MPPPercent(_file, t.PercentComplete);
                if (t.PercentWorkComplete != null)
                    task.PercentWorkComplete = new MPPPercent(_file, t.PercentWorkComplete);
                // Dates absent from the model become null on the task rather than keeping a
                // default.
                task.Start = t.Start is DateTime ? new MPPDate(_file, (DateTime)t.Start) : null;
                task.Finish = t.Finish is DateTime ? new MPPDate(_file, (DateTime)t.Finish) : null;
                task.EarlyStart = t.EarlyStart is DateTime ? new MPPDate(_file, (DateTime)t.EarlyStart) : null;
                task.EarlyFinish = t.EarlyFinish is DateTime ? new MPPDate(_file, (DateTime)t.EarlyFinish) : null;
                task.OutlineLevel = t.OutlineLevel;
                task.OutlineLevelOriginal = t.OutlineLevelOriginal;
                task.Summary = t.Summary is bool ? new MPPBool(_file, (bool)t.Summary) : null;
                if (t.Work != null)
                    task.Work = t.Work.GetMPPWork(_file);
                task.ActualStart = t.ActualStart is DateTime ? new MPPDate(_file, (DateTime)t.ActualStart) : null;
                task.ActualFinish = t.ActualFinish is DateTime ? new MPPDate(_file, (DateTime)t.ActualFinish) : null;
                task.Milestone = new MPPBool(_file, (bool)t.Milestone);
                // ResourceNames is rebuilt from the model's text form, the same text GetTasksModel
                // produced.
                task.ResourceNames = new MPPTextList(t.ResourceNames);
                task.ConstraintDate = t.ConstraintDate is DateTime ? new MPPDate(_file, (DateTime)t.ConstraintDate) : null;
                task.ConstraintType = t.ConstraintType is int ? new MPPConstraintType(_file, (int)t.ConstraintType) : null;
                task.Type = t.Type is int ? new MPPTaskType(_file, (int)t.Type) : null;
                task.SetSplitsArray(t.Splits);
                task.IsNull = t.IsNull;
                task.Recurring = t.Recurring is bool ? new MPPBool(_file, (bool)t.Recurring) : null;
                task.RecurringTask = t.RecurringTask;
                task.Notes = t.Notes;
                task.SetComputedWBS(t.WBS);
                task.CustomWBS = t.CustomWBS;
                task.Assignment = t.Assignment is bool ? new MPPBool(_file, (bool)t.Assignment) : null;
                task.Critical = t.Critical is bool ? new MPPBool(_file, (bool)t.Critical) : null;
                // One model value feeds all three hyperlink properties.
                task.Hyperlink = task.HyperlinkAddress = task.HyperlinkHref = t.Hypelink;
                task.Deadline = t.Deadline is DateTime ? new MPPDate(_file, (DateTime)t.Deadline) : null;
                task.IgnoreResourceCalendar = t.IgnoreResourceCalendar is bool ? new MPPBool(_file, (bool)t.IgnoreResourceCalendar) : null;
                if (t.CalendarId is int)
                {
                    if (uniqueIdToCalendars.ContainsKey((int)t.CalendarId))
                        task.TaskCalendar = uniqueIdToCalendars[(int)t.CalendarId];
                }

                // Rollup, HideBar, Status and TaskMode are changed through their existing objects
                // instead of being replaced.
                task.Rollup.Bool = t.RollUp;
                task.HideBar.Bool = t.HideBar;
                if (t.StatusType is int)
                    task.Status.StatusType = (int)t.StatusType;
                if (t.Mode is MPPTaskModeEnum)
                    task.TaskMode.TaskMode = (MPPTaskModeEnum) t.Mode;
                if (t.TotalSlack != null)
                    task.TotalSlack = t.TotalSlack.GetMPPDuration(_file);

                // A new Gantt Format is built only when the model carries bar styles. TextStyleExs
                // must then be non-null too; GetTasksModel always sets both together.
                if (t.BarStyleGanttChartExs != null)
                {
                    task.Styles[task.ParentFile.Lang.HPVDictionary["kView_Gantt_Chart"]] = new Format();
                    ((Format) task.Styles[task.ParentFile.Lang.HPVDictionary["kView_Gantt_Chart"]]).BarStyles = new ArrayList(t.BarStyleGanttChartExs);
                    ((Format)task.Styles[task.ParentFile.Lang.HPVDictionary["kView_Gantt_Chart"]]).HasBarStyles = t.BarStyleGanttChartExs.Count > 0;
                    ((Format)task.Styles[task.ParentFile.Lang.HPVDictionary["kView_Gantt_Chart"]]).TextStyles = new Hashtable();
                    foreach (var keyValuePair in t.TextStyleExs)
                        ((Format)task.Styles[task.ParentFile.Lang.HPVDictionary["kView_Gantt_Chart"]]).TextStyles[keyValuePair.Key] = keyValuePair.Value;
                    ((Format)task.Styles[task.ParentFile.Lang.HPVDictionary["kView_Gantt_Chart"]]).HasTextStyles = t.TextStyleExs.Count > 0;
                }
                // Manual duration, start and finish text are copied only for manually scheduled
                // tasks.
                if (t.Mode == MPPTaskModeEnum.Manual)
                {
                    task.ManualDurationText = t.ManualDuration;
                    task.ManualStartText = t.ManualStart;
                    task.ManualFinishText = t.ManualFinish;
                }
                // Restores the collapsed state saved by UpdateMpp for the same unique ID.
                if (dictCollapsed.ContainsKey(t.UniqueID))
                    task.Collapsed = dictCollapsed[t.UniqueID];

                // Duplicate unique IDs or IDs are not re-added, so the first task with a given key
                // stays in these indexes.
                if (!_file.TasksUniqueIDs.ContainsKey(task.UniqueID))
                    _file.TasksUniqueIDs.Add(task.UniqueID, task);
                if (!_file.TasksIDs.ContainsKey(task.ID))
                    _file.TasksIDs.Add(task.ID, task);
                if (_file.allTasks != null)
                    _file.allTasks.Add(task.UniqueID, task);
                // Every task ends up with a Gantt Format, so the saved row count below always has
                // somewhere to go.
                if (!task.Styles.Contains(task.ParentFile.Lang.HPVDictionary["kView_Gantt_Chart"]))
                {
                    task.Styles.Add(
               task.ParentFile.Lang.HPVDictionary["kView_Gantt_Chart"],
               new Format());
                }
                if (dictRows.ContainsKey(task.UniqueID))
                    ((Format)task.Styles[task.ParentFile.Lang.HPVDictionary["kView_Gantt_Chart"]]).Rows = dictRows[task.UniqueID];
            }

            // Pairs the i-th task model with the i-th entry of AllTasks. This relies on addTask
            // having placed the new tasks in model order in the list cleared by UpdateMpp.
            int i = 0;

            foreach (var t in projectModel.TasksModel)
            {
                Task task = (Task)_file.AllTasks[i++];
                task.Predecessors = new MPPRelationList(_file, t.Predecessors, null);
                task.Successors = new MPPRelationList(_file, t.Successors, null);
                // Parent and child IDs are resolved with the indexer, so each must name a task in
                // the same model, or KeyNotFoundException is thrown.
                if (t.ParentTaskUniqueId is int)
                    task.ParentTask = uniqueIdToTask[(int)t.ParentTaskUniqueId];
                if (t.UniqueIDPredecessors != null)
                    task.UniqueIDPredecessors = new MPPRelationList(_file, t.UniqueIDPredecessors, null);
                if (t.UniqueIDSuccessors != null)
                    task.UniqueIDSuccessors = new MPPRelationList(_file, t.UniqueIDSuccessors, null);
                foreach (var child in t.Children)
                    task.addChildTask(uniqueIdToTask[child]);
                // Runs after this task's links are set, so its metrics see the rebuilt relations
                // and children.
                task.SetMetrics(false, true);
            }

            // The task with unique ID 0 becomes the project task, so the model must contain one.
            // WBS is then reset once the whole hierarchy is in place.
            _file.ProjectTask = uniqueIdToTask[0];
            _file.ResetWBS();
        }

        /// <summary>
        /// Writes back only the two editable metadata values; the undo flags read by
        /// GetProjectMetaDataModel are not written.
        /// </summary>
        private void UpdateProjectMetaData(ProjectModel projectModel)
        {
            _file.EarliestStart = projectModel.ProjectMetaDataModel.EarliestStart;
            _file.ProjectHeader.FinishDate = projectModel.ProjectMetaDataModel.ProjectHeaderFinishDate;
        }
    }
}
