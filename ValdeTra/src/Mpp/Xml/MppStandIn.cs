using System.IO;

namespace ValdeTra.Mpp
{
    // STAND-IN: the .mpp binary codec of the original engine is not in the tree and no served
    // package reads .mpp files. These members keep a project "as .mpp" in the same Microsoft
    // Project XML (MSPDI) that ImportFromXML and Save("XML") read and write, so what the app saves
    // as .mpp it reads back; .mpp files made by other programs are not read (they fail with
    // MPXException("kException_ErrReading")). As .mpp does, it keeps recurring tasks' patterns
    // (a RecurringData element of each such task), which MSPDI has no place for.
    public partial class MPPFile
    {
        /// <summary>
        /// Reads a project saved by SaveMPP (stand-in: MSPDI) and finishes the load.
        /// </summary>
        public void Reprocess(Stream stream)
        {
            ImportFromXML(stream);
            PostProcessing();
        }

        /// <summary>
        /// Reads a project saved by SaveMPP into a file made with new MPPFile().
        /// </summary>
        public void process(Stream stream)
        {
            Reprocess(stream);
        }

        /// <summary>
        /// Writes the project "as .mpp" (stand-in: MSPDI).
        /// </summary>
        public void SaveMPP(Stream stream)
        {
            new MspdiWriter(this, true).Write(stream);
        }
    }
}
