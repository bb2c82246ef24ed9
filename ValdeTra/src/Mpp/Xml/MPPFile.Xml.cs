using System;
using System.IO;
using System.Linq;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// Loading and saving of a project file as Microsoft Project XML (MSPDI).
    /// </summary>
    public partial class MPPFile
    {
        /// <summary>
        /// Reads an MSPDI document into this (empty) file; call PostProcessing afterwards.
        /// </summary>
        public void ImportFromXML(Stream stream)
        {
            new MspdiReader(this).Read(stream);
        }

        /// <summary>
        /// Finishes a load: the Gantt origin (the earliest task start), the project calendar and
        /// every task's bar metrics.
        /// </summary>
        public void PostProcessing()
        {
            IsImportDone = true;
            GetProjectCalendar();
            var starts = AllTasks.Cast<Task>().Where(t => !t.IsNull && t.Start.Date != DateTime.MinValue).Select(t => t.Start.Date);
            var earliest = starts.DefaultIfEmpty(ProjectHeader.StartDate).Min();
            EarliestStart = (earliest < ProjectHeader.StartDate ? earliest : ProjectHeader.StartDate).Date;
            foreach (Task t in AllTasks)
                t.SetMetrics(false, true);
        }

        /// <summary>
        /// Recomputes every resource's totals from its assignments: work, cost, dates and peak units.
        /// </summary>
        public void reprocessResourceData()
        {
            foreach (Resource r in AllResources)
            {
                r.SetWorkCost();
                r.SetStartFinish();
                r.SetTPD();
            }
        }

        /// <summary>
        /// Writes the file in the format given ("XML" or "MPP", any case). The stream is at its
        /// start; contentType is the format's MIME type. Another format fails with
        /// MPXException("kException_SAVE_WRITE").
        /// </summary>
        public MemoryStream Save(string format, out string contentType)
        {
            var stream = new MemoryStream();
            switch ((format ?? "").ToUpperInvariant())
            {
                case "XML":
                    contentType = "text/xml";
                    new MspdiWriter(this).Write(stream);
                    break;
                case "MPP":
                    contentType = "application/vnd.ms-project";
                    SaveMPP(stream);
                    break;
                default:
                    throw new MPXException("kException_SAVE_WRITE");
            }
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Makes this the global template file: its language, date options and the template
        /// project read from the stream.
        /// </summary>
        public void SetGlobal(Stream stream, Lang lang, OptionsViewDate options)
        {
            Lang = lang;
            OptionsViewDate = options;
            DatePattern = new MPPDatePattern(lang);
            Reprocess(stream);
        }

        /// <summary>
        /// Names the file after the path it is saved to; with setTitle the project title too.
        /// </summary>
        public void SetProjectName(string path, bool setTitle)
        {
            mFileName = Path.GetFileName(path);
            if (setTitle)
            {
                ProjectHeader.ProjectTab = Path.GetFileNameWithoutExtension(path);
                if (ProjectTask != null) ProjectTask.Name = ProjectHeader.ProjectTab;
            }
        }
    }
}
