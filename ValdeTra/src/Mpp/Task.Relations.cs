/*
 * Keeps a task's links to other objects: child tasks in the outline, one recurring-task record,
 * resource assignments and predecessor/successor relations. The add methods for assignments and
 * relations first search the existing list for an entry matching the other side, and create and
 * register a new entry only when none is found. Assignments are stored in up to three places: the
 * task, the parent file and, for resource-linked ones, the resource. Clone copies only identity
 * and parent, while CloneTask copies property values index by index through MPPFields. The
 * predicate methods check whether a link may be added or already exists, and
 * ChangeEarlyDatesForManual recomputes early dates and writes them into the start and finish
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValdeTra.Support.Collections;


namespace ValdeTra.Mpp
{
    public partial class Task : Support.Collections.ICloneable, IDisposable
    {
        public bool IsFixed => IsSubproject || IsSubprojectTask;

        /// <summary>
        /// The child's back-link is set before it joins the list. The child is not detached from
        /// any earlier parent's list here, so moving a child means calling removeChildTask on the
        /// old parent first.
        /// </summary>
        public void addChildTask(Task child)
        {
            child.m_parent = this;
            m_children.Add(child);
        }

        public void removeChildTask(Task child)
        {
            child.m_parent = null;
            m_children.Remove(child);
        }

        public void clearChildTasks()
        {
            // Unlike removeChildTask, this leaves each removed child's m_parent reference
            // unchanged.
            m_children.Clear();
        }

        internal RecurringTask addRecurringTask()
        {
            // A task holds at most one recurring record, so a second call throws instead of
            // replacing the first.
            if (m_recurring != null)
            {
                throw new MPXException(ParentFile.Lang.ValueForKeyNewLine("kException_Maximum"));
            }
            m_recurring = new RecurringTask(ParentFile);
            return m_recurring;
        }

        public ResourceAssignment addResourceAssignment()
        {
            ResourceAssignment assignment = new ResourceAssignment(ParentFile, this);
            // The new ID is one more than the largest assignment ID in the whole file, not just
            // this task. With no assignments it is 0 + 1 = 1, and with existing IDs 3 and 7 it is
            // 8.
            assignment.AssignmentUniqueID = ParentFile.AllResourceAssignments.Cast<ResourceAssignment>().Select(a => a.AssignmentUniqueID).DefaultIfEmpty(0).Max() + 1;
            m_assignments.Add(assignment);
            // The assignment is registered on both the task and the file, so the next call to this
            // method sees its ID.
            ParentFile.addResourceAssignment(assignment);

            return assignment;
        }

        public ResourceAssignment addResourceAssignment(Resource resource)
        {
            if (resource == null)
                return null;
            // This is a linear search by resource unique ID. Resetting assignment to null after
            // each mismatch makes an exhausted loop end with null, which triggers the creation
            // branch.
            var e = m_assignments.GetEnumerator();
            ResourceAssignment assignment = null;
            var uid = resource.UniqueID;
            while (e.MoveNext())
            {
                assignment = (ResourceAssignment)e.Current;
                var id = assignment.ResourceUniqueID;
                if (id == uid)
                {
                    break;
                }
                assignment = null;
            }
            if (assignment == null)
            {
                // A new assignment takes the task's work, start and finish, full units (100) and
                // the project calendar. It is then also registered on the resource.
                assignment = addResourceAssignment();
                assignment.ResourceID = resource.ID;
                assignment.ResourceUniqueID = uid;
                assignment.Work = Work;
                assignment.Units = new MPPPercent(ParentFile, 100.0);
                assignment.Calendar = ParentFile.GetProjectCalendar();
                assignment.Start = Start;
                assignment.Finish = Finish;
                resource.addResourceAssignment(assignment);
            }
            return assignment;
        }

        internal MPPRelation addPredecessor()
        {
            return addPredecessor(null, null);
        }

        public MPPRelation addPredecessor(Task task, MPPFile file)
        {
            if (Predecessors == null)
            {
                Predecessors = new MPPRelationList();
            }
            MPPRelation relation = null;
            if (task != null)
            {
                var referenceID = task.UniqueID;
                // Predecessors are matched on UniqueID, whereas addSuccessor matches on ID.
                var e = Predecessors.iterator();
                while (e.MoveNext())
                {
                    relation = (MPPRelation)e.Current;
                    if (relation.RelTask.UniqueID == referenceID)
                    {
                        break;
                    }
                    relation = null;
                }
            }
            if (relation == null)
            {
                // With a null task, as in the parameterless overload, a new relation without
                // RelTask is always appended, and the caller fills it in.
                relation = new MPPRelation(file);
                if (task != null)
                {
                    relation.RelTask = task;
                }
                Predecessors.add(relation);
            }
            // ParentTask is set on both found and newly created relations. addSuccessor does not
            // set it.
            relation.ParentTask = this;
            return relation;
        }

        internal MPPRelation addSuccessor()
        {
            return addSuccessor(null, null);
        }

        public MPPRelation addSuccessor(Task task, MPPFile file)
        {
            if (Successors == null)
            {
                Successors = new MPPRelationList();
            }
            MPPRelation relation = null;
            if (task != null)
            {
                // Successors are matched on the display ID, so two tasks sharing an ID would count
                // as the same successor.
                int referenceID = task.ID;
                var e = Successors.iterator();
                while (e.MoveNext())
                {
                    relation = (MPPRelation)e.Current;
                    if (relation.RelTask.ID == referenceID)
                    {
                        break;
                    }
                    relation = null;
                }
            }
            if (relation == null)
            {
                relation = new MPPRelation(file);
                if (task != null)
                {
                    relation.RelTask = task;
                }
                Successors.add(relation);
            }
            return relation;
        }

        internal int compareTo(Object o)
        {
            var id = ID;
            var compare = ((Task)o).ID;
            // Orders tasks by ascending ID. For example, IDs 3 and 5 give -1, and equal IDs give
            // 0.
            return (id < compare ? -1 : (id == compare ? 0 : 1));
        }

        public float GetTimephasedFloatValue(TaskTimephasedFields timephasedField, DateTime startDate, DateTime finishDate)
        {
            // Dispatches to the function registered for this field, which computes the value over
            // the given date range.
            return m_TimephasedFloatValues[timephasedField](this, startDate, finishDate);
        }

        /**
         * {@inheritDoc}
         */
        public object Clone()
        {
            // This is a shallow identity copy: only file, parent, UniqueID and ID are carried
            // over, and every other field keeps its default.
            var clone = new Task();
            clone.ParentFile = ParentFile;
            clone.ParentTask = ParentTask;
            clone.UniqueID = UniqueID;
            clone.ID = ID;
            return clone;
        }

        /**
         * Create an exact copy of this task.
         */
        public Task CloneTask()
        {
            var clone = new Task();
            clone.ParentFile = ParentFile;

            // Each property index below this count is read from this task and written to the clone
            // through MPPFields. ParentFile is assigned before the loop runs.
            var count = 1336;
            for (int index = 0; index < count; ++index)
            {
                var value = MPPFields.GetTaskPropertyValue(index, this);
                MPPFields.SetTaskPropertyValue(index, clone, value);
            }

            return clone;
        }

        public bool CanBePredecessorOf(Task task)
        {
            // You can't be the predecessor of yourself.
            if (ReferenceEquals(this, task))
                return false;

            // Can't be predecessor of a sibling.
            var commonTasks = new HashSet<int>();
            // Collects the IDs of every outline ancestor of the target. The check rejects the link
            // when this task's ID is among them, comparing by ID rather than by reference.
            for (var here = task.ParentTask; here != null; here = here.ParentTask)
                commonTasks.Add(here.ID);
            if (commonTasks.Contains(ID))
                return false;

            // Can't be predecessor if the relation already exists.
            var list = new MPPRelationList(m_parentfile, m_Predecessors.ToString() + ","
                                                       + task.ID.ToString(), null);
            // The target ID is appended to this task's predecessor text and reparsed. An unchanged
            // string is taken to mean the ID was already present.
            if (list.ToString() == m_Predecessors.ToString())
                return false;

            // All clear, allowed.
            return true;
        }

        public bool IsPredecessorOf(Task task)
        {
            // Requires task.Predecessors to exist, because addPredecessor creates it lazily.
            return task.Predecessors.Contains(this);
        }

        public bool CanBeSuccessorOf(Task task)
        {
            // You can't be the succeesor of yourself.
            if (ReferenceEquals(this, task))
                return false;

            // Can't be successor of a sibling.
            var commonTasks = new HashSet<int>();
            // This is the same ancestor-ID check as CanBePredecessorOf, with the roles unchanged.
            for (var here = task.ParentTask; here != null; here = here.ParentTask)
                commonTasks.Add(here.ID);
            if (commonTasks.Contains(ID))
                return false;

            // Can't be successor if the relation already exists.
            var list = new MPPRelationList(m_parentfile, m_Successors.ToString() + "," 
                                                       + task.ID.ToString(), null);
            // Uses the same reparse-and-compare test for an existing link, applied to this task's
            // successor text.
            if (list.ToString() == m_Successors.ToString())
                return false;

            // All clear, allowed.
            return true;
        }

        public bool IsSuccessorOf(Task task)
        {
            return task.Successors.Contains(this);
        }

        /**
         * Adjacent linked non-relocatable tasks can't respond to plan field changes.
         * Here we fix up or reset all the early plan dates to reflect changes the user
         * made to manual tasks. This could be within a linked set of manually-scheduled
         * tasks without an overall plan change, or this could be triggered by plan field
         * changes made to a manually-scheduled task.
         */
        void ChangeEarlyDatesForManual()
        {
            DateTime earlyStart = DateTime.MinValue, earlyFinish = DateTime.MinValue;
            var retry = false;
            var cycle = false;
            // Early dates are recomputed with no lower bound on start and the current early finish
            // as the reference.
            ComputeEarlyDatesPDM(out earlyStart,
                                 out earlyFinish,
                                 ref retry,
                                 out cycle,
                                 DateTime.MinValue,
                                 (DateTime)m_EarlyFinish,
                                 false);
            // A MinValue start means no date was computed, so the existing dates are left as they
            // are.
            if (earlyStart != DateTime.MinValue)
            {
                var start = m_Start;
                // The chained assignment writes the same computed date into the early-start value
                // and the start value.
                m_EarlyStart.Date = start.Date = earlyStart;
                var finish = m_Finish;
                m_EarlyFinish.Date = finish.Date = earlyFinish;
            }

            // This runs only when progress is non-zero and an actual start is recorded. The actual
            // start is then aligned with Start before the metrics are recomputed.
            if (PercentComplete != null
                && PercentComplete.Percent != 0
                && ActualStart != null
                && ActualStart.Date != DateTime.MinValue)
            {
                // These are consistency checks, which we fix.
                ActualStart.Date = Start.Date;
                SetMetrics(false, true);
            }
        }
    }
}
