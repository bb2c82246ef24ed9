using System;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// Provides valid values for Progress Line type, which direction are the lines drawn
    /// </summary>
    public class ProgressLinesType
    {
        /// <summary>
        /// Valid values for Progress Line type.
        /// </summary>
        public enum TypeEnum : int
        {
            /// <summary>
            /// Line direction as left top. Defined in Microsoft Project as pjLeftTop.
            /// </summary>
            LEFT_TOP = 0,
            /// <summary>
            /// Line direction as right Top. Defined in Microsoft Project as pjRightTop.
            /// </summary>
            RIGHT_TOP = 1,
            /// <summary>
            /// Line direction as left bottom. Defined in Microsoft Project as pjLeftBottom.
            /// </summary>
            LEFT_BOTTOM = 2,
            /// <summary>
            /// Line direction as right bottom. Defined in Microsoft Project as pjRightBottom.
            /// </summary>
            RIGHT_BOTTOM = 3
        }

        /// <summary>
        /// holds the selected value for this instance. Defaults to LEFT_TOP
        /// </summary>
        private TypeEnum mType;

        /// <summary>
        /// the selected value. Defaults to LEFT_TOP
        /// </summary>
        public TypeEnum Type
        {
            get { return mType; }
            // The setter stores any TypeEnum unchecked, so a cast integer outside 0 to 3 is kept
            // as is.
            set { mType = value; }
        }

        /// <summary>
        /// references the MPPFile for this instance
        /// </summary>
        private MPPFile mFile;

        /// <summary>
        /// Gets or sets the value for this class
        /// </summary>
        public MPPFile File
        {
            get { return mFile; }
            // Changing the file does not reset Type, which keeps whatever value was last set.
            set { mFile = value; }
        }

        /// <summary>
        /// constructor for this class takes an MPPFile instance on 
        /// which the progress line type is being set.
        /// <para>Sets the default process line type to LEFT_TOP</para>
        /// </summary>
        /// <param name="mFile">the MPPFIle instance</param>
        public ProgressLinesType(MPPFile mFile)
        {
            // The file reference is kept as passed, null included, and is not validated here.
            this.mFile = mFile;
            // LEFT_TOP is 0, the enum's zero value, so this matches the field's default. It still
            // makes the default explicit and keeps it if the numbering ever changes.
            mType = TypeEnum.LEFT_TOP;
        }
    }
}
