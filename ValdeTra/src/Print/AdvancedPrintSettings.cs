using ValdeTra.Mpp;

namespace Velvario.Print
{
    /// <summary>What a set of print settings belongs to.</summary>
    public enum SettingType
    {
        Default,
        AllSetting,
        View,
        Background,
        kColSetting,
        Report
    }

    /// <summary>Border drawn around the printed pages.</summary>
    public enum BordersType
    {
        None,
        Page
    }

    /// <summary>
    /// The print settings of a screen or report: for which view and file, and its page options.
    /// </summary>
    public partial class AdvancedPrintSettings
    {
        public SettingType Type;
        public ScreenTypes ScreenType;
        public ViewData ViewData;
        public MPPFile mFile;
        public BordersType Borders = BordersType.Page;

        // Report names and the options the print dialog offers
        public string ReportName { get; set; }
        public string ViewName { get; set; }
        public bool HasBorder { get; set; }
        public bool HasTimescale { get; set; }
        public bool HasPrintButton { get; set; }
        public bool HasPrintPreviewButton { get; set; }
        public bool HasScaling { get; set; }
        public bool HasScalingFitInto { get; set; }
        public bool HasPageNumber { get; set; }

        /// <summary>The page being printed, shown by the &amp;[Page] field.</summary>
        public int Current_Page { get; set; } = 1;

        // Header and footer text is 8 point; a line (an RTF paragraph) takes 10 points
        public int HeaderHeight { get { return RtfLines(ViewData.Header_RTF_Center) * 10; } }
        public int FooterHeight { get { return RtfLines(ViewData.Footer_RTF_Center) * 10; } }

        private static int RtfLines(string rtf)
        {
            return rtf == null ? 0 : System.Text.RegularExpressions.Regex.Matches(rtf, @"\\par\b").Count;
        }

        /// <summary>Replaces the header and footer fields with their values for the file.</summary>
        public string UpdateFields(string text, MPPFile file)
        {
            return text.Replace("&[Report]", ReportName)
                .Replace("&[AsOf]", file.Lang.ValueForKey("kReports_AsOf"))
                .Replace("&[Date]", file.ProjectHeader.CurrentDate.ToShortDateString())
                .Replace("&[Project Title]", file.ProjectHeader.ProjectTab)
                .Replace("&[Manager]", file.ProjectHeader.Manager)
                .Replace("&[Page]", Current_Page.ToString());
        }

        public AdvancedPrintSettings(SettingType type, ScreenTypes screenType, ViewData viewData)
        {
            Type = type;
            ScreenType = screenType;
            ViewData = viewData;
            mFile = viewData != null ? viewData.mFile : null;
        }
    }
}
