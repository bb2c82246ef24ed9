/*
 * Checks the value handling that task editing relies on. It covers how duration text is parsed and
 * printed, and how a language XML supplies texts and falls back on unknown keys. It also checks
 * that custom task fields edited in one loaded project reach a second copy through JSON, and that
 * a given product key is refused with no days remaining. The custom-field test loads project.xml
 * twice through LoadProject, so sender and peer hold separate task objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CollaborationService.Shared.Convertors;
using CollaborationService.Shared.Models;
using Newtonsoft.Json;
using ValdeTra.Mpp;
using ValdeTra.Support.License;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The reading and printing rules of ValdeTra's field values that editing a task rests on,
    /// and the language table the screens read their texts from.
    /// </summary>
    public class ValdeTraValuesTests
    {
        [Fact]
        public void DurationTextIsReadWithUnitElapsedAndEstimatedMarks()
        {
            var hours = new MPPDuration(null, "2.5 hrs");
            // correct reports whether the text parsed. The unit comes from the hrs suffix, and
            // ToString gives back the same text.
            Assert.True(hours.correct);
            Assert.Equal(TimeUnitsEnum.HOURS, hours.Type);
            Assert.Equal(1500, hours.MppValue);
            Assert.Equal("2.5 hrs", hours.ToString());

            var elapsed = new MPPDuration(null, "3 edays");
            // The e prefix marks elapsed time, so Span counts three whole calendar days rather
            // than working days.
            Assert.True(elapsed.IsElapsed());
            Assert.Equal(System.TimeSpan.FromDays(3), elapsed.Span());

            var estimated = new MPPDuration(null, "1w?");
            // A trailing question mark selects the estimated form of the unit. Printing normalizes
            // w to wk with a space before it.
            Assert.Equal(TimeUnitsEnum.WEEKS_ESTIMATED, estimated.Type);
            Assert.Equal("1 wk?", estimated.ToString());

            // Text with no number or unit is reported by correct being false; the constructor does
            // not throw.
            Assert.False(new MPPDuration(null, "soon").correct);
        }

        [Fact]
        public void LanguageFileGivesTextsAndUnknownKeysComeBackAsThemselves()
        {
            const string xml = "<Root><Info><LangName>English</LangName><SLangName>En</SLangName><CultureName>en-US</CultureName></Info>"
                + "<Keys><Key Name=\"kView_Gantt_Chart\">Gantt Chart</Key><Key Name=\"kTwoLines\">One\\nTwo</Key></Keys></Root>";
            var lang = new Lang();
            lang.LoadLangFile(new MemoryStream(Encoding.UTF8.GetBytes(xml)));

            // ShortLanguage is read from SLangName in the Info block.
            Assert.Equal("En", lang.ShortLanguage);
            Assert.Equal("Gantt Chart", lang.HPVDictionary["kView_Gantt_Chart"]);
            // A missing key comes back as itself, so a screen shows the key name.
            Assert.Equal("kMissing", lang.ValueForKey("kMissing"));
            Assert.Equal("One" + System.Environment.NewLine + "Two", lang.ValueForKeyNewLine("kTwoLines"));
        }

        static MPPFile LoadProject()
        {
            var file = new MPPFile(new Lang(), false, null, false, false);
            using (var stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Data", "project.xml")))
                file.ImportFromXML(stream);
            file.PostProcessing();
            return file;
        }

        [Fact]
        public void CustomFieldsEditedByOnePeerReachAnotherThroughTheirSharedForm()
        {
            var sender = LoadProject();
            var layout = sender.getTaskByUniqueID(3);
            // Both edits pass false as the third argument and change only the sender's task 3.
            Assert.True(layout.SetField(FieldConstants.TASK_TEXT1, "Room A", false));
            Assert.True(layout.SetField(FieldConstants.TASK_DURATION1, "2d", false));
            var sent = new MppConvertor(sender).GetTaskOtherFields(new[] { FieldConstants.TASK_TEXT1, FieldConstants.TASK_DURATION1 });
            // A Json.NET round trip copies the field list, so only what survives serialization
            // reaches the peer.
            var received = JsonConvert.DeserializeObject<List<TaskOtherFields>>(JsonConvert.SerializeObject(sent));

            var peer = LoadProject();
            // The peer's tasks are keyed by UniqueID so each received entry finds its own task.
            // ToDictionary throws if two tasks share a UniqueID.
            new MppConvertor(peer).UpdateTaskOtherFields(received, peer.AllTasks.Cast<Task>().ToDictionary(t => t.UniqueID));

            var peerLayout = peer.getTaskByUniqueID(3);
            Assert.Equal("Room A", MPPFields.GetTaskPropertyValue(FieldConstants.TASK_TEXT1, peerLayout));
            var duration = (MPPDuration)MPPFields.GetTaskPropertyValue(FieldConstants.TASK_DURATION1, peerLayout);
            // 2d arrives as 16 hours, that is two working days of 8 hours. The elapsed days above
            // count 24 hours each.
            Assert.Equal(TimeSpan.FromHours(16), duration.Span());
        }

        [Fact]
        public void ProductKeyIsRefused()
        {
            var product = new LicenseLogic.Product(LicenseLogic.PlatformType.Android, LicenseLogic.ApplicationType.Global,
                LicenseLogic.ProductType.UniversalPlatform, LicenseLogic.VersionType.Development,
                LicenseLogic.RestrictionType.IsStandAlone, System.DateTime.Today);
            // The key is checked against the product built above.
            var license = new LicenseLogic("ABCD-EFGH-IJKL-MNOP", product, 0);

            Assert.False(license.IsValid());
            // A refused key reports zero days remaining.
            Assert.Equal(0, license.DaysRemaining());
        }
    }
}
