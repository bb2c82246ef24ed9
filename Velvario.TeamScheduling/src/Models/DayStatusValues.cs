namespace Velvario.TeamScheduling.Models
{
    /// <summary>
    /// Numeric values are fixed because they are stored and compared as integers, so don't reorder
    /// them.
    /// </summary>
    public enum DayStatusValues
    {
        NotSet = 0, //	Defines the integer start value
        Free = 1, //	The member does not have any Tasks or Time off scheduled for that day.
        Assigned = 2, //	Represents a regular working day where the member has Tasks assigned to him and does not have sufficient assignment work to achieve his daily capacity loading (ie: between 1 and 7.6 hours for a Standard Member (4 horus for an Aprentice… etc.))
        NonWorking = 3,// The day is  normally Non-Working for the resource... e.g. a Saturday or Sunday.
        TimeOff = 4, // The member has time off scheduled that day using the new Time Off dialog
        Overallocated = 5,// The member has assignment work that exceeds his daily capacity loading for the day (it may or may not also have time off scheduled).
        Working = 6 // A working day by the project calendar, when the member's own data is not known.
    }
}
