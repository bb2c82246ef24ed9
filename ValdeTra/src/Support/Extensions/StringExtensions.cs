namespace ValdeTra.Support.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The text cut to at most maxLength characters; shorter text is returned unchanged.
        /// </summary>
        public static string Truncate(this string text, int maxLength)
        {
            return text == null || text.Length <= maxLength ? text : text.Substring(0, maxLength);
        }
    }
}
