namespace ValdeTra.support.CopyPasteCutDelete
{
    /// <summary>
    /// Copied cells in the clipboard's formats: plain text, HTML and the program's own JSON.
    /// </summary>
    public class ClipboardData
    {
        public string UnicodeText { get; set; }
        public string HTMLFormat { get; set; }
        public string ClipboardFormatJson { get; set; }
    }
}
