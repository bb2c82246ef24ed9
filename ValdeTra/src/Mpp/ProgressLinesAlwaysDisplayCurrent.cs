/*
 * Stores a progress-line display setting for an MPP file: an on/off Status and a Value that picks
 * either the project status date or today. The Date getter turns that choice into a date at
 * midnight. It reads the file's project header only when the status-date option is chosen, and
 * falls back to today when no status date is set. A new instance starts with Status false and the
 * status-date option.
 */
using System;

namespace ValdeTra.Mpp
{
	public class ProgressLinesAlwaysDisplayCurrent
	{
        #region Field
        private bool mStatus;
        private ValueEnum mValue;
        private MPPFile mFile;
        #endregion
        #region Constructor
        /// <summary>
        /// The file is kept by reference; Date and msgWarning both read through it, so it must be
        /// non-null before they are used.
        /// </summary>
        public ProgressLinesAlwaysDisplayCurrent(MPPFile mFile)
        {
            this.mFile = mFile;
            mStatus = false;
            mValue = ValueEnum.AT_PROJECT_STATUS_DATE;
        }
        #endregion
        #region Property
        public bool Status
        {
            get { return mStatus; }
            set { mStatus = value; }
        }
        public ValueEnum Value
        {
            get { return mValue; }
            set { mValue = value; }
        }
        public MPPFile File
        {
            get { return mFile; }
            set { mFile = value; }
        }
        //! Date property
        public DateTime Date
        {
            get
            {
                int vYYYY;
                int vMM;
                int vDD;
                DateTime vDateReturn;
                
                // Check value and compare to either status date or current date.
                if (Value == ValueEnum.AT_CURRENT_DATE) {
                    vYYYY = System.DateTime.Today.Year;
                    vMM = System.DateTime.Today.Month;
                    vDD = System.DateTime.Today.Day;
                } else {
                    // DateTime.MinValue is treated as meaning no status date was set.
                    if (mFile.ProjectHeader.StatusDate == DateTime.MinValue) {
                        // No status date is set; use the current date.
                        vYYYY = System.DateTime.Today.Year;
                        vMM = System.DateTime.Today.Month;
                        vDD = System.DateTime.Today.Day;
                    } else {
                        // Use the project's status date.
                        vYYYY = mFile.ProjectHeader.StatusDate.Year;
                        vMM = mFile.ProjectHeader.StatusDate.Month;
                        vDD = mFile.ProjectHeader.StatusDate.Day;
                    }
                }
                
                // Rebuilding the date from year, month and day drops the time of day, so a status
                // date at 17:30 comes back as that same day at 00:00.
                vDateReturn = new System.DateTime(vYYYY, vMM, vDD, 0, 0, 0);
                return vDateReturn;
            }
        }
        #endregion
        #region Wrapper
        string msgWarning
        {
            get
            {
                // The warning text is looked up by key in the file's language dictionary.
                return mFile.Lang.HPVDictionary["kFRMProgressLines_StatusDateMsg"].ToString();
            }
        }
        #endregion
        /// <summary>
        /// The explicit values 0 and 1 fix each option's numeric value.
        /// </summary>
        public enum ValueEnum
        {
            AT_PROJECT_STATUS_DATE = 0,
            AT_CURRENT_DATE = 1,
        }
	}
}
