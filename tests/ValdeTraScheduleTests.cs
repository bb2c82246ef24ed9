/*
 * Loads a small two-task schedule from XML and checks how its dates follow from the project
 * calendar. The cases are a lag across a weekend, a longer duration around a non-working
 * Wednesday, and a weekly calendar exception that must survive an XML save and reload. Each test
 * starts from a fresh file loaded by LoadSchedule.
 */
using System;
using System.IO;
using ValdeTra.Mpp;
using Xunit;

namespace Tests
{
    public class ValdeTraScheduleTests
    {
        // Data/schedule.xml: A (2 days) from Thursday 2 January 2025, B (1 day) after A with a
        // 1-day lag; Saturdays, Sundays and Wednesday 8 January are not worked.
        internal static MPPFile LoadSchedule()
        {
            var file = new MPPFile(new Lang(), false, null, false, false);
            using (var stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Data", "schedule.xml")))
                file.ImportFromXML(stream);
            file.PostProcessing();
            return file;
        }

        [Fact]
        public void LagMovesSuccessorPastTheWeekend()
        {
            var file = LoadSchedule();
            file.CalculateProject();
            var b = file.getTaskByUniqueID(2);
            // A ends Friday 17:00; the lag takes Monday, so B runs on Tuesday.
            Assert.Equal(new DateTime(2025, 1, 7, 8, 0, 0), b.Start.Date);
            Assert.Equal(new DateTime(2025, 1, 7, 17, 0, 0), b.Finish.Date);
            // B is the last task, so the project summary finishes when B does.
            Assert.Equal(b.Finish.Date, file.ProjectTask.Finish.Date);
        }

        [Fact]
        public void LongerDurationSkipsTheHoliday()
        {
            var file = LoadSchedule();
            // Edit mode is switched on through the type, not this file, before SetField. The
            // assertion below expects B's finish to be recomputed by SetField alone, with no
            // CalculateProject call.
            MPPFile.SetEditMode(true);
            var b = file.getTaskByUniqueID(2);
            Assert.True(b.SetField(FieldConstants.TASK_DURATION, "2d"));
            // B still starts Tuesday 7 January. Wednesday 8 is not worked, so B's second day is
            // Thursday 9 and it finishes there at 17:00.
            Assert.Equal(new DateTime(2025, 1, 9, 17, 0, 0), b.Finish.Date);
        }

        [Fact]
        public void WeeklyExceptionStopsWorkOnItsWeekdaysAndIsSavedAsWeekly()
        {
            var file = LoadSchedule();
            var calendar = file.GetProjectCalendar();
            var holiday = calendar.addCalendarException(-1);
            holiday.FromDate = new DateTime(2025, 1, 13);
            holiday.ToDate = new DateTime(2025, 1, 31);
            // A new exception covers every day of its range, until it is made weekly.
            Assert.False(calendar.isWorkingDate(new DateTime(2025, 1, 14)));
            holiday.Units = MPXCalendarException.RecurrenceType.Week;
            // The day flags are combined with bitwise or. 13 and 31 January are a Monday and a
            // Friday, and 14 January is a Tuesday.
            holiday.WeekDays = holiday.fromDayOfWeek(DayOfWeek.Monday) | holiday.fromDayOfWeek(DayOfWeek.Friday);
            Assert.True(calendar.isWorkingDate(new DateTime(2025, 1, 14)));
            string contentType;
            var saved = new MPPFile(new Lang(), false, null, false, false);
            // Saving to XML and importing into a fresh file shows that the weekly recurrence and
            // its days are written out, not only held in memory.
            saved.ImportFromXML(file.Save("XML", out contentType));
            calendar = saved.GetProjectCalendar();
            Assert.False(calendar.isWorkingDate(new DateTime(2025, 1, 13)));
            Assert.True(calendar.isWorkingDate(new DateTime(2025, 1, 14)));
            Assert.False(calendar.isWorkingDate(new DateTime(2025, 1, 31)));
            // 3 February is a Monday but lies past ToDate, so the exception no longer applies.
            Assert.True(calendar.isWorkingDate(new DateTime(2025, 2, 3)));
        }
    }
}
