/*
 * Copies the values of an MPPWork into a plain object and rebuilds an MPPWork from them for a
 * given file.
 */
using ValdeTra.Mpp;

namespace ValdeTra.support.SharedMPPFieldTypes
{
    public class SWork
    {
        public double MppWork { get; set; }
        public decimal Work { get; set; }
        public TimeUnitsEnum Type { get; set; }

        public string ResourceMaterialLabel { get; set; }

        public SWork()
        {
        }

        public SWork(MPPWork mppWork)
        {
            MppWork = mppWork.MppValue;
            Work = mppWork.Work;
            Type = mppWork.Type;
            // An empty label is stored as null, and GetMPPWork turns null back into an empty
            // string, so a round trip keeps an empty label empty.
            ResourceMaterialLabel = string.IsNullOrEmpty(mppWork.ResourceMaterialLabel) ? null :mppWork.ResourceMaterialLabel;
        }

        public MPPWork GetMPPWork(MPPFile file)
        {
            return new MPPWork(file, MppWork, Work, Type)
            {
                ResourceMaterialLabel = (ResourceMaterialLabel ?? "")
            };
        }
    }
}
