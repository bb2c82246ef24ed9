/*
 * Static helpers that prepare a loaded MPP project for display and do the date and pixel
 * arithmetic behind its Gantt, calendar and team planner views. SetFile installs the language and
 * date options on the file and drops views of screen types the viewer does not handle. The
 * timescale groups snap dates to unit boundaries, widen ranges by padding units, count units
 * between dates and turn units, counts and zoom into pixel widths and tier captions. ZoomTo and
 * CalculateTimescaleSize map a requested span to tier settings, and the Outline methods toggle
 * collapse flags from the selection held by the app activity. Shared state is the cached culture
 * separator and field order, the tinted drawable cache and four scroll bounds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using ValdeTra.Mpp;
using Velvario.CommonAppLogic.Useful;
using AppActivity = ProjectViewer_android.AppActivity;
using Color = Android.Graphics.Color;
using Drawable = Android.Graphics.Drawables.Drawable;
using Environment = System.Environment;

namespace Velvario.Web
{
    /// <summary>
    /// Provides utilities for .Web methods.
    /// </summary>
    public sealed class Utils
    {
        /// <summary>
        /// .NET ticks are 100 ns, so one day is 24 × 3600 × 10,000,000 = 864,000,000,000 ticks;
        /// dividing a TimeSpan's ticks by this gives fractional days for the pixel conversions.
        /// </summary>
        public const long TICKS_IN_DAY = 864000000000;
        /// <summary>
        /// One hour is 3600 × 10,000,000 ticks; GetUnitsInTimeSpan divides it by 60 for minutes and
        /// multiplies it by 24 or 24 × 7 for days and weeks.
        /// </summary>
        public const long TICKS_PER_HOUR = 36000000000;
        /// <summary>
        /// Empty string marks the separator as not yet read; the Separator getter fills it once
        /// from the current culture and keeps it for the process lifetime.
        /// </summary>
        private static string mSeparator = string.Empty;
        /// <summary>
        /// -1 marks the field order as not yet computed; the Order getter fills it once via
        /// GetOrder.
        /// </summary>
        private static int mOrder = -1;

        /// <summary>
        /// Looks the key up in the language dictionary and returns its text; a null entry gives a
        /// readable "not found" string instead of an exception.
        /// </summary>
        public static string LangValue(Lang Lang, string value)
        {
            try
            {
                object obj = Lang.HPVDictionary[value];

                if (obj != null)
                {
                    return obj.ToString();
                }
                else
                {
                    return "Utils:The key " + value + " was not found";
                }
            }
            catch (Exception e)
            {
                // Any exception from the lookup is replaced by a new Exception whose message
                // carries the key and the original message; the original exception is not attached
                // as the inner exception.
                throw new Exception("Utils.LangValue(" + value + "): " + e.Message);
            }
        }

        /// <summary>
        /// Set Mpp file for the Web display
        /// </summary>
        /// <param name="mppFile">Initial Mpp file</param>
        /// <param name="language">Language</param>
        /// <returns>Corrected Mpp file</returns>
        public static MPPFile SetFile(MPPFile mppFile, Lang language)
        {
            mppFile.Lang = language;
            // Date options are created only when missing, so a file's existing settings survive,
            // while the default format below is overwritten on every call.
            if (mppFile.OptionsViewDate == null)
            {
                mppFile.OptionsViewDate = new OptionsViewDate(language);
            }
            mppFile.OptionsViewDate.Default = GetDateFormat();
            // Trimming changes the file's own view dictionary in place; the same MPPFile instance
            // is returned, not a copy.
            RemoveUnknownViews(mppFile.Views);
            return mppFile;
        }

        /// <summary>
        /// Method removes unknown views support for
        /// </summary>
        /// <param name="views">Views of the current Mpp file</param>
        public static void RemoveUnknownViews(Dictionary<string, ViewData> views)
        {
            if (views == null)
                throw new ArgumentNullException("views");
            // Kept views are gathered in a buffer first because a Dictionary cannot be changed
            // while it is being enumerated.
            Dictionary<string, ViewData> buffer = new Dictionary<string, ViewData>();
            // A view survives only when its screen type is one of the listed cases; every other
            // screen type falls out of the switch without being copied.
            foreach (KeyValuePair<string, ViewData> kvp in views)
                switch (kvp.Value.ScreenType)
                {
                    case ScreenTypes.Calendar:
                    case ScreenTypes.DetailGantt:
                    case ScreenTypes.Gantt:
                    case ScreenTypes.Network:
                    case ScreenTypes.PortfolioAnalyzer:
                    case ScreenTypes.PortraitGantt:
                    case ScreenTypes.PortraitNetwork:
                    case ScreenTypes.PortraitPlanning:
                    case ScreenTypes.PortraitRWG:
                    case ScreenTypes.PortraitResource:
                    case ScreenTypes.PortraitTask:
                    case ScreenTypes.PortraitTrackingGantt:
                    case ScreenTypes.PortraitUsageSheet:
                    case ScreenTypes.RWG:
                    case ScreenTypes.ResourceUsage:
                    case ScreenTypes.TeamPlanner:
                        buffer.Add(kvp.Key, kvp.Value);
                        break;
                }
            // Clearing and refilling the caller's dictionary keeps its reference unchanged for
            // anyone holding it; an empty dictionary simply stays empty.
            views.Clear();
            foreach (KeyValuePair<string, ViewData> kvp in buffer)
                views.Add(kvp.Key, kvp.Value);
        }

        #region Timescale (Buttom, middle, top) logic

        /// <summary>
        /// Returns true if we should draw backgroundNonWorking.
        /// </summary>
        /// <returns></returns>
        public static bool HasBackgroundNonWorkingRepresentation(Timescale timescale)
        {
            // True only when at least two tiers are shown, the bottom tier counts days, and its
            // count is at most 2. For example Show 3, Days, Count 1 gives true, while Show 3,
            // Days, Count 3 gives false.
            bool retval = true;
            if (timescale.Show < 2)
                retval = false; //top and buttom tier are not shown
            else if (timescale.BottomTier.Units != UnitsTypes.Days)
                retval = false; //bottom tier is not shown as days
            else if (timescale.BottomTier.Count > 2)
                retval = false; //bottom tier days count is bigger then 2
            return retval;
        }

        public static int GetDistanceInPixels(DateTime startDate, DateTime endDate, float pixelsPerDay)
        {
            // Tick difference over ticks per day gives fractional days, times pixels per day;
            // Convert.ToInt32 rounds half to even. Example: 36 hours at 20 px/day is 1.5 × 20 =
            // 30. An end before the start gives a negative distance.
            return Convert.ToInt32(((endDate - startDate).Ticks * 1.0 / TICKS_IN_DAY) * pixelsPerDay);
        }

        public static DateTime CorrectStartDate(DateTime date, Timescale timescale)
        {
            // The start is snapped down to the beginning of its bottom tier unit first, then moved
            // back four units. Example: Days with count 1 and a time of 15:30 on the 10th becomes
            // midnight on the 10th, then midnight on the 6th.
            date = InitDate(date, timescale);
            return CorrectDate(date, timescale, -1);
        }

        public static DateTime CorrectFinishDate(DateTime date, Timescale timescale)
        {
            // Unlike the start, the finish is not snapped to a unit boundary; only its time of day
            // is dropped before it moves forward four units.
            SetTime000(ref date);
            return CorrectDate(date, timescale, +1);
        }

        public static DateTime CorrectDate(DateTime date, Timescale timescale, int sign)
        {
            // Padding is four bottom tier periods, each Count units long; sign -1 moves the date
            // earlier and +1 later.
            const int count = 4;
            switch (timescale.BottomTier.Units)
            {
                case UnitsTypes.Minutes: date = date.AddMinutes(sign * timescale.BottomTier.Count * count); break;
                case UnitsTypes.Hours: date = date.AddHours(sign * timescale.BottomTier.Count * count); break;
                case UnitsTypes.Days: date = date.AddDays(sign * timescale.BottomTier.Count * count); break;
                case UnitsTypes.Weeks: date = date.AddDays(sign * timescale.BottomTier.Count * count * 7); break;
                // Thirds use integer division, so Count 1 gives 4 / 3 = 1 month and sign -1 gives
                // -4 / 3 = -1, since C# truncates toward zero. A unit type not listed leaves the
                // date unchanged.
                case UnitsTypes.Thirdsofmonths: date = date.AddMonths(sign * timescale.BottomTier.Count * count / 3); break;
                case UnitsTypes.Months: date = date.AddMonths(sign * timescale.BottomTier.Count * count); break;
                case UnitsTypes.Quarters: date = date.AddMonths(sign * timescale.BottomTier.Count * count * 3); break;
                case UnitsTypes.Halves: date = date.AddMonths(sign * timescale.BottomTier.Count * count * 6); break;
                case UnitsTypes.Years: date = date.AddMonths(sign * timescale.BottomTier.Count * count * 12); break;
            }
            return date;
        }

        #endregion

        #region Timescale (Buttom, middle, top) caption

        /// <summary>
        /// No fixed width is passed, so the date pattern supplies the base width for this
        /// timescale.
        /// </summary>
        public static int GetUnitSize(Timescale mTimescale, MPPDatePattern mDatePattern, int xZoom)
        {
            return GetUnitSize(mTimescale, mDatePattern, xZoom, false, 0);
        }

        /// <summary>
        /// No fixed width is passed, so the per-unit default widths in the full overload apply.
        /// </summary>
        public static int GetUnitSize(UnitsTypes mUnitType, int mSize, bool mSame, int xZoom)
        {
            return GetUnitSize(mUnitType, mSize, mSame, xZoom, false, 0);
        }

        /// <summary>
        /// Base width is 20 pixels for minutes, hours, days and thirds and 40 for weeks and longer
        /// units unless a width is given; mSame multiplies it by a per-unit factor. The result is
        /// scaled by mSize and xZoom as percentages, truncated, and kept at least 1. A unit type
        /// not in the switch keeps the given width, or 20 when none is given.
        /// </summary>
        public static int GetUnitSize(UnitsTypes mUnitType, int mSize, bool mSame, int xZoom, bool mUseSpecifiedUnitSize,
                                      int mUnitSize)
        {
            int retval = mUseSpecifiedUnitSize ? mUnitSize : 20;
            switch (mUnitType)
            {
                case UnitsTypes.Minutes:
                    if (!mUseSpecifiedUnitSize) mUnitSize = 20;
                    if (!mSame) retval = mUnitSize;
                    else retval = mUnitSize * 2;
                    break;
                case UnitsTypes.Hours:
                    if (!mUseSpecifiedUnitSize) mUnitSize = 20;
                    if (!mSame) retval = mUnitSize;
                    else retval = mUnitSize * 3;
                    break;
                case UnitsTypes.Days:
                    if (!mUseSpecifiedUnitSize) mUnitSize = 20;
                    if (!mSame) retval = mUnitSize;
                    else retval = mUnitSize * 4;
                    break;
                case UnitsTypes.Weeks:
                    if (!mUseSpecifiedUnitSize) mUnitSize = 40;
                    if (!mSame) retval = mUnitSize;
                    else retval = mUnitSize * 2;
                    break;
                case UnitsTypes.Thirdsofmonths:
                    if (!mUseSpecifiedUnitSize) mUnitSize = 20;
                    if (!mSame) retval = mUnitSize;
                    else retval = mUnitSize * 4;
                    break;
                case UnitsTypes.Months:
                    if (!mUseSpecifiedUnitSize) mUnitSize = 40;
                    if (!mSame) retval = mUnitSize;
                    else retval = mUnitSize * 4;
                    break;
                case UnitsTypes.Quarters:
                    if (!mUseSpecifiedUnitSize) mUnitSize = 40;
                    if (!mSame) retval = mUnitSize;
                    else retval = mUnitSize * 2;
                    break;
                case UnitsTypes.Halves:
                    if (!mUseSpecifiedUnitSize) mUnitSize = 40;
                    if (!mSame) retval = mUnitSize;
                    else retval = (mUnitSize * 3 / 2);
                    break;
                case UnitsTypes.Years:
                    if (!mUseSpecifiedUnitSize) mUnitSize = 40;
                    if (!mSame) retval = mUnitSize;
                    else retval = (mUnitSize);
                    break;
            }
            // Example: Months, not same, mSize 100, xZoom 150 gives 40 × 1.0 × 1.5 = 60; a tiny
            // zoom such as 1 with Days gives 0.2, which the clamp below raises to 1.
            retval = (int)((retval * mSize / 100.0) * (xZoom / 100.0));
            if (retval < 1) retval = 1;
            return retval;
        }

        /// <summary>
        /// Width comes from the date pattern unless a width is given, then it is scaled by the
        /// timescale's Size and xZoom as percentages and kept at least 1. Example: pattern width
        /// 30, Size 120, xZoom 50 gives 30 × 1.2 × 0.5 = 18.
        /// </summary>
        public static int GetUnitSize(Timescale mTimescale, MPPDatePattern mDatePattern, int xZoom,
                                      bool mUseSpecifiedUnitSize, int mUnitSize)
        {
            int retval = mUseSpecifiedUnitSize ? mUnitSize : 20;

            if (!mUseSpecifiedUnitSize)
                mUnitSize = mDatePattern.GetSize(mTimescale);

            retval = (int)((mUnitSize * (double)mTimescale.Size / 100) * xZoom / 100);
            if (retval < 1)
                retval = 1;
            return retval;
        }

        public static float GetStep(UnitsTypes mUnitType, int mSize, int mCount, bool mSame, int xZoom)
        {
            // -1 means no fixed width, so GetUnitSize uses its per-unit defaults.
            return GetStep(mUnitType, mSize, mCount, mSame, xZoom, -1);
        }

        public static float GetStep(UnitsTypes mUnitType, int mSize, int mCount, bool mSame, int xZoom, int mUnitSize)
        {
            // The -1 sentinel turns into mUseSpecifiedUnitSize false; any other value is used as
            // the fixed base width.
            double retval = GetUnitSize(mUnitType, mSize, mSame, xZoom, !(mUnitSize == -1), mUnitSize);
            // convert to minutes
            switch (mUnitType)
            {
                // Each branch turns the width of one unit into the width of one day: multiply by
                // units per day (1440 minutes, 24 hours) or divide by the days one unit spans (7
                // for a week, 10 for a third).
                case UnitsTypes.Minutes:
                    retval *= 1440;
                    break;
                case UnitsTypes.Hours:
                    retval *= 24;
                    break;
                case UnitsTypes.Days:
                    retval *= 1;
                    break;
                case UnitsTypes.Weeks:
                    retval /= 7;
                    break;
                case UnitsTypes.Thirdsofmonths:
                    retval /= 10;
                    break;
                case UnitsTypes.Months:
                    retval /= 30.416666666666668;
                    break;
                case UnitsTypes.Quarters:
                    retval /= 91.25;
                    break;
                case UnitsTypes.Halves:
                    retval /= 182.5;
                    break;
                case UnitsTypes.Years:
                    retval /= 365;
                    break;
            }
            // Dividing by the tier count spreads the day width over the grouped units. Example:
            // Days, default width 20, mSize 100, xZoom 100, not same: 20 × 1 / 2 = 10 for count 2;
            // Weeks with count 1 gives 40 / 7 ≈ 5.71.
            retval /= mCount;
            return (float)(retval);
        }

        /// <summary>
        /// Snaps a date down to the first unit of its group of mCount units, dropping finer fields.
        /// Weeks, thirds of months and years ignore mCount, and a zero count throws only in the
        /// branches that divide by it.
        /// </summary>
        public static DateTime SetStartCount(DateTime mDate, UnitsTypes mUnitType, int mYearStartMonth, int mWeekStartDay,
                                             int mCount)
        {
            DateTime retval = mDate;
            int itime;
            switch (mUnitType)
            {
                case UnitsTypes.Minutes:
                    if (mCount == 0)
                        throw new Exception("GanttUnit.SetStartCount: mCount is 0. Avoided divide by 0.");
                    // The minute is rounded down to a multiple of mCount and seconds are dropped;
                    // with count 15, minute 37 becomes 30.
                    retval = new DateTime(mDate.Year, mDate.Month, mDate.Day, mDate.Hour, (mDate.Minute / mCount) * mCount, 0);
                    break;
                case UnitsTypes.Hours:
                    if (mCount == 0)
                        throw new Exception("GanttUnit.SetStartCount: mCount is 0. Avoided divide by 0.");
                    retval = new DateTime(mDate.Year, mDate.Month, mDate.Day, (mDate.Hour / mCount) * mCount, 0, 0);
                    break;
                case UnitsTypes.Days:
                    if (mCount == 0)
                        throw new Exception("GanttUnit.SetStartCount: mCount is 0. Avoided divide by 0.");
                    // Days are grouped from the 1st of the month: count 7 and day 17 give (16 / 7)
                    // × 7 + 1 = 15, so the 15th.
                    int day = ((((mDate.Day - 1) / mCount) * mCount) + 1);
                    retval = new DateTime(mDate.Year, mDate.Month, 1, 0, 0, 0);
                    retval = retval.AddDays(day - 1);
                    break;
                case UnitsTypes.Weeks:
                    // In C# the remainder keeps the dividend's sign, so (start − dayOfWeek − 7) %
                    // 7 lies in −6..0 and moves back to the latest week start day. Example: Monday
                    // start (1), Thursday (4): (1 − 4 − 7) % 7 = −3, three days back to Monday.
                    retval = mDate.AddDays((mWeekStartDay - Convert.ToInt32(retval.DayOfWeek) - 7) % 7);
                    retval = new DateTime(retval.Year, retval.Month, retval.Day);
                    break;
                case UnitsTypes.Thirdsofmonths:
                    // Day 31 is treated as 30 so it falls in the third that starts on the 21st;
                    // days 1–10 map to the 1st and 11–20 to the 11th.
                    int day2 = (mDate.Day < 31) ? mDate.Day : 30;
                    retval = new DateTime(mDate.Year, mDate.Month, (((day2 - 1) / 10) * 10) + 1, 0, 0, 0);
                    break;
                case UnitsTypes.Months:
                    if (mCount == 0)
                        throw new Exception("GanttUnit.SetStartCount: mCount is 0. Avoided divide by 0.");
                    // Months are grouped from January: count 3 and month 8 give (7 / 3) × 3 + 1 =
                    // 7, so July 1.
                    itime = ((mDate.Month - 1) / mCount) * mCount + 1;
                    retval = new DateTime(mDate.Year, 1, 1, 0, 0, 0);
                    retval = retval.AddMonths(itime - 1);
                    break;
                case UnitsTypes.Quarters:
                    if (mCount == 0)
                        throw new Exception("GanttUnit.SetStartCount: mCount is 0. Avoided divide by 0.");
                    // Quarters are grouped by quarter index: count 2 and month 8 give quarter
                    // index 2, (2 / 2) × 2 × 3 + 1 = 7, so July 1.
                    itime = (((mDate.Month - 1) / 3) / mCount) * mCount * 3 + 1;
                    retval = new DateTime(mDate.Year, 1, 1, 0, 0, 0);
                    retval = retval.AddMonths(itime - 1);
                    break;
                case UnitsTypes.Halves:
                    if (mCount == 0)
                        throw new Exception("GanttUnit.SetStartCount: mCount is 0. Avoided divide by 0.");
                    // Halves likewise: count 2 and month 8 give half index 1, (1 / 2) × 2 × 6 + 1
                    // = 1, so January 1.
                    itime = (((mDate.Month - 1) / 6) / mCount) * mCount * 6 + 1;
                    retval = new DateTime(mDate.Year, 1, 1, 0, 0, 0);
                    retval = retval.AddMonths(itime - 1);
                    break;
                case UnitsTypes.Years:
                    retval = new DateTime(mDate.Year, 1, 1, 0, 0, 0);
                    break;
            }
            return retval;
        }

        /// <summary>
        /// Moves the date to the end of its unit, then extends it by whole units until the distance
        /// from mStart is a multiple of mCount. Example: Months, start on January 1, date
        /// mid-April, count 3: SetFinish gives May 1, UnitsDif is 4, 4 % 3 = 1, so two months are
        /// added, giving July 1. mCount must be non-zero because the modulo throws
        /// DivideByZeroException.
        /// </summary>
        public static DateTime SetFinishCount(DateTime mStart, DateTime mDate, UnitsTypes mUnitType, int mYearStartMonth, int mWeekStartDay, int mCount)
        {
            DateTime retval = SetFinish(mDate, mUnitType, mYearStartMonth, mWeekStartDay);
            int i = UnitsDif(mStart, retval, mUnitType);
            if (i % mCount != 0)
            {
                retval = AddUnit(retval, mUnitType, (mCount - (i % mCount)));
            }
            return retval;
        }

        /// <summary>
        /// Sets the finish date for your given unit
        /// </summary>
        /// <param name="mDate">The given date</param>
        /// <param name="mUnitType">One unit type</param>
        /// <returns></returns>
        public static DateTime SetFinish(DateTime mDate, UnitsTypes mUnitType, int mYearStartMonth, int mWeekStartDay)
        {
            // Returns the start of the unit after the one holding mDate, an exclusive end. A date
            // already on a boundary still moves a full unit forward, so exactly 10:00 with Hours
            // becomes 11:00.
            DateTime result = mDate;
            switch (mUnitType)
            {
                case UnitsTypes.Minutes:
                    result = new DateTime(mDate.Year, mDate.Month, mDate.Day, mDate.Hour, mDate.Minute, 0);
                    result = result.AddMinutes(1);
                    break;
                case UnitsTypes.Hours:
                    result = new DateTime(mDate.Year, mDate.Month, mDate.Day, mDate.Hour, 0, 0);
                    result = result.AddHours(1);
                    break;
                case UnitsTypes.Days:
                    result = new DateTime(mDate.Year, mDate.Month, mDate.Day, 0, 0, 0);
                    result = result.AddDays(1);
                    break;
                case UnitsTypes.Weeks:
                    result = new DateTime(mDate.Year, mDate.Month, mDate.Day, 0, 0, 0);
                    // The added value ranges over 1..7 days to the next week start. Example:
                    // Monday start (1), Thursday (4): (1 − 4 − 7) % 7 + 7 = 4, so the next Monday;
                    // a Monday itself gives 0 + 7, the following Monday.
                    result = result.AddDays((mWeekStartDay - Convert.ToInt32(result.DayOfWeek) - 7) % 7 + 7);
                    break;
                case UnitsTypes.Thirdsofmonths:
                    int day = (mDate.Day < 31) ? mDate.Day : 30;
                    // The date is first snapped to its third, then AddUnit moves one third on: day
                    // 15 becomes the 11th and then the 21st, and day 25 becomes the 21st and then
                    // the 1st of the next month.
                    result = new DateTime(mDate.Year, mDate.Month, (((day - 1) / 10) * 10) + 1, 0, 0, 0);
                    result = AddUnit(result, UnitsTypes.Thirdsofmonths, 1);
                    break;
                case UnitsTypes.Months:
                    result = new DateTime(mDate.Year, mDate.Month, 1, 0, 0, 0);
                    result = result.AddMonths(1);
                    break;
                case UnitsTypes.Quarters:
                    result = new DateTime(mDate.Year, 1, 1, 0, 0, 0);
                    // The quarter end is counted in months from January 1: month 5 gives (4 / 3 +
                    // 1) × 3 = 6, so July 1.
                    result = result.AddMonths(((mDate.Month - 1) / 3 + 1) * 3);
                    break;
                case UnitsTypes.Halves:
                    result = new DateTime(mDate.Year, 1, 1, 0, 0, 0);
                    // Month 5 gives (4 / 6 + 1) × 6 = 6, so July 1; month 9 gives 12, so January 1
                    // of the next year.
                    result = result.AddMonths(((mDate.Month - 1) / 6 + 1) * 6);
                    break;
                case UnitsTypes.Years:
                    result = new DateTime(mDate.Year + 1, 1, 1, 0, 0, 0);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Counts whole units from mStart to mFinish; the dates are swapped when reversed and the
        /// sign is restored at the end. Minutes to weeks truncate elapsed time, while thirds,
        /// months, quarters, halves and years compare calendar fields, so months from the 31st to
        /// the 1st of the next month count as 1.
        /// </summary>
        public static int UnitsDif(DateTime mStart, DateTime mFinish, UnitsTypes mUnitType)
        {
            int result = 0;
            int sign = 1;
            TimeSpan timeSpan;
            if (mStart.Ticks > mFinish.Ticks)
            {
                DateTime date = mFinish;
                mFinish = mStart;
                mStart = date;
                sign = -1;
            }
            switch (mUnitType)
            {
                case UnitsTypes.Minutes:
                    timeSpan = mFinish.Subtract(mStart);
                    result = (int)timeSpan.TotalMinutes;
                    break;
                case UnitsTypes.Hours:
                    timeSpan = mFinish.Subtract(mStart);
                    result = (int)timeSpan.TotalHours;
                    break;
                case UnitsTypes.Days:
                    timeSpan = mFinish.Subtract(mStart);
                    result = (int)timeSpan.TotalDays;
                    break;
                case UnitsTypes.Weeks:
                    timeSpan = mFinish.Subtract(mStart);
                    // Whole days are truncated first, then divided by 7: 13.9 days gives 13 / 7 =
                    // 1 week.
                    result = (int)timeSpan.TotalDays / 7;
                    break;
                case UnitsTypes.Thirdsofmonths:
                    result = ((mFinish.Year - mStart.Year) * 12 * 3);
                    result += ((mFinish.Month - mStart.Month) * 3);
                    // Year and month differences count 36 and 3 thirds each, and the day
                    // difference adds a truncated tenth; the 5th to the 25th of one month gives 20
                    // / 10 = 2.
                    result += ((mFinish.Day - mStart.Day) / 10);
                    break;
                case UnitsTypes.Months:
                    result = ((mFinish.Year - mStart.Year) * 12);
                    result += mFinish.Month - mStart.Month;
                    break;
                case UnitsTypes.Quarters:
                    result = ((mFinish.Year - mStart.Year) * 4);
                    // Integer division truncates toward zero: November to February of the next
                    // year gives 4 + (2 − 11) / 3 = 4 − 3 = 1.
                    result += ((mFinish.Month - mStart.Month) / 3);
                    break;
                case UnitsTypes.Halves:
                    result = ((mFinish.Year - mStart.Year) * 2);
                    result += ((mFinish.Month - mStart.Month) / 6);
                    break;
                case UnitsTypes.Years:
                    result = mFinish.Year - mStart.Year;
                    break;
            }
            return result * sign;
        }

        public static int UnitsDifCount(DateTime mStart, DateTime mFinish, UnitsTypes mUnitType, int mCount)
        {
            if (mCount == 0)
                throw new Exception("GanttUnit.UnitsDifCount: mCount is 0. Avoided divide by 0.");
            // Whole groups of mCount units, truncated toward zero; 7 days with count 3 gives 2.
            return UnitsDif(mStart, mFinish, mUnitType) / mCount;
        }

        /// <summary>
        /// Moves a date by count units, negative counts moving back. DateTime.AddMonths clamps the
        /// day to the target month's length, so the 31st plus one month can land on the 28th, 29th
        /// or 30th.
        /// </summary>
        public static DateTime AddUnit(DateTime mDate, UnitsTypes mUnitType, int count)
        {
            DateTime result = mDate;
            int day;
            switch (mUnitType)
            {
                case UnitsTypes.Minutes:
                    result = mDate.AddMinutes(count);
                    break;
                case UnitsTypes.Hours:
                    result = mDate.AddHours(count);
                    break;
                case UnitsTypes.Days:
                    result = mDate.AddDays(count);
                    break;
                case UnitsTypes.Weeks:
                    result = mDate.AddDays(count * 7);
                    break;
                case UnitsTypes.Thirdsofmonths:
                    // Whole months come from count / 3; the remainder thirds move the day by 10
                    // each, wrapping through a 30-day month. Example: the 21st plus one third: day
                    // 31 exceeds 30, so one month is added and day becomes 1, ending on the 1st of
                    // the next month. The 1st minus one third: day −9 is below 0, so a month back
                    // and day 21.
                    result = mDate.AddMonths(count / 3);
                    day = (mDate.Day + ((count % 3) * 10));
                    if (day < 0)
                    {
                        result = result.AddMonths(-1);
                        day = day + 30;
                    }
                    else if (day > 30)
                    {
                        result = result.AddMonths(1);
                        day = day - 30;
                    }
                    // The day is set by offset from the original day, so the month moves above are
                    // kept while the day lands on the computed value.
                    result = result.AddDays(day - mDate.Day);
                    break;
                case UnitsTypes.Months:
                    result = mDate.AddMonths(count);
                    break;
                case UnitsTypes.Quarters:
                    result = mDate.AddMonths(count * 3);
                    break;
                case UnitsTypes.Halves:
                    result = mDate.AddMonths(count * 6);
                    break;
                case UnitsTypes.Years:
                    result = mDate.AddYears(count);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Counts the count-sized units needed to cover the span, rounding up twice. Example: 25
        /// hours, Hours, count 6: 25 hours, 25 / 6 ≈ 4.17, up to 5; Days with count 1 gives
        /// ceil(1.04) = 2. Unit types other than minutes to weeks return 0.
        /// </summary>
        public static long GetUnitsInTimeSpan(TimeSpan timeSpan, UnitsTypes mUnitType, int count)
        {
            long retval = 0;
            switch (mUnitType)
            {
                case UnitsTypes.Minutes:
                    retval = (long)Math.Ceiling(Math.Ceiling(timeSpan.Ticks / (TICKS_PER_HOUR * 1.0 / 60)) / count);
                    break;
                case UnitsTypes.Hours:
                    retval = (long)Math.Ceiling(Math.Ceiling(timeSpan.Ticks / (TICKS_PER_HOUR * 1.0)) / count);
                    break;
                case UnitsTypes.Days:
                    retval = (long)Math.Ceiling(Math.Ceiling(timeSpan.Ticks / (TICKS_PER_HOUR * 1.0 * 24)) / count);
                    break;
                case UnitsTypes.Weeks:
                    retval = (long)Math.Ceiling(Math.Ceiling(timeSpan.Ticks / (TICKS_PER_HOUR * 1.0 * 24 * 7)) / count);
                    break;
            }
            return retval;
        }

        #endregion

        #region Separator and Order

        /// <summary>
        /// Lazily reads and caches the current culture's date separator; later culture changes are
        /// not seen.
        /// </summary>
        private static string Separator
        {
            get
            {
                if (mSeparator == string.Empty)
                    mSeparator = GetSeparator();
                return mSeparator;
            }
        }

        private static string GetSeparator()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator;
        }

        /// <summary>
        /// Lazily computes and caches the culture's day, month and year order code.
        /// </summary>
        private static int Order
        {
            get
            {
                if (mOrder == -1)
                    mOrder = GetOrder();
                return mOrder;
            }
        }

        /// <summary>
        /// Splits the culture's short date pattern by its separator and reads the first letter of
        /// the first three pieces. Examples: "M/d/yyyy" gives "MDY" and code 0, "dd.MM.yyyy" gives
        /// "DMY" and code 1; any other letter order gives 7. A pattern that yields fewer than three
        /// pieces or an empty piece makes the indexing throw.
        /// </summary>
        private static int GetOrder()
        {
            int result = 0;
            string[] s = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.Split(
                                                            CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator.ToCharArray());
            string sorder = Char.ToUpper(s[0][0]).ToString() + Char.ToUpper(s[1][0]) + Char.ToUpper(s[2][0]);
            switch (sorder)
            {
                case "MDY": result = 0; break;
                case "DMY": result = 1; break;
                case "DYM": result = 2; break;
                case "MYD": result = 3; break;
                case "YMD": result = 4; break;
                case "YDM": result = 5; break;
                default: result = 7; break;
            }
            return result;
        }

        #endregion Separator and Order

        #region Timescale creating

        /// <summary>
        /// Short caption for one bottom tier cell. The file's date options supply the separator
        /// when present, otherwise the cached culture separator; month and day names follow the
        /// current culture.
        /// </summary>
        public static string GetBottomText(DateTime mDate, UnitsTypes mUnitType, OptionsViewDate OptionsView)
        {
            string separator = (OptionsView != null) ? OptionsView.Separator : Separator;
            string retval = "";
            switch (mUnitType)
            {
                case UnitsTypes.Minutes:
                    retval = mDate.Minute.ToString();
                    break;
                case UnitsTypes.Hours:
                    retval = mDate.Hour.ToString();
                    break;
                case UnitsTypes.Days:
                    // Only the first letter of the abbreviated weekday name is shown.
                    retval = mDate.ToString("ddd")[0].ToString();
                    break;
                case UnitsTypes.Weeks:
                    string day = mDate.Day.ToString();
                    string month = mDate.Month.ToString();
                    // Weeks show the numeric month and day of the week's first date joined by the
                    // separator, such as 3/14 with "/".
                    retval = month + separator + day;
                    break;
                case UnitsTypes.Thirdsofmonths:
                    // Thirds are labelled by position in the month: days 1–10 "B", 11–20 "M", 21
                    // and later "E".
                    if (mDate.Day < 11)
                        retval = "B";
                    else if (mDate.Day < 21)
                        retval = "M";
                    else
                        retval = "E";
                    break;
                case UnitsTypes.Months:
                    retval = mDate.ToString("MMM");
                    break;
                case UnitsTypes.Quarters:
                    // Quarter number from the month: May gives (4 / 3 + 1) = 2, so "Qtr 2".
                    retval = "Qtr " + ((mDate.Month - 1) / 3 + 1).ToString();
                    break;
                case UnitsTypes.Halves:
                    retval = "H" + ((mDate.Month - 1) / 6 + 1).ToString();
                    break;
                case UnitsTypes.Years:
                    // A two-digit year behind an apostrophe.
                    retval = ("'" + mDate.ToString("yy"));
                    break;
            }
            return retval;
        }

        /// <summary>
        /// Longer caption for one middle tier cell, laid out by the day, month and year order from
        /// the file's options or the culture. Order codes 0, 3 and 4 put the month before the day,
        /// while the others put the day first.
        /// </summary>
        public static string GetMiddleText(DateTime mDate, UnitsTypes mUnitType, OptionsViewDate OptionsView)
        {
            int order = (OptionsView != null) ? OptionsView.Order : Order;
            string separator = (OptionsView != null) ? OptionsView.Separator : Separator;
            string retval = "";
            switch (mUnitType)
            {
                case UnitsTypes.Minutes:
                    retval = mDate.ToString("t");
                    break;
                case UnitsTypes.Hours:
                    retval = mDate.ToString("t");
                    break;
                case UnitsTypes.Days:
                    // Days show the abbreviated weekday followed by month and two-digit day in the
                    // order the culture's date pattern uses.
                    retval = mDate.ToString("ddd");
                    string day = mDate.ToString("dd");
                    string month = mDate.ToString("MMM");
                    switch (order)
                    {
                        case 0://MDY 
                        case 3://MYD 
                        case 4://YMD 
                            retval += " " + month + " " + day;
                            break;
                        default:
                            retval += " " + day + " " + month;
                            break;
                    }
                    break;
                case UnitsTypes.Weeks:
                    // The day carries a trailing comma so it reads "Mar 5, '24"-style in
                    // month-first layouts; when the day lands last (orders 3 and 4) the comma is
                    // trimmed below.
                    string strday = mDate.Day.ToString() + ",";
                    string strmonth = mDate.ToString("MMM");
                    string stryear = "'" + mDate.ToString("yy");
                    if (order == 0)
                        retval = strmonth + " " + strday + " " + stryear;
                    if (order == 1)
                        retval = strday + " " + strmonth + " " + stryear;
                    if (order == 2)
                        retval = strday + " " + stryear + " " + strmonth;
                    if (order == 3)
                        retval = strmonth + " " + stryear + " " + strday;
                    if (order == 4)
                        retval = stryear + " " + strmonth + " " + strday;
                    if (order == 5)
                        retval = stryear + " " + strday + " " + strmonth;
                    if (retval[retval.Length - 1] == ',')
                        retval = retval.Substring(0, retval.Length - 1);
                    break;
                case UnitsTypes.Thirdsofmonths:
                    day = mDate.Day.ToString();
                    // Thirds show the full month name and the day of the third's first date.
                    string mstring = mDate.ToString("MMMM");
                    switch (order)
                    {
                        case 0://MDY 
                        case 3://MYD 
                        case 4://YMD 
                            retval = mstring + " " + day;
                            break;
                        default:
                            retval = day + " " + mstring;
                            break;
                    }
                    break;
                case UnitsTypes.Months:
                    retval = mDate.ToString("MMMM");
                    break;
                case UnitsTypes.Quarters:
                    // Quarter number with an English ordinal suffix, e.g. month 8 gives 3 and "3rd
                    // Quarter".
                    int counter = ((mDate.Month - 1) / 3 + 1);
                    string add = "";
                    if (counter == 1)
                        add = "st";
                    if (counter == 2)
                        add = "nd";
                    if (counter == 3)
                        add = "rd";
                    if (counter == 4)
                        add = "th";
                    retval = counter + add + " Quarter";
                    break;
                case UnitsTypes.Halves:
                    // Half number with an ordinal suffix: months 1–6 give "1st Half", months 7–12
                    // "2nd Half".
                    counter = ((mDate.Month - 1) / 6 + 1);
                    add = "";
                    if (counter == 1)
                        add = "st";
                    if (counter == 2)
                        add = "nd";
                    retval = counter + add + " Half";
                    break;
                case UnitsTypes.Years:
                    retval = mDate.ToString("yyyy");
                    break;
            }
            return retval;
        }

        /// <summary>
        /// Produces the same caption as GetMiddleText for every unit type, using the same order and
        /// the same layouts.
        /// </summary>
        public static string GetTopText(DateTime mDate, UnitsTypes mUnitType, OptionsViewDate OptionsView)
        {
            int order = (OptionsView != null) ? OptionsView.Order : Order;
            string separator = (OptionsView != null) ? OptionsView.Separator : Separator;
            string retval = "";
            switch (mUnitType)
            {
                case UnitsTypes.Minutes:
                    retval = mDate.ToString("t");
                    break;
                case UnitsTypes.Hours:
                    retval = mDate.ToString("t");
                    break;
                case UnitsTypes.Days:
                    retval = mDate.ToString("ddd");
                    string day = mDate.ToString("dd");
                    string month = mDate.ToString("MMM");
                    switch (order)
                    {
                        case 0://MDY 
                        case 3://MYD 
                        case 4://YMD 
                            retval += " " + month + " " + day;
                            break;
                        default:
                            retval += " " + day + " " + month;
                            break;
                    }
                    break;
                case UnitsTypes.Weeks:
                    string strday = mDate.Day.ToString() + ",";
                    string strmonth = mDate.ToString("MMM");
                    string stryear = "'" + mDate.ToString("yy");
                    if (order == 0)
                        retval = strmonth + " " + strday + " " + stryear;
                    if (order == 1)
                        retval = strday + " " + strmonth + " " + stryear;
                    if (order == 2)
                        retval = strday + " " + stryear + " " + strmonth;
                    if (order == 3)
                        retval = strmonth + " " + stryear + " " + strday;
                    if (order == 4)
                        retval = stryear + " " + strmonth + " " + strday;
                    if (order == 5)
                        retval = stryear + " " + strday + " " + strmonth;
                    if (retval[retval.Length - 1] == ',')
                        retval = retval.Substring(0, retval.Length - 1);
                    break;
                case UnitsTypes.Thirdsofmonths:
                    day = mDate.Day.ToString();
                    string mstring = mDate.ToString("MMMM");
                    switch (order)
                    {
                        case 0://MDY 
                        case 3://MYD 
                        case 4://YMD 
                            retval = mstring + " " + day;
                            break;
                        default:
                            retval = day + " " + mstring;
                            break;
                    }
                    break;
                case UnitsTypes.Months:
                    retval = mDate.ToString("MMMM");
                    break;
                case UnitsTypes.Quarters:
                    int counter = ((mDate.Month - 1) / 3 + 1);
                    string add = "";
                    if (counter == 1)
                        add = "st";
                    if (counter == 2)
                        add = "nd";
                    if (counter == 3)
                        add = "rd";
                    if (counter == 4)
                        add = "th";
                    retval = counter + add + " Quarter";
                    break;
                case UnitsTypes.Halves:
                    counter = ((mDate.Month - 1) / 6 + 1);
                    add = "";
                    if (counter == 1)
                        add = "st";
                    if (counter == 2)
                        add = "nd";
                    retval = counter + add + " Half";
                    break;
                case UnitsTypes.Years:
                    retval = mDate.ToString("yyyy");
                    break;
            }
            return retval;
        }

        /// <summary>
        /// The bottom tier sets the scale when more than one tier is shown; otherwise the middle
        /// tier does.
        /// </summary>
        public static float PixelsPerDay(ViewData view)
        {
            if (view.Timescale.Show > 1)
                return PixelsPerDay(view.Timescale.BottomTier.Units, view.Timescale.BottomTier.Count, view.Timescale.Size);
            else
                return PixelsPerDay(view.Timescale.MiddleTier.Units, view.Timescale.MiddleTier.Count, view.Timescale.Size);
        }

        /// <summary>
        /// Conterts dates to pixels recalculating count per 1day
        /// </summary>
        /// <param name="units">Units per tier</param>
        /// <param name="count">Count per tier</param>
        /// <param name="size">Size per tier</param>
        /// <returns>How much pixels one day occupies</returns>
        public static float PixelsPerDay(UnitsTypes units, int count, int size)
        {
            // Column width from PixelsPerColumn divided by the days one column covers. Example:
            // Weeks, count 1, size 100: ceil(36) = 36, 36 / 7 ≈ 5.14 px per day. Hours divide by
            // 1/24, i.e. multiply by 24, so a 16 px hour column gives 384 px per day; minutes and
            // unlisted units return the column width.
            int pixelsPerColumn = PixelsPerColumn(units, count, size);
            switch (units)
            {
                case UnitsTypes.Years:
                    return pixelsPerColumn / 365f;
                case UnitsTypes.Halves:
                    return pixelsPerColumn / 182.5f;
                case UnitsTypes.Quarters:
                    return pixelsPerColumn / 91.2f;
                case UnitsTypes.Months:
                    return pixelsPerColumn / 30.4f;
                case UnitsTypes.Thirdsofmonths:
                    return pixelsPerColumn / 10.133333333333334f;
                case UnitsTypes.Weeks:
                    return pixelsPerColumn / 7f;
                case UnitsTypes.Days:
                    return pixelsPerColumn / 1f;
                case UnitsTypes.Hours:
                    return pixelsPerColumn / (1f / 24); // some sort of rounding
            }
            return pixelsPerColumn;
        }

        /// <summary>
        /// Hours covered by one unit, rounded to an integer: halves give 8760 / 2 = 4380, quarters
        /// 2188.8 → 2189, months 729.6 → 730, thirds 243.2 → 243. Unlisted units, such as minutes,
        /// get the one-week default of 168.
        /// </summary>
        public static int GetHoursPerColumn(UnitsTypes units)
        {
            int retval = 24 * 7;
            switch (units)
            {
                case UnitsTypes.Years: retval = Convert.ToInt32(24 * 365); break;
                case UnitsTypes.Halves: retval = Convert.ToInt32(24 * 365 / 2); break;
                case UnitsTypes.Quarters: retval = Convert.ToInt32(24 * 91.2); break;
                case UnitsTypes.Months: retval = Convert.ToInt32(24 * 30.4); break;
                case UnitsTypes.Thirdsofmonths: retval = Convert.ToInt32(24 * 30.4 / 3); break;
                case UnitsTypes.Weeks: retval = 24 * 7; break;
                case UnitsTypes.Days: retval = 24; break;
                case UnitsTypes.Hours: retval = 1; break;
            }
            return retval;
        }

       

        /// <summary>
        /// Removes time from DateTime time
        /// </summary>
        /// <param name="date">current date</param>
        public static void SetTime000(ref DateTime date)
        {
            // Rebuilds the date at midnight; the new DateTime has DateTimeKind.Unspecified
            // whatever the input's kind.
            date = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
        }

        /// <summary>
        /// Moves time to the end of the date
        /// </summary>
        /// <param name="date">current date</param>
        public static void SetTime235959(ref DateTime date)
        {
            SetTime000(ref date);
            date = date.AddHours(23);
            date = date.AddMinutes(59);
            date = date.AddSeconds(60);
        }

        #endregion

        #region Timescale

        /// <summary>
        /// Snaps a date down to the start of its bottom tier unit, ignoring the tier count, unlike
        /// SetStartCount.
        /// </summary>
        public static DateTime InitDate(DateTime date, Timescale timescale)
        {
            switch (timescale.BottomTier.Units)
            {
                case UnitsTypes.Minutes:
                    date = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0);
                    break;
                case UnitsTypes.Hours:
                    date = new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0);
                    break;
                case UnitsTypes.Days:
                    date = new DateTime(date.Year, date.Month, date.Day);
                    break;
                case UnitsTypes.Weeks:
                    date = new DateTime(date.Year, date.Month, date.Day);
                    // Weeks always snap back to Sunday, since DayOfWeek counts from Sunday as 0;
                    // the project's week start day is not used here.
                    date = date.AddDays(-1 * (int)date.DayOfWeek);
                    break;
                case UnitsTypes.Thirdsofmonths:
                    date = new DateTime(date.Year, date.Month, date.Day);
                    // Thirds snap to the 1st, 11th or 21st: day 17 moves back (16 % 10) = 6 days
                    // to the 11th.
                    date = date.AddDays(-1 * ((date.Day - 1) % 10));
                    break;
                case UnitsTypes.Months:
                    date = new DateTime(date.Year, date.Month, 1);
                    break;
                case UnitsTypes.Quarters:
                    date = new DateTime(date.Year, date.Month, 1);
                    // Quarters snap to the quarter's first month: month 5 moves back (4 % 3) = 1
                    // month to April 1. Halves work the same with 6, so month 9 moves back 2 to
                    // July 1.
                    date = date.AddMonths(-1 * ((date.Month - 1) % 3));
                    break;
                case UnitsTypes.Halves:
                    date = new DateTime(date.Year, date.Month, 1);
                    date = date.AddMonths(-1 * ((date.Month - 1) % 6));
                    break;
                case UnitsTypes.Years:
                    date = new DateTime(date.Year, 1, 1);
                    break;
            }
            return date;
        }

        /// <summary>
        /// Builds one character per calendar day from start to finish inclusive, '1' for a working
        /// day and '0' otherwise by the project calendar. Example: a Monday to the following Sunday
        /// gives seven characters, such as "1111100" with weekends off. Finish one day before start
        /// gives an empty string, and earlier finishes make the string constructor throw for a
        /// negative length.
        /// </summary>
        public static string AllDaysWorking(MPPFile mppFile, DateTime startDate, DateTime finishDate)
        {
            DateTime start = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0);
            DateTime finish = new DateTime(finishDate.Year, finishDate.Month, finishDate.Day, 0, 0, 0);
            int days = finish.Subtract(start).Days + 1;
            StringBuilder procStr = new StringBuilder(new string('1', days));
            MPXCalendar calendar = mppFile.GetProjectCalendar();
            for (DateTime date = start; date.Ticks <= finish.Ticks; date = date.AddDays(1))
            {
                // Both ends are at midnight, so TotalDays is a whole number and serves as the
                // character index.
                int pos = Convert.ToInt32((date - start).TotalDays);
                if (pos >= 0 && pos < procStr.Length)
                {
                    procStr[pos] = calendar.isWorkingDate(date) ? '1' : '0';
                }
            }
            return procStr.ToString();
        }

        #endregion

        #region Mpp library

        /// <summary>
        /// Gives task for a given ID
        /// </summary> 
        /// <param name="id">Task's ID</param>
        /// <returns></returns>
        public static Task GetTaskWithID(MPPFile mppFile, int id)
        {
            // Linear search returning the first task with the ID, or null when none matches.
            Task task = null;
            foreach (Task t in mppFile.AllTasks)
                if (t.ID == id)
                {
                    task = t;
                    break;
                }
            return task;
        }

        /// <summary>
        /// Gives task for assignment ID
        /// </summary>
        /// <param name="id">Task's Assignment ID</param>
        /// <returns></returns>
        public static Task GetTaskWithAssignmentID(MPPFile mppFile, int id)
        {
            // Matches the assignment's unique ID, not its plain ID. The inner break only leaves
            // the assignment loop, so the check at the top of the outer loop stops the task scan
            // once a match is found.
            Task task = null;
            foreach (Task t in mppFile.AllTasks)
            {
                if (task != null) break;
                foreach (ResourceAssignment assignment in t.ResourceAssignments)
                    if (assignment.AssignmentUniqueID == id)
                    {
                        task = t;
                        break;
                    }
            }
            return task;
        }

        /// <summary>
        /// Gives resource with a given ID
        /// </summary>
        /// <param name="id">Resource's ID</param>
        /// <returns></returns>
        public static Resource GetResourceWithID(MPPFile mppFile, int id)
        {
            // Linear search returning the first resource with the ID, or null when none matches.
            Resource resource = null;
            foreach (Resource r in mppFile.AllResources)
                if (r.ID == id)
                {
                    resource = r;
                    break;
                }
            return resource;
        }

        public static int GetDateFormat()
        {
            // Fixed date format code that SetFile stores as the default view date format.
            return 9;
        }

        /// <summary>
        /// Corrects no task dates for user
        /// </summary>
        /// <param name="inputDate">A date from the web file</param>
        /// <returns></returns>
        public static string CheckDateCorrection(string inputDate)
        {
            // Only this exact text is replaced: DateTime.MinValue written as month/day/year
            // becomes "NA", while the same date in any other format passes through unchanged.
            if (inputDate == "01/01/0001")
                return "NA";
            return inputDate;
        }

        #endregion

        #region Pixels

        public static int PixelsPerMiddleColumn(UnitsTypes MiddleUnits, int Count, int Size)
        {
            // Thin alias kept for middle tier callers; the width rule is in PixelsPerColumn.
            return PixelsPerColumn(MiddleUnits, Count, Size);
        }
        public static int PixelsPerBottomColumn(UnitsTypes BottomUnits, int Count, int Size)
        {
            // Thin alias kept for bottom tier callers; the width rule is in PixelsPerColumn.
            return PixelsPerColumn(BottomUnits, Count, Size);
        }
        public static int PixelsPerColumn(UnitsTypes Units, int Count, int Size)
        {
            // Base width per column is 36 pixels, 32 for months and 16 for days and hours, scaled
            // by Size as a percentage and divided by Count, then rounded up. Example: Months, Size
            // 150, Count 2 gives 32 × 150 / 200 = 24; Days, Size 100, Count 1 gives 16. Minutes
            // and unlisted units keep 16 unscaled.
            float result = 16;
            switch (Units)
            {
                case UnitsTypes.Years:
                    result = (float)(36f * Size / (100 * Count));
                    break;
                case UnitsTypes.Halves:
                    result = (float)(36f * Size / (100 * Count));
                    break;
                case UnitsTypes.Quarters:
                    result = (float)(36f * Size / (100 * Count));
                    break;
                case UnitsTypes.Months:
                    result = (float)(32f * Size / (100 * Count));
                    break;
                case UnitsTypes.Thirdsofmonths:
                    result = (float)(36f * Size / (100 * Count));
                    break;
                case UnitsTypes.Weeks:
                    result = (float)(36f * Size / (100 * Count));
                    break;
                case UnitsTypes.Days:
                    result = (float)(16f * Size / (100 * Count));
                    break;
                case UnitsTypes.Hours:
                    result = (float)(16f * Size / (100 * Count));
                    break;
            }
            return (int)Math.Ceiling(result);
        }


        public static int GetPixels2(DateTime mFirstDate, float mPixelsPerDay, DateTime mDate)
        {
            // Same conversion as GetDistanceInPixels with the arguments reordered: days from
            // mFirstDate to mDate times pixels per day, rounded half to even. Example: 12 hours
            // after the first date at 30 px/day is 15.
            return Convert.ToInt32(((mDate - mFirstDate).Ticks * 1.0 / TICKS_IN_DAY * mPixelsPerDay));
        }

        /// <summary>
        /// Height of one row in pixels.
        /// </summary> 
        /// <param name="mTask">Given task</param>
        /// <param name="mView">Current view</param>
        public static int HeightPixelsForRow(Task mTask, ViewData mView)
        {
            int result = 21 /*TIMESCALE_ROW_HEIGHT*/;
            int columnIndex = 0;

            foreach (Column column in mView.Table.Columns)
            {
                TextStyle style = TextStyles.GetStyle(mTask, mView, column, columnIndex == 0);
                columnIndex++;
                result = System.Math.Max(result, (int)style.FontSize * 2);
            }
            return 24;
        }

        /// <summary>
        /// Calculates how many rows is occupied by given task in a given view 
        /// </summary>
        /// <param name="mTask"></param>
        /// <param name="mView"></param>
        /// <returns>Number of rows</returns>
        public static int NumberOfRowsForTaskForView(Task mTask, ViewData mView)
        {
            // The link row output is discarded for callers that only need the row count.
            int GanttRowForLink;   
            return NumberOfRowsForTaskForView(mTask, mView, out GanttRowForLink);
        }

        /// <summary>
        /// Caclulates how many rows is occupied by given task in a given view
        /// </summary> 
        /// <param name="mTask"></param>
        /// <param name="mView"></param>
        /// <param name="LinkRow"></param>
        /// <returns>Number of rows</returns>
        public static int NumberOfRowsForTaskForView(Task mTask, ViewData mView, out int LinkRow)
        {
            // Base row count is the number of bar rows plus one per bar row for each text line
            // above and below it, read as 0/1 flags. Example: 2 bar rows, TextTop [1, 0],
            // TextBottom [0, 1] give 2 + 1 + 1 = 4.
            int result = mView.BarRows, taskResult = 0, errors = 0, rows = 0;

            for (int i = 0; i < mView.BarRows; i++)
            {
                result += mView.TextTop[i] + mView.TextBottom[i];
            }

            taskResult = 0;

            // A per-task format stored under the view's name can set its own row count; 0 means
            // none, in which case the table's row height competes with the base count instead.
            if (mTask.Styles.Contains(mView.Name))
            {
                taskResult = ((Format)mTask.Styles[mView.Name]).Rows;
            }

            if (taskResult == 0)
                taskResult = System.Math.Max(result, mView.Table.RowHeight);
            else
                taskResult = System.Math.Max(result, taskResult);

            errors = 0;
            rows = 0;
            LinkRow = 0;

            // i counts bar rows and errors counts text rows already used, so i + errors is the
            // total row count so far and stops the loop at taskResult. Example with taskResult 4,
            // TextTop[0] = 1 and TextBottom[1] = 1: rows go 1, 2, 3, 4 and the loop ends at i = 2.
            for (int i = 0; i + errors < taskResult; i++)
            {
                if ((i < 4) && (mView.TextTop[i] == 1))
                {
                    rows++;
                    errors++;
                    if ((i + errors) >= taskResult) break;
                }

                // The task's link row for this view, defaulting to 0, is a bar row index; LinkRow
                // records how many rows, text rows included, come before that bar. In the example
                // above a link row of 0 gives 1, because one text row sits above the first bar.
                if ((mTask.LinkRow.Contains(mView.Name) ? (int)mTask.LinkRow[mView.Name] : 0) == i)
                {
                    LinkRow = rows;
                }

                rows++;

                if ((i < 4) && (mView.TextBottom[i] == 1))
                {
                    rows++;
                    errors++;
                    if ((i + errors) >= taskResult) break;
                }
            }
            // At least one row is reported even when the loop adds none.
            return System.Math.Max(1, rows);
        }

        /// <summary>
        /// Shared horizontal and vertical scroll bounds stored as plain static values with no
        /// checks on their order.
        /// </summary>
        public static long x_ScrollMinimum
        {
            get;
            set;
        }

        public static long x_ScrollMaximum
        {
            get;
            set;
        }

        public static long y_ScrollMinimum
        {
            get;
            set;
        }

        public static long y_ScrollMaximum
        {
            get;
            set;
        }
        
        /// <summary>
        /// Vertical placement of one task's band in the Gantt chart plus its horizontal bar ends.
        /// Each instance is built from the previous task's location, so bands stack: the next task
        /// starts at the previous ytaskstart plus its Height.
        /// </summary>
        public class GanttLocation
        {
            public int ytaskstart;
            public int y;
            public int Height;
            public long x1;
            public long x2;

            public bool NotInPage_Above;
            public bool NotInPage_Below;
            public bool WasNull;
            public int GanttRows;
            public int GanttRowForLink;

            public int TimescaleHeightPixels = 34;
            public const int OneRowHeightPixels = 21;
            public const int OneTierHeightPixels = 17;


            /// <summary>
            /// The timescale offset starts at −21 and adds 17 per shown tier, so three tiers give
            /// 30 and the first task starts there. Height is 21 per row plus 4: two rows give 46. y
            /// is the middle of the first row, ytaskstart + 10 after truncating 10.5.
            /// </summary>
            public GanttLocation(long mX1, long mX2, GanttLocation forPreviousTask, ViewData View, Task Task)
            {
                TimescaleHeightPixels = (-1) * OneRowHeightPixels;
                int oneRow = OneRowHeightPixels;
                GanttRows = Utils.NumberOfRowsForTaskForView(Task, View, out GanttRowForLink);

                if (View.Timescale.ShowBottomTier) TimescaleHeightPixels += OneTierHeightPixels;
                if (View.Timescale.ShowMiddleTier) TimescaleHeightPixels += OneTierHeightPixels;
                if (View.Timescale.ShowTopTier) TimescaleHeightPixels += OneTierHeightPixels;

                ytaskstart = (forPreviousTask != null) ? forPreviousTask.ytaskstart + forPreviousTask.Height : TimescaleHeightPixels;
                Height = oneRow * GanttRows + 4;
                y = (int)(ytaskstart + oneRow * .5);
                x1 = mX1;
                x2 = mX2;
            }

            /// <summary>
            /// Same layout as the first constructor, except that fixedTimescale sets the timescale
            /// offset to 10 for the first task.
            /// </summary>
            public GanttLocation(long mX1, long mX2, GanttLocation forPreviousTask, ViewData View, Task Task, bool fixedTimescale)
            {
                TimescaleHeightPixels = (-1) * OneRowHeightPixels;
                int oneRow = OneRowHeightPixels;
                GanttRows = Utils.NumberOfRowsForTaskForView(Task, View, out GanttRowForLink);

                if (View.Timescale.ShowBottomTier) TimescaleHeightPixels += OneTierHeightPixels;
                if (View.Timescale.ShowMiddleTier) TimescaleHeightPixels += OneTierHeightPixels;
                if (View.Timescale.ShowTopTier) TimescaleHeightPixels += OneTierHeightPixels;

                //DEBUG adding fixed timescale hack
                if (fixedTimescale) TimescaleHeightPixels = 10;



                ytaskstart = (forPreviousTask != null) ? forPreviousTask.ytaskstart + forPreviousTask.Height : TimescaleHeightPixels;
                Height = oneRow * GanttRows + 4;
                y = (int)(ytaskstart + oneRow * .5);
                x1 = mX1;
                x2 = mX2;
            }

            /// <summary>
            /// Row height comes from pixelsPerRows minus 1, and the first task always starts at 10.
            /// Example: pixelsPerRows 25 and one row give Height 24 + 4 = 28 and y = ytaskstart +
            /// 12.
            /// </summary>
            public GanttLocation(long mX1, long mX2, GanttLocation forPreviousTask, ViewData View, Task Task, int pixelsPerRows)
            {
                int oneRow = pixelsPerRows - 1;
                GanttRows = Utils.NumberOfRowsForTaskForView(Task, View, out GanttRowForLink);

                if (View.Timescale.ShowBottomTier) TimescaleHeightPixels += 13;
                if (View.Timescale.ShowMiddleTier) TimescaleHeightPixels += 13;
                if (View.Timescale.ShowTopTier) TimescaleHeightPixels += OneTierHeightPixels;

                //DEBUG adding fixed timescale hack
                TimescaleHeightPixels = 10;

                ytaskstart = (forPreviousTask != null) ? forPreviousTask.ytaskstart + forPreviousTask.Height : TimescaleHeightPixels;
                Height = oneRow * GanttRows + 4;
                y = (int)(ytaskstart + oneRow * .5);
                x1 = mX1;
                x2 = mX2;
            }


        }

       
        #endregion

        #region Columns

        /// <summary>
        /// Finds the start and finish dates covering all tasks of a view,
        /// widened by a margin that depends on the pixels per day.
        /// Falls back to the project dates when the view has no tasks.
        /// </summary> 
        /// <param name="start"></param>
        /// <param name="finish"></param>
        /// <param name="CView"></param>
        /// <param name="timescale"></param>
        /// <param name="PixelsPerDay"></param>
        /// <param name="IsPrinting"></param>
        public static void GetStartAndFinishDatesForTasksInView(out DateTime start, out DateTime finish, ViewData CView,
                                                                 Timescale timescale, float PixelsPerDay, bool IsPrinting)
        {
            // The range starts at the project header dates, so it can only grow, never shrink
            // inside the project span.
            MPPFile mppFile = CView.mFile;
            start = mppFile.ProjectHeader.StartDate;
            finish = mppFile.ProjectHeader.FinishDate;
            bool nulldate = true;
            foreach (Task task in CView.AllTasks)
            {
                if (task.IsNull) continue;
                nulldate = false;
                if ((DateTime)task.Start < start)
                    start = (DateTime)task.Start;
                if ((DateTime)task.Finish > finish)
                    finish = (DateTime)task.Finish;
                // The left margin is 20 pixels worth of days, rounded up to whole days before the
                // start's midnight: at 8 px/day, ceil(2.5) = 3 days. The right margin below uses
                // 15 pixels: ceil(1.875) = 2 days after the finish's midnight.
                DateTime temp = task.Start.Date.AddDays(-Math.Ceiling(20 / PixelsPerDay));
                if (temp < start) start = temp;

                temp = task.Finish.Date.AddDays(Math.Ceiling(15 / PixelsPerDay));
                if (temp > finish) finish = temp;
            }


            // With no non-null tasks the header dates are returned as they are.
            if (nulldate)
            {
                start = mppFile.ProjectHeader.StartDate;
                finish = mppFile.ProjectHeader.FinishDate;
            }
        }

        /// <summary>
        /// Widens start and finish dates by four bottom tier periods of a given timescale.
        /// </summary> 
        /// <param name="sdate"></param>
        /// <param name="edate"></param>
        /// <param name="_Timescale"></param>
        public static void CorrectStartAndFinishDates(ref DateTime sdate, ref DateTime edate, Timescale _Timescale)
        {
            // Same four-period padding as CorrectDate, applied to both ends at once. Thirds use
            // (int)(Count × 4 / 3.0), so Count 1 gives 1 month and Count 3 gives 4.
            const int count = 4;
            switch (_Timescale.BottomTier.Units)
            {
                case UnitsTypes.Minutes:
                    sdate = sdate.AddMinutes(-1.0 * _Timescale.BottomTier.Count * count);
                    edate = edate.AddMinutes(1.0 * _Timescale.BottomTier.Count * count);
                    break;
                case UnitsTypes.Hours:
                    sdate = sdate.AddHours(-1.0 * _Timescale.BottomTier.Count * count);
                    edate = edate.AddHours(1.0 * _Timescale.BottomTier.Count * count);
                    break;
                case UnitsTypes.Days:
                    sdate = sdate.AddDays(-1.0 * _Timescale.BottomTier.Count * count);
                    edate = edate.AddDays(1.0 * _Timescale.BottomTier.Count * count);
                    break;
                case UnitsTypes.Weeks:
                    sdate = sdate.AddDays(-1.0 * _Timescale.BottomTier.Count * count * 7.0);
                    edate = edate.AddDays(1.0 * _Timescale.BottomTier.Count * count * 7.0);
                    break;
                case UnitsTypes.Thirdsofmonths:
                    sdate = sdate.AddMonths((int)(-1.0 * _Timescale.BottomTier.Count * count / 3.0));
                    edate = edate.AddMonths((int)(1.0 * _Timescale.BottomTier.Count * count / 3.0));
                    break;
                case UnitsTypes.Months:
                    sdate = sdate.AddMonths(-1 * _Timescale.BottomTier.Count * count);
                    edate = edate.AddMonths(_Timescale.BottomTier.Count * count);
                    break;
                case UnitsTypes.Quarters:
                    sdate = sdate.AddMonths(-1 * _Timescale.BottomTier.Count * count * 3);
                    edate = edate.AddMonths(_Timescale.BottomTier.Count * count * 3);
                    break;
                case UnitsTypes.Halves:
                    sdate = sdate.AddMonths(-1 * _Timescale.BottomTier.Count * count * 6);
                    edate = edate.AddMonths(_Timescale.BottomTier.Count * count * 6);
                    break;
                case UnitsTypes.Years:
                    sdate = sdate.AddMonths(-1 * _Timescale.BottomTier.Count * count * 12);
                    edate = edate.AddMonths(_Timescale.BottomTier.Count * count * 12);
                    break;
            }
        }

        /// <summary>
        /// Widens start and finish dates to whole periods of a given zoom level.
        /// </summary>
        /// <param name="sdate"></param>
        /// <param name="edate"></param>
        /// <param name="Zoom"></param>
        public static void CorrectStartAndFinishDates(ref DateTime sdate, ref DateTime edate, int Zoom, int ProjectWeekStartDay)
        {
            // Widens the range to whole periods for a zoom code; only the start has its time of
            // day cleared at the end, and the finish keeps its time.
            switch (Zoom)
            {
                case 2: //months
                    // Subtracting the day number lands on the last day of the previous month,
                    // while the finish moves to the 1st of the month after its own: a finish in
                    // mid-March becomes April 1.
                    sdate = sdate.AddDays(-sdate.Day);
                    edate = edate.AddMonths(1);
                    edate = edate.AddDays(-edate.Day + 1);
                    break;
                case 3: //weeks
                    sdate = sdate.AddDays(-sdate.Day);
                    // Dates in 1990 or earlier skip the week alignment. For later ones the offset
                    // is week start − weekday − 7, between −13 and −1: with a Sunday start (0) a
                    // Wednesday (3) moves back 10 days.
                    if (sdate.Year > 1990)
                        sdate = sdate.AddDays((int)ProjectWeekStartDay - (int)sdate.DayOfWeek - 7);

                    edate = edate.AddMonths(1);
                    edate = edate.AddDays(-edate.Day + 1);
                    // From the 1st of the next month the finish moves 7 − weekday + week start + 7
                    // days: a Wednesday with a Sunday start moves 11 days to a Sunday.
                    edate = edate.AddDays(7 - (int)edate.DayOfWeek + (int)ProjectWeekStartDay + 7);
                    break;
                case 4: //quarter
                    sdate = sdate.AddDays(-sdate.Day);
                    if (sdate.Year > 1990)
                        sdate = sdate.AddMonths(-(sdate.Month % 3));

                    edate = edate.AddMonths(1);
                    edate = edate.AddDays(-edate.Day + 1);
                    edate = edate.AddMonths(3 - edate.Month % 3 + 1);
                    break;
                case 5: //half
                    sdate = sdate.AddDays(-sdate.Day);
                    if (sdate.Year > 1990)
                        sdate = sdate.AddMonths(-(sdate.Month % 6));

                    edate = edate.AddDays(-edate.Day + 1);
                    edate = edate.AddMonths(6 - edate.Month % 6 + 1);


                    break;
                case 6:
                    sdate = new DateTime(sdate.Year, 1, 1);
                    sdate = sdate.AddMonths(-3);

                    edate = new DateTime(edate.Year, 12, 31);
                    edate.AddDays(1);
                    break;
                case 7:
                    sdate = new DateTime(sdate.Year, 1, 1);
                    sdate = sdate.AddMonths(-6);

                    edate = new DateTime(edate.Year, 12, 31);
                    edate.AddDays(1);
                    break;
                default: //case 1 : custom
                    edate = edate.AddDays(7 - (int)edate.DayOfWeek + ProjectWeekStartDay);
                    if (sdate.Year > 1990)
                        sdate = sdate.AddDays(ProjectWeekStartDay - (int)sdate.DayOfWeek);
                    break;
            }

            Utils.SetTime000(ref sdate);
        }

        #endregion Columns

        public static int GetResourceRowHeight(Resource resource, ViewData view)
        {
            // Text line count selects the bar height from the team planner table using a
            // zero-based index, so one line reads entry 0.
            int numberOfLines = view.TPLayout.Textlines;
            int heightOfScheduled = ViewData.BarHeightListTeamPlanner[numberOfLines - 1];
            int heightOfUnscheduled = heightOfScheduled;

            int rollupRows = resource.RollupAssignments.Rows;
            int rollupRowsUnsch = resource.RollupAssignments.RowsUnscheduled;

            // An expanded resource takes whichever is taller, scheduled or unscheduled rollup
            // rows, each row having the same height: 3 and 2 rows at 20 px give 60. A collapsed
            // resource is one row high.
            if (resource.Collapsed == false)
                return Math.Max(rollupRows * heightOfScheduled, rollupRowsUnsch * heightOfUnscheduled);
            else
                return heightOfScheduled;
        }

        public static System.Drawing.Color GetColor(int mColor, bool mFull)
        {
            // The int holds red in its low byte, green next, blue in bits 16–23 and alpha in the
            // top byte: 0x000000FF is red 255. A zero alpha is replaced by a fixed value so colors
            // stored without alpha are not fully transparent.
            int alpha = ((mColor >> 24) & 0xFF);
            if (alpha == 0) alpha = 0xDC;
            return System.Drawing.Color.FromArgb(alpha, mColor & 0xFF, (mColor >> 8) & 0xFF, (mColor >> 16) & 0xFF);
        }

        public static string GetTextColor(System.Drawing.Color backColor)
        {
            {
                // GetBrightness is the HSL lightness, (max + min) / 2 of the channels from 0 to 1.
                // Backgrounds below 0.45 get white text and the rest black: pure blue has 0.5 and
                // gets black.
                double brightness = backColor.GetBrightness();

                if (brightness < 0.45)
                    return "#FFFFFF";
                else
                    return "#000000";
            }
        }

        public static bool CheckPIN(string sPIN)
        {
            try
            {
                // Accepts a positive number divisible by 47 whose last three digits plus the
                // number divided by 1000 sum to a multiple of 5. Example: 94 is 2 × 47, but 0 + 0
                // + 9 + 4 = 13, so it fails. Text that does not parse is caught and gives false.
                int PIN = Convert.ToInt32(sPIN);
                return ((PIN / 1000 + PIN / 100 % 10 + PIN / 10 % 10 + PIN % 10) % 5 == 0 && PIN % 47 == 0 && PIN > 0);
            }
            catch { return false; }
        }

        public static void ZoomTo(MPPFile mppFile, int selectionNumber, string selectionArgument, string selectionCount, int width)
        {
            // Changes the active view's timescale in place so a chosen span fits the width. The
            // span in days comes from the selection, times the parsed count, or from the tasks, or
            // from the custom unit; pixels per day is width / span. The first threshold exceeded
            // fixes tiers and counts, and Size is the ratio to that threshold in percent.
            Timescale mTimescale = mppFile.ActiveViewData.Timescale;
            double Period = 1;
            if (selectionNumber == (int)SelectioTimeSpans.Week)
            {
                Period = 7;
            }
            else if (selectionNumber == (int)SelectioTimeSpans.TwoWeeks)
            {
                Period = 14;
            }
            else if (selectionNumber == (int)SelectioTimeSpans.Month)
            {
                Period = 30;
            }
            else if (selectionNumber == (int)SelectioTimeSpans.Quarter)
            {
                Period = 91;
            }
            int repeat = 1;
            // int.TryParse sets repeat to 0 when the text does not parse; the span is then left
            // unmultiplied, but the custom units below use that 0.
            if (Int32.TryParse(selectionCount, out repeat))
            {
                Period *= repeat;
            }
            if (selectionNumber == (int)SelectioTimeSpans.WholeProject)
            {
                // MaxValue and MinValue seed the search, so the first non-null task sets both
                // ends; the span is whole days between the earliest start and latest finish dates,
                // rounded up.
                DateTime StartDate = DateTime.MaxValue, FinishDate = DateTime.MinValue;
                foreach (object current in mppFile.AllTasks)
                {
                    if (current != null && current is Task)
                    {
                        Task task = (Task)current;
                        if (!task.IsNull)
                        {
                            if (task.Start.Ticks < StartDate.Ticks)
                            {
                                StartDate = task.Start.Date;
                            }
                            if (task.Finish.Ticks > FinishDate.Ticks)
                            {
                                FinishDate = task.Finish.Date;
                            }
                        }
                    }
                }
                Period = Math.Ceiling(FinishDate.Subtract(StartDate).TotalDays);
            }

            if (selectionNumber == (int)SelectioTimeSpans.Custom)
            {
                switch (selectionArgument)
                {
                    case "Day(s)": Period = repeat; break;
                    case "Week(s)": Period = 7 * repeat; break;
                    case "Thirds of Month(s)": Period = 10 * repeat; break;
                    case "Month(s)": Period = 30 * repeat; break;
                    case "Quarter(s)": Period = 90 * repeat; break;
                    case "Half Year(s)": Period = 180 * repeat; break;
                    case "Year(s)": Period = 360 * repeat; break;
                }
            }

            // Example: width 1400, Week, count "1": 1400 / 7 = 200 px/day, which first exceeds
            // 120, so bottom tier 4-hour units under day columns with Size (int)(100 × 200 / 120)
            // = 166.
            float pixelsPerDay = (float)(width / Period);

            if (pixelsPerDay > 480)
            {
                mTimescale.BottomTier.Units = UnitsTypes.Hours;
                mTimescale.MiddleTier.Units = UnitsTypes.Days;
                mTimescale.BottomTier.Count = 1;
                mTimescale.MiddleTier.Count = 1;
                mTimescale.Size = (int)(100f * (pixelsPerDay / 480.0f));
                return;
            }

            if (pixelsPerDay > 240)
            {
                mTimescale.BottomTier.Units = UnitsTypes.Hours;
                mTimescale.MiddleTier.Units = UnitsTypes.Days;
                mTimescale.BottomTier.Count = 2;
                mTimescale.MiddleTier.Count = 1;
                mTimescale.Size = (int)(100f * (pixelsPerDay / 240.0f));
                return;
            }

            if (pixelsPerDay > 120)
            {
                mTimescale.BottomTier.Units = UnitsTypes.Hours;
                mTimescale.MiddleTier.Units = UnitsTypes.Days;
                mTimescale.BottomTier.Count = 4;
                mTimescale.MiddleTier.Count = 1;
                mTimescale.Size = (int)(100f * (pixelsPerDay / 120.0f));
                return;
            }

            if (pixelsPerDay > 40)
            {
                mTimescale.BottomTier.Units = UnitsTypes.Hours;
                mTimescale.MiddleTier.Units = UnitsTypes.Days;
                mTimescale.BottomTier.Count = 12;
                mTimescale.MiddleTier.Count = 1;
                mTimescale.Size = (int)(100f * (pixelsPerDay / 40.0f));
                return;
            }

            if (pixelsPerDay > 20)
            {
                mTimescale.BottomTier.Units = UnitsTypes.Days;
                mTimescale.MiddleTier.Units = UnitsTypes.Weeks;
                mTimescale.BottomTier.Count = 1;
                mTimescale.MiddleTier.Count = 1;
                mTimescale.Size = (int)(100f * (pixelsPerDay / 20f));
                return;
            }

            if (pixelsPerDay > 10)
            {
                mTimescale.BottomTier.Units = UnitsTypes.Days;
                mTimescale.MiddleTier.Units = UnitsTypes.Weeks;
                mTimescale.BottomTier.Count = 2;
                mTimescale.MiddleTier.Count = 1;
                mTimescale.Size = (int)(100f * (pixelsPerDay / 10f));
                return;
            }

            if (pixelsPerDay > 5)
            {
                mTimescale.BottomTier.Units = UnitsTypes.Weeks;
                mTimescale.MiddleTier.Units = UnitsTypes.Months;
                mTimescale.BottomTier.Count = 1;
                mTimescale.MiddleTier.Count = 1;
                mTimescale.Size = (int)(87.5f * (pixelsPerDay / 5f));
                return;
            }

            if (pixelsPerDay > 2.5)
            {
                mTimescale.BottomTier.Units = UnitsTypes.Weeks;
                mTimescale.MiddleTier.Units = UnitsTypes.Months;
                mTimescale.BottomTier.Count = 2;
                mTimescale.MiddleTier.Count = 1;
                mTimescale.Size = (int)(87.5f * (pixelsPerDay / 2.5f));
                return;
            }

            if (pixelsPerDay > 1.25)
            {
                mTimescale.BottomTier.Units = UnitsTypes.Months;
                mTimescale.MiddleTier.Units = UnitsTypes.Quarters;
                mTimescale.BottomTier.Count = 1;
                mTimescale.MiddleTier.Count = 1;
                mTimescale.Size = (int)(87.5f * (pixelsPerDay / 1.25f));
                return;
            }

            // At or below this lowest threshold no branch matches and the timescale is left
            // unchanged.
            if (pixelsPerDay > 0.22857143)
            {
                mTimescale.BottomTier.Units = UnitsTypes.Years;
                mTimescale.MiddleTier.Units = UnitsTypes.Years;
                mTimescale.BottomTier.Count = 1;
                mTimescale.MiddleTier.Count = 1;
                mTimescale.Size = (int)(87.5f * (pixelsPerDay / 0.22857143f));
                return;
            }

        }

        public static bool CalculateTimescaleSize(MPPFile mppFile, int selectionNumber, string selectionArgument, string selectionCount, int width)
        {
            // Computes the span and pixels per day exactly as ZoomTo does and returns true only
            // when the active timescale already has the tiers, counts and Size ZoomTo would write
            // for the same arguments. It returns false otherwise, including when pixels per day
            // falls at or below the lowest threshold.
            Timescale mTimescale = mppFile.ActiveViewData.Timescale;
            double Period = 1;
            if (selectionNumber == (int)SelectioTimeSpans.Week)
            {
                Period = 7;
            }
            else if (selectionNumber == (int)SelectioTimeSpans.TwoWeeks)
            {
                Period = 14;
            }
            else if (selectionNumber == (int)SelectioTimeSpans.Month)
            {
                Period = 30;
            }
            else if (selectionNumber == (int)SelectioTimeSpans.Quarter)
            {
                Period = 91;
            }
            int repeat = 1;
            if (Int32.TryParse(selectionCount, out repeat))
            {
                Period *= repeat;
            }
            if (selectionNumber == (int)SelectioTimeSpans.WholeProject)
            {
                DateTime StartDate = DateTime.MaxValue, FinishDate = DateTime.MinValue;
                foreach (object current in mppFile.AllTasks)
                {
                    if (current != null && current is Task)
                    {
                        Task task = (Task)current;
                        if (!task.IsNull)
                        {
                            if (task.Start.Ticks < StartDate.Ticks)
                            {
                                StartDate = task.Start.Date;
                            }
                            if (task.Finish.Ticks > FinishDate.Ticks)
                            {
                                FinishDate = task.Finish.Date;
                            }
                        }
                    }
                }
                Period = Math.Ceiling(FinishDate.Subtract(StartDate).TotalDays);
            }

            if (selectionNumber == (int)SelectioTimeSpans.Custom)
            {
                switch (selectionArgument)
                {
                    case "Day(s)": Period = repeat; break;
                    case "Week(s)": Period = 7 * repeat; break;
                    case "Thirds of Month(s)": Period = 10 * repeat; break;
                    case "Month(s)": Period = 30 * repeat; break;
                    case "Quarter(s)": Period = 90 * repeat; break;
                    case "Half Year(s)": Period = 180 * repeat; break;
                    case "Year(s)": Period = 360 * repeat; break;
                }
            }

            float pixelsPerDay = (float)(width / Period);

            if (pixelsPerDay > 480)
            {
                if (mTimescale.BottomTier.Units == UnitsTypes.Hours
                     && mTimescale.MiddleTier.Units == UnitsTypes.Days
                     && mTimescale.BottomTier.Count == 1
                     && mTimescale.MiddleTier.Count == 1
                     && mTimescale.Size == (int)(100f * (pixelsPerDay / 480.0f)))
                    return true;
            }
            else if (pixelsPerDay > 240)
            {
                if (mTimescale.BottomTier.Units == UnitsTypes.Hours
                     && mTimescale.MiddleTier.Units == UnitsTypes.Days
                     && mTimescale.BottomTier.Count == 2
                     && mTimescale.MiddleTier.Count == 1
                     && mTimescale.Size == (int)(100f * (pixelsPerDay / 240.0f)))
                    return true;
            }
            else if (pixelsPerDay > 120)
            {
                if (mTimescale.BottomTier.Units == UnitsTypes.Hours
                     && mTimescale.MiddleTier.Units == UnitsTypes.Days
                     && mTimescale.BottomTier.Count == 4
                     && mTimescale.MiddleTier.Count == 1
                     && mTimescale.Size == (int)(100f * (pixelsPerDay / 120.0f)))
                    return true;
            }
            else if (pixelsPerDay > 40)
            {
                if (mTimescale.BottomTier.Units == UnitsTypes.Hours
                     && mTimescale.MiddleTier.Units == UnitsTypes.Days
                     && mTimescale.BottomTier.Count == 12
                     && mTimescale.MiddleTier.Count == 1
                     && mTimescale.Size == (int)(100f * (pixelsPerDay / 40.0f)))
                    return true;
            }
            else if (pixelsPerDay > 20)
            {
                if (mTimescale.BottomTier.Units == UnitsTypes.Days
                     && mTimescale.MiddleTier.Units == UnitsTypes.Weeks
                     && mTimescale.BottomTier.Count == 1
                     && mTimescale.MiddleTier.Count == 1
                     && mTimescale.Size == (int)(100f * (pixelsPerDay / 20f)))
                    return true;
            }
            else if (pixelsPerDay > 10)
            {
                if (mTimescale.BottomTier.Units == UnitsTypes.Days
                     && mTimescale.MiddleTier.Units == UnitsTypes.Weeks
                     && mTimescale.BottomTier.Count == 2
                     && mTimescale.MiddleTier.Count == 1
                     && mTimescale.Size == (int)(100f * (pixelsPerDay / 10f)))
                    return true;
            }
            else if (pixelsPerDay > 5)
            {
                if (mTimescale.BottomTier.Units == UnitsTypes.Weeks
                     && mTimescale.MiddleTier.Units == UnitsTypes.Months
                     && mTimescale.BottomTier.Count == 1
                     && mTimescale.MiddleTier.Count == 1
                     && mTimescale.Size == (int)(87.5f * (pixelsPerDay / 5f)))
                    return true;
            }
            else if (pixelsPerDay > 2.5)
            {
                if (mTimescale.BottomTier.Units == UnitsTypes.Weeks
                     && mTimescale.MiddleTier.Units == UnitsTypes.Months
                     && mTimescale.BottomTier.Count == 2
                     && mTimescale.MiddleTier.Count == 1
                     && mTimescale.Size == (int)(87.5f * (pixelsPerDay / 2.5f)))
                    return true;
            }
            else if (pixelsPerDay > 1.25)
            {
                if (mTimescale.BottomTier.Units == UnitsTypes.Months
                     && mTimescale.MiddleTier.Units == UnitsTypes.Quarters
                     && mTimescale.BottomTier.Count == 1
                     && mTimescale.MiddleTier.Count == 1
                     && mTimescale.Size == (int)(87.5f * (pixelsPerDay / 1.25f)))
                    return true;
            }
            else if (pixelsPerDay > 0.22857143)
            {
                if (mTimescale.BottomTier.Units == UnitsTypes.Years
                     && mTimescale.MiddleTier.Units == UnitsTypes.Years
                     && mTimescale.BottomTier.Count == 1
                     && mTimescale.MiddleTier.Count == 1
                     && mTimescale.Size == (int)(87.5f * (pixelsPerDay / 0.22857143f)))
                    return true;
            }
            return false;
        }

        public static bool ShowOutlineLevel(MPPFile mppFile, int level)
        {
            // One pass expands collapsed tasks above the level and collapses expanded tasks at
            // exactly the level; deeper tasks keep their flags. Example: level 2 shows level-1
            // tasks open and level-2 tasks closed. Returns whether any flag changed.
            bool repaint = false;

            foreach (Task task in mppFile.AllTasks)
            {
                if (task.Collapsed && task.OutlineLevel < level)
                {
                    task.Collapsed = false;
                    repaint = true;
                }

                if (!task.Collapsed && task.OutlineLevel == level)
                {
                    task.Collapsed = true;
                    repaint = true;
                }

            }

            return repaint;
        }

        public static bool OutlineShowAllSubtasks(MPPFile mppFile)
        {

            // Expands every collapsed task and reports whether any flag changed.
            bool repaint = false;

            foreach (Task task in mppFile.AllTasks)
            {
                if (task.Collapsed)
                {
                    task.Collapsed = false;
                    repaint = true;
                }
            }

            return repaint;
        }

        public static bool OutlineShowSubtasks(MPPFile mppFile)
        {
            // An int in the selection slot is treated as no task and gives false.
            if (AppActivity.appActivity.SelectedTaskOrResource is int)
            {
                return false;
            }
            object SelectedTaskOrResource = AppActivity.appActivity.SelectedTaskOrResource;
            if (SelectedTaskOrResource is Task)
            {

                // In the team planner any collapsed task can be expanded; other views expand only
                // collapsed summary tasks.
                if (AppActivity.MPPFile.ActiveViewData.ScreenType == ScreenTypes.TeamPlanner)
                {
                    if ((SelectedTaskOrResource as Task).Collapsed)
                    {
                        (SelectedTaskOrResource as Task).Collapsed = false;
                        return true;
                    }
                }
                else
                {
                    if ((SelectedTaskOrResource as Task).Collapsed && (SelectedTaskOrResource as Task).Summary.Bool)
                    {
                        (SelectedTaskOrResource as Task).Collapsed = false;
                        return true;
                    }
                }
            }
            return false;

        }

        public static bool OutlineHideSubtasks(MPPFile mppFile)
        {
            // A summary task collapses itself; an already collapsed summary task gives false.
            if (AppActivity.appActivity.SelectedTaskOrResource is int)
            {
                return false;
            }
            object SelectedTaskOrResource = AppActivity.appActivity.SelectedTaskOrResource;
            if (SelectedTaskOrResource is Task
                && (SelectedTaskOrResource as Task).Summary.Bool)
            {
                if (!(SelectedTaskOrResource as Task).Collapsed)
                {
                    (SelectedTaskOrResource as Task).Collapsed = true;
                    return true;
                }
            }
            else if (SelectedTaskOrResource is Task)
            {
                // Outside the team planner a plain task collapses its parent instead: the scan
                // goes back from the task's index to the nearest earlier task with a lower outline
                // level.
                if (AppActivity.MPPFile.ActiveViewData.ScreenType == ScreenTypes.TeamPlanner)
                    if (!(SelectedTaskOrResource as Task).Collapsed)
                    {
                        (SelectedTaskOrResource as Task).Collapsed = true;
                        return true;
                    }
                    else
                        return false;
                else
                {
                    int taskIndex = mppFile.AllTasks.IndexOf(SelectedTaskOrResource);
                    int upperOutline = (SelectedTaskOrResource as Task).OutlineLevel - 1;

                    // A top-level task with the project summary hidden has no parent row to
                    // collapse, so nothing changes.
                    if (!(AppActivity.MPPFile.ProjectHeader.ShowProjectSummaryTask) && (upperOutline == 0)) /*No summary task above*/
                    { return false; }

                    for (int i = taskIndex - 1; i >= 0; i--)
                    {
                        Task tempTask = (Task)mppFile.AllTasks[i];
                        if (tempTask.OutlineLevel < (SelectedTaskOrResource as Task).OutlineLevel)
                        {
                            tempTask.Collapsed = true;
                            return true;
                        }
                    }
                }

            }
            else if (SelectedTaskOrResource is ResourceAssignment)
            {
                (SelectedTaskOrResource as ResourceAssignment).Task.Collapsed = true;
                return true;
            }
            return false;
        }

        public static bool OutlineShowResources(MPPFile mppFile)
        {
            // Expanding a resource applies only in the team planner, while hiding below works in
            // any view.
            if (AppActivity.appActivity.SelectedTaskOrResource is int)
            {
                return false;
            }
            object SelectedTaskOrResource = AppActivity.appActivity.SelectedTaskOrResource;
            if (SelectedTaskOrResource is Resource && AppActivity.MPPFile.ActiveViewData.ScreenType == ScreenTypes.TeamPlanner)
            {
                if ((SelectedTaskOrResource as Resource).Collapsed)
                {
                    (SelectedTaskOrResource as Resource).Collapsed = false;
                    return true;
                }
            }
            return false;
        }

        public static bool OutlineHideResources(MPPFile mppFile)
        {
            // A selected assignment collapses its parent resource, whatever that resource's
            // current flag.
            if (AppActivity.appActivity.SelectedTaskOrResource is int)
            {
                return false;
            }
            object SelectedTaskOrResource = AppActivity.appActivity.SelectedTaskOrResource;
            if (SelectedTaskOrResource is Resource)
            {
                if (!(SelectedTaskOrResource as Resource).Collapsed)
                {
                    (SelectedTaskOrResource as Resource).Collapsed = true;
                    return true;
                }
            }
            else if (SelectedTaskOrResource is ResourceAssignment)
            {
                (SelectedTaskOrResource as ResourceAssignment).m_ParentResource.Collapsed = true;
                return true;
            }
            return false;
        }



        public static bool OutlineShowAllResources(MPPFile mppFile)
        {

            // Expands every collapsed resource of the active view, plus the app's unassigned
            // resource entry in the team planner; returns whether anything changed.
            bool repaint = false;

            foreach (Resource resource in mppFile.ActiveViewData.AllResources)
            {
                if (resource.Collapsed)
                {
                    resource.Collapsed = false;
                    repaint = true;
                }
            }
            if (AppActivity.appActivity.UnassignedResource.Collapsed
                    && AppActivity.MPPFile.ActiveViewData.ScreenType == ScreenTypes.TeamPlanner)
            {
                AppActivity.appActivity.UnassignedResource.Collapsed = false;
                repaint = true;
            }

            return repaint;
        }

        public static Android.Views.GravityFlags ConvertAlignToGravity(int alignment)
        {
            // 1 maps to left, 2 to center and 3 to right; any other value also gives right.
            switch (alignment)
            {
                case 1: return Android.Views.GravityFlags.Left;
                case 2: return Android.Views.GravityFlags.Center;
                case 3: return Android.Views.GravityFlags.Right;
            }
            return Android.Views.GravityFlags.Right;

        }

        /// <summary>
        /// Tinted drawables keyed by resource name and color; entries are never removed and the
        /// same instance goes to every caller with that key.
        /// </summary>
        private static Dictionary<string, Drawable> coloredImageCache = new Dictionary<string, Drawable>();

        public static Android.Graphics.Drawables.Drawable createColoredImage(string bundle, Color color)
        {
            // The color's string form is part of the key, so each tint of one image is cached
            // separately.
            string imageCacheKey = bundle + "_" + color.ToString();
            if (!coloredImageCache.ContainsKey(imageCacheKey))
            {
                // The name is lowercased and looked up in the app package with a null type, so the
                // name must carry its resource type.
                int id = AppActivity.appActivity.Resources.GetIdentifier(bundle.ToLower(), null, AppActivity.appActivity.PackageName);
                var result = ProjectViewer_android.Classes.AndroidHelper.Compatibility.Context.GetDrawable(AppActivity.GlobalContext, id);
                // SrcIn keeps the image's alpha shape and fills it with the color; both tile modes
                // repeat so the bitmap can fill larger areas.
                result.SetColorFilter(color, Android.Graphics.PorterDuff.Mode.SrcIn);
                (result as Android.Graphics.Drawables.BitmapDrawable).TileModeX = Android.Graphics.Shader.TileMode.Repeat;
                (result as Android.Graphics.Drawables.BitmapDrawable).TileModeY = Android.Graphics.Shader.TileMode.Repeat;
                coloredImageCache[imageCacheKey] = result;
                return result;
            }
            else
            {
                return coloredImageCache[imageCacheKey];
            }
        }

        public static Drawable LoadImageFromBundle(string path)
        {
            // Loads a drawable by resource name with no lowercasing, tint or caching here.
            int id = AppActivity.appActivity.Resources.GetIdentifier(path, null, AppActivity.appActivity.PackageName);
            return ProjectViewer_android.Classes.AndroidHelper.Compatibility.Context.GetDrawable(AppActivity.GlobalContext, id);
        }


    }
}
