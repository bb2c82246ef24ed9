namespace ValdeTra.Mpp
{
    /// <summary>
    /// Units of a timescale tier, as Microsoft Project numbers them (0 minutes .. 8 years). The
    /// ...Units names are the same units.
    /// </summary>
    public enum UnitsTypes
    {
        Minutes = 0,
        MinuteUnits = Minutes,
        Hours = 1,
        HourUnits = Hours,
        Hour = Hours,
        Days = 2,
        DayUnits = Days,
        Day = Days,
        Weeks = 3,
        WeekUnits = Weeks,
        Thirdsofmonths = 4,
        TenDayUnits = Thirdsofmonths,
        Months = 5,
        MonthUnits = Months,
        Quarters = 6,
        QuarterUnits = Quarters,
        Halves = 7,
        HalfYears = Halves,
        HalfYearUnits = Halves,
        Years = 8,
        YearUnits = Years,
        Decades = 9
    }
}
