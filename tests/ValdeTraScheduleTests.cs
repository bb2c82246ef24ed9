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
            Assert.Equal(b.Finish.Date, file.ProjectTask.Finish.Date);
        }

        [Fact]
        public void LongerDurationSkipsTheHoliday()
        {
            var file = LoadSchedule();
            MPPFile.SetEditMode(true);
            var b = file.getTaskByUniqueID(2);
            Assert.True(b.SetField(FieldConstants.TASK_DURATION, "2d"));
            Assert.Equal(new DateTime(2025, 1, 9, 17, 0, 0), b.Finish.Date);
        }
    }
}
