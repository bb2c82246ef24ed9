/*
 * Decides which tasks a predecessor row may reference and checks typed values against them. The
 * constructor walks ParentTask upward from the current task and keeps every task of the open file
 * except the current task and its ancestors. The ID and name checks match against that list, and
 * the lag check hands the text to LagValidator, treating any exception as invalid.
 */
using ValdeTra.Mpp;
using ValdeTra.support.Validators;
using ProjectViewer_android.Classes.Grid.BaseGrid;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectViewer_android.Classes.Grid.PredecessorsGrid
{
    public class PredecessorsValidator
    {
        public List<ValdeTra.Mpp.Task> AvailableTasks { get; }

        public PredecessorsValidator(ValdeTra.Mpp.Task currentTask)
        {
            List<int> parentTaskIds = new List<int>() { currentTask.ID };
            ValdeTra.Mpp.Task? parentTask = currentTask.ParentTask;
            while (parentTask != null)
            {
                parentTaskIds.Add(parentTask.ID);
                parentTask = parentTask.ParentTask;
            }
            AvailableTasks = AppActivity.MPPFile.AllTasks.Cast<ValdeTra.Mpp.Task>().Where(task => !parentTaskIds.Contains(task.ID)).ToList();
        }

        /// <summary>
        /// Names are sorted, and duplicate names stay in the list.
        /// </summary>
        public List<string> GetValidTaskNamesOrderByName()
        {
            return AvailableTasks.OrderBy((task) => task.Name).Select((task) => task.Name).ToList();
        }

        /// <summary>
        /// Non-numeric or overflowing input makes Convert.ToInt32 throw, which returns false; for
        /// example "abc" is invalid, and so is the ID of an ancestor task.
        /// </summary>
        public bool IsIdValid(string input)
        {
            try
            {
                if (!AvailableTasks.Select(t => t.ID).Contains(Convert.ToInt32(input))) return false;
            }
            catch
            {
                return false;
            }

            return true;
        }

        public bool IsTypeValid(string value)
        {
            // Matching ignores case, so "ss", "Start-to-Start (SS)" and "(none)" are all accepted.
            return new List<String>() { "FS", "FF", "SF", "SS", "Finish-to-Start (FS)", "Start-to-Start (SS)", "Finish-to-Finish (FF)", "Start-to-Finish (SF)", "(None)" }.
                ConvertAll(s => s.ToLower()).Contains(value.ToLower());
        }

        public bool IsTaskNameValid(string value)
        {
            try
            {
                // A null value makes ToLower throw, and the catch turns that into false.
                if (!AvailableTasks.Select(t => t.Name.ToLower()).Contains(value.ToLower())) return false;
            }
            catch
            {
                return false;
            }

            return true;
        }

        public bool IsLagValid(string value)
        {
            try
            {
                new LagValidator(AppActivity.MPPFile).GetValidatedUserInput(value);
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
