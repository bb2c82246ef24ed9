using System.Text;

namespace ValdeTra.Mpp
{
    public partial class MPPFile
    {
        /// <summary>
        /// Plain text as the RTF that notes are kept in: one paragraph per line, with RTF's
        /// special characters escaped and other non-ASCII characters as \u escapes.
        /// </summary>
        public string GetNotesRTF(string text)
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs20 ");
            foreach (var c in (text ?? "").Replace("\r\n", "\n"))
            {
                if (c == '\\' || c == '{' || c == '}') rtf.Append('\\').Append(c);
                else if (c == '\n') rtf.Append(@"\par ");
                else if (c > 127) rtf.Append(@"\u").Append((int)(short)c).Append('?');
                else rtf.Append(c);
            }
            return rtf.Append('}').ToString();
        }
    }
}
