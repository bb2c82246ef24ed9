namespace ValdeTra.support.Validators
{
    /// <summary>
    /// An amount typed by the user with the unit it was typed in.
    /// </summary>
    public class Duration
    {
        public Duration(float time, DurationTimeUnits timeUnit)
        {
            Time = time;
            TimeUnit = timeUnit;
        }

        public float Time { get; }

        /// <summary>
        /// The unit's names; both are null when the user typed no unit.
        /// </summary>
        public DurationTimeUnits TimeUnit { get; }
    }

    /// <summary>
    /// The singular and plural names of a time unit, as "day" and "days".
    /// </summary>
    public class DurationTimeUnits
    {
        public DurationTimeUnits(string singularTimeUnit, string pluralTimeUnit)
        {
            SingularTimeUnit = singularTimeUnit;
            PluralTimeUnit = pluralTimeUnit;
        }

        public string SingularTimeUnit { get; }

        public string PluralTimeUnit { get; }
    }
}
