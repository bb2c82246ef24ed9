namespace ValdeTra.Mpp
{
    /// <summary>
    /// Provides valid values for relation on which progress lines are computed: Actual or Planned
    /// </summary>
    public class ProgressLinesRelationTo
    {
        /// <summary>
        /// Valid values for relation on which progress lines are computed
        /// </summary>
        public enum ValueEnum : int
        {
            /// <summary>
            /// Defined in Microsoft Project as pjBaselinePlan
            /// </summary>
            BASELINE_PLAN = 0,
            /// <summary>
            /// Defined in Microsoft Project as pjActualPlan
            /// </summary>
            ACTUAL_PLAN = 1
        }

        /// <summary>
        /// holds the selected value for this instance. Defaults to ACTUAL_PLAN
        /// </summary>
        private ValueEnum mValue;

        /// <summary>
        /// Gets or sets the selected value. Constructor defaults this 
        /// to ValueEnum.ACTUAL_PLAN;
        /// </summary>
        public ValueEnum Value
        {
            get { return mValue; }
            // Any ValueEnum is stored unchecked, including casts from integers outside 0 and 1;
            // readers should not assume only the two named values appear.
            set { mValue = value; }
        }

        /// <summary>
        /// references the MPPFile for this instance.
        /// </summary>
        private MPPFile mFile;

        /// <summary>
        /// gets or sets the value of the file
        /// </summary>
        public MPPFile File
        {
            get { return mFile; }
            // Re-pointing the instance to another file leaves Value unchanged.
            set { mFile = value; }
        }

        /// <summary>
        /// constructor for this class taking an MPPFile instance
        /// on which the progress line types are being set.
        /// <para>Sets the process line type to ACTUAL_PLAN</para>
        /// </summary>
        /// <param name="mFile">the MPPFile instance</param>
        public ProgressLinesRelationTo(MPPFile mFile)
        {
            // A null file is stored as given; no check is made here.
            this.mFile = mFile;
            // Without this assignment the field would keep the enum's zero value, BASELINE_PLAN,
            // so this line is what makes ACTUAL_PLAN the default.
            mValue = ValueEnum.ACTUAL_PLAN;
        }
    }
}
