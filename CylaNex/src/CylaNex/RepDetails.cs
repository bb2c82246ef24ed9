using System.Collections.Generic;
using ValdeTra.Mpp;

namespace CylaNex
{
	/// <summary>
	/// The predecessors (or successors) written under a task row; its s-fields are the captions
	/// of the block.
	/// </summary>
	public class RepRelationsList : List<RepRelation>
	{
		public string sID, sName, sType, sLag;

		public RepRelationsList(RRow _Row, bool _Predecessors)
		{
			sID = Global.lang.ValueForKey("TASK_ID");
			sName = Global.lang.ValueForKey(_Predecessors ? "kFRMTaskInfo_Predecessors" : "kFRMTaskInfo_Successors");
			sType = Global.lang.ValueForKey("kResourceFieldColumn_Type");
			sLag = Global.lang.ValueForKey("kReports_Simple_Lag");
		}
	}

	/// <summary>
	/// One link of a task: the linked task's ID and name, the link type and the lag.
	/// </summary>
	public class RepRelation
	{
		public string sID, sName, sType, sLag;

		public RepRelation(RRow _Row, MPPRelation _Relation)
		{
			sID = _Relation.RelTask.ID.ToString();
			sName = _Relation.RelTask.Name;
			sType = _Relation.TypeString;
			sLag = _Relation.Duration.ToString(Global.lang);
		}
	}

	/// <summary>
	/// The assignments written under a row: under a task its resources, under a resource its
	/// tasks.
	/// </summary>
	public class RepSchedulesList : List<RepSchedule>
	{
		public string sID, sName, sUnits, sWork, sDelay, sStart, sFinish;

		public RepSchedulesList(RRow _Row, bool _TaskRow)
		{
			sID = Global.lang.ValueForKey("TASK_ID");
			sName = Global.lang.ValueForKey(_TaskRow ? "kResourceFieldColumn_ResourceName" : "kTaskFieldColumn_Name");
			sUnits = Global.lang.ValueForKey("kReports_Simple_Units");
			sWork = Global.lang.ValueForKey("kReports_Simple_Work");
			sDelay = Global.lang.ValueForKey("kReports_Simple_Delay");
			sStart = Global.lang.ValueForKey("kTaskFieldColumn_Start");
			sFinish = Global.lang.ValueForKey("kTaskFieldColumn_Finish");
		}
	}

	/// <summary>
	/// One assignment line: ID, name, units, work, delay, start and finish, copied from the
	/// array given (the caller reuses it).
	/// </summary>
	public class RepSchedule
	{
		public string sID, sName, sUnits, sWork, sDelay, sStart, sFinish;

		public RepSchedule(RRow _Row, string[] _Values)
		{
			sID = _Values[0];
			sName = _Values[1];
			sUnits = _Values[2];
			sWork = _Values[3];
			sDelay = _Values[4];
			sStart = _Values[5];
			sFinish = _Values[6];
		}
	}
}
