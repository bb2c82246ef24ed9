using System;
using System.Globalization;
using System.Text.RegularExpressions;
using ValdeTra.Mpp;

namespace ValdeTra.support.Validators
{
    /// <summary>
    /// Reads a duration such as "5", "5 days", "2.5h", "3 edays" or "1 wk?". The unit may be
    /// written with any of the language's labels (kDate_0_ to kDate_2_, singular or plural), an
    /// "e" before it makes it elapsed, and a "?" may follow. The unit found is given back with the
    /// labels that the file's options choose for it. Negative amounts are not valid.
    /// </summary>
    public class DurationValidator : IValidator
    {
        private static readonly Regex s_input = new Regex(@"^\s*([-+]?[0-9]*[.,]?[0-9]+)\s*([^\s\d?]*)\s*\??\s*$");
        private static readonly string[][] s_units =
        {
            new[] { "Min", "Mins" }, new[] { "Hr", "Hrs" }, new[] { "Day", "Days" },
            new[] { "Wk", "Wks" }, new[] { "Mon", "Mons" }, new[] { "Yr", "Yrs" }
        };

        protected readonly MPPFile m_file;

        public DurationValidator(MPPFile file)
        {
            m_file = file;
        }

        /// <summary>Whether a negative amount is accepted.</summary>
        protected virtual bool AllowNegative
        {
            get { return false; }
        }

        /// <summary>Whether a percent ("50%") is accepted as the unit.</summary>
        protected virtual bool AllowPercent
        {
            get { return false; }
        }

        public Duration GetValidatedUserInput(string userInput)
        {
            Match match = s_input.Match(userInput ?? "");
            float time;
            if (!match.Success || !float.TryParse(match.Groups[1].Value, NumberStyles.Float, CultureInfo.CurrentCulture, out time)
                && !float.TryParse(match.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out time))
                throw Invalid();
            if (time < 0 && !AllowNegative)
                throw Invalid();

            string unit = match.Groups[2].Value;
            if (unit.Length == 0)
                return new Duration(time, new DurationTimeUnits(null, null));
            if (unit == "%" && AllowPercent)
                return new Duration(time, new DurationTimeUnits("%", "%"));

            int index = UnitIndex(unit);
            string prefix = "";
            if (index < 0 && unit.Length > 1 && char.ToLowerInvariant(unit[0]) == 'e')
            {
                index = UnitIndex(unit.Substring(1));
                prefix = unit.Substring(0, 1);
            }
            if (index < 0)
                throw Invalid();

            string style = "kDate_" + LabelStyle(index) + "_";
            return new Duration(time, new DurationTimeUnits(prefix + Text(style + s_units[index][0]), prefix + Text(style + s_units[index][1])));
        }

        /// <summary>
        /// The unit (0 minutes to 5 years) that one of the language's labels names, or -1.
        /// </summary>
        private int UnitIndex(string label)
        {
            for (int style = 0; style <= 2; style++)
                for (int index = 0; index < s_units.Length; index++)
                    foreach (string name in s_units[index])
                        if (string.Equals(Text("kDate_" + style + "_" + name), label, StringComparison.CurrentCultureIgnoreCase))
                            return index;
            return -1;
        }

        private int LabelStyle(int index)
        {
            ProjectOptions.EditOptions edit = m_file?.Options?.Edit ?? new ProjectOptions.EditOptions();
            switch (index)
            {
                case 0: return edit.TimeUnits_Minutes;
                case 1: return edit.TimeUnits_Hours;
                case 2: return edit.TimeUnits_Days;
                case 3: return edit.TimeUnits_Weeks;
                case 4: return edit.TimeUnits_Months;
                default: return edit.TimeUnits_Years;
            }
        }

        private string Text(string key)
        {
            return m_file?.Lang != null ? m_file.Lang.ValueForKey(key) : key;
        }

        private FormatException Invalid()
        {
            return new FormatException(Text("kDuration_ErrorMessage"));
        }
    }

    /// <summary>
    /// A link's lag: as a duration, but it may be negative (a lead) or a percent of the
    /// predecessor's duration.
    /// </summary>
    public class LagValidator : DurationValidator
    {
        public LagValidator(MPPFile file) : base(file)
        {
        }

        protected override bool AllowNegative
        {
            get { return true; }
        }

        protected override bool AllowPercent
        {
            get { return true; }
        }
    }
}
