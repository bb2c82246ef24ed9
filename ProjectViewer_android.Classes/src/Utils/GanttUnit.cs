/*
 * Date arithmetic and labelling for a Gantt timescale, keyed by UnitsTypes from minutes to years.
 * SetStart, SetStartCount and SetFinish snap a date to the start or the exclusive end of the unit
 * that holds it. AddUnit steps by whole units, and UnitsDif counts units between two dates.
 * SetFinishCount combines SetFinish, UnitsDif and AddUnit so that a span from a start covers a
 * whole multiple of a group size. GetUnitSize and GetStep turn the timescale's size and zoom
 * percentages into a width per day. The text methods build tier labels from the date order in
 * AppActivity.MPPFile.OptionsViewDate, and Compare ranks two unit groups by approximate minutes.
 */
using System;
using ValdeTra.Mpp;

namespace ProjectViewer_android.Classes.Utils
{
	public class GanttUnit 
	{
		/// <summary>
		/// Moves mDate by count units, and a negative count moves it back. Calendar units use
		/// AddMonths or AddYears, so the date follows real month lengths. An unknown unit type
		/// returns mDate unchanged.
		/// </summary>
		public static DateTime AddUnit (DateTime mDate, UnitsTypes mUnitType,int count)
		{
			DateTime returnDate = mDate;
			switch (mUnitType)
			{
				case UnitsTypes.MinuteUnits:
					returnDate = mDate.AddMinutes(count);
					break;
				case UnitsTypes.HourUnits:
					returnDate = mDate.AddHours(count);
					break;
				case UnitsTypes.DayUnits:
					returnDate = mDate.AddDays(count);
					break;
				case UnitsTypes.WeekUnits:
					returnDate = mDate.AddDays(count*7);
					break;
				// Ten-day units treat a month as three slots of ten days. Whole groups of three
				// slots become months, and the remainder becomes 10-day steps on the day number,
				// wrapped at 30. Example: Mar 21 with count 1 gives theDay 31, so one month is
				// added and theDay becomes 1, giving Apr 1. Mar 1 with count -1 gives count/3 = 0
				// and count%3 = -1, because C# keeps the sign. That makes theDay -9, so a month is
				// subtracted and theDay becomes 21, giving Feb 21.
				case UnitsTypes.TenDayUnits:
					returnDate = mDate.AddMonths(count/3);
					int theDay = mDate.Day + 10 * (count % 3);
					if (theDay < 0) 
					{
						returnDate = returnDate.AddMonths(-1);
						theDay += 30;
					}
					if (theDay > 30) 
					{
						returnDate = returnDate.AddMonths(1);
						theDay -= 30;
					}
					// The shift is taken relative to the original day, so the result lands on
					// theDay of the adjusted month.
					returnDate = returnDate.AddDays(theDay-mDate.Day);

					break;
				case UnitsTypes.MonthUnits:
					returnDate = mDate.AddMonths(count);
					break;
				case UnitsTypes.QuarterUnits:
					returnDate = mDate.AddMonths(count*3);
					break;
				case UnitsTypes.HalfYearUnits:
					returnDate = mDate.AddMonths(count*6);
					break;
				case UnitsTypes.YearUnits:
					returnDate = mDate.AddYears(count);
					break;
				default:
					break;
			}
			return returnDate;
		}

		/// <summary>
		/// Rounds mDate down to the start of its unit. Sub-day and day units clear the smaller
		/// fields. Calendar units rebuild the date at midnight on the unit's first day.
		/// </summary>
		public static DateTime SetStart (DateTime mDate, UnitsTypes mUnitType,int mYearStartMonth,int mWeekStartDay)
		{
			DateTime returnDate = mDate;
			switch (mUnitType)
			{
				case UnitsTypes.MinuteUnits:
					returnDate = new DateTime(mDate.Year, mDate.Month, mDate.Day, mDate.Hour, mDate.Minute, 0);
					break;
				case UnitsTypes.HourUnits:
					returnDate = new DateTime(mDate.Year, mDate.Month, mDate.Day, mDate.Hour, 0, 0);
					break;
				case UnitsTypes.DayUnits:
					returnDate = new DateTime(mDate.Year, mDate.Month, mDate.Day, 0,0,0);
					break;
				case UnitsTypes.WeekUnits:
					// C# % keeps the dividend's sign, so for mWeekStartDay from 0 to 6 the shift
					// runs from 0 to -6 days, backwards. Example: with start day 1 (Monday), a
					// Sunday (0) gives (1-0-7)%7 = -6, the previous Monday, and a Monday gives
					// -7%7 = 0. The time of day is kept here.
					returnDate = mDate.AddDays((mWeekStartDay - Convert.ToInt32(returnDate.DayOfWeek) - 7) % 7);
					break;
				case UnitsTypes.TenDayUnits:
					// Day 31 is clamped to 30 so it falls in the third slot: (30-1)/10*10+1 = 21,
					// whereas 31 would give day 31. Slots start on days 1, 11 and 21, so day 15
					// gives 11.
					int theDay = mDate.Day < 31 ? mDate.Day : 30;
					returnDate = new DateTime(mDate.Year,mDate.Month,(theDay - 1)/10 * 10 + 1,0,0,0);
					break;
				case UnitsTypes.MonthUnits:
					returnDate = new DateTime(mDate.Year,mDate.Month,1,0,0,0);
					break;
				case UnitsTypes.QuarterUnits:
					// Integer division snaps the month to 1, 4, 7 or 10; month 8 gives 7/3*3+1 =
					// 7.
					returnDate = new DateTime(mDate.Year, (mDate.Month-1)/3*3+1, 1, 0, 0, 0);
					break;
				case UnitsTypes.HalfYearUnits:
					returnDate = new DateTime(mDate.Year, (mDate.Month-1)/6*6+1, 1, 0, 0, 0);
					break;
				case UnitsTypes.YearUnits:
					returnDate = new DateTime(mDate.Year, 1, 1, 0, 0, 0);
					break;
				default:
					break;
			}
			return returnDate;
		}
		/// <summary>
		/// Like SetStart, but rounds down to the start of a group of mCount units. It throws when
		/// mCount is 0 for the unit types that divide by it. Week, ten-day and year units ignore
		/// mCount.
		/// </summary>
		public static DateTime SetStartCount (DateTime mDate, UnitsTypes mUnitType,int mYearStartMonth,int mWeekStartDay,int mCount)
		{
			DateTime returnDate = mDate;
			int Multipliers;
			switch (mUnitType)
			{
				case UnitsTypes.MinuteUnits:
					if (mCount == 0) {
						throw new Exception("GanttUnit.SetStartCount: mCount is 0. Avoided divide by 0.");
					}
					// The minute field is truncated to a multiple of mCount within the hour, so 47
					// with mCount 15 becomes 45.
					returnDate = new DateTime(mDate.Year, mDate.Month, mDate.Day, mDate.Hour, mDate.Minute/mCount*mCount, 0);
					break;
				case UnitsTypes.HourUnits:
					if (mCount == 0) {
						throw new Exception("GanttUnit.SetStartCount: mCount is 0. Avoided divide by 0.");
					}
					returnDate = new DateTime(mDate.Year, mDate.Month, mDate.Day, mDate.Hour/mCount*mCount, 0, 0);
					break;
				case UnitsTypes.DayUnits:
					if (mCount == 0) {
						throw new Exception("GanttUnit.SetStartCount: mCount is 0. Avoided divide by 0.");
					}
					// Day groups are aligned to the week start. The code goes back to the start
					// day (keeping the time), counts whole days to mDate, rounds that count down
					// to a multiple of mCount, then clears the time. Example: Monday start,
					// Thursday 15:00, mCount 2: back 3 days, DayDif 3 becomes 2, giving Wednesday
					// 00:00.
					returnDate = mDate.AddDays((mWeekStartDay - Convert.ToInt32(returnDate.DayOfWeek) - 7) % 7);	
					int DayDif = mDate.Subtract(returnDate).Days;
					returnDate = returnDate.AddDays((DayDif/mCount)*mCount);
					returnDate = new DateTime(returnDate.Year, returnDate.Month, returnDate.Day, 0,0,0);
					break;
				case UnitsTypes.WeekUnits:
					returnDate = mDate.AddDays((mWeekStartDay - Convert.ToInt32(returnDate.DayOfWeek) - 7) % 7);
					returnDate = new DateTime(returnDate.Year, returnDate.Month, returnDate.Day);
					break;
				case UnitsTypes.TenDayUnits:
					int theDay = mDate.Day < 31 ? mDate.Day : 30;
					returnDate = new DateTime(mDate.Year,mDate.Month,(theDay - 1)/10 * 10 + 1,0,0,0);
					break;
				case UnitsTypes.MonthUnits:
					if (mCount == 0) {
						throw new Exception("GanttUnit.SetStartCount: mCount is 0. Avoided divide by 0.");
					}
					// Month groups count from January: month 8 with mCount 5 gives (7/5)*5+1 = 6,
					// so Jan 1 plus 5 months is June 1.
					Multipliers = (mDate.Month - 1) / mCount * mCount + 1;
					returnDate = new DateTime(mDate.Year,1,1,0,0,0);
					returnDate = returnDate.AddMonths(Multipliers-1);
					break;
				case UnitsTypes.QuarterUnits:
					if (mCount == 0) {
						throw new Exception("GanttUnit.SetStartCount: mCount is 0. Avoided divide by 0.");
					}
					// Turns the month into a quarter index, rounds it down to a multiple of
					// mCount, and converts back to months. Example: month 8 with mCount 2 gives
					// 7/3 = 2, then 2/2*2 = 2, then 2*3+1 = 7, which is July 1.
					Multipliers = (mDate.Month-1)/3/mCount*mCount*3 + 1;
					returnDate = new DateTime(mDate.Year, 1, 1, 0, 0, 0);
					returnDate = returnDate.AddMonths(Multipliers-1);
					break;
				case UnitsTypes.HalfYearUnits:
					if (mCount == 0) {
						throw new Exception("GanttUnit.SetStartCount: mCount is 0. Avoided divide by 0.");
					}
					Multipliers = (mDate.Month-1)/6/mCount*mCount*6 + 1;
					returnDate = new DateTime(mDate.Year, 1, 1, 0, 0, 0);
					returnDate = returnDate.AddMonths(Multipliers-1);
					break;
				case UnitsTypes.YearUnits:
					returnDate = new DateTime(mDate.Year, 1, 1, 0, 0, 0);
					break;
				default:
					break;
			}
			return returnDate;
		}
		/// <summary>
		/// Returns the exclusive end of the unit that holds mDate, which is the start of the next
		/// unit with smaller fields cleared.
		/// </summary>
		public static DateTime SetFinish (DateTime mDate, UnitsTypes mUnitType,int mYearStartMonth,int mWeekStartDay)
		{
			DateTime returnDate = mDate;
			switch (mUnitType)
			{
				case UnitsTypes.MinuteUnits:
					returnDate = new DateTime(mDate.Year, mDate.Month, mDate.Day, mDate.Hour, mDate.Minute, 0);
					returnDate = returnDate.AddMinutes(1);
					break;
				case UnitsTypes.HourUnits:
					returnDate = new DateTime(mDate.Year, mDate.Month, mDate.Day, mDate.Hour, 0, 0);
					returnDate = returnDate.AddHours(1);
					break;
				case UnitsTypes.DayUnits:
					returnDate = new DateTime(mDate.Year, mDate.Month, mDate.Day, 0,0,0);
					returnDate = returnDate.AddDays(1);
					break;
				case UnitsTypes.WeekUnits:
					returnDate = new DateTime(mDate.Year, mDate.Month, mDate.Day, 0,0,0);
					// Adds 7 to the backward week-start offset. A date already on the start day
					// moves a full week forward, and any other date lands on the next start day.
					returnDate = returnDate.AddDays((mWeekStartDay - Convert.ToInt32(returnDate.DayOfWeek) - 7) % 7 + 7);
					break;
				case UnitsTypes.TenDayUnits:
					int theDay = mDate.Day < 31 ? mDate.Day : 30;
					returnDate = new DateTime(mDate.Year, mDate.Month, (theDay - 1) / 10 * 10 + 1, 0, 0, 0);
					// Snaps to the slot start first so AddUnit works from day 1, 11 or 21. From
					// day 21, the wrap at 30 carries into day 1 of the next month.
					returnDate = AddUnit(returnDate,UnitsTypes.TenDayUnits,1);							
					break;
				case UnitsTypes.MonthUnits:
					returnDate = new DateTime(mDate.Year,mDate.Month,1,0,0,0);
					returnDate = returnDate.AddMonths(1);
					break;
				case UnitsTypes.QuarterUnits:
					returnDate = new DateTime(mDate.Year, 1, 1, 0, 0, 0);
					// Adds (quarter index + 1) * 3 months to Jan 1. Month 8 gives (7/3+1)*3 = 9,
					// so Oct 1; month 12 gives 12, so Jan 1 of the next year.
					returnDate = returnDate.AddMonths(((mDate.Month-1)/3+1) * 3);
					break;
				case UnitsTypes.HalfYearUnits:
					returnDate = new DateTime(mDate.Year, 1, 1, 0, 0, 0);
					returnDate = returnDate.AddMonths(((mDate.Month-1)/6+1) * 6);
					break;
				case UnitsTypes.YearUnits:
					returnDate = new DateTime(mDate.Year + 1, 1, 1, 0, 0, 0);
					break;
				default:
					break;
			}
			return returnDate;
		}
		/// <summary>
		/// Extends the unit end of mDate so the number of units from mStart is a multiple of
		/// mCount. With 5 units and mCount 3, one more unit is added. mCount must not be zero
		/// because of the modulo.
		/// </summary>
		public static DateTime SetFinishCount (DateTime mStart, DateTime mDate, UnitsTypes mUnitType,int mYearStartMonth,int mWeekStartDay,int mCount)
		{
            DateTime returnDate = SetFinish(mDate, mUnitType, mYearStartMonth, mWeekStartDay);
			int DifCount = UnitsDif(mStart,returnDate,mUnitType);	
			if (DifCount % mCount != 0) 
			{
				returnDate = AddUnit(returnDate,mUnitType,mCount-(DifCount % mCount));
			}
			return returnDate;
		}
		/// <summary>
		/// Counts units from mStart to mFinish. Reversed dates are swapped and the sign is restored
		/// at the end, so the result is negative when mStart is later.
		/// </summary>
		public static int UnitsDif(DateTime mStart, DateTime mFinish, UnitsTypes mUnitType)
		{
			int returnValue = 0;
			TimeSpan t;
			int minus = 1;
			if (mStart.Ticks > mFinish.Ticks) 
			{
				DateTime temp = mFinish;
				mFinish = mStart;
				mStart = temp;
				minus = -1;
			}
			switch (mUnitType)
			{
				case UnitsTypes.MinuteUnits:
					t = mFinish.Subtract(mStart);
					// Time-based units truncate partial units toward zero through the int cast.
					returnValue = (int)t.TotalMinutes;
					break;
				case UnitsTypes.HourUnits:
					t = mFinish.Subtract(mStart);
					returnValue = (int)t.TotalHours;
					break;
				case UnitsTypes.DayUnits:
					t = mFinish.Subtract(mStart);
					returnValue = (int)t.TotalDays;
					break;
				case UnitsTypes.WeekUnits:
					t = mFinish.Subtract(mStart);
					// The cast comes before the division, so whole days are divided by 7 with
					// integer division: 13.9 days gives 13/7 = 1.
					returnValue = (int)t.TotalDays/7;
					break;
				case UnitsTypes.TenDayUnits: 
					// Calendar units compare year, month and day fields rather than elapsed time.
					// For ten-day units a year counts 36 slots, a month 3, and the day difference
					// adds truncated tens. Example: Jan 25 to Mar 5 of the same year gives 0 + 6 +
					// (-20/10) = 4.
					returnValue = (mFinish.Year-mStart.Year) * 12 * 3;
					returnValue += (mFinish.Month-mStart.Month) * 3;
					returnValue += ((mFinish.Day-mStart.Day)/10);
					break;
				case UnitsTypes.MonthUnits:
					returnValue = (mFinish.Year-mStart.Year) * 12;
					returnValue += (mFinish.Month-mStart.Month);
					break;
				case UnitsTypes.QuarterUnits:
					returnValue = (mFinish.Year-mStart.Year) * 4;
					// The month difference is divided on its own and may be negative: Nov to Feb
					// of the next year gives 4 + (-9/3) = 1.
					returnValue += (mFinish.Month-mStart.Month)/3;
					break;
				case UnitsTypes.HalfYearUnits:
					returnValue = (mFinish.Year-mStart.Year) * 2;
					returnValue += (mFinish.Month-mStart.Month)/6;
					break;
				case UnitsTypes.YearUnits:
					returnValue = mFinish.Year-mStart.Year;
					break;
				default:
					break;
			}
			return returnValue * minus;
		}
		/// <summary>
		/// Counts whole mCount-sized groups between the dates, truncated toward zero: 7 units with
		/// mCount 3 gives 2.
		/// </summary>
		public static int UnitsDifCount (DateTime mStart, DateTime mFinish, UnitsTypes mUnitType, int mCount)
		{
			if (mCount == 0) {
				throw new Exception("GanttUnit.UnitsDifCount: mCount is 0. Avoided divide by 0.");
			}
			return UnitsDif(mStart, mFinish, mUnitType)/mCount;
		}
		public static int GetUnitSize (Timescale mTimescale, MPPDatePattern mDatePattern, int xZoom)
		{
			return GetUnitSize(mTimescale, mDatePattern, xZoom, false, 0);
		}
		/// <summary>
		/// Uses the pattern's size, or mUnitSize when mUseSpecifiedUnitSize is set. It scales that
		/// by the timescale's Size percentage and by the zoom percentage, with a minimum of 1.
		/// Example: 20 at Size 100 and zoom 150 gives 20*100/100*150/100 = 30.
		/// </summary>
		public static int GetUnitSize (Timescale mTimescale, MPPDatePattern mDatePattern, int xZoom, bool mUseSpecifiedUnitSize, int mUnitSize)
		{
			int unitSize = (mUseSpecifiedUnitSize) ? mUnitSize : 20;
			if (!mUseSpecifiedUnitSize) {
				mUnitSize = mDatePattern.GetSize(mTimescale );
			}
            
			unitSize = (int)((double)mUnitSize * mTimescale.Size / 100 * xZoom / 100);
			if (unitSize < 1) {
				unitSize = 1;
			}
			return unitSize;
		}

		public static float GetStep(Timescale mTimescale, MPPDatePattern mDatePattern, UnitsTypes mUnitType, int mSize, int mCount, bool mSame, int xZoom)
		{						
			return GetStep(mTimescale, mDatePattern, mUnitType, mSize, mCount, mSame, xZoom, -1);
		}

		/// <summary>
		/// Converts the unit width into a width per day, then divides by mCount. A minute width is
		/// multiplied by 1440 minutes per day and a week width is divided by 7. Calendar units are
		/// divided by their share of a 365-day year (365/12, 365/4, 365/2). An mUnitSize of -1
		/// means the pattern's size is used. Example: a week width of 70 with mCount 2 gives 70/7/2
		/// = 5.
		/// </summary>
		public static float GetStep (Timescale mTimescale, MPPDatePattern mDatePattern, UnitsTypes mUnitType, int mSize, int mCount, bool mSame, int xZoom, int mUnitSize)
		{

            double returnValue = 1;
			returnValue = GetUnitSize(mTimescale, mDatePattern, xZoom, mUnitSize != -1, mUnitSize);
            switch (mUnitType)
			{
				case UnitsTypes.MinuteUnits:
					returnValue = returnValue * 1440;
					break;
				case UnitsTypes.HourUnits:
					returnValue = returnValue * 24;
					break;
				case UnitsTypes.DayUnits:
					returnValue = returnValue * 1;
					break;		
				case UnitsTypes.WeekUnits:
					returnValue = returnValue/7;
					break;
				case UnitsTypes.TenDayUnits:
					returnValue = returnValue/10;
					break;
				case UnitsTypes.MonthUnits:
					returnValue = returnValue / 30.416666666666668;
					break;		
				case UnitsTypes.QuarterUnits:
					returnValue = returnValue / 91.25;
					break;
				case UnitsTypes.HalfYearUnits:
					returnValue = returnValue / 182.5;
					break;
				case UnitsTypes.YearUnits:
					returnValue = returnValue/365;
					break;
				default:
					break;
			}	
			returnValue = returnValue / mCount;	
			
			return (float)returnValue; 
		}
		/// <summary>
		/// Builds the short label for the lowest tier. Order values 0, 3 and 4 put the month before
		/// the day; other values put the day first.
		/// </summary>
		public static string GetBottomText(DateTime mDate, UnitsTypes mUnitType)
		{				
			int Order = AppActivity.MPPFile.OptionsViewDate.Order;
			string Separator = AppActivity.MPPFile.OptionsViewDate.Separator;		
			string s = "";	
			switch (mUnitType)
			{
				case UnitsTypes.MinuteUnits:
					s = mDate.Minute.ToString();
					break;
				case UnitsTypes.HourUnits:
					s = mDate.Hour.ToString();
					break;
				case UnitsTypes.DayUnits:
					// Uses the first letter of the culture's abbreviated day name.
					s = mDate.ToString("ddd")[0].ToString();
					break;			
				case UnitsTypes.WeekUnits:
					string Day = mDate.Day.ToString();
					string Month = mDate.Month.ToString();
					if (Order == 0 || Order == 3 || Order == 4) 
					{
						s = Month + Separator + Day;  
					} else 
					{
						s = Day + Separator + Month;  
					}				
					break;
				case UnitsTypes.TenDayUnits:					
					// Ten-day slots are labelled by their place in the month: days 1–10, 11–20,
					// and 21 onward.
					if (mDate.Day < 11) s = "B"; else
					if (mDate.Day < 21) s = "M"; else
					s = "E";
					break;
				case UnitsTypes.MonthUnits:
					s = mDate.ToString("MMM");
					break;		
				case UnitsTypes.QuarterUnits:
					s = @"Qtr " + (((mDate.Month-1) / 3)+1); 
					break;
				case UnitsTypes.HalfYearUnits:
					s = @"H" + (((mDate.Month-1) / 6)+1);
					break;
				case UnitsTypes.YearUnits:
					s = @"'"+mDate.ToString("yy");
					break;
				default:
					break;
			}	
			return s;
		}
		/// <summary>
		/// Builds the longer labels for the middle tier from culture-formatted names.
		/// </summary>
		public static string GetMiddleText(DateTime mDate, UnitsTypes mUnitType)
		{				
			int Order = AppActivity.MPPFile.OptionsViewDate.Order;
			string Separator = AppActivity.MPPFile.OptionsViewDate.Separator;
			
			string s = "";	
			switch (mUnitType)
			{
				case UnitsTypes.MinuteUnits:
					s = mDate.ToString("t");
					break;
				case UnitsTypes.HourUnits:
					s = mDate.ToString("t");
					break;
				case UnitsTypes.DayUnits:
					s = mDate.ToString("ddd");
					string Day = mDate.ToString("dd");
					string Month = mDate.ToString("MMM");
					if (Order == 0 || Order == 3 || Order == 4) {
						s = s + " " + Month + " " + Day;  
					} else {
						s = s + " " + Day + " " + Month;  
					}
					break;			
				case UnitsTypes.WeekUnits:
					Day = mDate.Day.ToString() + ",";
					Month = mDate.ToString("MMM");
					string Year = @"'"+mDate.ToString("yy");
					if (Order == 0) { s = Month + " " + Day + " " + Year; }
					if (Order == 1) { s = Day + " " + Month + " " + Year; }
					if (Order == 2) { s = Day + " " + Year + " " + Month; }
					if (Order == 3) { s = Month + " " + Year + " " + Day; }
					if (Order == 4) { s = Year + " " + Month + " " + Day; }
					if (Order == 5) { s = Year + " " + Day + " " + Month; }
					// The day carries a trailing comma to separate it from the part after it. When
					// the day comes last (orders 3 and 4), the comma is trimmed.
					if (s[s.Length-1] == ',') s = s.Substring(0,s.Length-1);
					break;
				case UnitsTypes.TenDayUnits:
					Day = mDate.Day.ToString();
					Month = mDate.ToString("MMMM");
					if (Order == 0 || Order == 3 || Order == 4) {
						s = Month + " " + Day;  
					} else {
						s = Day + " " + Month;  
					}
					break;
				case UnitsTypes.MonthUnits:
					s = mDate.ToString("MMMM");
					break;		
				case UnitsTypes.QuarterUnits:
					var q = ((mDate.Month - 1) / 3) + 1;
					string suffix = "";
					if (q == 1) suffix = "st";
					if (q == 2) suffix = "nd";
					if (q == 3) suffix = "rd";
					if (q == 4) suffix = "th";
					s = q.ToString() + suffix + " Quarter"; 
					break;
				case UnitsTypes.HalfYearUnits:
					var h = ((mDate.Month - 1) / 6) + 1;
					string hsuffix = "";
					if (h == 1) hsuffix = "st";
					if (h == 2) hsuffix = "nd";
					s = h.ToString() + hsuffix + " Half"; 
					break;
				case UnitsTypes.YearUnits:
					s = mDate.ToString("yyyy");
					break;
				default:
					break;
			}	
			return s;
		}
		/// <summary>
		/// Builds the same label strings as GetMiddleText, case by case.
		/// </summary>
		public static string GetTopText(DateTime mDate, UnitsTypes mUnitType)
		{				
			int Order = AppActivity.MPPFile.OptionsViewDate.Order;
			string Separator = AppActivity.MPPFile.OptionsViewDate.Separator;
			
			string s = "";	
			switch (mUnitType)
			{
				case UnitsTypes.MinuteUnits:
					s = mDate.ToString("t");
					break;
				case UnitsTypes.HourUnits:
					s = mDate.ToString("t");
					break;
				case UnitsTypes.DayUnits:
					s = mDate.ToString("ddd");
					string Day = mDate.ToString("dd");
					string Month = mDate.ToString("MMM");
					if (Order == 0 || Order == 3 || Order == 4) {
						s = s + " " + Month + " " + Day;  
					} else {
						s = s + " " + Day + " " + Month;  
					}
					break;			
				case UnitsTypes.WeekUnits:
					Day = mDate.Day.ToString() + ",";
					Month = mDate.ToString("MMM");
					string Year = @"'"+mDate.ToString("yy");
					if (Order == 0) { s = Month + " " + Day + " " + Year; }
					if (Order == 1) { s = Day + " " + Month + " " + Year; }
					if (Order == 2) { s = Day + " " + Year + " " + Month; }
					if (Order == 3) { s = Month + " " + Year + " " + Day; }
					if (Order == 4) { s = Year + " " + Month + " " + Day; }
					if (Order == 5) { s = Year + " " + Day + " " + Month; }
					if (s[s.Length-1] == ',') s = s.Substring(0,s.Length-1);
					break;
				case UnitsTypes.TenDayUnits:
					Day = mDate.Day.ToString();
					Month = mDate.ToString("MMMM");
					if (Order == 0 || Order == 3 || Order == 4) {
						s = Month + " " + Day;  
					} else {
						s = Day + " " + Month;  
					}
					break;
				case UnitsTypes.MonthUnits:
					s = mDate.ToString("MMMM");
					break;		
				case UnitsTypes.QuarterUnits:
					var q = ((mDate.Month - 1) / 3) + 1;
					string suffix = "";
					if (q == 1) suffix = "st";
					if (q == 2) suffix = "nd";
					if (q == 3) suffix = "rd";
					if (q == 4) suffix = "th";
					s = q.ToString() + suffix + " Quarter"; 
					break;
				case UnitsTypes.HalfYearUnits:
					var h = ((mDate.Month - 1) / 6) + 1;
					string hsuffix = "";
					if (h == 1) hsuffix = "st";
					if (h == 2) hsuffix = "nd";
					s = h.ToString() + hsuffix + " Half"; 
					break;
				case UnitsTypes.YearUnits:
					s = mDate.ToString("yyyy");
					break;
				default:
					break;
			}	
			return s;
		}
		/// <summary>
		/// Returns true when lowerCount lowerUnits span no more than upperCount upperUnits. Both
		/// are converted to minutes using a 30-day month, a 10-day slot and a 360-day year. An
		/// unknown unit counts as 0. Example: 7 days is 10080, equal to 1 week, so the result is
		/// true.
		/// </summary>
		public static bool Compare (UnitsTypes lowerUnit, int lowerCount, UnitsTypes upperUnit, int upperCount)
		{
			int upperNum = 0, lowerNum = 0;
			switch (lowerUnit)
			{
				case UnitsTypes.MinuteUnits:
					lowerNum = lowerCount;
					break;
				case UnitsTypes.HourUnits:
					lowerNum = 60 * lowerCount;
					break;
				case UnitsTypes.DayUnits:
					lowerNum = 1440 * lowerCount;
					break;		
				case UnitsTypes.WeekUnits:
					lowerNum = 10080 * lowerCount;
					break;
				case UnitsTypes.TenDayUnits:
					lowerNum = 14400 * lowerCount;
					break;
				case UnitsTypes.MonthUnits:
					lowerNum = 43200 * lowerCount;
					break;		
				case UnitsTypes.QuarterUnits:
					lowerNum = 129600 * lowerCount;
					break;
				case UnitsTypes.HalfYearUnits:
					lowerNum = 259200 * lowerCount;
					break;
				case UnitsTypes.YearUnits:
					lowerNum = 518400 * lowerCount;
					break;
				default:
					break;
			}
			switch (upperUnit)
			{
				case UnitsTypes.MinuteUnits:
					upperNum = upperCount;
					break;
				case UnitsTypes.HourUnits:
					upperNum = 60 * upperCount;
					break;
				case UnitsTypes.DayUnits:
					upperNum = 1440 * upperCount;
					break;		
				case UnitsTypes.WeekUnits:
					upperNum = 10080 * upperCount;
					break;
				case UnitsTypes.TenDayUnits:
					upperNum = 14400 * upperCount;
					break;
				case UnitsTypes.MonthUnits:
					upperNum = 43200 * upperCount;
					break;		
				case UnitsTypes.QuarterUnits:
					upperNum = 129600 * upperCount;
					break;
				case UnitsTypes.HalfYearUnits:
					upperNum = 259200 * upperCount;
					break;
				case UnitsTypes.YearUnits:
					upperNum = 518400 * upperCount;
					break;
				default:
					break;
			}
			return (lowerNum <= upperNum);
		}
	}    	
}
