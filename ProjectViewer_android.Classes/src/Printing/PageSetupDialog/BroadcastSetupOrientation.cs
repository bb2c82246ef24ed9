namespace ProjectViewer_android.Classes.Printing.PageSetupDialog
{
    /// <summary>
    /// Whether a page-setup change (orientation) is to be announced; the view selection turns it
    /// off while it runs.
    /// </summary>
    internal static class BroadcastSetupOrientation
    {
        public static bool NotifyPageSetupChange { get; set; } = true;
    }
}
