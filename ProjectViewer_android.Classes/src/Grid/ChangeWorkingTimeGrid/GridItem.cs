/*
 * Row models for the grids: GridItem exposes a row's column texts through an int indexer,
 * GridItems keeps an ordered list of rows with a shared text format, and InfoItem fills its column
 * texts from one source object. InfoItem arrays are one longer than the columns filled, and
 * constructors write from index 1, leaving index 0 empty. Constructors that keep the source object
 * in Tag let grid code reach the object behind a row.
 */
using System;
using AlveTra.PseudoDrawing;
using System.Collections.Generic;
using ValdeTra.Mpp;

namespace ProjectViewer_android.Classes.Grid.ChangeWorkingTimeGrid
{
	public abstract class GridItem
	{
		///<summary>
		/// Column values indexer
		///</summary>
		public abstract string this[int index] { get; set; }
	}

	public abstract class GridItems
	{
		private readonly List<GridItem> Items;
		public StringFormat Format;
		public int Height = 19;

		public GridItems()
		{
			Items = new List<GridItem>();
			// Shared text layout for rows: near alignment, vertical centering, no wrapping and
			// ellipsis trimming.
			Format = new StringFormat();
			Format.Alignment = StringAlignment.Near;
			Format.LineAlignment = StringAlignment.Center;
			Format.FormatFlags = StringFormatFlags.NoWrap;
			Format.Trimming = StringTrimming.EllipsisCharacter;
		}

		public GridItem this[int index]
		{
			get
			{
				// An index at or beyond Count gives null instead of throwing; a negative index
				// still throws, as does the setter for any out-of-range index.
				if (index < Items.Count)
					return ((GridItem)(Items[index]));
				return null;
			}
			set { Items[index] = value; }
		}

		public int Count
		{
			get { return Items.Count; }
		}

		public void RemoveAt(int index)
		{
			Items.RemoveAt(index);
		}

		public void Remove(GridItem mItem)
		{
			Items.Remove(mItem);
		}

		public void Add(GridItem mItem)
		{
			Items.Add(mItem);
		}

		public void InsertAt(int index, GridItem mItem)
		{
			Items.Insert(index, mItem);
		}

		public bool Contains(GridItem mItem)
		{
			return Items.Contains(mItem);
		}

		public void Sort(System.Collections.Generic.IComparer<GridItem> mComparer)
		{
			Items.Sort(mComparer);
		}
	}


	public class InfoItem : GridItem
	{
		/// <summary>
		/// Index 0 is never filled by the constructors below.
		/// </summary>
		private string[] Values;
		public int ID;
		public object Tag;

		public InfoItem(BarStyleGanttChart barStyle)
		{
			Values = new string[7];

			this[1] = barStyle.Style_Name;
			// Nine start, middle and end bar attributes joined with ~ into one column.
			this[2] = barStyle.Start_Shape + "~" + barStyle.Start_Type + "~" + barStyle.Start_Color + "~" + barStyle.Middle_Shape + "~" + barStyle.Middle_Pattern + "~" + barStyle.Middle_Color + "~" + barStyle.End_Shape + "~" + barStyle.End_Type + "~" + barStyle.End_Color;
			this[3] = barStyle.Style_ShowForTasks.ToString();
			this[4] = barStyle.Style_Row.ToString();
			// A Style_From or Style_To of 65535 falls back to a fixed entry of TASK_COLUMNS.
			this[5] = barStyle.Style_From != 65535 ? AlveTra.Global.Column_Titles.TASK_COLUMNS[barStyle.Style_From] : AlveTra.Global.Column_Titles.TASK_COLUMNS[35];
			this[6] = barStyle.Style_To != 65535 ? AlveTra.Global.Column_Titles.TASK_COLUMNS[barStyle.Style_To] : AlveTra.Global.Column_Titles.TASK_COLUMNS[36];
		}

		public InfoItem(ValdeTra.Mpp.MPPRelation pred)
		{
			Values = new string[5];

			this[1] = pred.RelTask.VisibleID.ToString();
			this[2] = pred.RelTask.Name;
			this[3] = AlveTra.Global.HPPMode ? pred.TypeString : string.Format("{0} ({1})", pred.LongTypeString, pred.TypeString);
			this[4] = pred.Duration.ToString();
		}

		public InfoItem(ValdeTra.Mpp.ResourceAssignment assign)
		{
			Values = new string[5];

			this[1] = assign.ResourceName;
			// Slot 3 stays null if the resource is none of work, material or cost; slot 2 is never
			// filled here.
			if (assign.Resource.IsWork())
			{
				this[3] = assign.Units.ToString();
			}
			else if (assign.Resource.IsMaterial())
			{
				// Percent divided by 100 and followed by the material label, e.g. 250 becomes the
				// value 2.5 before the label.
				this[3] = (assign.Units.Percent / 100.0m).ToString() + " " + assign.Resource.MaterialLabel;
			}
			else if (assign.Resource.IsCost())
			{
				this[3] = "";
			}

			this[4] = assign.Cost.ToString();

			Tag = assign;
		}

		public InfoItem(ValdeTra.Mpp.MPXCalendarException exception)
		{
			Values = new string[4];

			this[1] = exception.Name;
			this[2] = exception.FromDate.ToShortDateString();
			this[3] = exception.ToDate.ToShortDateString();

			// The row view holder edits the exception through Tag and treats a null Tag as a row
			// with no exception yet.
			Tag = exception;
		}

		public InfoItem(DateTime fromTime, DateTime toTime)
		{
			Values = new string[3];

			this[1] = fromTime.ToShortTimeString();
			this[2] = toTime.ToShortTimeString();
		}

		public InfoItem(int mID, string mLeft, string mTitle, string mValue)
		{
			ID = mID;
			Values = new string[3];

			this[1] = mTitle;
			this[2] = mValue;
		}

		public InfoItem(string[] strings)
		{
			// Shifted by one, so strings[0] lands at index 1.
			Values = new string[strings.Length + 1];

			for (int i = 0; i < strings.Length; i++)
				this[i + 1] = strings[i];
		}

		public InfoItem()
		{
			Values = new string[7];
		}

		public override string this[int index]
		{
			// Any index outside the array throws IndexOutOfRangeException.
			get { return Values[index]; }
			set { Values[index] = value; }
		}
	}
}
