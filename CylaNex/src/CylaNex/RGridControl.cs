using System;
using System.Collections.Generic;
using System.Linq;
using ValdeTra.Mpp;

namespace CylaNex
{
	/// <summary>
	/// The grid of a list report: one column per column of the report's table and one row per
	/// task (or resource) that passes the report's filter, in the report's sort order.
	/// </summary>
	public class RGridControl
	{
		// Table widths are in characters
		private const int WidthMultiplier = 8;
		private const int RowHeight = 20;

		public MPPFile mFile;
		/// <summary>
		/// The date format the cells are written in (the file's date option).
		/// </summary>
		public int DatePattern;
		public RColumnsCollection TColumns = new RColumnsCollection();
		public List<RRow> TRows = new List<RRow>();

		public int ItemsCount
		{
			get { return TRows.Count; }
		}

		public void Init(MPPFile _File, ReportBase _Report)
		{
			mFile = _File;
			DatePattern = _File.OptionsViewDate != null ? _File.OptionsViewDate.Default : 0;
			bool _Resources = _Report.ReportClassType == ClassType.Resource;

			TColumns.Clear();
			TColumns.Height = RowHeight;
			if (_Report.mTable != null)
			{
				foreach (Column _Col in _Report.mTable.Columns)
				{
					RColumn _RCol = new RColumn();
					_RCol.Field = _Col.FieldType;
					_RCol.Width = _Col.Width * WidthMultiplier;
					_RCol.Title = !string.IsNullOrEmpty(_Col.Title) ? _Col.Title
						: (_Resources ? _File.Column_Titles.RESOURCE_COLUMNS[_Col.FieldType] : _File.Column_Titles.TASK_COLUMNS[_Col.FieldType]);
					_RCol.AlignData = (RColumn.Align)_Col.AlignData;
					TColumns.Add(_RCol);
				}
			}

			SimpleReport _Simple = _Report as SimpleReport;
			bool _ShowSummary = _Simple != null && _Simple.Definition.ShowSummaryTasks;
			Filter _Filter = HReports.GetFilterForReport(_Report, _File);

			List<object> _Items = new List<object>();
			if (_Resources)
			{
				foreach (Resource _R in _File.AllResources)
				{
					if (!_R.IsNull && (_Filter == null || _Filter.Passes(_R)))
						_Items.Add(_R);
				}
			}
			else
			{
				foreach (Task _T in _File.AllTasks)
				{
					if (_T.IsNull || _T.UniqueID <= 0 || (_T.IsSummary && !_ShowSummary))
						continue;
					if (_Filter == null || _Filter.Passes(_T))
						_Items.Add(_T);
				}
			}

			if (_Report.Sort != null)
				_Items = SortItems(_Items, _Report.Sort);

			TRows.Clear();
			foreach (object _Item in _Items)
			{
				RRow _RRow = new RRow(this, _Item);
				_RRow.Height = RowHeight;
				foreach (RColumn _RCol in TColumns)
				{
					RCell _RCell = new RCell();
					_RCell.PColumn = _RCol;
					_RCell.Text = _Item is Task
						? ((Task)_Item).GetTaskFieldText(_RCol.Field, DatePattern, _File.Lang)
						: ((Resource)_Item).GetResourceFieldText(_RCol.Field, DatePattern, _File.Lang);
					_RRow.Cells.Add(_RCell);
				}
				TRows.Add(_RRow);
			}
		}

		/// <summary>
		/// Orders the items by up to three fields (65535 marks an unused criterion). With
		/// KeepOutlineStructure, tasks are ordered among their siblings and each one is followed
		/// by its own sub-tasks.
		/// </summary>
		private List<object> SortItems(List<object> _Items, Sort _Sort)
		{
			int[] _Fields = { _Sort.Sort_Criteria_1, _Sort.Sort_Criteria_2, _Sort.Sort_Criteria_3 };
			bool[] _Ascending = { _Sort.Sort_Criteria_1_Ascending, _Sort.Sort_Criteria_2_Ascending, _Sort.Sort_Criteria_3_Ascending };
			Comparison<object> _Compare = (a, b) =>
			{
				for (int i = 0; i < 3; i++)
				{
					if (_Fields[i] < 0 || _Fields[i] == 65535)
						continue;
					int c = CompareValues(FieldValue(a, _Fields[i]), FieldValue(b, _Fields[i]));
					if (c != 0)
						return _Ascending[i] ? c : -c;
				}
				return 0;
			};

			// Ties keep the file order (List.Sort is not stable)
			Dictionary<object, int> _Order = new Dictionary<object, int>();
			for (int i = 0; i < _Items.Count; i++)
				_Order[_Items[i]] = i;
			Comparison<object> _Stable = (a, b) => { int c = _Compare(a, b); return c != 0 ? c : _Order[a].CompareTo(_Order[b]); };

			if (!_Sort.KeepOutlineStructure || (_Items.Count > 0 && !(_Items[0] is Task)))
			{
				List<object> _Sorted = new List<object>(_Items);
				_Sorted.Sort(_Stable);
				return _Sorted;
			}

			// The children of a task are the listed tasks whose nearest listed ancestor it is
			HashSet<object> _Listed = new HashSet<object>(_Items);
			ILookup<Task, object> _Children = _Items.ToLookup(o => NearestListedParent((Task)o, _Listed));
			List<object> _Result = new List<object>();
			AddOutline(null, _Children, _Stable, _Result);
			return _Result;
		}

		private static void AddOutline(Task _Parent, ILookup<Task, object> _Children, Comparison<object> _Stable, List<object> _Result)
		{
			List<object> _List = _Children[_Parent].ToList();
			_List.Sort(_Stable);
			foreach (Task _T in _List)
			{
				_Result.Add(_T);
				AddOutline(_T, _Children, _Stable, _Result);
			}
		}

		private static Task NearestListedParent(Task _Task, HashSet<object> _Listed)
		{
			Task _P = _Task.ParentTask;
			while (_P != null && !_Listed.Contains(_P))
				_P = _P.ParentTask;
			return _P;
		}

		private object FieldValue(object _Item, int _Field)
		{
			if (_Item is Task)
				return MPPFields.GetTaskPropertyValue(_Field, (Task)_Item);
			return ((Resource)_Item).GetResourceFieldText(_Field, DatePattern, mFile.Lang);
		}

		/// <summary>
		/// Compares two field values by what they hold: dates by date, amounts by amount, text by
		/// text. An empty value comes first.
		/// </summary>
		private static int CompareValues(object a, object b)
		{
			a = SortKey(a);
			b = SortKey(b);
			if (a == null || b == null)
				return a == null ? (b == null ? 0 : -1) : 1;
			if (a.GetType() == b.GetType() && a is IComparable)
				return ((IComparable)a).CompareTo(b);
			return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
		}

		private static object SortKey(object _Value)
		{
			if (_Value is MPPDate) return ((MPPDate)_Value).Date;
			if (_Value is MPPDuration) return ((MPPDuration)_Value).Duration;
			if (_Value is MPPWork) return ((MPPWork)_Value).MppValue;
			if (_Value is MPPCost) return ((MPPCost)_Value).Cost;
			if (_Value is MPPPercent) return ((MPPPercent)_Value).Percent;
			if (_Value is MPPBool) return ((MPPBool)_Value).Bool;
			if (_Value is string)
			{
				decimal _D;
				if (decimal.TryParse((string)_Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out _D))
					return _D;
			}
			return _Value;
		}
	}

	public class RColumnsCollection : List<RColumn>
	{
		/// <summary>
		/// Height of the column header row, in pixels.
		/// </summary>
		public int Height;
	}

	public class RColumn
	{
		public enum Align
		{
			ALIGN_LEFT,
			ALIGN_CENTER,
			ALIGN_RIGHT
		}

		public int Field;
		public string Title;
		public int Width;
		public Align AlignData;
		public HPVDefinitions.HPVFields_Enum FieldType = HPVDefinitions.HPVFields_Enum.Field;

		public override string ToString()
		{
			return Title ?? "";
		}
	}

	/// <summary>
	/// One row of a list report: the task or resource (Tag), its cells, and the details written
	/// under it (relations, assignment schedule, notes).
	/// </summary>
	public class RRow
	{
		public RGridControl ParentGrid;
		public object Tag;
		public List<RCell> Cells = new List<RCell>();
		public int Height;
		public int ExtraInfoHeight;

		public RepRelationsList _RepPredecessors;
		public RepRelationsList _RepSuccessors;
		public RepSchedulesList _RepSchedules;
		public string _Notes = "";

		public RRow(RGridControl _ParentGrid, object _Tag)
		{
			ParentGrid = _ParentGrid;
			Tag = _Tag;
			_RepPredecessors = new RepRelationsList(this, true);
			_RepSuccessors = new RepRelationsList(this, false);
			_RepSchedules = new RepSchedulesList(this, _Tag is Task);
		}
	}

	public class RCell
	{
		public RColumn PColumn;
		public string Text;
		public bool UseImages;
		/// <summary>
		/// File names of the indicator images an image cell shows.
		/// </summary>
		public List<string> Images;
	}
}
