using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// Conversions shared by the field values: stored numbers to decimals, and the time units of
    /// durations and work (how many minutes a unit holds, and its text).
    /// </summary>
    public static class MPPUtility
    {
        public static decimal getDecimal(double value)
        {
            return (decimal)value;
        }

        /// <summary>
        /// Rounded to two decimals, so 12.3456 gives 12.35.
        /// </summary>
        public static decimal getDecimal2(double value)
        {
            return Math.Round((decimal)value, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>An elapsed unit is its plain unit plus this.</summary>
        internal const int ElapsedStep = 7;

        private static readonly int[] s_fileUnits = { 3, 5, 7, 9, 11, 13, 19 };

        /// <summary>
        /// The unit as the files keep it, Microsoft Project's duration format (MSPDI DurationFormat,
        /// LagFormat): 3 minutes, 5 hours, 7 days, 9 weeks, 11 months, 19 percent; an elapsed unit
        /// one more and an estimated unit 32 more. Years, which Project does not store, take the free
        /// numbers 13 and 14; 21 is no unit.
        /// </summary>
        internal static int ToFileUnits(TimeUnitsEnum units)
        {
            if (units == TimeUnitsEnum.NULL) return 21;
            TimeUnitsEnum plain = getDurationUnits(units);
            bool elapsed = IsElapsed(plain);
            int code = s_fileUnits[(int)plain - (elapsed ? ElapsedStep : 0)] + (elapsed ? 1 : 0);
            return IsEstimated(units) ? code + 32 : code;
        }

        /// <summary>The unit of a file's duration format (see ToFileUnits); NULL for a number that is none.</summary>
        internal static TimeUnitsEnum FromFileUnits(int code)
        {
            int estimated = code >= 32 ? 32 : 0;
            int plain = Array.IndexOf(s_fileUnits, code - estimated), elapsed = Array.IndexOf(s_fileUnits, code - estimated - 1);
            if (plain >= 0) return (TimeUnitsEnum)(plain + estimated);
            return elapsed >= 0 ? (TimeUnitsEnum)(elapsed + ElapsedStep + estimated) : TimeUnitsEnum.NULL;
        }

        /// <summary>
        /// The plain unit of a duration unit: the estimated flag (32) is dropped, so DAYS_ESTIMATED
        /// gives DAYS.
        /// </summary>
        public static TimeUnitsEnum getDurationUnits(TimeUnitsEnum units)
        {
            int value = (int)units;
            return value >= 32 ? (TimeUnitsEnum)(value - 32) : units;
        }

        internal static bool IsEstimated(TimeUnitsEnum units)
        {
            return (int)units >= 32;
        }

        internal static bool IsElapsed(TimeUnitsEnum units)
        {
            switch (getDurationUnits(units))
            {
                case TimeUnitsEnum.ELAPSED_MINUTES:
                case TimeUnitsEnum.ELAPSED_HOURS:
                case TimeUnitsEnum.ELAPSED_DAYS:
                case TimeUnitsEnum.ELAPSED_WEEKS:
                case TimeUnitsEnum.ELAPSED_MONTHS:
                case TimeUnitsEnum.ELAPSED_YEARS:
                case TimeUnitsEnum.ELAPSED_PERCENT:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Minutes in one unit. Working units follow the file's hours per day, hours per week and
        /// days per month (8, 40 and 20 when there is no file); elapsed units are calendar time
        /// (a month is 30 days, a year 365 days). Percent and unknown units count 1.
        /// </summary>
        internal static double MinutesPerUnit(MPPFile file, TimeUnitsEnum units)
        {
            double hoursPerDay = 8, hoursPerWeek = 40, daysPerMonth = 20;
            if (file != null && file.DefaultSettings != null)
            {
                hoursPerDay = file.DefaultSettings.DefaultHoursInDay;
                hoursPerWeek = file.DefaultSettings.DefaultHoursInWeek;
                daysPerMonth = file.DefaultSettings.DefaultDaysPerMonth;
            }
            switch (getDurationUnits(units))
            {
                case TimeUnitsEnum.HOURS: return 60;
                case TimeUnitsEnum.DAYS: return hoursPerDay * 60;
                case TimeUnitsEnum.WEEKS: return hoursPerWeek * 60;
                case TimeUnitsEnum.MONTHS: return daysPerMonth * hoursPerDay * 60;
                case TimeUnitsEnum.YEARS: return 12 * daysPerMonth * hoursPerDay * 60;
                case TimeUnitsEnum.ELAPSED_HOURS: return 60;
                case TimeUnitsEnum.ELAPSED_DAYS: return 1440;
                case TimeUnitsEnum.ELAPSED_WEEKS: return 7 * 1440;
                case TimeUnitsEnum.ELAPSED_MONTHS: return 30 * 1440;
                case TimeUnitsEnum.ELAPSED_YEARS: return 365 * 1440;
                default: return 1;
            }
        }

        /// <summary>
        /// The x-th (1 first to 4 fourth, 5 last) weekday (0 Sunday to 6 Saturday) of the month of
        /// the date, at the date's time of day.
        /// </summary>
        public static DateTime GetXthDayOfWeekInMonth(int x, int dayOfWeek, DateTime month)
        {
            var first = new DateTime(month.Year, month.Month, 1);
            var day = first.AddDays(((dayOfWeek - (int)first.DayOfWeek) % 7 + 7) % 7 + 7 * (Math.Min(x, 5) - 1));
            while (day.Month != month.Month) day = day.AddDays(-7);
            return day + month.TimeOfDay;
        }

        /// <summary>Whether the two dates fall in the same week (weeks start on Sunday).</summary>
        public static bool InSameWeek(DateTime a, DateTime b)
        {
            return a.Date.AddDays(-(int)a.DayOfWeek) == b.Date.AddDays(-(int)b.DayOfWeek);
        }

        private static readonly Regex s_amount = new Regex(@"^\s*([-+]?[0-9]*[.,]?[0-9]+)\s*([a-z%]*)\s*(\??)\s*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Reads an amount with an optional unit, as "5", "5d", "2.5 hrs", "3 edays" or "4w?". A
        /// leading "e" on the unit makes it elapsed and a trailing "?" estimated. Without a unit,
        /// defaultUnits is used. Returns false when the text is not such an amount.
        /// </summary>
        internal static bool ParseAmount(string text, TimeUnitsEnum defaultUnits, out decimal amount, out TimeUnitsEnum units)
        {
            amount = 0;
            units = defaultUnits;
            Match match = s_amount.Match(text ?? "");
            if (!match.Success || !decimal.TryParse(match.Groups[1].Value, NumberStyles.Number, CultureInfo.CurrentCulture, out amount)
                && !decimal.TryParse(match.Groups[1].Value, NumberStyles.Number, CultureInfo.InvariantCulture, out amount))
                return false;

            string unit = match.Groups[2].Value.ToLowerInvariant();
            if (unit.Length > 0)
            {
                bool elapsed = unit.Length > 1 && unit[0] == 'e';
                TimeUnitsEnum? plain = UnitFromText(elapsed ? unit.Substring(1) : unit);
                if (plain == null)
                {
                    elapsed = false;
                    plain = UnitFromText(unit);
                }
                if (plain == null)
                    return false;
                units = elapsed ? (TimeUnitsEnum)((int)plain.Value + ElapsedStep) : plain.Value;
            }
            if (match.Groups[3].Value == "?")
                units = (TimeUnitsEnum)((int)getDurationUnits(units) + 32);
            return true;
        }

        private static TimeUnitsEnum? UnitFromText(string unit)
        {
            switch (unit)
            {
                case "m": case "min": case "mins": case "minute": case "minutes": return TimeUnitsEnum.MINUTES;
                case "h": case "hr": case "hrs": case "hour": case "hours": return TimeUnitsEnum.HOURS;
                case "d": case "dy": case "dys": case "day": case "days": return TimeUnitsEnum.DAYS;
                case "w": case "wk": case "wks": case "week": case "weeks": return TimeUnitsEnum.WEEKS;
                case "mo": case "mon": case "mons": case "month": case "months": return TimeUnitsEnum.MONTHS;
                case "y": case "yr": case "yrs": case "year": case "years": return TimeUnitsEnum.YEARS;
                case "%": return TimeUnitsEnum.PERCENT;
                default: return null;
            }
        }

        /// <summary>
        /// An amount with its unit as Microsoft Project shows it: "1 day", "5 days", "2.5 hrs",
        /// "3 edays", "4 wks?". At most two decimals are shown.
        /// </summary>
        internal static string FormatAmount(decimal amount, TimeUnitsEnum units)
        {
            string number = Math.Round(amount, 2, MidpointRounding.AwayFromZero).ToString("0.##", CultureInfo.CurrentCulture);
            TimeUnitsEnum plain = getDurationUnits(units);
            bool elapsed = IsElapsed(plain);
            if (elapsed)
                plain = (TimeUnitsEnum)((int)plain - ElapsedStep);
            bool one = amount == 1;
            string unit;
            switch (plain)
            {
                case TimeUnitsEnum.MINUTES: unit = one ? "min" : "mins"; break;
                case TimeUnitsEnum.HOURS: unit = one ? "hr" : "hrs"; break;
                case TimeUnitsEnum.DAYS: unit = one ? "day" : "days"; break;
                case TimeUnitsEnum.WEEKS: unit = one ? "wk" : "wks"; break;
                case TimeUnitsEnum.MONTHS: unit = one ? "mon" : "mons"; break;
                case TimeUnitsEnum.YEARS: unit = one ? "yr" : "yrs"; break;
                case TimeUnitsEnum.PERCENT: return number + (elapsed ? "e%" : "%") + (IsEstimated(units) ? "?" : "");
                default: return number;
            }
            return number + " " + (elapsed ? "e" : "") + unit + (IsEstimated(units) ? "?" : "");
        }
    }
}
