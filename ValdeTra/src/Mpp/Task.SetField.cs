/*
 * Applies one edited value to a task: it takes a field id and the value as text, runs the edit
 * checks, records an undo action, then routes the value through one large switch that parses it
 * and stores it, often with side effects on parents, children, assignments, links or hyperlink
 * parts. After the switch it may recalculate the project, rebuild WBS codes, clear the baseline
 * tooltip, write the user activity history and report timing and the edit to outside listeners.
 * Its state is shared with the rest of the partial Task class and the parent file, whose undo
 * manager, restriction manager and options are read on every call. If anything inside the switch
 * throws, the undo action registered at the start is handed back to the undo manager, unless the
 * edit belongs to a bulk operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValdeTra.Support.Collections;
using ValdeTra.Support.Extensions;
using ValdeTra.src.support.Tracking;
using Exception = System.Exception;

namespace ValdeTra.Mpp
{
    public partial class Task : Support.Collections.ICloneable, IDisposable
    {
		/// <summary>
		/// Returns false when an early check rejects the edit, when a case returns early or when an
		/// exception is caught. It returns true whenever the switch finishes, even if the value
		/// failed to parse and nothing changed. For example, "maybe" for a flag-style bool breaks
		/// out and still returns true. setFieldSuccess only decides whether the project is
		/// recalculated. isUndoEditAction is read only by the constraint start case.
		/// bulkOperationGuid is passed to the undo manager and stops the rollback in the catch.
		/// </summary>
		public bool SetField(int field, string value, bool calculateProject = true, bool isUndoEditAction = false,
			Guid? bulkOperationGuid = null, bool overrideChecks = false, bool forceRegisterUndoForNullTasks = false)
		{
			// overrideChecks skips only this subproject editability test; the restriction check
			// and IsFieldCorrect below still run. On a subproject the outline level stays
			// editable, so such a task can still be indented or outdented.
			if (!overrideChecks)
				if (IsSubproject
				    && field != FieldConstants.TASK_OUTLINELEVEL
				    && !MPPFile.IsFieldEditable(ClassType.TASK, field, this, ScreenTypes.NONE, false))
				    return false;
			
            // The email is read on every call, even when no restriction is defined, because it is
            // taken before the AreAnyRestriction test.
            string currentUserEmail = CrossPlatformMethods.GetEmail();
            // When restrictions exist, any access type other than Allowed for this user, field and
            // task rejects the edit before any state changes.
            if (m_parentfile.RestrictionManager.AreAnyRestriction)
                if (m_parentfile.RestrictionManager.GetAccessTypeForTaskField(currentUserEmail, field, UniqueID) !=
                    AccessType.Allowed)
                    return false;

            // Set only once the undo manager has really recorded an action, so the catch block
            // never undoes an action this call did not add.
            bool undoRegistered = false;

            // The value is validated against the field id returned by SwitchManual, not against
            // the raw field id, so the validation and the switch below may look at different field
            // ids.
            if (!m_parentfile.IsFieldCorrect(ClassType.TASK, SwitchManual(field), value))
                return false;

			// it means programmer overrided default behavior -> need to exit method ASAP
			if (m_parentfile.TaskSetFieldAction != null)
			{
				// The hook receives the task, the field and the raw value after validation has
				// passed. The method then returns false with no undo record, no recalculation and
				// no history entry.
				m_parentfile.TaskSetFieldAction(this, field, value);
				return false;
			}
			
            // Undo is recorded only for tasks that already have a name, or when the caller forces
            // it. A nameless task gets an empty name instead, so the next edit of the same task is
            // recorded.
            if (m_Name != null || forceRegisterUndoForNullTasks)
            {
                // Outline level changes use their own undo action type, separate from plain cell
                // edits.
                if (field == FieldConstants.TASK_OUTLINELEVEL)
                {
                    m_parentfile.undoManager.RegisterAction(UndoRedo.ActionType.TaskOutlineLevel, this, ClassType.TASK,
                        field, bulkOperationGuid);
                }
                else
                {
                    // The NO_GROUP field is recorded only when the active view reports HasNoGroup;
                    // every other field is always recorded here.
                    if (field != FieldConstants.NO_GROUP || VisibleParentFile.ActiveViewData.HasNoGroup)
                        m_parentfile.undoManager.RegisterAction(UndoRedo.ActionType.Cell, this, ClassType.TASK, field,
                            bulkOperationGuid);
                }
                // While registration is paused, RegisterAction is still called but undoRegistered
                // stays false, so a failure later does not trigger Undo.
                undoRegistered = !m_parentfile.undoManager.IsRegisteringPaused;
            }
            else
            {
                m_Name = "";
            }

            bool setFieldSuccess = false;
            bool resetBaselineTooltip = false;
            bool calculateOutline = false;

            // Stays empty when history is disabled, and in that case AppInterop still receives the
            // empty string as the old text.
            string oldStringValue = string.Empty;

            if (m_parentfile.UserActivityHistory.Enable)
            {
                // The old display text is taken before any change, with the default view date
                // format and the file language, so that it can be compared with the text produced
                // after the switch.
                oldStringValue = GetTaskFieldText(field, ParentFile.OptionsViewDate.Default, ParentFile.Lang);
            }

            try
            {
                // Start time for the duration passed to Tracking after the switch.
                var date1 = DateTime.Now;
                // Fetched once before the switch; the constraint start case fetches the calendar
                // again before using it.
                MPXCalendar calendar = GetCalendar(false);
				// SetNull(false) runs for every field before dispatch, even when the value is
				// rejected afterwards.
				SetNull(false);
                switch (field)
                {
					case FieldConstants.TASK_NAME:
						// Trailing carriage returns and line feeds are trimmed, then the name is
						// truncated to 255 characters. For example, "Design\r\n" is stored as
						// "Design". A null value stays null.
						m_Name = value?.TrimEnd('\r', '\n').Truncate(255);
						if (m_UniqueID == 0) // Name of the summary task in MPP structure equals to project title.
						{                   // But it should be the same in mpd to open it. 
							m_parentfile.ProjectHeader.ProjectTab = m_Name; // Do it here because if name is changed in editor we don't have access
																			// to Header.								
							m_parentfile.projectTaskNameChanged = true;
						}
						setFieldSuccess = true;
                        break;

                    case (FieldConstants.TASK_ACTIVE):
                        // Active cannot change once the task shows any progress, and the root task
                        // (UniqueID 0) cannot change either. Both cases return false.
                        if (PercentComplete != null && PercentComplete.Percent != 0)
                            return false;

                        if (UniqueID == 0)
                        {
                            return false;
                        }

                        // The value is parsed through MPPBool, and nothing happens unless the
                        // parsed state differs from the current one.
                        var active_value = new MPPBool(m_parentfile, value);
                        if (Active.Bool != active_value.Bool)
                        {
                            Active.Bool = active_value.Bool;
                            if (Active.Bool)
                            {
                                // Activating walks from this task up through every ancestor, so an
                                // active task never sits under an inactive summary.
                                for (Task parent = this; parent != null; parent = parent.ParentTask)
                                {
                                    parent.Active.Bool = true;
                                }
                            }
                            // The new state, active or inactive, is then copied to every
                            // descendant, summaries included.
                            foreach (Task summary in GetAllChildrenSummariesIncluded())
                            {
                                summary.Active.Bool = Active.Bool;
                            }
                            setFieldSuccess = true;
                            // Overrides the caller's argument, so a real change of Active always
                            // triggers recalculation.
                            calculateProject = true;
                        }
                        break;

                    case (FieldConstants.TASK_DURATION):
                        setFieldSuccess = SetFieldDuration(value);
                        break;

                    case (FieldConstants.TASK_WORK):
                        setFieldSuccess = SetFieldWork(value);
                        break;

                    case (FieldConstants.TASK_RESOURCE_NAMES):
                        // The root task keeps no resource names; breaking here still makes the
                        // method return true.
                        if (UniqueID == 0) break;
                        // The old items are read from the current names before m_ResourceNames is
                        // replaced; both item sets are keyed by resource name.
                        var oldItems = new MPPTextList(ResourceNames).getItems(m_parentfile);
						m_ResourceNames = new MPPTextList(m_parentfile, value);
						var newItems = m_ResourceNames.getItems(m_parentfile);

						//update initials list and group list
						m_ResourceInitials.Clear();
						m_ResourceGroup.Clear();
						foreach (var item in newItems)
						{
							if (item.Value?.res == null) continue;
							if (!String.IsNullOrEmpty(item.Value.res.Initials))
								m_ResourceInitials.AddNew(item.Value.res.Initials);
							if (!String.IsNullOrEmpty(item.Value.res.Group))
								m_ResourceGroup.AddNew(item.Value.res.Group);
						}

						// A name-based diff of old and new lists. For example, old {A, B} and new
						// {B, C} add C, delete A and update B's units.
						var resourcesToAdd = newItems.Values.Where(x => !oldItems.ContainsKey(x.name)).ToList();
                        var resourcesToDelete = oldItems.Values.Where(x => !newItems.ContainsKey(x.name)).ToList();
                        var assignmentsToUpdate = newItems.Values.Where(x => oldItems.ContainsKey(x.name)).ToList();

                        // A snapshot of the assignments, so Remove calls below do not change the
                        // sequence being searched.
                        var assignments = m_assignments.Cast<ResourceAssignment>().ToList();

                        // case of deleted resource -> need to preserve one assignment from deletion
                        // otherwise deleted resource values rollup after Recalculate
                        if (oldItems.Count > 0 && newItems.Count == 0 && !IsSummary)
                            CreateAssignment(null, -1);
                        // case of reappearing assignment. -> need to remove this 'artificial' assignment
                        if (oldItems.Count == 0 && newItems.Count > 0)
                            assignments.Any(ra => (!ra.isAssigned && ra.Remove()));

						//delete old assignments
                        foreach (var item in resourcesToDelete)
                            assignments.FirstOrDefault(ra => ra.ResourceName == item.name)?.Remove();
						//add new assignments
                        foreach (var item in resourcesToAdd)
                        {
                            // A name with no existing resource creates a new one from the parsed
                            // name, work flag and unit name before it is assigned.
                            if (item.res == null)
                                item.res = CreateResource(item.name, item.isWork, item.unitName);

                            CreateAssignment(item.res, item.units);
                        }
                        //update old assignments
                        foreach (var item in assignmentsToUpdate)
                            assignments.FirstOrDefault(ra => ra.ResourceName == item.name)?.SetUnits(item.units);

                        // && binds tighter than ||, so a fixed-work task always qualifies, while a
                        // fixed-units task qualifies only when at least one assignment was kept.
                        var isFixedWork = (IsFixedWork || IsFixedUnits && assignmentsToUpdate.Count > 0);
						// Summaries and tasks with zero work keep their dates. Otherwise the
						// finish is recomputed from the start plus the work span, and the duration
						// is derived from the new finish.
						if (!IsSummary && isFixedWork && m_Work.Work > 0)
						{
							m_Finish.Date = getFinishWork(m_Start.Date, m_Work.Span());
							SetDuration();
						}

                        // Assignment data and costs are refreshed only after every add, remove and
                        // unit update is done.
                        SetAssignments();
                        SetWorkCost();
						setFieldSuccess = true;
						break;

					case (FieldConstants.TASK_START):
                        setFieldSuccess = SetFieldStart(value);
						break;

                    case (FieldConstants.TASK_FINISH):
                        setFieldSuccess = SetFieldFinish(value);
                        break;
                    
                    case (FieldConstants.TASK_CONSTRAINT_START):

	                    // The parsed day keeps the time of day of the current start. For example,
	                    // a start at 08:00 makes the new constraint date fall at 08:00 on the
	                    // chosen day.
	                    var oldStart = m_Start.Date;
                        DateTime newDate;
                        // An unparseable value leaves everything unchanged.
                        if (!DateTime.TryParse(value, out DateTime date)) break;
                        newDate = date.Date;
                        newDate = newDate.Add(oldStart.TimeOfDay);
                        if (!CheckDate(newDate, true)) break;

                        calendar = GetCalendar(false);
                        // The date is moved to the next working day of the task calendar before it
                        // is compared.
                        newDate = calendar.getNextWorkingDay(newDate);

                        // The comparison is with the current start, not the current constraint
                        // date, so choosing the day the task already starts on changes nothing.
                        if (newDate != oldStart)
                        {
                            // When the edit comes from undo, only the date is restored and the
                            // constraint type is left as it is.
                            if (!isUndoEditAction)
                            {
                                m_ConstraintType.Type = ConstraintTypeEnum.START_NO_EARLIER_THAN;
                            }
                            m_ConstraintDate.Date = newDate;
                            setFieldSuccess = true;
                        }
                        break;

                    case (FieldConstants.TASK_CONSTRAINT_END):
                        setFieldSuccess = SetFieldScheduledFinish(value, false);
                        break;

                    case FieldConstants.TASK_IGNORE_RESOURCE_CALENDAR:
                        // Boolean.TryParse accepts only "true" or "false" in any letter case;
                        // anything else leaves the flag unchanged.
                        if (!Boolean.TryParse(value, out bool ignoreResourceCalendar)) break;
                        IgnoreResourceCalendar.Bool = ignoreResourceCalendar;
                        setFieldSuccess = true;
                        break;

                    case (FieldConstants.TASK_MILESTONE):
                        if (!Boolean.TryParse(value, out bool milestone)) break;
                        // Milestone, hide bar and rollup do not set setFieldSuccess, so they never
                        // trigger recalculation.
                        m_Milestone.Bool = milestone;
                        break;

                    case (FieldConstants.TASK_HIDEBAR):
                        if (!bool.TryParse(value, out bool hidden)) break;
                        m_HideBar.Bool = hidden;
                        break;

                    case (FieldConstants.TASK_ROLLUP):
                        if (!Boolean.TryParse(value, out bool rollup)) break;
                        m_Rollup.Bool = rollup;

                        // Only non-summary tasks are added to or removed from the RollupTasks of
                        // every ancestor. The loop also stops at a task that is its own parent.
                        if (!m_Summary.Bool)
                        {
                            for (Task parent = m_parent; parent != null && parent != parent.ParentTask; parent = parent.ParentTask)
                            {
                                if (rollup)
                                    parent.RollupTasks.Add(this);
                                else
                                    parent.RollupTasks.Remove(this);
                            }
                        }
                        break;

                    case (FieldConstants.TASK_OUTLINELEVEL):
                        if (UniqueID == 0) break; // Root task, so can't do anything
                        int oldLevel = m_OutlineLevel;
                        int newLevel;
                        if (!int.TryParse(value, out newLevel)) break; // Not valid value in it
                        if (newLevel == oldLevel) break;
                        // Levels below 1 are refused. Then, for example, an old level 2 with value
                        // 5 becomes 3, and with value 1 it stays 1.
                        if (newLevel <= 0) break;
                        // The task moves by one parent level, so it gets the level next to its old one
                        // on the side entered.
                        newLevel = newLevel > oldLevel ? oldLevel + 1 : oldLevel - 1;

                        // These lists hold the links of the task that becomes the new parent,
                        // captured before the structure changes. They are given back to the new
                        // parent after the move if it ends up with no links of its own.
                        List<MPPRelation> deferredDependent = new List<MPPRelation>();
                        List<MPPRelation> deferredGoverning = new List<MPPRelation>();

                        if (newLevel > m_OutlineLevel)
                        {
                            #region Move into parent
                            // get all necessary object used in calculations
                            Task AboveSame = AboveSameLevel();
                            Task Above = AboveTask();
                            Task oldParent = m_parent;

                            deferredDependent = AboveSame.Predecessors.GetListAsRelation().Cast<MPPRelation>().ToList();
                            deferredGoverning = AboveSame.Successors.GetListAsRelation().Cast<MPPRelation>().ToList();

                            if (AboveSame == oldParent || AboveSame == null)
                                break;  // we can't move below parent
                            if (Above == oldParent || Above == null)
                                break;  // we can't move below parent
                            if (AboveSame.IsSubproject)
                                break;  // we can't go to project

                            // does same, but only in the structure
                            m_parent = AboveSame;
                            // Both child lists are updated before SetSummary runs on either
                            // parent, so each parent sees its final children.
                            AboveSame.ChildTasks.Add(this);
                            oldParent.ChildTasks.Remove(this);

                            // internal calculations
                            AboveSame.SetSummary();
                            oldParent.SetSummary();
                            // The current and original outline levels are kept equal after a move.
                            m_OutlineLevelOriginal = m_OutlineLevel = newLevel;
                            CheckPredecessors();

                            // Children levels have to be changed, because we can change level of summary
                            SetChildrenOutline(newLevel - oldLevel);
                            #endregion
                        }
                        else
                        {
                            #region Move parrent level
                            // get all necessary object used in calculations
                            Task GrandParent = m_parent.m_parent;
                            Task oldParent = m_parent;

                            deferredDependent = GrandParent.Predecessors.GetListAsRelation().Cast<MPPRelation>().ToList();
                            deferredGoverning = GrandParent.Successors.GetListAsRelation().Cast<MPPRelation>().ToList();

                            if (GrandParent == oldParent)
                                break;  // we can't move below project

                            // does same, but only in the structure
                            m_parent = GrandParent;
                            // The task is added to the grandparent's children and removed from the
                            // old parent's children before SetSummary runs.
                            GrandParent.ChildTasks.Add(this);
                            oldParent.ChildTasks.Remove(this);

                            // internal calculations
                            GrandParent.SetSummary();
                            m_OutlineLevelOriginal = m_OutlineLevel = newLevel;
                            m_OutlineLevelOriginal = m_OutlineLevel;
                            CheckPredecessors();

                            // Children levels have to be changed, because we can change level of summary
                            SetChildrenOutline(newLevel - oldLevel);
                            // because we can be first task in structure, so summary isn't neighbor 
                            // so we don't have to change it
                            BelowSameLevel(oldParent);
                            // The old parent's summary state is recomputed only after
                            // BelowSameLevel has run with it.
                            oldParent.SetSummary();
                            // The task gets back its own links that SetSummary removed and that make
                            // no cycle with the subtasks it adopted.
                            var ownLinks = new[] { Predecessors.GetListAsRelation(), Successors.GetListAsRelation() };
                            SetSummary();
                            // Each restored link is also added, through GetAsSuccessor, to the
                            // other task's opposite list, so both sides of the relation stay in
                            // sync.
                            foreach (MPPRelation dep in ownLinks[0])
                                if (!Predecessors.Contains(dep.RelTask) && !m_parentfile.CheckForCicles(dep.RelTask, this)) { Predecessors.add(dep); dep.RelTask.Successors.add(dep.GetAsSuccessor()); }
                            foreach (MPPRelation gov in ownLinks[1])
                                if (!Successors.Contains(gov.RelTask) && !m_parentfile.CheckForCicles(this, gov.RelTask)) { Successors.add(gov); gov.RelTask.Predecessors.add(gov.GetAsSuccessor()); }
                            #endregion
                        }

                        // Rollup tasks of the active view are rebuilt after either kind of move.
                        ParentFile.ActiveViewData.SetRollupTasks(true);

                        // The new parent inherits the captured predecessors only when it has none
                        // after the move. Only finish-to-start and start-to-start links are kept,
                        // and any link that would form a cycle is skipped.
                        if (deferredDependent.Count > 0 && (m_parent?.Predecessors.Count == 0))
                        {
                            // create recursive link using predecessor from grandparent
                            var depends = deferredDependent.Where(p => p.Type == RelationEnum.FINISH_START || p.Type == RelationEnum.START_START);
                            depends = depends.Where(p => !m_parentfile.CheckForCicles(p.RelTask, m_parent));
                            foreach (var dep in depends)
                            {
                                m_parent.Predecessors.add(dep);
                                dep.RelTask.Successors.add(dep.GetAsSuccessor());
                            }
                        }

                        // The same rule applies to successors, with the cycle test run between
                        // each link's ParentTask and RelTask.
                        if (deferredGoverning.Count > 0 && (m_parent?.Successors.Count == 0)) // Succesors were not recreated yet
                        {
                            // create recursive links using successors
                            var governs = deferredGoverning.Where(p => p.Type == RelationEnum.FINISH_START || p.Type == RelationEnum.START_START);
                            governs = governs.Where(p => !m_parentfile.CheckForCicles(p.ParentTask, p.RelTask));
                            foreach (var gov in governs)
                            {
                                m_parent.Successors.add(gov);
                                gov.RelTask.Predecessors.add(gov.GetAsSuccessor());
                            }
                        }

                        // calculateOutline makes the WBS codes rebuild after the recalculation
                        // below.
                        calculateOutline = setFieldSuccess = true;

                        break;

                    case (FieldConstants.TASK_PREDECESSORS):
                        var success_depend = SetFieldTaskPredecessors(value);
                        setFieldSuccess = success_depend;
                        // A failed predecessor edit returns false at once, so recalculation,
                        // history, tracking and the AppInterop notice are all skipped. No undo
                        // rollback happens because no exception was thrown.
                        if (!setFieldSuccess)
                            return false;
                        break;

                    case (FieldConstants.TASK_SUCCESSORS):
                        var success_gov = SetFieldTaskSuccessors(value);
                        setFieldSuccess = success_gov;
                        // Same early exit as for predecessors.
                        if (!setFieldSuccess)
                            return false;
                        break;

                    case (FieldConstants.TASK_CALENDARGUID):
                        var oldCalendar = m_TaskCalendar;
                        m_TaskCalendar = null;
                        // Base calendars are matched by name ignoring letter case, and the first
                        // match wins. A name with no match clears the task calendar to null.
                        foreach (MPXCalendar bc in m_parentfile.BaseCalendars)
                        {
                            if (bc.Name.ToLower() == value.ToLower())
                            {
                                m_TaskCalendar = bc;
                                break;
                            }
                        }
                        // Success depends on whether the calendar reference changed, so selecting
                        // the current calendar again does not recalculate.
                        if (m_TaskCalendar != oldCalendar)
                            setFieldSuccess = true;
                        break;

                    case (FieldConstants.TASK_CONSTRAINT_DATE):
                        // Summary tasks refuse a constraint date. Non-summary tasks store the
                        // parsed date with no other checks.
                        if (m_Summary.Bool) break;
                        if (!ParseDate(value, out DateTime cdate, false)) break;
                        m_ConstraintDate.Date = cdate;
                        setFieldSuccess = true;
                        break;

                    case (FieldConstants.TASK_CONSTRAINT_TYPE):
                        var type = new MPPConstraintType(ParentFile, value);
                        m_ConstraintType.Type = type.Type;
                        // As soon as possible and as late as possible carry no date, so the date
                        // is cleared to MinValue.
                        if (m_ConstraintType.Type == ConstraintTypeEnum.AS_SOON_AS_POSSIBLE || m_ConstraintType.Type == ConstraintTypeEnum.AS_LATE_AS_POSSIBLE)
                        {
                            m_ConstraintDate.Date = DateTime.MinValue;
                        }
                        // A date-bound type given while the task has no constraint date takes its start,
                        // or its finish for the finish-based types, as Task Information does.
                        else if (m_ConstraintDate.Date == DateTime.MinValue)
                        {
                            // For example, finish no earlier than on a task without a date takes
                            // the task's current finish; start no later than takes its start.
                            m_ConstraintDate.Date = type.Type == ConstraintTypeEnum.FNET || type.Type == ConstraintTypeEnum.FNLT || type.Type == ConstraintTypeEnum.MFO ? m_Finish.Date : m_Start.Date;
                        }
                        setFieldSuccess = true;
                        break;

                    case (FieldConstants.TASK_TYPE):
                        // Summary tasks keep their task type.
                        if (m_Summary.Bool) break;
                        var type_tk = new MPPTaskType(ParentFile, value);
                        m_Type.TaskType = type_tk.TaskType;
                        setFieldSuccess = true;
                        break;

                    case (FieldConstants.TASK_MODE):
                        if (UniqueID == 0) return false;
                        var newm = new MPPTaskMode(m_parentfile, value);
                        // Setting the mode a task already has changes nothing. A real change
                        // clears the three manual text values.
                        if (m_TaskMode.TaskMode != newm.TaskMode)
                        {
                            bool toManual = (newm.TaskMode == MPPTaskModeEnum.MANUALLY_SCHEDULED);
                            m_TaskMode.TaskMode = newm.TaskMode;

                            m_ManualDurationText = null;
                            m_ManualStartText = null;
                            m_ManualFinishText = null;

                            // Switching to manual scheduling drops any constraint: as soon as
                            // possible with no date.
                            if (toManual)
                            {
                                m_ConstraintType.Type = ConstraintTypeEnum.AS_SOON_AS_POSSIBLE;
                                m_ConstraintDate.Date = DateTime.MinValue;
                            }

                            setFieldSuccess = true;
                        }
                        break;

                    case (FieldConstants.TASK_TEXT1):
                    case (FieldConstants.TASK_TEXT2):
                    case (FieldConstants.TASK_TEXT3):
                    case (FieldConstants.TASK_TEXT4):
                    case (FieldConstants.TASK_TEXT5):
                    case (FieldConstants.TASK_TEXT6):
                    case (FieldConstants.TASK_TEXT7):
                    case (FieldConstants.TASK_TEXT8):
                    case (FieldConstants.TASK_TEXT9):
                    case (FieldConstants.TASK_TEXT10):
                    case (FieldConstants.TASK_TEXT11):
                    case (FieldConstants.TASK_TEXT12):
                    case (FieldConstants.TASK_TEXT13):
                    case (FieldConstants.TASK_TEXT14):
                    case (FieldConstants.TASK_TEXT15):
                    case (FieldConstants.TASK_TEXT16):
                    case (FieldConstants.TASK_TEXT17):
                    case (FieldConstants.TASK_TEXT18):
                    case (FieldConstants.TASK_TEXT19):
                    case (FieldConstants.TASK_TEXT20):
                    case (FieldConstants.TASK_TEXT21):
                    case (FieldConstants.TASK_TEXT22):
                    case (FieldConstants.TASK_TEXT23):
                    case (FieldConstants.TASK_TEXT24):
                    case (FieldConstants.TASK_TEXT25):
                    case (FieldConstants.TASK_TEXT26):
                    case (FieldConstants.TASK_TEXT27):
                    case (FieldConstants.TASK_TEXT28):
                    case (FieldConstants.TASK_TEXT29):
                    case (FieldConstants.TASK_TEXT30):
                        // Text fields pass the raw string, null included, to the property setter,
                        // and they do not set setFieldSuccess.
                        object objValue = value;
                        MPPFields.SetTaskPropertyValue(field, this, objValue);
                        break;

                    case (FieldConstants.TASK_OUTLINE_CODE1):
                    case (FieldConstants.TASK_OUTLINE_CODE2):
                    case (FieldConstants.TASK_OUTLINE_CODE3):
                    case (FieldConstants.TASK_OUTLINE_CODE4):
                    case (FieldConstants.TASK_OUTLINE_CODE5):
                    case (FieldConstants.TASK_OUTLINE_CODE6):
                    case (FieldConstants.TASK_OUTLINE_CODE7):
                    case (FieldConstants.TASK_OUTLINE_CODE8):
                    case (FieldConstants.TASK_OUTLINE_CODE9):
                    case (FieldConstants.TASK_OUTLINE_CODE10):
                        // a value of the risk field must be one of its outline code values
                        if (!String.IsNullOrEmpty(value) &&
                            field == VisibleParentFile.RiskManagement.RiskFieldId &&
                            VisibleParentFile.RiskManagement.Enabled &&
                            VisibleParentFile.Outline_Code.GetDefByValue(0x0B400000 | (field & 0xFFFF), value) == null)
                            return false;

                        MPPFields.SetTaskPropertyValue(field, this, value);
                        break;

                    case (FieldConstants.TASK_START1):
                    case (FieldConstants.TASK_FINISH1):
                    case (FieldConstants.TASK_START2):
                    case (FieldConstants.TASK_FINISH2):
                    case (FieldConstants.TASK_START3):
                    case (FieldConstants.TASK_FINISH3):
                    case (FieldConstants.TASK_START4):
                    case (FieldConstants.TASK_FINISH4):
                    case (FieldConstants.TASK_START5):
                    case (FieldConstants.TASK_FINISH5):
                    case (FieldConstants.TASK_DATE1):
                    case (FieldConstants.TASK_DATE2):
                    case (FieldConstants.TASK_DATE3):
                    case (FieldConstants.TASK_DATE4):
                    case (FieldConstants.TASK_DATE5):
                    case (FieldConstants.TASK_DATE6):
                    case (FieldConstants.TASK_DATE7):
                    case (FieldConstants.TASK_DATE8):
                    case (FieldConstants.TASK_DATE9):
                    case (FieldConstants.TASK_DATE10):
                    case (FieldConstants.TASK_START6):
                    case (FieldConstants.TASK_FINISH6):
                    case (FieldConstants.TASK_START7):
                    case (FieldConstants.TASK_FINISH7):
                    case (FieldConstants.TASK_START8):
                    case (FieldConstants.TASK_FINISH8):
                    case (FieldConstants.TASK_START9):
                    case (FieldConstants.TASK_FINISH9):
                    case (FieldConstants.TASK_START10):
                    case (FieldConstants.TASK_FINISH10):
                        DateTime dateValue, dateTime;
                        // An empty value or "NA" in any letter case clears the date to MinValue. A
                        // null value throws at ToUpperInvariant, and the catch then returns false.
                        if (value == String.Empty || value.ToUpperInvariant() == "NA")
                            dateValue = DateTime.MinValue;
                        else if (!ParseDate(value, out dateValue, Column.IsTaskFinishDate(field)))
                            break;

                        var date_value = new MPPDate(m_parentfile, dateValue);
                        MPPFields.SetTaskPropertyValue(field, this, date_value);
                        break;

                    case (FieldConstants.TASK_DURATION1):
                    case (FieldConstants.TASK_DURATION2):
                    case (FieldConstants.TASK_DURATION3):
                    case (FieldConstants.TASK_DURATION4):
                    case (FieldConstants.TASK_DURATION5):
                    case (FieldConstants.TASK_DURATION6):
                    case (FieldConstants.TASK_DURATION7):
                    case (FieldConstants.TASK_DURATION8):
                    case (FieldConstants.TASK_DURATION9):
                    case (FieldConstants.TASK_DURATION10):
                        // An unparseable duration rejects the edit with false instead of storing a
                        // zero.
                        var durationDur = new MPPDuration(m_parentfile, value);
                        if (!durationDur.correct)
                            return false;

                        MPPFields.SetTaskPropertyValue(field, this, durationDur);
                        break;

                    case (FieldConstants.TASK_COST_1):
                    case (FieldConstants.TASK_COST_2):
                    case (FieldConstants.TASK_COST_3):
                    case (FieldConstants.TASK_COST_4):
                    case (FieldConstants.TASK_COST_5):
                    case (FieldConstants.TASK_COST_6):
                    case (FieldConstants.TASK_COST_7):
                    case (FieldConstants.TASK_COST_8):
                    case (FieldConstants.TASK_COST_9):
                    case (FieldConstants.TASK_COST_10):
                        MPPFields.SetTaskPropertyValue(field, this, new MPPCost(m_parentfile, value));

                        // Cost edits refresh the task status only when the project status method
                        // uses deadline and maximum cost.
                        if (m_parentfile.ProjectTaskStatusMethod.IsDeadlineAndMaxCostAsTaskMethod)
                        {
                            SetStatus();
                        }
                        break;

                    case (FieldConstants.TASK_NUMBER1):
                    case (FieldConstants.TASK_NUMBER2):
                    case (FieldConstants.TASK_NUMBER3):
                    case (FieldConstants.TASK_NUMBER4):
                    case (FieldConstants.TASK_NUMBER5):
                    case (FieldConstants.TASK_NUMBER6):
                    case (FieldConstants.TASK_NUMBER7):
                    case (FieldConstants.TASK_NUMBER8):
                    case (FieldConstants.TASK_NUMBER9):
                    case (FieldConstants.TASK_NUMBER10):
                    case (FieldConstants.TASK_NUMBER11):
                    case (FieldConstants.TASK_NUMBER12):
                    case (FieldConstants.TASK_NUMBER13):
                    case (FieldConstants.TASK_NUMBER14):
                    case (FieldConstants.TASK_NUMBER15):
                    case (FieldConstants.TASK_NUMBER16):
                    case (FieldConstants.TASK_NUMBER17):
                    case (FieldConstants.TASK_NUMBER18):
                    case (FieldConstants.TASK_NUMBER19):
                    case (FieldConstants.TASK_NUMBER20):
                        MPPFields.SetTaskPropertyValue(field, this, new MPPNumber(m_parentfile, value));

                        break;

                    case (FieldConstants.TASK_FLAG1):
                    case (FieldConstants.TASK_FLAG2):
                    case (FieldConstants.TASK_FLAG3):
                    case (FieldConstants.TASK_FLAG4):
                    case (FieldConstants.TASK_FLAG5):
                    case (FieldConstants.TASK_FLAG6):
                    case (FieldConstants.TASK_FLAG7):
                    case (FieldConstants.TASK_FLAG8):
                    case (FieldConstants.TASK_FLAG9):
                    case (FieldConstants.TASK_FLAG10):
                    case (FieldConstants.TASK_FLAG11):
                    case (FieldConstants.TASK_FLAG12):
                    case (FieldConstants.TASK_FLAG13):
                    case (FieldConstants.TASK_FLAG14):
                    case (FieldConstants.TASK_FLAG15):
                    case (FieldConstants.TASK_FLAG16):
                    case (FieldConstants.TASK_FLAG17):
                    case (FieldConstants.TASK_FLAG18):
                    case (FieldConstants.TASK_FLAG19):
                    case (FieldConstants.TASK_FLAG20):
                        MPPFields.SetTaskPropertyValue(field, this, new MPPBool(m_parentfile, value));
                        break;

                    case (FieldConstants.TASK_HYPERLINK):
                        // An unchanged value returns early. Clearing the hyperlink clears the
                        // address, the sub-address and the href.
                        if (value == Hyperlink) break;
                        Hyperlink = value;
                        if (string.IsNullOrEmpty(Hyperlink))
                        {
                            HyperlinkSubAddress = HyperlinkHref = HyperlinkAddress = string.Empty;
                            isHyperlinkHrefDangerous = false;
                            break;
                        }
                        // An address or href that is already set is kept; only empty ones are
                        // filled from the new value.
                        if (string.IsNullOrEmpty(this.HyperlinkAddress))
                            this.HyperlinkAddress = value;
                        if (string.IsNullOrEmpty(HyperlinkHref))
                        {
                            HyperlinkHref = value;
                            if (!string.IsNullOrEmpty(HyperlinkSubAddress))
                                HyperlinkHref += "#" + HyperlinkSubAddress;
                        }
                        break;

                    case (FieldConstants.TASK_HYPERLINK_ADDRESS):
                        // Clearing the address clears every other hyperlink part as well.
                        if (value == HyperlinkAddress) break;
                        HyperlinkAddress = value;
                        if (string.IsNullOrEmpty(HyperlinkAddress))
                        {
                            HyperlinkSubAddress = HyperlinkHref = Hyperlink = string.Empty;
                            isHyperlinkHrefDangerous = false;
                            break;
                        }
                        if (string.IsNullOrEmpty(this.Hyperlink))
                            this.Hyperlink = value;
                        if (string.IsNullOrEmpty(this.HyperlinkAddress))
                        {
                            HyperlinkHref = string.Empty;
                            if (HyperlinkSubAddress != String.Empty)
                                HyperlinkHref = "#" + HyperlinkSubAddress;
                        }
                        else
                        {
                            // The href is rebuilt from the address plus "#" and the sub-address
                            // whenever one is set.
                            HyperlinkHref = HyperlinkAddress;
                            if (HyperlinkSubAddress != String.Empty)
                                HyperlinkHref += "#" + HyperlinkSubAddress;
                        }
                        break;

                    case FieldConstants.TASK_HYPERLINK_SUB_ADDRESS:
                        // A new sub-address also becomes the display hyperlink when that is still
                        // empty.
                        if (value == HyperlinkSubAddress) break;
                        HyperlinkSubAddress = value;
                        if (string.IsNullOrEmpty(Hyperlink))
                            Hyperlink = value;
                        if (string.IsNullOrEmpty(HyperlinkHref))
                        {
                            // With no href yet, the href becomes just "#" plus the sub-address.
                            if (HyperlinkSubAddress != String.Empty)
                                HyperlinkHref = "#" + HyperlinkSubAddress;
                        }
                        else
                        {
                            // Otherwise the href is rebuilt from the address, so a stale
                            // sub-address suffix is replaced rather than appended twice.
                            HyperlinkHref = HyperlinkAddress;
                            if (HyperlinkSubAddress != String.Empty)
                                HyperlinkHref += "#" + HyperlinkSubAddress;
                        }
                        break;

                    case (FieldConstants.TASK_NOTES):
                        // MPPNote turns the value into both a rich text form and a plain text
                        // form, and both are stored.
                        var note = new MPPNote(value);
                        m_Notes = note.RTFText;
                        m_notestext = note.PlainText;
                        break;

                    case (FieldConstants.TASK_FIXED_COST):
                        var fixedcost = new MPPCost(m_parentfile, value);
                        m_FixedCost = fixedcost;
                        setFieldSuccess = true;
                        break;

                    case (FieldConstants.TASK_ACTUAL_FIXED_COST):
                        // The value is read as the total actual cost. For example, cost 500 with
                        // fixed cost 100 gives 400 non-fixed, and a value of 600 sets the fixed
                        // cost to 200.
                        var previous = m_Cost - m_FixedCost; // non-fixed costs

                        var actualFixedCost = new MPPCost(m_parentfile, value);
                        actualFixedCost -= previous;

                        m_FixedCost = actualFixedCost;
                        setFieldSuccess = true;
                        break;

                    case (FieldConstants.TASK_PERCENT_COMPLETE):
                        // An inactive task refuses progress edits with false.
                        if (Active != null && !Active.Bool)
                            return false;

                        setFieldSuccess = SetFieldPercentComplete(value);
                        break;

                    case (FieldConstants.TASK_PERCENT_PHYSICAL_COMPLETE):
                        if (Active != null && !Active.Bool)
                            return false;

                        // Physical percent complete is kept only on non-summary tasks and must
                        // parse and be in range; otherwise nothing is stored.
                        if (IsSummary)
                            return false;

                        var PPC = new MPPPercent(m_parentfile, value);
                        if (!PPC.correct || !PPC.inrange) break;
                        m_PhysicalPercentComplete = PPC;
                        setFieldSuccess = true;
                        break;

                    case (FieldConstants.TASK_EARNED_VALUE_METHOD):
                        if (IsSummary)
                            return false;

                        var evmethod = new MPPEarnedValueMethod(m_parentfile, value);
                        // A missing earned value method counts as null, so the first assignment of
                        // any method always counts as a change.
                        var oldEvm = m_EarnedValueMethod?.EarnedValueMethod;
                        var newEvm = evmethod.EarnedValueMethod;
                        if (oldEvm != newEvm)
                        {
                            m_EarnedValueMethod = evmethod;
                            setFieldSuccess = true;
                        }
                        break;

                    case (FieldConstants.TASK_BASELINE_COST):
                        MPPFields.SetTaskPropertyValue(field, this, new MPPCost(m_parentfile, value));
                        setFieldSuccess = true;
                        break;

                    case (FieldConstants.TASK_BASELINE_DURATION):
                    case (FieldConstants.TASK_BASELINE_ESTIMATED_DURATION):
                        // Baseline durations that fail to parse reject the edit. A stored value
                        // clears the baseline tooltip after the switch.
                        var duration_proper = new MPPDuration(m_parentfile, value);
                        if (!duration_proper.correct)
                            return false;

                        MPPFields.SetTaskPropertyValue(field, this, duration_proper);
                        resetBaselineTooltip = true;
                        break;

                    case (FieldConstants.TASK_BASELINE_START):
                    case (FieldConstants.TASK_BASELINE_FINISH):
                    case (FieldConstants.TASK_BASELINE_ESTIMATED_START):
                    case (FieldConstants.TASK_BASELINE_ESTIMATED_FINISH):
                        if (value == String.Empty || value.ToUpperInvariant() == "NA")
                            dateTime = DateTime.MinValue;
                        else
                        {
                            if (!ParseDate(value, out dateTime, Column.IsTaskFinishDate(field)))
                                break;
                        }

                        var date_base_value = new MPPDate(m_parentfile, dateTime);
                        MPPFields.SetTaskPropertyValue(field, this, date_base_value);
                        // Metrics are refreshed at once after a baseline date edit, even without
                        // setFieldSuccess.
                        SetMetrics(false, true);
                        break;

                    case (FieldConstants.TASK_BASELINE_WORK):
                        // Baseline work is stored without a validity check and without
                        // recalculation.
                        var workBaseline = new MPPWork(ParentFile, value);
                        m_BaselineWork = workBaseline;                        
                        break;

                    case (FieldConstants.TASK_WBS):
                        if (UniqueID == 0) return false;
                        // The root task refuses WBS edits; other tasks pass the value to
                        // SetWBSCode with true.
                        this.SetWBSCode(value, true);
                        break;

                    case (FieldConstants.TASK_DEADLINE):
                        if (value == String.Empty || value.ToUpperInvariant() == "NA")
                            dateTime = DateTime.MinValue;
                        else
                        {
                            if (!ParseDate(value, out dateTime, Column.IsTaskFinishDate(field)))
                                break;
                        }

                        // Lifted comparison: when there is no deadline object, any date, MinValue
                        // included, counts as different and is stored.
                        if (dateTime != m_Deadline?.Date)
                        {
                            var date_deadline = new MPPDate(m_parentfile, dateTime);
                            MPPFields.SetTaskPropertyValue(field, this, date_deadline);
                            SetMetrics(false, true);
                            setFieldSuccess = true;
                        }
                        break;

                    case (FieldConstants.TASK_SPLIT_START_SPLIT_DATE):
                        // The split start is kept in instance fields until the split finish
                        // arrives, so start must be set before finish. A failed parse leaves
                        // splitStart at its default, which makes the finish call do nothing.
                        splitStart = new DateTime();
                        splitFinish = new DateTime();
                        if (!DateTime.TryParse(value, out splitStart))
                            break;
                        break;

                    case (FieldConstants.TASK_SPLIT_FINISH_SPLIT_DATE):
                        // Without a split start nothing happens. A split finish that is already
                        // set is reused instead of parsing the value.
                        if (splitStart == new DateTime())
                            break;
                        if (splitFinish == new DateTime())
                            if (!DateTime.TryParse(value, out splitFinish))
                                break;

                        // AddSplit returns how far the split shifts the task; a zero result means
                        // no split was added.
                        var diff = AddSplit(splitStart, splitFinish);
                        setFieldSuccess = diff != TimeSpan.Zero;
                        if (setFieldSuccess)
                        {
                            ParentFile.UserActivityHistory.AddSplitTaskActivity(UniqueID);
                            // Fixed-duration tasks grow their duration by the split amount. After
                            // that, finish and duration are always recomputed.
                            if (IsFixedDuration)
                            {
                                m_Duration.Change(diff);
                            }
                            // refresh finish and duration, because split changes duration
                            SetFinish(false);
                            SetDuration();
                            // Manual tasks also refresh their relation mode, and the early finish
                            // is moved to the new finish.
                            if (IsManual)
                            {
                                SetRelMode();
                                m_EarlyFinish.Date = m_Finish.Date;
                            }
                        }
                        break;

                    case (FieldConstants.TASK_AGILE_IS_SPRINT):
                        // The sprint flag is stored without setFieldSuccess, so it never
                        // recalculates.
                        var newAgile = new MPPBool(m_parentfile, value);
                        if (Agile.Bool != newAgile.Bool)
                        {
                            Agile.Bool = newAgile.Bool;
                        }
                        break;

                    case (FieldConstants.TASK_AGILE_SPRINT_NAME):
                        // Titles are matched exactly with case-sensitive Equals. An unmatched
                        // title falls back to the first sprint. An empty sprint list throws, and
                        // the catch returns false.
                        Sprint currentSprint = ParentFile.Sprints[0]; // default sprint is unassigned sprint
                        for (int i = 0; i < ParentFile.Sprints.Count; i++)
                        {
                            if (ParentFile.Sprints[i].Title.Equals(value))
                            {
                                currentSprint = ParentFile.Sprints[i];
                                break;
                            }
                        }
                        // Only a real sprint change resets both column ordering ids to zero.
                        if (!Sprint.UniqueId.Equals(currentSprint.UniqueId))
                        {
                            Sprint = currentSprint;
                            SprintColumnOrderingId = 0;
                            NextAvailableSprintColumnOrderingId = 0;
                        }
                        break;

                    case (FieldConstants.TASK_KANBAN_BOARD_STATUS_NAME):
                        // Board columns are matched the same way, falling back to the first
                        // column.
                        BoardColumn currentBoardStatus = ParentFile.BoardColumns[0];
                        for (int i = 0; i < ParentFile.BoardColumns.Count; i++)
                        {
                            if (ParentFile.BoardColumns[i].Title.Equals(value))
                            {
                                currentBoardStatus = ParentFile.BoardColumns[i];
                                break;
                            }
                        }
                        if (!BoardStatus.UniqueId.Equals(currentBoardStatus.UniqueId))
                        {
                            BoardStatus = currentBoardStatus;
                            // Moving to the column with unique id 4 runs a full nested SetField
                            // for 100% complete. That inner call records its own undo action and
                            // recalculates, and an inactive task refuses it.
                            if (BoardStatus == ParentFile.BoardColumns.GetByUniqueId(4)) SetField(FieldConstants.TASK_PERCENT_COMPLETE, "100%", true);
                            BoardStatusColumnOrderingId = 0;
                            NextAvailableBoardStatusColumnOrderingId = 0;
                        }

                        break;

                    #region methods with SetTaskPropertyValue
                        
                    case (FieldConstants.TASK_CRITICAL):
                        // Critical passes the raw string to the property setter.
                        MPPFields.SetTaskPropertyValue(field, this, value);
                        break;
                                           
                    case (FieldConstants.TASK_PRIORITY):
                        // An unparseable priority leaves the current priority untouched, because
                        // the setter is called only on success.
                        int priority = m_Priority;
                        if (int.TryParse(value, out priority))
                            MPPFields.SetTaskPropertyValue(field, this, priority);
                        break;

                    #endregion

                    default:
                        // Only enterprise custom fields are handled here. Any other unknown field
                        // id changes nothing but still returns true.
                        if (MPPFields.IsECF(field))
                        {
                            var cusfield = (CustomField) m_parentfile.Task_Enterprise_Extra_Fields[field];
                            MPPField ecfvalue = null;
                            object valueToSet = null;
                            // Cost and number values use Decimal.TryParse with the current
                            // culture, and a failed parse stores nothing. Text is stored raw, and
                            // dates follow the same empty or "NA" rule as other date fields.
                            switch (cusfield.Type)
                            {
                                case CustomField.FieldType.Cost:
                                    decimal CusCost = new decimal();
                                    if (Decimal.TryParse(value, out CusCost))
                                        ecfvalue = new MPPCost(m_parentfile, CusCost);
                                    break;
                                case CustomField.FieldType.Date:
                                case CustomField.FieldType.Finish:
                                case CustomField.FieldType.Start:
                                    DateTime CusLocalDate;
                                    if (value == String.Empty || value.ToUpperInvariant() == "NA")
                                        CusLocalDate = DateTime.MinValue;
                                    else if (!ParseDate(value, out CusLocalDate,
										cusfield.Type == CustomField.FieldType.Finish))
                                        break;

                                    var newcusf_date = new MPPDate(m_parentfile, CusLocalDate);
                                    ecfvalue = newcusf_date;
                                    break;
                                case CustomField.FieldType.Duration:
                                    ecfvalue = new MPPDuration(m_parentfile, value);
                                    break;
                                case CustomField.FieldType.Flag:
                                    var newcusf_bool = new MPPBool(m_parentfile, value);
                                    ecfvalue = newcusf_bool;                                    
                                    break;
                                case CustomField.FieldType.Number:
                                    decimal cusNumber = new decimal();
                                    if (Decimal.TryParse(value, out cusNumber))
                                        ecfvalue = new MPPNumber(m_parentfile, cusNumber);
                                    break;
                                case CustomField.FieldType.Text:
                                    valueToSet = value;
                                    break;
                            }

                            // Parsed values are used only when they are both correct and in range;
                            // text skips this step.
                            if (ecfvalue != null)
                                if (ecfvalue.correct && ecfvalue.inrange)
                                    valueToSet = ecfvalue;

                            // The custom field's own range check runs last. The ECF list is
                            // created on first use, and an existing entry for the field is
                            // overwritten.
                            if (valueToSet != null && cusfield.InRange(valueToSet))
                            {
                                if (ECF == null)
                                    ECF = new SortedList();
                                if (ECF.ContainsKey(field))
                                    ECF[field] = valueToSet;
                                else
                                    ECF.Add(field, valueToSet);
                            }
                        } // if ECF
                        break;

                    case FieldConstants.TASK_COLLAPSE:
                        // Collapse uses the same strict true or false parse as the other flags.
                        if (!bool.TryParse(value, out bool collapsed)) break;
                        m_collapsed = collapsed;
                        break;

                    case FieldConstants.TASK_DELAY:
                        var oldValue = m_LevelingDelay;
                        // The delay is parsed before the guard, so a malformed value is created
                        // even for tasks that ignore it.
                        var newValue = new MPPDuration(ParentFile, value, true);

                        // Null, summary, manual and started tasks keep their leveling delay.
                        if (IsNull || IsSummary || IsManual || PercentComplete.Percent > 0)
                            break;

                        // A negative delay throws a localized FormatException. The catch below
                        // then rolls back the undo action and returns false.
                        if (newValue.correct && newValue.Duration < 0)
                            throw (new FormatException(ParentFile.Lang.ValueForKey(
                                "kDuration_ErrorMessage")));

                        m_LevelingDelay = newValue;
                        setFieldSuccess = true;
                        break;
                        
                    #region tasks with line shifting
                    case FieldConstants.TASK_ACTUAL_START:
                        // Actual and remaining values are delegated to their own setters, whose
                        // results decide recalculation.
                        setFieldSuccess = SetFieldActualStart(value);
                        break;

                    case FieldConstants.TASK_ACTUAL_FINISH:
                        setFieldSuccess = SetFieldActualFinish(value);
                        break;

                    case FieldConstants.TASK_ACTUAL_DURATION:
                        setFieldSuccess = SetFieldActualDuration(value);
                        break;

                    case FieldConstants.TASK_ACTUAL_WORK:
                        setFieldSuccess = SetFieldActualWork(value);
                        break;

                    case FieldConstants.TASK_REMAINING_DURATION:
                        setFieldSuccess = SetFieldRemainingDuration(value);
                        break;

                    case FieldConstants.TASK_REMAINING_WORK:
                        setFieldSuccess = SetFieldRemainingWork(value);
                        break;
                    #endregion
                }
                // With bools, & gives the same result as &&. Recalculation needs both a real
                // change and the caller's consent, which the Active case may have forced.
                if (setFieldSuccess & calculateProject)
                {
                    PDM.CalculateProject(ParentFile);
                }

                // WBS codes are rebuilt after the recalculation, and only after an outline move.
                if (calculateOutline) m_parentfile.UpdateWBSCode();

                if (resetBaselineTooltip) BaselineTooltipText = "";

                // A history entry is written only when the display text really changed and the
                // field is not NO_GROUP.
                if (m_parentfile.UserActivityHistory.Enable)
                {
                    string newStringValue = GetTaskFieldText(field, ParentFile.OptionsViewDate.Default, ParentFile.Lang);
                    if (oldStringValue != newStringValue && field != FieldConstants.NO_GROUP)
                        m_parentfile.UserActivityHistory.AddSetTaskFieldActivity(UniqueID, field, oldStringValue,
                            newStringValue);
                }

                // The elapsed time since date1 is reported for every field except NO_GROUP; a
                // missing parent file counts as not from HPP.
                if (field != FieldConstants.NO_GROUP)
				    Tracking.Track_Task_SetField(field, DateTime.Now - date1, ParentFile?.IsFromHPP ?? false);
                // Sent for every call that reaches this point, including ones that changed
                // nothing. It carries the old display text and the raw new value.
                AppInterop.OnTaskSetField(this, field, oldStringValue, value);
                return true;
            }

            catch (Exception)
            {
                // Only an action recorded by this call is undone, and never within a bulk
                // operation, where the recorded action stays in place.
                if (undoRegistered && !bulkOperationGuid.HasValue)
                {
                    try
                    {
                        // Any error from Undo is swallowed so the method can still return false.
                        m_parentfile.undoManager.Undo();
                    }
                    catch
                    {
                    }
                }

                return false;
            }
        }
    }
}
