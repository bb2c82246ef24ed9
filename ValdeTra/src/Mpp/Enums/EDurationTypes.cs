namespace ValdeTra.Mpp
{
    /// <summary>
    /// The duration unit names of the .mpp format, as TimeUnitsEnum values.
    /// </summary>
    public static class EDurationTypes
    {
        public const TimeUnitsEnum MPD_DAYS = TimeUnitsEnum.DAYS;
    }
}
