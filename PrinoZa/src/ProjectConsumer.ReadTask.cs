using System;
using System.Collections.Generic;
using Object = System.Object;
using ValdeTra.Mpp;


namespace PrinoZa
{
	public partial class ProjectConsumer : SharepointConsumer
	{
		/// <summary>
		/// Returns the local parent task for a server parent id. A task whose parent is unknown or
		/// absent is placed directly under the project's summary task, so every task ends up with a
		/// parent.
		/// </summary>
		private Task TaskGetParent (Guid pid, Dictionary<Guid,Task> taskMap)
		{
			// The summary task is the fallback both when pid is Guid.Empty and when pid is not a
			// key in taskMap. The summary task must already be in taskMap, or the fallback lookup
			// throws KeyNotFoundException.
			return pid != Guid.Empty && taskMap.ContainsKey(pid) ? taskMap[pid] : taskMap[project.SummaryTaskId];
		}
		/// <summary>
		/// Overwrites every task field listed here from one published server row. Fields the row
		/// does not supply are reset to values built only from the file, so calling this on an
		/// existing task discards any local values in those fields. It reads task.ID, so the ID
		/// must be set before the call.
		/// </summary>
		void TaskGetData (Task task, PublishedTask mTaskRow)
		{
			/// <summary>
			/// Gets or sets whether the task is an active task. Inactive tasks are preserved and listed but are ignored
			/// in calculations.
			/// </summary>
			task.Active = new MPPBool (file, true);

			/// <summary>
			/// Gets or sets the actual cost of the task.
			/// </summary>
			task.ActualCost = new MPPCost (file, mTaskRow.ActualCost);

			/// <summary>
			/// Gets or sets the actual duration on the task.
			/// </summary>
			task.ActualDuration = new MPPDuration (file, mTaskRow.ActualDurationTimeSpan);

			/// <summary>
			/// Gets or sets the task's current actual finish date
			/// </summary>
			task.ActualFinish = new MPPDate (file, mTaskRow.ActualFinish);

			/// <summary>
			/// Gets or sets the task's actual starting date.
			/// </summary>
			task.ActualStart = new MPPDate (file, mTaskRow.ActualStart);

			/// <summary>
			/// Gets or sets the task's current actual work.
			/// </summary>
			task.ActualWork = new MPPWork (file, mTaskRow.ActualWorkTimeSpan);

			/// <summary>
			/// Gets or sets the actual cost of work performed.
			/// </summary>
			task.ACWP = new MPPCost (file); // Calculated field

			// The task sets up its own agile fields here, between the actual-value fields and the
			// baseline fields.
			task.InitAgileFields ();
			/// <summary>
			/// Gets or sets the baseline cost for the task.
			/// </summary>
			task.BaselineCost = new MPPCost (file, mTaskRow.BaselineCost);
			/// <summary>
			/// Gets or sets the task's first Baseline Cost field.
			/// </summary>
			task.Baseline1Cost = new MPPCost (file); // Not supported
			/// <summary>
			/// Gets or sets the task's second Baseline Cost field.
			/// </summary>
			task.Baseline2Cost = new MPPCost (file); // Not supported
			/// <summary>
			/// Gets or sets the task's third Baseline Cost field.
			/// </summary>
			task.Baseline3Cost = new MPPCost (file); // Not supported
			/// <summary>
			/// Gets or sets the task's fourth Baseline Cost field.
			/// </summary>
			task.Baseline4Cost = new MPPCost (file); // Not supported
			/// <summary>
			/// Gets or sets the task's fifth Baseline Cost field.
			/// </summary>
			task.Baseline5Cost = new MPPCost (file); // Not supported
			/// <summary>
			/// Gets or sets the task's sixth Baseline Cost field.
			/// </summary>
			task.Baseline6Cost = new MPPCost (file); // Not supported
			/// <summary>
			/// Gets or sets the task's seventh Baseline Cost field.
			/// </summary>
			task.Baseline7Cost = new MPPCost (file); // Not supported
			/// <summary>
			/// Gets or sets the task's eighth Baseline Cost field.
			/// </summary>
			task.Baseline8Cost = new MPPCost (file); // Not supported
			/// <summary>
			/// Gets or sets the task's ninth Baseline Cost field.
			/// </summary>
			task.Baseline9Cost = new MPPCost (file); // Not supported
			/// <summary>
			/// Gets or sets the task's tenth Baseline Cost field.
			/// </summary>
			task.Baseline10Cost = new MPPCost (file); // Not supported

			/// <summary>
			/// Gets or sets the baseline duration for the task.
			/// </summary>
			task.BaselineDuration = new MPPDuration (file, mTaskRow.BaselineDurationTimeSpan);
			/// <summary>
			/// Gets or sets the task's first Baseline Duration field.
			/// </summary>
			task.Baseline1Duration = new MPPDuration (file, 0, EDurationTypes.MPD_DAYS); // Not supported
			/// <summary>
			/// Gets or sets the task's second Baseline Duration field.
			/// </summary>
			task.Baseline2Duration = new MPPDuration (file, 0, EDurationTypes.MPD_DAYS); // Not supported
			/// <summary>
			/// Gets or sets the task's third Baseline Duration field.
			/// </summary>
			task.Baseline3Duration = new MPPDuration (file, 0, EDurationTypes.MPD_DAYS); // Not supported
			/// <summary>
			/// Gets or sets the task's fourth Baseline Duration field.
			/// </summary>
			task.Baseline4Duration = new MPPDuration (file, 0, EDurationTypes.MPD_DAYS); // Not supported
			/// <summary>
			/// Gets or sets the task's fifth Baseline Duration field.
			/// </summary>
			task.Baseline5Duration = new MPPDuration (file, 0, EDurationTypes.MPD_DAYS); // Not supported
			/// <summary>
			/// Gets or sets the task's sixth Baseline Duration field.
			/// </summary>
			task.Baseline6Duration = new MPPDuration (file, 0, EDurationTypes.MPD_DAYS); // Not supported
			/// <summary>
			/// Gets or sets the task's seventh Baseline Duration field.
			/// </summary>
			task.Baseline7Duration = new MPPDuration (file, 0, EDurationTypes.MPD_DAYS); // Not supported
			/// <summary>
			/// Gets or sets the task's eighth Baseline Duration field.
			/// </summary>
			task.Baseline8Duration = new MPPDuration (file, 0, EDurationTypes.MPD_DAYS); // Not supported
			/// <summary>
			/// Gets or sets the task's ninth Baseline Duration field.
			/// </summary>
			task.Baseline9Duration = new MPPDuration (file, 0, EDurationTypes.MPD_DAYS); // Not supported
			/// <summary>
			/// Gets or sets the task's tenth Baseline Duration field.
			/// </summary>
			task.Baseline10Duration = new MPPDuration (file, 0, EDurationTypes.MPD_DAYS); // Not supported

			/// <summary>
			/// Gets or sets the baseline task finishing date.
			/// </summary>
			task.BaselineFinish = new MPPDate (file, mTaskRow.BaselineFinish);
			/// <summary>
			/// Gets or sets the task's first Baseline Finish field.
			/// </summary>
			task.Baseline1Finish = new MPPDate (file, DateTime.MinValue); // Not suported
			/// <summary>
			/// Gets or sets the task's second Baseline Finish field.
			/// </summary>
			task.Baseline2Finish = new MPPDate (file, DateTime.MinValue); // Not suported
			/// <summary>
			/// Gets or sets the task's third Baseline Finish field.
			/// </summary>
			task.Baseline3Finish = new MPPDate (file, DateTime.MinValue); // Not suported
			/// <summary>
			/// Gets or sets the task's fourth Baseline Finish field.
			/// </summary>
			task.Baseline4Finish = new MPPDate (file, DateTime.MinValue); // Not suported
			/// <summary>
			/// Gets or sets the task's fifth Baseline Finish field.
			/// </summary>
			task.Baseline5Finish = new MPPDate (file, DateTime.MinValue); // Not suported
			/// <summary>
			/// Gets or sets the task's sixth Baseline Finish field.
			/// </summary>
			task.Baseline6Finish = new MPPDate (file, DateTime.MinValue); // Not suported
			/// <summary>
			/// Gets or sets the task's seventh Baseline Finish field.
			/// </summary>
			task.Baseline7Finish = new MPPDate (file, DateTime.MinValue); // Not suported
			/// <summary>
			/// Gets or sets the task's eighth Baseline Finish field.
			/// </summary>
			task.Baseline8Finish = new MPPDate (file, DateTime.MinValue); // Not suported
			/// <summary>
			/// Gets or sets the task's ninth Baseline Finish field.
			/// </summary>
			task.Baseline9Finish = new MPPDate (file, DateTime.MinValue); // Not suported
			/// <summary>
			/// Gets or sets the task's tenth Baseline Finish field.
			/// </summary>
			task.Baseline10Finish = new MPPDate (file, DateTime.MinValue); // Not suported

			/// <summary>
			/// Gets or sets the task's baseline start field.
			/// </summary>
			task.BaselineStart = new MPPDate (file, mTaskRow.BaselineStart);
			/// <summary>
			/// Gets or sets the task's first Baseline Start field.
			/// </summary>
			task.Baseline1Start = new MPPDate (file, DateTime.MinValue); // Not supported
			/// <summary>
			/// Gets or sets the task's second Baseline Start field.
			/// </summary>
			task.Baseline2Start = new MPPDate (file, DateTime.MinValue); // Not supported
			/// <summary>
			/// Gets or sets the task's third Baseline Start field.
			/// </summary>
			task.Baseline3Start = new MPPDate (file, DateTime.MinValue); // Not supported
			/// <summary>
			/// Gets or sets the task's fourth Baseline Start field.
			/// </summary>
			task.Baseline4Start = new MPPDate (file, DateTime.MinValue); // Not supported
			/// <summary>
			/// Gets or sets the task's fifth Baseline Start field.
			/// </summary>
			task.Baseline5Start = new MPPDate (file, DateTime.MinValue); // Not supported
			/// <summary>
			/// Gets or sets the task's sixth Baseline Start field.
			/// </summary>
			task.Baseline6Start = new MPPDate (file, DateTime.MinValue); // Not supported
			/// <summary>
			/// Gets or sets the task's seventh Baseline Start field.
			/// </summary>
			task.Baseline7Start = new MPPDate (file, DateTime.MinValue); // Not supported
			/// <summary>
			/// Gets or sets the task's eighth Baseline Start field.
			/// </summary>
			task.Baseline8Start = new MPPDate (file, DateTime.MinValue); // Not supported
			/// <summary>
			/// Gets or sets the task's ninth Baseline Start field.
			/// </summary>
			task.Baseline9Start = new MPPDate (file, DateTime.MinValue); // Not supported
			/// <summary>
			/// Gets or sets the task's tenth Baseline Start field.
			/// </summary>
			task.Baseline10Start = new MPPDate (file, DateTime.MinValue); // Not supported

			/// <summary>
			/// Gets or sets the task's baseline work field.
			/// </summary>
			task.BaselineWork = new MPPWork (file, mTaskRow.BaselineWorkTimeSpan);
			/// <summary>
			/// Gets or sets the task's first baseline work field.
			/// </summary>
			task.Baseline1Work = new MPPWork (file); // Not supported
			/// <summary>
			/// Gets or sets the task's second baseline work field.
			/// </summary>
			task.Baseline2Work = new MPPWork (file); // Not supported
			/// <summary>
			/// Gets or sets the task's third baseline work field.
			/// </summary>
			task.Baseline3Work = new MPPWork (file); // Not supported
			/// <summary>
			/// GEts or sets the task's fourth baseline work field.
			/// </summary>
			task.Baseline4Work = new MPPWork (file); // Not supported
			/// <summary>
			/// Gets or sets the task's fifth baseline work field.
			/// </summary>
			task.Baseline5Work = new MPPWork (file); // Not supported
			/// <summary>
			/// Gets or sets the task's sixth baseline work field.
			/// </summary>
			task.Baseline6Work = new MPPWork (file); // Not supported
			/// <summary>
			/// Gets or sets the task's seventh baseline work field.
			/// </summary>
			task.Baseline7Work = new MPPWork (file); // Not supported
			/// <summary>
			/// Gets or sets the task's eighth baseline work field.
			/// </summary>
			task.Baseline8Work = new MPPWork (file); // Not supported
			/// <summary>
			/// Gets or sets the task's ninth baseline work field.
			/// </summary>
			task.Baseline9Work = new MPPWork (file); // Not supported
			/// <summary>
			/// Gets or sets the task's tenth baseline work field.
			/// </summary>
			task.Baseline10Work = new MPPWork (file); // Not supported

			// The booking type is always set to the default value, and the server row is not read
			// for it.
			task.BookingType = new MPPBookingType (file, MPPBookingTypeEnum.eDefaultBookingType); // keep same as resource default for now

			/// <summary>
			/// This method is used to determine wherther an actual as-started task has completed - false = created but not finished, true = completed
			/// </summary>
			task.Confirmed = new MPPBool (file, false);

			/// <summary>
			/// Gets and sets the date used for the constraint.  Static value for start date, but is calculated based upon various elements within Project.
			/// </summary>
			task.ConstraintDate = new MPPDate (file, mTaskRow.ConstraintStartEnd);

			/// <summary>
			/// Gets or sets the fields constraint type
			/// </summary>
			task.ConstraintType = new MPPConstraintType (file, (int)mTaskRow.ConstraintType - 1); //1 based enums in c#

			/// <summary>
			/// Gets or sets the persons name assigned to do the work on the task
			/// </summary>
			task.Contact = mTaskRow.Contact;

			/// <summary>
			/// Gets or sets the scheduled cost of the task.
			/// </summary>
			task.Cost = new MPPCost (file, mTaskRow.Cost);

			/// <summary>
			/// Gets or sets the task's first field Cost field.
			/// </summary>
			task.Cost1 = new MPPCost (file); // Not supported
			/// <summary>
			/// Gets or sets the task's second field Cost field.
			/// </summary>
			task.Cost2 = new MPPCost (file); // Not supported
			/// <summary>
			/// Gets or sets the task's third field Cost field.
			/// </summary>
			task.Cost3 = new MPPCost (file); // Not supported
			/// <summary>
			/// Gets or sets the task's fourth field Cost field.
			/// </summary>
			task.Cost4 = new MPPCost (file); // Not supported
			/// <summary>
			/// Gets or sets the task's fifth field Cost field.
			/// </summary>
			task.Cost5 = new MPPCost (file); // Not supported
			/// <summary>
			/// Gets or sets the task's sixth field Cost field.
			/// </summary>
			task.Cost6 = new MPPCost (file); // Not supported
			/// <summary>
			/// Gets or sets the task's seventh field Cost field.
			/// </summary>
			task.Cost7 = new MPPCost (file); // Not supported
			/// <summary>
			/// Gets or sets the task's eighth field Cost field.
			/// </summary>
			task.Cost8 = new MPPCost (file); // Not supported
			/// <summary>
			/// Gets or sets the task's ninth field Cost field.
			/// </summary>
			task.Cost9 = new MPPCost (file); // Not supported
			/// <summary>
			/// Gets or sets the task's tenth field Cost field.
			/// </summary>
			task.Cost10 = new MPPCost (file); // Not supported

			// The creation date comes from the server row rather than the time of this load.
			task.Created = new MPPDate (file, mTaskRow.Created);

			/// <summary>
			/// Gets or sets whether the task is considered to be on the critical path of the project.
			/// </summary>
			task.Critical = new MPPBool (file, mTaskRow.IsCritical);

			/// <summary>
			/// Gets or sets the task's first Date field.
			/// </summary>
			task.Date1 = new MPPDate (file); // Not supported
			/// <summary>
			/// Gets or sets the task's second Date field.
			/// </summary>
			task.Date2 = new MPPDate (file); // Not supported
			/// <summary>
			/// Gets or sets the task's third Date field.
			/// </summary>
			task.Date3 = new MPPDate (file); // Not supported
			/// <summary>
			/// Gets or sets the task's fourth Date field.
			/// </summary>
			task.Date4 = new MPPDate (file); // Not supported
			/// <summary>
			/// Gets or sets the task's fifth Date field.
			/// </summary>
			task.Date5 = new MPPDate (file); // Not supported
			/// <summary>
			/// Gets or sets the task's sixth Date field.
			/// </summary>
			task.Date6 = new MPPDate (file); // Not supported
			/// <summary>
			/// Gets or sets the task's seventh Date field.
			/// </summary>
			task.Date7 = new MPPDate (file); // Not supported
			/// <summary>
			/// Gets or sets the task's eighth Date field.
			/// </summary>
			task.Date8 = new MPPDate (file); // Not supported
			/// <summary>
			/// Gets or sets the task's ninth Date field.
			/// </summary>
			task.Date9 = new MPPDate (file); // Not supported
			/// <summary>
			/// Gets or sets the task's tenth Date field.
			/// </summary>
			task.Date10 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the deadline for the task.
			/// </summary>
			task.Deadline = new MPPDate (file, mTaskRow.Deadline);

			/// <summary>
			/// Gets or sets whether the durtion of the task is estimated or not
			/// </summary>
			task.Estimated = new MPPBool (file, false);

			/// <summary>
			/// Gets or sets the scheduled duration of the task.
			/// </summary>
			task.Duration = new MPPDuration (file, mTaskRow.DurationTimeSpan);

			/// <summary>
			/// Gets or sets the task's first Duration field.
			/// </summary>
			task.Duration1 = new MPPDuration (file, 0, file.Options.Schedule.DurationTypeUnits); // Not supported
																								 /// <summary>
																								 /// Gets or sets the task's second Duration field.
																								 /// </summary>
			task.Duration2 = new MPPDuration (file, 0, file.Options.Schedule.DurationTypeUnits); // Not supported
																								 /// <summary>
																								 /// Gets or sets the task's third Duration field.
																								 /// </summary>
			task.Duration3 = new MPPDuration (file, 0, file.Options.Schedule.DurationTypeUnits); // Not supported
																								 /// <summary>
																								 /// Gets or sets the task's fourth Duration field.
																								 /// </summary>
			task.Duration4 = new MPPDuration (file, 0, file.Options.Schedule.DurationTypeUnits); // Not supported
																								 /// <summary>
																								 /// Gets or sets the task's fifth Duration field.
																								 /// </summary>
			task.Duration5 = new MPPDuration (file, 0, file.Options.Schedule.DurationTypeUnits); // Not supported
																								 /// <summary>
																								 /// Gets or sets the task's sixth Duration field.
																								 /// </summary>
			task.Duration6 = new MPPDuration (file, 0, file.Options.Schedule.DurationTypeUnits); // Not supported
																								 /// <summary>
																								 /// Gets or sets the task's seventh Duration field.
																								 /// </summary>
			task.Duration7 = new MPPDuration (file, 0, file.Options.Schedule.DurationTypeUnits); // Not supported
																								 /// <summary>
																								 /// Gets or sets the task's eighth Duration field.
																								 /// </summary>
			task.Duration8 = new MPPDuration (file, 0, file.Options.Schedule.DurationTypeUnits); // Not supported
																								 /// <summary>
																								 /// Gets or sets the task's ninth Duration field.
																								 /// </summary>
			task.Duration9 = new MPPDuration (file, 0, file.Options.Schedule.DurationTypeUnits); // Not supported
																								 /// <summary>
																								 /// Gets or sets the task's tenth Duration field.
																								 /// </summary>
			task.Duration10 = new MPPDuration (file, 0, file.Options.Schedule.DurationTypeUnits); // Not supported

			// The early finish comes from the server's earliest finish value.
			task.EarlyFinish = new MPPDate (file, mTaskRow.EarliestFinish);

			// The early start comes from the server's earliest start value.
			task.EarlyStart = new MPPDate (file, mTaskRow.EarliestStart);

			/// <summary>
			/// Gets or sets the EVT for the task.
			/// </summary>
			task.EarnedValueMethod = new MPPEarnedValueMethod (file, 0); // Not supported

			/// <summary>
			/// Gets or sets whether the task is effort driven
			/// </summary>
			task.EffortDriven = new MPPBool (file, mTaskRow.IsEffortDriven);

			/// <summary>
			/// Gets or sets the scheduled finished date of the task.
			/// </summary>
			task.Finish = new MPPDate (file, mTaskRow.Finish);

			// The scheduled finish takes the same server value as Finish, so the two fields agree
			// right after a load.
			task.ScheduledFinish = new MPPDate (file, mTaskRow.Finish);

			// The finish slack is taken from the server as a TimeSpan and wrapped as a duration.
			task.FinishSlack = new MPPDuration (file, mTaskRow.FinishSlackTimeSpan);

			/// <summary>
			/// Gets or sets the task's first Finish field.
			/// </summary>
			task.Finish1 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the task's second Finish field.
			/// </summary>
			task.Finish2 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the task's third Finish field.
			/// </summary>
			task.Finish3 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the task's fourth Finish field.
			/// </summary>
			task.Finish4 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the task's fifth Finish field.
			/// </summary>
			task.Finish5 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the task's sixth Finish field.
			/// </summary>
			task.Finish6 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the task's seventh Finish field.
			/// </summary>
			task.Finish7 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the task's eighth Finish field.
			/// </summary>
			task.Finish8 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the task's ninth Finish field.
			/// </summary>
			task.Finish9 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the task's tenth Finish field.
			/// </summary>
			task.Finish10 = new MPPDate (file); // Not supported

			// The fixed cost is explicitly converted to decimal before it is wrapped, while the
			// other server costs are passed to MPPCost as they are.
			task.FixedCost = new MPPCost (file, (decimal)mTaskRow.FixedCost);

			/// <summary>
			/// Gets or sets the first Flag field for the task.
			/// </summary>
			task.Flag1 = new MPPBool (file, false); // Not supported

			/// <summary>
			/// Gets or sets the second Flag field for the task.
			/// </summary>
			task.Flag2 = new MPPBool (file, false); // Not supported

			/// <summary>
			/// Gets or sets the third Flag field for the task.
			/// </summary>
			task.Flag3 = new MPPBool (file, false); // Not supported

			/// <summary>
			/// Gets or sets the fourth Flag field for the task.
			/// </summary>
			task.Flag4 = new MPPBool (file, false); // Not supported

			/// <summary>
			/// Gets or sets the fifth Flag field for the task.
			/// </summary>
			task.Flag5 = new MPPBool (file, false); // Not supported

			/// <summary>
			/// Gets or sets the sixth Flag field for the task.
			/// </summary>
			task.Flag6 = new MPPBool (file, false); // Not supported

			/// <summary>
			/// Gets or sets the seventh Flag field for the task.
			/// </summary>
			task.Flag7 = new MPPBool (file, false); // Not supported

			/// <summary>
			/// Gets or sets the eighth Flag field for the task.
			/// </summary>
			task.Flag8 = new MPPBool (file, false); // Not supported

			/// <summary>
			/// Gets or sets the ninth Flag field for the task.
			/// </summary>
			task.Flag9 = new MPPBool (file, false); // Not supported

			/// <summary>
			/// Gets or sets the tenth Flag field for the task.
			/// </summary>
			task.Flag10 = new MPPBool (file, false); // Not supported

			/// <summary>
			/// Gets or sets the 11th Flag field for the task.
			/// </summary>
			task.Flag11 = new MPPBool (file, false);

			/// <summary>
			/// Gets or sets the 12th Flag field for the task.
			/// </summary>
			task.Flag12 = new MPPBool (file, false);

			/// <summary>
			/// Gets or sets the 13th Flag field for the task.
			/// </summary>
			task.Flag13 = new MPPBool (file, false);

			/// <summary>
			/// Gets or sets the 14th Flag field for the task.
			/// </summary>
			task.Flag14 = new MPPBool (file, false);

			/// <summary>
			/// Gets or sets the 15th Flag field for the task.
			/// </summary>
			task.Flag15 = new MPPBool (file, false);

			/// <summary>
			/// Gets or sets the 16th Flag field for the task.
			/// </summary>
			task.Flag16 = new MPPBool (file, false);

			/// <summary>
			/// Gets or sets the 17th Flag field for the task.
			/// </summary>
			task.Flag17 = new MPPBool (file, false);

			/// <summary>
			/// Gets or sets the 18th Flag field for the task.
			/// </summary>
			task.Flag18 = new MPPBool (file, false);

			/// <summary>
			/// Gets or sets the 19th Flag field for the task.
			/// </summary>
			task.Flag19 = new MPPBool (file, false);

			/// <summary>
			/// Gets or sets the 20th Flag field for the task.
			/// </summary>
			task.Flag20 = new MPPBool (file, false);

			// The free slack is taken from the server as a TimeSpan and wrapped as a duration.
			task.FreeSlack = new MPPDuration (file, mTaskRow.FreeSlackTimeSpan);

			/// <summary>
			/// Gets or sets whether the task is group by summary pr not
			/// </summary>
			task.GroupBySummary = new MPPBool (file, false); // Not supported

			/// <summary>
			/// Gets or sets the task to be hidden or not.
			/// </summary>
			task.HideBar = new MPPBool (file, false); // Not supported

			/// <summary>
			/// Gets or sets the hyperlink text for the task.
			/// </summary>
			task.Hyperlink = "";

			/// <summary>
			/// Gets or sets the hyperlink address for the task.
			/// </summary>
			task.HyperlinkAddress = "";

			/// <summary>
			/// Gets or sets the hyperlink subaddress for the task.
			/// </summary>
			task.HyperlinkSubAddress = "";

			/// <summary>
			/// Gets or sets the full hyperlink for the task (address + subaddress)
			/// </summary>
			task.HyperlinkHref = task.HyperlinkSubAddress == "" ? task.HyperlinkAddress : task.HyperlinkAddress + "#" + task.HyperlinkSubAddress;

			// This is always false, and the server row is not read for it.
			task.IgnoreResourceCalendar = new MPPBool (file, false);

			// The late finish comes from the server's latest finish value.
			task.LateFinish = new MPPDate (file, mTaskRow.LatestFinish);

			// The late start comes from the server's latest start value.
			task.LateStart = new MPPDate (file, mTaskRow.LatestStart);

			// The server's flag for whether leveling adjusts assignments maps to LevelAssignments.
			task.LevelAssignments = new MPPBool (file, mTaskRow.LevelingAdjustsAssignments);

			// Whether leveling may split this task comes straight from the server flag.
			task.LevelingCanSplit = new MPPBool (file, mTaskRow.LevelingCanSplit);

			// The leveling delay is taken from the server as a TimeSpan.
			task.LevelingDelay = new MPPDuration (file, mTaskRow.LevelingDelayTimeSpan);

			// Linked fields are always reported as false.
			task.LinkedFields = new MPPBool (file, false); // Not supported in 2016

			// The marked flag comes from the server's IsMarked value.
			task.Marked = new MPPBool (file, mTaskRow.IsMarked);

			// The milestone flag comes from the server's IsMilestone value.
			task.Milestone = new MPPBool (file, mTaskRow.IsMilestone);

			// The task name is copied from the server unchanged.
			task.Name = mTaskRow.Name;

			// The plain-text notes come from the server and also feed the RTF notes below.
			task.NotesText = mTaskRow.Notes;
			// The RTF notes are built from NotesText, so NotesText must be assigned first.
			// Reversing the two lines would build the RTF from the previous task's text.
			task.Notes = file.GetNotesRTF (task.NotesText);

			/// <summary>
			/// Gets or sets the first Number field for the task.
			/// </summary>
			task.Number1 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the second Number field for the task.
			/// </summary>
			task.Number2 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the third Number field for the task.
			/// </summary>
			task.Number3 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the fourth Number field for the task.
			/// </summary>
			task.Number4 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the fifth Number field for the task.
			/// </summary>
			task.Number5 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the sixth Number field for the task.
			/// </summary>
			task.Number6 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the seventh Number field for the task.
			/// </summary>
			task.Number7 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the eighth Number field for the task.
			/// </summary>
			task.Number8 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the ninth Number field for the task.
			/// </summary>
			task.Number9 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the tenth Number field for the task.
			/// </summary>
			task.Number10 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the 11th Number field for the task.
			/// </summary>
			task.Number11 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the 12th Number field for the task.
			/// </summary>
			task.Number12 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the 13th Number field for the task.
			/// </summary>
			task.Number13 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the 14th Number field for the task.
			/// </summary>
			task.Number14 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the 15th Number field for the task.
			/// </summary>
			task.Number15 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the 16th Number field for the task.
			/// </summary>
			task.Number16 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the 17th Number field for the task.
			/// </summary>
			task.Number17 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the 18th Number field for the task.
			/// </summary>
			task.Number18 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the 19th Number field for the task.
			/// </summary>
			task.Number19 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the 20th Number field for the task.
			/// </summary>
			task.Number20 = new MPPNumber (file); // Not supported in 2016

			/// <summary>
			/// Gets or sets the task's first outline code field.
			/// </summary>
			task.OutlineCode1 = null; // Not supported

			/// <summary>
			/// Gets or sets the task's second outline code field.
			/// </summary>
			task.OutlineCode2 = null; // Not supported

			/// <summary>
			/// Gets or sets the task's third outline code field.
			/// </summary>
			task.OutlineCode3 = null; // Not supported

			/// <summary>
			/// Gets or sets the task's fourth outline code field.
			/// </summary>
			task.OutlineCode4 = null; // Not supported

			/// <summary>
			/// Gets or sets the task's fifth outline code field.
			/// </summary>
			task.OutlineCode5 = null; // Not supported

			/// <summary>
			/// Gets or sets the task's sixth outline code field.
			/// </summary>
			task.OutlineCode6 = null; // Not supported

			/// <summary>
			/// Gets or sets the task's seventh outline code field.
			/// </summary>
			task.OutlineCode7 = null; // Not supported

			/// <summary>
			/// Gets or sets the task's eighth outline code field.
			/// </summary>
			task.OutlineCode8 = null; // Not supported

			/// <summary>
			/// Gets or sets the task's ninth outline code field.
			/// </summary>
			task.OutlineCode9 = null; // Not supported

			/// <summary>
			/// Gets or sets the task's tenth outline code field.
			/// </summary>
			task.OutlineCode10 = null; // Not supported

			// The task with ID 0 is always forced to outline level 0, whatever level the server
			// reports. Every other task takes the server's outline level. task.ID must
			// be assigned before this method runs, or a real task with a default ID of 0 would be
			// flattened to level 0.
			task.OutlineLevel = task.ID == 0 ? 0 : mTaskRow.OutlineLevel;

			// This is copied after the ID 0 override, so the original level and the current level
			// start out equal for every task, including task 0.
			task.OutlineLevelOriginal = task.OutlineLevel;

			// The overallocation flag comes from the server's IsOverAllocated value.
			task.Overallocated = new MPPBool (file, mTaskRow.IsOverAllocated);
			// The outline number is the server's outline position string, copied as it is, so it
			// is not rebuilt from OutlineLevel.
			task.OutlineNumber = mTaskRow.OutlinePosition;

			// The percent complete comes from the server's PercentComplete value.
			task.PercentComplete = new MPPPercent (file, mTaskRow.PercentComplete);

			// The percent of work complete comes from the server's PercentWorkComplete value.
			task.PercentWorkComplete = new MPPPercent (file, mTaskRow.PercentWorkComplete);

			// The physical percent complete is read from the server's PercentPhysicalWorkComplete
			// value.
			task.PhysicalPercentComplete = new MPPPercent (file, mTaskRow.PercentPhysicalWorkComplete);

			// A new empty relation list replaces any existing links. UniqueIDPredecessors and
			// WBSPredecessors are assigned from this property further down, so this line must stay
			// above them. Links must be added after this method returns.
			task.Predecessors = new MPPRelationList (); // Not supported

			// The priority is copied directly, with no wrapper object.
			task.Priority = mTaskRow.Priority;

			// The project name is always set to an empty string.
			task.Project = ""; // Not supported in 2007 and later

			// The recurring flag comes from the server's IsRecurring value.
			task.Recurring = new MPPBool (file, mTaskRow.IsRecurring);

			// The regular work is taken from the server as a TimeSpan.
			task.RegularWork = new MPPWork (file, mTaskRow.RegularWorkTimeSpan);

			// The remaining cost comes from the server's RemainingCost value.
			task.RemainingCost = new MPPCost (file, mTaskRow.RemainingCost);

			// The remaining duration is taken from the server as a TimeSpan.
			task.RemainingDuration = new MPPDuration (file, mTaskRow.RemainingDurationTimeSpan);

			// The remaining work is taken from the server as a TimeSpan.
			task.RemainingWork = new MPPWork (file, mTaskRow.RemainingWorkTimeSpan);

			/// <summary>
			/// Gets or sets if response is pending for the task.
			/// </summary>
			task.ResponsePending = new MPPBool (file, false); // Not supported in 2007 and later

			/// <summary>
			/// Gets or sets the resume date for the task - used when task has a Stop date.
			/// </summary>
			task.Resume = new MPPDate (file, mTaskRow.Resume);

			// The rollup flag comes from the server's IsRolledUp value.
			task.Rollup = new MPPBool (file, mTaskRow.IsRolledUp);

			/// <summary>
			/// Gets or sets the schedule starting date of the task.
			/// </summary>
			task.Start = new MPPDate (file, mTaskRow.Start);

			// The scheduled start takes the same server value as Start, so the two fields agree
			// right after a load.
			task.ScheduledStart = new MPPDate (file, mTaskRow.Start);

			// The start slack is taken from the server as a TimeSpan and wrapped as a duration.
			task.StartSlack = new MPPDuration (file, mTaskRow.StartSlackTimeSpan);

			/// <summary>
			/// Gets or sets the task's first Start field.
			/// </summary>
			task.Start1 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the task's second Start field.
			/// </summary>
			task.Start2 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the task's third Start field.
			/// </summary>
			task.Start3 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the task's fourth Start field.
			/// </summary>
			task.Start4 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the task's fifth Start field.
			/// </summary>
			task.Start5 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the task's sixth Start field.
			/// </summary>
			task.Start6 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the task's seventh Start field.
			/// </summary>
			task.Start7 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the task's eighth Start field.
			/// </summary>
			task.Start8 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the task's ninth Start field.
			/// </summary>
			task.Start9 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the task's tenth Start field.
			/// </summary>
			task.Start10 = new MPPDate (file); // Not supported

			/// <summary>
			/// Gets or sets the stop date field.
			/// </summary>
			task.Stop = new MPPDate (file, mTaskRow.Stop);

			/// <summary>
			/// Gets or sets the filename of the inserted subproject.
			/// </summary>
			task.SubprojectFile = ""; // Not supported in 2007 and later

			/// <summary>
			/// Gets or sets the successors for this task.
			/// </summary>
			task.Successors = new MPPRelationList (); // Not supported

			/// <summary>
			/// Gets or sets whether the task is a summary task.
			/// </summary>
			task.Summary = new MPPBool (file, mTaskRow.IsSummary);

			/// <summary>
			/// Gets or sets the task's Scheduling mode
			/// </summary>
			task.TaskMode = new MPPTaskMode (file, mTaskRow.IsManual ? MPPTaskModeEnum.MPP_MANUAL : MPPTaskModeEnum.MPP_AUTO);

			// The team status pending flag is always false for tasks loaded from the server.
			task.TeamStatusPending = new MPPBool (file, false); // Not supported in 2007 and later

			/// <summary>
			/// Gets or sets the task's first Text field.
			/// </summary>
			task.Text1 = ""; // Not supported in 2016

			/// <summary>
			/// Gets or sets the task's second Text field.
			/// </summary>
			task.Text2 = ""; // Not supported in 2016

			/// <summary>
			/// Gets or sets the task's third Text field.
			/// </summary>
			task.Text3 = ""; // Not supported in 2016

			/// <summary>
			/// Gets or sets the task's fourth Text field.
			/// </summary>
			task.Text4 = ""; // Not supported in 2016

			/// <summary>
			/// Gets or sets the task's fifth Text field.
			/// </summary>
			task.Text5 = ""; // Not supported in 2016

			/// <summary>
			/// Gets or sets the task's sixth Text field.
			/// </summary>
			task.Text6 = ""; // Not supported in 2016

			/// <summary>
			/// Gets or sets the task's seventh Text field.
			/// </summary>
			task.Text7 = ""; // Not supported in 2016

			/// <summary>
			/// Gets or sets the task's eighth Text field.
			/// </summary>
			task.Text8 = ""; // Not supported in 2016

			/// <summary>
			/// Gets or sets the task's ninth Text field.
			/// </summary>
			task.Text9 = ""; // Not supported in 2016

			/// <summary>
			/// Gets or sets the task's tenth Text field.
			/// </summary>
			task.Text10 = ""; // Not supported in 2016

			/// <summary>
			/// Gets or sets the task's 11th Text field.
			/// </summary>
			task.Text11 = "";

			/// <summary>
			/// Gets or sets the task's 12th Text field.
			/// </summary>
			task.Text12 = "";

			/// <summary>
			/// Gets or sets the task's 13th Text field.
			/// </summary>
			task.Text13 = "";

			/// <summary>
			/// Gets or sets the task's 14th Text field.
			/// </summary>
			task.Text14 = "";

			/// <summary>
			/// Gets or sets the task's 15th Text field.
			/// </summary>
			task.Text15 = "";

			/// <summary>
			/// Gets or sets the task's 16th Text field.
			/// </summary>
			task.Text16 = "";

			/// <summary>
			/// Gets or sets the task's 17th Text field.
			/// </summary>
			task.Text17 = "";

			/// <summary>
			/// Gets or sets the task's 18th Text field.
			/// </summary>
			task.Text18 = "";

			/// <summary>
			/// Gets or sets the task's 19th Text field.
			/// </summary>
			task.Text19 = "";

			/// <summary>
			/// Gets or sets the task's 20th Text field.
			/// </summary>
			task.Text20 = "";

			/// <summary>
			/// Gets or sets the task's 21st Text field.
			/// </summary>
			task.Text21 = "";

			/// <summary>
			/// Gets or sets the task's 22nd Text field.
			/// </summary>
			task.Text22 = "";

			/// <summary>
			/// Gets or sets the task's 23rd Text field.
			/// </summary>
			task.Text23 = "";

			/// <summary>
			/// Gets or sets the task's 24th Text field.
			/// </summary>
			task.Text24 = "";

			/// <summary>
			/// Gets or sets the task's 25th Text field.
			/// </summary>
			task.Text25 = "";

			/// <summary>
			/// Gets or sets the task's 26th Text field.
			/// </summary>
			task.Text26 = "";

			/// <summary>
			/// Gets or sets the task's 27th Text field.
			/// </summary>
			task.Text27 = "";

			/// <summary>
			/// Gets or sets the task's 28th Text field.
			/// </summary>
			task.Text28 = "";

			/// <summary>
			/// Gets or sets the task's 29th Text field.
			/// </summary>
			task.Text29 = "";

			/// <summary>
			/// Gets or sets the task's 30th Text field.
			/// </summary>
			task.Text30 = "";

			// The total slack is taken from the server as a TimeSpan and wrapped as a duration.
			task.TotalSlack = new MPPDuration (file, mTaskRow.TotalSlackTimeSpan);

			// The server task type is passed with no offset, unlike the constraint type above,
			// which is shifted down by one. Both enums must keep matching numbering for this
			// direct cast to stay correct.
			task.Type = new MPPTaskType (file, (int)mTaskRow.TaskType);

			/// <summary>
			/// Gets or sets the tasks UniqueID predecessors - The predecessors.
			/// </summary>
			task.UniqueIDPredecessors = task.Predecessors;

			/// <summary>
			/// Gets or Sets the tasks UniqueID Successors - The successors
			/// </summary>
			task.UniqueIDSuccessors = task.Successors;

			/// <summary>
			/// This field indicates that certain fields in a task have changed and must be recalculated.
			/// </summary>
			task.UpdateNeeded = new MPPBool (file, false);

			// VAC is built from the file only, and no server value is read for it.
			task.VAC = new MPPCost (file); // Calculated field

			// This is the server's work breakdown structure string, which may be null or empty.
			string i = mTaskRow.WorkBreakdownStructure;
			// A null or empty WBS string is stored as null, and any other string is kept as it is.
			// For example, "" becomes null and "1.2" stays "1.2".
			task.CustomWBS = string.IsNullOrEmpty(i) ? null : i;

			/// <summary>
			/// Gets or sets the WBS predecessors.
			/// </summary>
			task.WBSPredecessors = task.Predecessors;

			/// <summary>
			/// Gets or sets the WBS successors.
			/// </summary>
			task.WBSSuccessors = task.Successors;

			// The total work is taken from the server as a TimeSpan.
			task.Work = new MPPWork (file, mTaskRow.WorkTimeSpan);
		}
	}
}
